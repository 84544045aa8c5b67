/*
 * Exercises the notification settings pages and the notification log over HTTP, checking both
 * rendered HTML and JSON replies. The constructor resets the repository and signs a client in to a
 * host whose RepositoryPath points at the test copy. That way the pages and the NotificationIO
 * calls the tests make directly use one set of files. Log tests queue events through
 * NotificationIO and may edit the queue file in place. They then read the log back, parsing the
 * filtered table as XML.
 */
using System.Xml.Linq;
using LODRNotificationFileIO;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json.Linq;
using Xunit;
using static LODR.Tests.SignInTests;

namespace LODR.Tests
{
    /// <summary>
    /// The notification settings pages (NotificationReturnDetails.xml, seeded with the roles HO and
    /// User) and the log of the queue the service sends from (Notifications.xml), through the web
    /// app, signed in as the administrator. The log reads the repository through the host's
    /// configuration, pointed here at the tests' copy.
    /// </summary>
    public class NotificationPageTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly HttpClient _client;

        public NotificationPageTests(WebApplicationFactory<Program> factory)
        {
            TestRepository.Reset();
            // A constructor cannot await, so the sign-in is waited on synchronously;
            // WithWebHostBuilder gives a separate host carrying the RepositoryPath setting.
            _client = SignedIn(factory.WithWebHostBuilder(b => b.UseSetting("RepositoryPath", "TestRepository/"))).GetAwaiter().GetResult();
        }

        [Fact]
        public async Task SettingsPageOffersEachRoleAndARolesEvents()
        {
            string page = await _client.GetStringAsync("/Notification/Index");
            Assert.Contains("<option value=\"HO\">HO</option>", page);
            Assert.Contains("<option value=\"User\">User</option>", page);

            JArray events = JArray.Parse(await _client.GetStringAsync("/Notification/GetEventsByRole?roleType=User"));

            // The User role offers exactly these two events, in this order.
            Assert.Equal(new[] { "DataProcessingNotification", "SendToHoNotification" }, events.Select(e => (string)e["value"]));
            // Without roleType the endpoint answers with a JSON message rather than a list.
            Assert.Equal("RoleType is required", (string)JObject.Parse(await _client.GetStringAsync("/Notification/GetEventsByRole"))["message"]);
        }

        [Fact]
        public async Task SavedSettingsOfARoleShowAgainInItsForm()
        {
            // After the reset, email notification for HO starts disabled, so the later true comes
            // from the save.
            Assert.False(await EmailEnabled("HO"));
            string form = await _client.GetStringAsync("/Notification/GetNotificationForm?roleType=HO&eventType=MasterNotification");
            Assert.Contains("name=\"MasterNotification.NotifyOnAddNew\"", form);

            // Field names carry the event prefix used by the form's inputs. NotifyOnUpdateMaster
            // is not posted, so it must come back unchecked.
            HttpResponseMessage response = await _client.PostAsync("/Notification/SaveNotification", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["RoleType"] = "HO", ["EventType"] = "MasterNotification", ["EmailNotificationEnabled"] = "true",
                ["MasterNotification.IsActive"] = "true", ["MasterNotification.NotifyOnAddNew"] = "true", ["MasterNotification.NotifyCC"] = "cc@example.test"
            }));

            Assert.True((bool)JObject.Parse(await response.Content.ReadAsStringAsync())["success"]);
            Assert.True(await EmailEnabled("HO"));
            form = await _client.GetStringAsync("/Notification/GetNotificationForm?roleType=HO&eventType=MasterNotification");
            Assert.Contains("name=\"MasterNotification.NotifyOnAddNew\" value=\"true\" checked=\"checked\"", form);
            Assert.Contains("name=\"MasterNotification.NotifyCC\" value=\"cc@example.test\"", form);
            Assert.DoesNotContain("name=\"MasterNotification.NotifyOnUpdateMaster\" value=\"true\" checked", form);
        }

        [Fact]
        public async Task LogShowsTheQueuedNotificationsWithTheirSenderAndTrigger()
        {
            // Queued straight into the repository, not through the web app.
            Queue("Master upload", "lodr@example.test");

            string page = await _client.GetStringAsync("/NotificationLog/Index");
            string table = await _client.GetStringAsync("/NotificationLog/GetNotifications");

            Assert.Contains("<option value=\"Master upload\">Master upload</option>", page);
            Assert.Contains("<td>Master upload</td>", table);
            Assert.Contains("<td>lodr@example.test</td>", table);
            // A freshly queued event shows as In Queue.
            Assert.Contains("<td>In Queue</td>", table);
        }

        [Fact]
        public async Task LogFiltersByEventStatusAndDate()
        {
            Queue("Master upload", "");
            Queue("Send to HO", "");
            XDocument queue = XDocument.Load(QueueFile);
            // The second event's status is set to 1 directly in the file, giving the filters two
            // events that differ in both status and name.
            queue.Root.Elements("Event").Last().SetAttributeValue("CurrentStatus", "1");
            queue.Save(QueueFile);

            Assert.Equal(new[] { "Send to HO" }, await Filtered("", "1", "", ""));
            // A range of today alone still finds the event, although RaiseNotification was given a
            // notification time on another day. A range starting tomorrow finds nothing.
            Assert.Equal(new[] { "Master upload" }, await Filtered("Master upload", "", DateTime.Today.ToString("yyyy-MM-dd"), DateTime.Today.ToString("yyyy-MM-dd")));
            Assert.Empty(await Filtered("", "", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"), ""));
        }

        private async Task<bool> EmailEnabled(string roleType) =>
            (bool)JObject.Parse(await _client.GetStringAsync("/Notification/GetNotificationModelDetail?roleType=" + roleType))["emailNotificationEnabled"];

        /// <summary>
        /// Asserts that RaiseNotification reports success; id and recipient are fixed, and only the
        /// trigger and sender vary.
        /// </summary>
        private static void Queue(string eventTrigger, string from) =>
            Assert.True(new NotificationIO().RaiseNotification(NotificationType.ReminderEmail, "1", "14-Dec-2026 10:00:00 AM", "user@example.test",
                from: from, eventTrigger: eventTrigger));

        /// <summary>The trigger column of each row the filter gives.</summary>
        private async Task<string[]> Filtered(string eventName, string status, string fromDate, string toDate)
        {
            HttpResponseMessage response = await _client.PostAsync("/NotificationLog/GetFilteredNotifications", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["eventName"] = eventName, ["status"] = status, ["fromDate"] = fromDate, ["toDate"] = toDate
            }));
            // XElement.Parse needs the reply to be well-formed XML. The first tr is the header
            // row, and the second cell of every other row holds the trigger.
            XElement table = XElement.Parse(await response.Content.ReadAsStringAsync());
            return table.Elements("tr").Skip(1).Select(row => row.Elements("td").ElementAt(1).Value).ToArray();
        }

        /// <summary>
        /// Queue file inside the test repository's XML database folder.
        /// </summary>
        private static string QueueFile => Path.Combine(TestRepository.XmlDataBase, "Notifications.xml");
    }
}
