// Rules of the web API replacement (stubs/FentevikApi) that the Lead Retrieval jobs rest on, called
// the way the app's ApiClient calls it: POST, escaped query, UTF-16 JSON body, Newtonsoft envelope.
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.LeadRetrieval;
using Xunit;

namespace Fentevik.Tests.Api
{
    /// <summary>
    /// Runs against the Lead Retrieval API of a fresh server, so the outbox and the lead count
    /// start from the seed alone.
    /// </summary>
    public class LeadApiRulesTests : ApiRulesTest
    {
        public LeadApiRulesTests() : base(server => server.LeadApiUrl)
        {
        }

        [Fact]
        public async Task WrongPasswordIsRefusedOnLogInAndOnEveryCommandThatCarriesIt()
        {
            // booth-2035 differs from Lena's password only in the case of its first letter, so
            // this refusal shows passwords are compared case-sensitively.
            var wrong = new CredentialsModel(AppTest.Lena, "booth-2035");

            var logIn = await Post<bool>("LogIn", wrong);
            // Typed as object since only the envelope is checked: a command carrying bad
            // credentials answers InvalidCredentials with null data.
            var events = await Post<object>("GetEventList", wrong);

            Assert.Equal(ResultCodes.InvalidCredentials, logIn.ResultCode);
            Assert.False(logIn.Data);
            Assert.Equal(ResultCodes.InvalidCredentials, events.ResultCode);
            Assert.Null(events.Data);
        }

        [Fact]
        public async Task UnactivatedAccountLogsInOnlyAfterTheLinkInTheActivationMail()
        {
            var pending = new CredentialsModel(AppTest.Sam, AppTest.SamPassword);

            Assert.Equal(ResultCodes.AccountNotActivated, (await Post<bool>("LogIn", pending)).ResultCode);
            // This command takes no body; the address goes in the query, and Post then sends no
            // content at all.
            Assert.True((await Post<bool>("SendActivationEmail", null, ("email", pending.Email))).Data);
            var mail = File.ReadAllText(Directory.GetFiles(Server.OutboxDir, "*-mail.txt").Single());
            // Trim drops a trailing carriage return, so the link is found whether the mail ends
            // its lines with \n or \r\n.
            var link = mail.Split('\n').Select(l => l.Trim()).Single(l => l.StartsWith(Server.BaseUrl + "account/activate"));
            using (var browser = new HttpClient())
                Assert.True((await browser.GetAsync(link)).IsSuccessStatusCode);

            var logIn = await Post<bool>("LogIn", pending);
            Assert.Equal(ResultCodes.Success, logIn.ResultCode);
            Assert.True(logIn.Data);
        }

        [Fact]
        public async Task UnknownBadgeCodeCapturesNothingAndAnswersSuccessWithoutData()
        {
            var leadsBefore = Server.Store.Leads.Count;

            var result = await Post<LeadDetailsModel>("CaptureLead", new CredentialsModel(AppTest.Lena, AppTest.LenaPassword),
                ("eventId", "101"), ("exhibitorId", "201"), ("registrationCode", "ZZ999999"));

            // An unknown code still answers Success, so callers must test Data for null rather
            // than rely on the result code alone.
            Assert.Equal(ResultCodes.Success, result.ResultCode);
            Assert.Null(result.Data);
            Assert.Equal(leadsBefore, Server.Store.Leads.Count);
        }
    }
}
