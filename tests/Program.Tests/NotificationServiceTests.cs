// The service's own Program (top-level statements) would clash with the web app's; the alias
// keeps the service's types out of the global namespace here.
extern alias NotificationService;

using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using CommonClass;
using LODRNotificationFileIO;
using NotificationService::LODRNotificationService;
using Xunit;

namespace LODR.Tests
{
    /// <summary>
    /// Runs the notification service's aggregator and sender directly against the test repository
    /// and checks the queue file they write; each test resets the repository first.
    /// </summary>
    public class NotificationServiceTests
    {
        /// <summary>
        /// Today at midnight plus three days, so its time part formats as 12:00:00 AM in the
        /// reminder body.
        /// </summary>
        private static readonly DateTime DueDate = DateTime.Today.AddDays(3);

        [Fact]
        public void AggregatorQueuesOneReminderToTheUserOfTheReturnComingDue()
        {
            TestRepository.Reset();

            new NotificationAggregator().FindAndProcessNewNotifications();

            // Single: the aggregator queues exactly one event, which is still at status 0.
            XElement queued = Events().Single();
            Assert.Equal("ReminderEmail", queued.Attribute("Name").Value);
            Assert.Equal("0", queued.Attribute("CurrentStatus").Value);
            Assert.Equal("admin@example.test", queued.Attribute("RecipientsEmailId").Value);
            Assert.Equal("", queued.Attribute("RecipientsInCC").Value);
            Assert.StartsWith("ReturnId|1;NotificationDateTime|" + DueDate.ToString("dd-MMM-yyyy hh:mm:ss tt") + ";", queued.Attribute("MessageBody").Value);
        }

        [Fact]
        public void AggregatorStillQueuesTheReminderWhenAnotherUsersDepartmentIsMissing()
        {
            TestRepository.Reset();
            // A second user whose DepartmentId is then set to 0 must not stop the reminder, which
            // still goes to the administrator alone.
            SignInTests.AddUser("clerk", "HO001", questionId: "1");
            XDocument users = XDocument.Load(SignInTests.UserFile);
            users.Root.Elements("Row").Last().SetAttributeValue("DepartmentId", "0");
            users.Save(SignInTests.UserFile);

            new NotificationAggregator().FindAndProcessNewNotifications();

            Assert.Equal("admin@example.test", Events().Single().Attribute("RecipientsEmailId").Value);
        }

        [Fact]
        public void AggregatorRaisesNothingForAReturnSubmittedForThatDate()
        {
            TestRepository.Reset();
            string log = Path.Combine(TestRepository.XmlDataBase, "XML_InstanceLog.xml");
            XDocument xDocument = XDocument.Load(log);
            // An instance-log row for form 1 at the due date with status 11 means no reminder is
            // raised.
            xDocument.Root.Add(new XElement("Row", new XAttribute("FormId", "1"), new XAttribute("ReportingDate", DueDate.ToString("dd-MMM-yyyy")), new XAttribute("Status", "11")));
            xDocument.Save(log);

            new NotificationAggregator().FindAndProcessNewNotifications();

            Assert.Empty(Events());
        }

        [Fact]
        public void SenderMarksTheEventFailedWithNoServerAndSentWhenTheServerAcceptsIt()
        {
            TestRepository.Reset();
            int port = int.Parse(Config.Get("SmtpPortNo"));
            // Fails early if the configured SMTP port is already in use, because the test runs its
            // own server there.
            Assert.False(LocalServer.Listening(port), "Port " + port + " is taken; this test starts and stops its own SMTP server there.");
            NotificationIO io = new NotificationIO();

            io.RaiseNotification(NotificationType.ReminderEmail, "1", DueDate.ToString("dd-MMM-yyyy hh:mm:ss tt"), "admin@example.test");
            new NotificationProcess().ExecuteNotificationTask();
            // With no server listening, event 1 ends at status 5.
            AssertLastAction("1", "5", "Email Sent");

            io.RaiseNotification(NotificationType.ReminderEmail, "1", DueDate.ToString("dd-MMM-yyyy hh:mm:ss tt"), "admin@example.test");
            Process smtp = StartSmtpServer(port);
            try
            {
                // The server is killed in finally, so the port is freed even if sending throws.
                // Waiting for exit lets stdout be read to its end afterwards.
                new NotificationProcess().ExecuteNotificationTask();
            }
            finally
            {
                smtp.Kill();
                smtp.WaitForExit();
            }

            // The second run leaves event 1 at status 5 and sends only event 2, which moves to
            // status 1.
            AssertLastAction("1", "5", "Email Sent");
            AssertLastAction("2", "1", "Email Sent");
            string received = smtp.StandardOutput.ReadToEnd();
            Assert.Contains("To: admin@example.test", received);
            Assert.Contains("Subject: Reminder: return 1 is due on", received);
            // One printed email file for each processed event, whether it was sent or not.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(TestRepository.Root, "Logger", "EmailPrint", "ReminderEmail")).Length);
        }

        private static IEnumerable<XElement> Events()
        {
            string file = Path.Combine(TestRepository.XmlDataBase, "Notifications.xml");
            // A missing queue file means no events rather than an error.
            return File.Exists(file) ? XDocument.Load(file).Root.Elements("Event") : Enumerable.Empty<XElement>();
        }

        private static void AssertLastAction(string id, string status, string action)
        {
            // Single: the id must match exactly one event, and the action checked is its last one.
            XElement sent = Events().Single(e => e.Attribute("Id").Value == id);
            Assert.Equal(status, sent.Attribute("CurrentStatus").Value);
            Assert.Equal(action, sent.Elements("Action").Last().Attribute("Name").Value);
        }

        /// <summary>
        /// Debian's python3-aiosmtpd, run by Debian's python (a python3 earlier on PATH may not see
        /// it); its default handler prints each message it accepts to stdout.
        /// </summary>
        private static Process StartSmtpServer(int port) =>
            LocalServer.Start("/usr/bin/python3", "-u -m aiosmtpd -n -l 127.0.0.1:" + port, port);
    }
}
