// Rules of the web API replacement (stubs/FentevikApi) that the Lead Retrieval jobs rest on, called
// the way the app's ApiClient calls it: POST, escaped query, UTF-16 JSON body, Newtonsoft envelope.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.LeadRetrieval;
using FentevikApi;
using Newtonsoft.Json;
using Xunit;

namespace Fentevik.Tests.Api
{
    public class LeadApiRulesTests
    {
        private const string Exhibitor = "lena@northwind.example";
        private const string ExhibitorPassword = "Booth-2035";

        private static async Task<ApiCommandResult<T>> Post<T>(ApiServer server, string command, object body, params (string Key, string Value)[] query)
        {
            using var client = new HttpClient { BaseAddress = new Uri(server.LeadApiUrl) };
            var url = command + string.Concat(query.Select((p, i) =>
                (i == 0 ? "?" : "&") + Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
            var content = body == null ? null : new StringContent(JsonConvert.SerializeObject(body), Encoding.Unicode, "application/json");
            var response = await client.PostAsync(url, content);
            Assert.True(response.IsSuccessStatusCode);
            return JsonConvert.DeserializeObject<ApiCommandResult<T>>(await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task WrongPasswordIsRefusedOnLogInAndOnEveryCommandThatCarriesIt()
        {
            using var server = ApiServer.Start();
            var wrong = new CredentialsModel(Exhibitor, "booth-2035");

            var logIn = await Post<bool>(server, "LogIn", wrong);
            var events = await Post<object>(server, "GetEventList", wrong);

            Assert.Equal(ResultCodes.InvalidCredentials, logIn.ResultCode);
            Assert.False(logIn.Data);
            Assert.Equal(ResultCodes.InvalidCredentials, events.ResultCode);
            Assert.Null(events.Data);
        }

        [Fact]
        public async Task UnactivatedAccountLogsInOnlyAfterTheLinkInTheActivationMail()
        {
            using var server = ApiServer.Start();
            var pending = new CredentialsModel("sam@northwind.example", "Welcome-1");

            Assert.Equal(ResultCodes.AccountNotActivated, (await Post<bool>(server, "LogIn", pending)).ResultCode);
            Assert.True((await Post<bool>(server, "SendActivationEmail", null, ("email", pending.Email))).Data);
            var mail = File.ReadAllText(Directory.GetFiles(server.OutboxDir, "*-mail.txt").Single());
            var link = mail.Split('\n').Select(l => l.Trim()).Single(l => l.StartsWith(server.BaseUrl + "account/activate"));
            using (var browser = new HttpClient())
                Assert.True((await browser.GetAsync(link)).IsSuccessStatusCode);

            var logIn = await Post<bool>(server, "LogIn", pending);
            Assert.Equal(ResultCodes.Success, logIn.ResultCode);
            Assert.True(logIn.Data);
        }

        [Fact]
        public async Task UnknownBadgeCodeCapturesNothingAndAnswersSuccessWithoutData()
        {
            using var server = ApiServer.Start();
            var leadsBefore = server.Store.Leads.Count;

            var result = await Post<LeadDetailsModel>(server, "CaptureLead", new CredentialsModel(Exhibitor, ExhibitorPassword),
                ("eventId", "101"), ("exhibitorId", "201"), ("registrationCode", "ZZ999999"));

            Assert.Equal(ResultCodes.Success, result.ResultCode);
            Assert.Null(result.Data);
            Assert.Equal(leadsBefore, server.Store.Leads.Count);
        }
    }
}
