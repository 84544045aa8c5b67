/*
 * Drives the provider list, edit and connection-test endpoints through an in-process test server,
 * and each test starts from a freshly reset XML repository. Each test signs in through SignedIn
 * and acts over HTTP. It then reads XML_Providers.xml and XML_Audit.xml directly, or queries the
 * database through provider 1001's saved connection string. The Edit and TestConnection helpers
 * build the requests the page would send, always for provider 1001.
 */
using System.Net;
using System.Xml.Linq;
using CommonClass;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json.Linq;
using Xunit;
using static LODR.Tests.SignInTests;

namespace LODR.Tests
{
    /// <summary>
    /// The database provider pages through the web app, signed in as the administrator. The seed
    /// holds provider 1001, of type Oracle (the stand-in), pointing at the local PostgreSQL.
    /// </summary>
    public class ProviderTests : IClassFixture<WebApplicationFactory<Program>>
    {
        /// <summary>
        /// The seeded connection string of provider 1001; the edit test first checks that the form
        /// shows exactly this value, so it must match the seed file.
        /// </summary>
        private const string Database = "Host=127.0.0.1;Port=5432;Username=lodr;Password=lodr;Database=lodr";
        private readonly WebApplicationFactory<Program> _factory;

        public ProviderTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
            // xUnit builds a new instance for each fact while the factory is shared, so resetting
            // here gives every test the seeded files whatever an earlier test saved.
            TestRepository.Reset();
        }

        [Fact]
        public async Task ProviderListLinksEachProvidersEditPage()
        {
            string page = await (await SignedIn(_factory)).GetStringAsync("/Provider/Provider");

            Assert.Contains("<td>LODR database</td>", page);
            Assert.Contains("href=\"/Provider/Edit?ProviderId=1001\"", page);
        }

        [Fact]
        public async Task EditSavesTheProviderEncryptedUnderTheKeyTheExtractionReadsAndAuditsIt()
        {
            HttpClient client = await SignedIn(_factory);
            Assert.Contains($"value=\"{Database}\"", await client.GetStringAsync("/Provider/Edit?ProviderId=1001"));

            HttpResponseMessage response = await Edit(client, "Staging database", Database);

            Assert.Equal("/Provider/Provider", response.Headers.Location.OriginalString);
            XElement row = Providers().Root.Element("Row");
            Assert.Equal("Staging database", row.Attribute("ProviderName").Value);
            // The stored text must differ from the posted one, so it is not kept as plain text.
            // The query below still runs through provider 1001, so the stored value must still
            // give a working connection.
            Assert.NotEqual(Database, row.Element("ConnectionString").Value);
            Assert.Equal(1, Convert.ToInt32(new ClsSqlQuerys().FunPubStaReturnExecuteScalar(1001, "SELECT 1")));
            // The newest audit entry is the last child of the root; one of its descendants must
            // carry the new name as ColumnValue.
            XElement audit = XDocument.Load(Path.Combine(TestRepository.XmlDataBase, "XML_Audit.xml")).Root.Elements().Last();
            Assert.Contains(audit.Descendants(), e => (string)e.Attribute("ColumnValue") == "Staging database");
        }

        [Fact]
        public async Task EditKeepsTheFormWhenAnotherProviderHasTheName()
        {
            XDocument providers = Providers();
            // The copy differs from the seeded row only in id and name, so the name clash is the
            // only reason the edit can fail.
            XElement other = new XElement(providers.Root.Element("Row"));
            other.SetAttributeValue("ProviderId", "1002");
            other.SetAttributeValue("ProviderName", "Archive");
            providers.Root.Add(other);
            providers.Save(ProviderFile);

            // The posted name differs from "Archive" only in case. A 200 with the form and an
            // unchanged provider 1001 show that the name clash is found regardless of case.
            HttpResponseMessage response = await Edit(await SignedIn(_factory), "archive", Database);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("LODR database", Providers().Root.Element("Row").Attribute("ProviderName").Value);
        }

        [Fact]
        public async Task TestConnectionSucceedsOnTheDatabaseAndFailsOnAnotherPort()
        {
            HttpClient client = await SignedIn(_factory);

            Assert.True(await TestConnection(client, Database));
            // Only the port differs between the passing and failing connection strings.
            Assert.False(await TestConnection(client, Database.Replace("5432", "5439")));
        }

        private static Task<HttpResponseMessage> Edit(HttpClient client, string name, string connectionString) =>
            client.PostAsync("/Provider/Edit", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["ProviderId"] = "1001", ["PropPubStrProviderName"] = name, ["PropPubStrProviderType"] = "Oracle",
                ["PropPubStrConnectionString"] = connectionString, ["PropPubBoolIsActive"] = "true"
            }));

        private static async Task<bool> TestConnection(HttpClient client, string connectionString) =>
            (bool)JObject.Parse(await client.GetStringAsync("/Provider/TestConnection?DBProvider=Oracle&ConnStr=" + Uri.EscapeDataString(connectionString)))["Data"];

        private static XDocument Providers() => XDocument.Load(ProviderFile);

        private static string ProviderFile => Path.Combine(TestRepository.XmlDataBase, "XML_Providers.xml");
    }
}
