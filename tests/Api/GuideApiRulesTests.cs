// Rules of the web API replacement (stubs/FentevikApi) that the Guide jobs rest on, called the way
// the app's GuideApiClient calls it: POST, escaped query, UTF-16 JSON body, Newtonsoft envelope.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Api.Models.Guide;
using FentevikApi;
using Newtonsoft.Json;
using Xunit;

namespace Fentevik.Tests.Api
{
    public class GuideApiRulesTests
    {
        private const int EventId = 105;
        private static readonly GuideCredentialsModel Maria = new GuideCredentialsModel("maria@attendee.example", "Attend-1");

        private static async Task<ApiCommandResult<T>> Post<T>(ApiServer server, string command, object body, params (string Key, string Value)[] query)
        {
            using var client = new HttpClient { BaseAddress = new Uri(server.GuideApiUrl) };
            var url = command + string.Concat(query.Select((p, i) =>
                (i == 0 ? "?" : "&") + Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
            var content = body == null ? null : new StringContent(JsonConvert.SerializeObject(body), Encoding.Unicode, "application/json");
            var response = await client.PostAsync(url, content);
            Assert.True(response.IsSuccessStatusCode);
            return JsonConvert.DeserializeObject<ApiCommandResult<T>>(await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task PollAnsweredTwiceIsRefusedAndCountedOnce()
        {
            using var server = ApiServer.Start();
            var moderator = new GuideCredentialsModel("mod@fjorddevdays.example", "Moderate-1");
            var poll = ("pollId", "902");

            var first = await Post<bool>(server, "SubmitPollResponse", Maria, ("eventId", "105"), poll, ("pollResponse", "Azure*!*Fly.io"));
            var second = await Post<bool>(server, "SubmitPollResponse", Maria, ("eventId", "105"), poll, ("pollResponse", "AWS"));
            var counts = (await Post<GuidePollResponsesCountsModel>(server, "GetPollResponsesCounts", moderator, ("eventId", "105"), poll)).Data;

            Assert.True(first.Data);
            Assert.Equal(ResultCodes.ActionAlreadyCompleted, second.ResultCode);
            Assert.False(second.Data);
            Assert.False(string.IsNullOrEmpty(second.ErrorMessage));
            Assert.Equal(3, counts.TotalCountOfAllResponses);
            Assert.Equal(3, counts.ResponsesCounts.Single(c => c.Response == "Azure").ResponseCount);
            Assert.Equal(1, counts.ResponsesCounts.Single(c => c.Response == "AWS").ResponseCount);
        }

        [Fact]
        public async Task WrongCheckInCodeLeavesTheAttendeeCheckedOut()
        {
            using var server = ApiServer.Start();

            var wrong = await Post<bool>(server, "SelfCheckInForSession", new SessionSelfCheckInModel(Maria.Email, Maria.Password, EventId, 502, "CLOUD24"));
            var afterWrong = (await Post<EventSessionDetailModel>(server, "GetEventSessionDetail", Maria, ("eventId", "105"), ("sessionId", "502"))).Data;
            var right = await Post<bool>(server, "SelfCheckInForSession", new SessionSelfCheckInModel(Maria.Email, Maria.Password, EventId, 502, "cloud42"));
            var afterRight = (await Post<EventSessionDetailModel>(server, "GetEventSessionDetail", Maria, ("eventId", "105"), ("sessionId", "502"))).Data;

            Assert.Equal(ResultCodes.InvalidCode, wrong.ResultCode);
            Assert.True(afterWrong.IsSelfCheckInCodeRequired);
            Assert.False(afterWrong.IsCheckedIn);
            Assert.True(right.Data);
            Assert.True(afterRight.IsCheckedIn);
        }

        [Fact]
        public async Task SurveyWithARequiredAnswerMissingIsRefusedAndAnAnsweredOneIsClosed()
        {
            using var server = ApiServer.Start();
            var form = (await Post<EventSurveyDetailModel>(server, "GetEventSurveyDetail", Maria, ("eventId", "105"), ("surveyId", "1001"))).Data.SurveyForm;
            EventSurveyResponseModel Response(ObservableCollection<MobileFormElements> f) => new EventSurveyResponseModel(Maria.Email, Maria.Password, EventId, 1001, f);

            var incomplete = await Post<bool>(server, "SubmitEventSurveyResponse", Response(form));
            form.Single(f => f.ElementType == MobileFormElementType.ShortText).MobileShortTextFormElement.Value = "Lopez Consulting";
            form.Single(f => f.ElementType == MobileFormElementType.DropDownList).MobileDropDownListFormElement.Value = "Day 2";
            form.Single(f => f.ElementType == MobileFormElementType.RadioButton).MobileRadioButtonFormElement.Value = "Good";
            var complete = await Post<bool>(server, "SubmitEventSurveyResponse", Response(form));
            var again = await Post<bool>(server, "SubmitEventSurveyResponse", Response(form));
            var detail = (await Post<EventSurveyDetailModel>(server, "GetEventSurveyDetail", Maria, ("eventId", "105"), ("surveyId", "1001"))).Data;

            Assert.Equal(ResultCodes.InvalidParameter, incomplete.ResultCode);
            Assert.Contains("Your company", incomplete.ErrorMessage);
            Assert.True(complete.Data);
            Assert.Equal(ResultCodes.ActionAlreadyCompleted, again.ResultCode);
            Assert.True(detail.HasResponded);
            Assert.Equal("Lopez Consulting", detail.SurveyForm.Single(f => f.ElementType == MobileFormElementType.ShortText).MobileShortTextFormElement.Value);
        }

        [Fact]
        public async Task NotificationToARegistrationOptionReachesOnlyItsHolders()
        {
            using var server = ApiServer.Start();
            var organiser = new GuideCredentialsModel("olivia@fjorddevdays.example", "Organise-1");
            var ana = new GuideCredentialsModel("ana.silva@fjord.example", "Fjord-1");
            const int mauiWorkshop = 804;

            var byAttendee = await Post<bool>(server, "SendNotification", new SendNotificationModel(Maria.Email, Maria.Password, EventId, "Hi", "All", new List<int>()));
            var sent = await Post<bool>(server, "SendNotification", new SendNotificationModel(organiser.Email, organiser.Password, EventId, "MAUI workshop", "Lab 2 opens at 12:45.", new List<int> { mauiWorkshop }));
            var anasList = (await Post<List<NotificationModel>>(server, "GetNotificationListForRegistrant", ana, ("eventId", "105"))).Data;
            var mariasList = (await Post<List<NotificationModel>>(server, "GetNotificationListForRegistrant", Maria, ("eventId", "105"))).Data;
            var push = File.ReadAllText(Directory.GetFiles(server.OutboxDir, "*-push.txt").Single());

            Assert.Equal(ResultCodes.AccessDenied, byAttendee.ResultCode);
            Assert.True(sent.Data);
            Assert.Contains(anasList, n => n.NotificationName == "MAUI workshop" && !n.IsRead);
            Assert.DoesNotContain(mariasList, n => n.NotificationName == "MAUI workshop");
            Assert.Contains("Tags: u-9" + Environment.NewLine, push);
            Assert.Contains("Lab 2 opens at 12:45.", push);
        }
    }
}
