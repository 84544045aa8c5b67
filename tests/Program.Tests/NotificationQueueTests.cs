/*
 * Checks that NotificationIO.RaiseNotification writes one pending event to Notifications.xml and
 * that reading the queue back returns the same type, recipients and return id. The reset comes
 * first so that Single finds only this event.
 */
using System.Linq;
using System.Xml.Linq;
using LODRNotificationFileIO;
using Xunit;

namespace LODR.Tests
{
    public class NotificationQueueTests
    {
        [Fact]
        public void RaisedNotificationIsQueuedForTheSenderWithItsRecipients()
        {
            TestRepository.Reset();
            NotificationIO io = new NotificationIO();

            Assert.True(io.RaiseNotification(NotificationType.ReminderEmail, "1", "14-Dec-2026 10:00:00 AM", "user@example.test", "dept@example.test"));

            XElement queued = XDocument.Load(Path.Combine(TestRepository.XmlDataBase, "Notifications.xml")).Root.Elements("Event").Single();
            Assert.Equal("0", queued.Attribute("CurrentStatus").Value);
            // The dictionary that ReadNotificationFromFileThreadSafe returns is keyed by the
            // event's numeric Id attribute.
            EmailData read = io.ReadNotificationFromFileThreadSafe()[ulong.Parse(queued.Attribute("Id").Value)];
            Assert.Equal(NotificationType.ReminderEmail, read.EmailType);
            Assert.Equal("user@example.test", read.RecipientsEmailId);
            Assert.Equal("dept@example.test", read.RecipientsInCC);
            Assert.Contains("ReturnId|1;", read.MessageBody);
        }
    }
}
