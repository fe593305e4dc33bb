// Rules of the web API replacement (stubs/FentevikApi) that the Guide jobs rest on, called the way
// the app's GuideApiClient calls it: POST, escaped query, UTF-16 JSON body, Newtonsoft envelope.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Api.Models.Guide;
using Xunit;

namespace Fentevik.Tests.Api
{
    /// <summary>
    /// Runs every call against the Guide API of a fresh server, so each test starts from the seed
    /// data alone.
    /// </summary>
    public class GuideApiRulesTests : ApiRulesTest
    {
        /// <summary>
        /// The event all four tests act on; query calls pass it again as the text "105", which must
        /// match this value.
        /// </summary>
        private const int EventId = 105;
        private static readonly GuideCredentialsModel Maria = new GuideCredentialsModel(AppTest.Maria, AppTest.MariaPassword);

        public GuideApiRulesTests() : base(server => server.GuideApiUrl)
        {
        }

        [Fact]
        public async Task PollAnsweredTwiceIsRefusedAndCountedOnce()
        {
            var moderator = new GuideCredentialsModel(AppTest.Moderator, AppTest.ModeratorPassword);
            var poll = ("pollId", "902");

            // Both submissions name the same poll and user, so the second is a repeat that the
            // server refuses, whatever its answer.
            var first = await Post<bool>("SubmitPollResponse", Maria, ("eventId", "105"), poll, ("pollResponse", "Azure*!*Fly.io"));
            var second = await Post<bool>("SubmitPollResponse", Maria, ("eventId", "105"), poll, ("pollResponse", "AWS"));
            var counts = (await Post<GuidePollResponsesCountsModel>("GetPollResponsesCounts", moderator, ("eventId", "105"), poll)).Data;

            Assert.True(first.Data);
            // A refusal arrives as an HTTP success, since Post asserts the status, and carries the
            // result code, false data and a message.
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

            // CLOUD24 differs from the right code cloud42 in its digits as well as its case, so
            // this refusal shows nothing about whether letter case matters.
            var wrong = await Post<bool>("SelfCheckInForSession", new SessionSelfCheckInModel(Maria.Email, Maria.Password, EventId, 502, "CLOUD24"));
            // Reading the session back shows the refused code changed nothing: a code is still
            // required and Maria is not checked in.
            var afterWrong = (await Post<EventSessionDetailModel>("GetEventSessionDetail", Maria, ("eventId", "105"), ("sessionId", "502"))).Data;
            var right = await Post<bool>("SelfCheckInForSession", new SessionSelfCheckInModel(Maria.Email, Maria.Password, EventId, 502, "cloud42"));
            var afterRight = (await Post<EventSessionDetailModel>("GetEventSessionDetail", Maria, ("eventId", "105"), ("sessionId", "502"))).Data;

            Assert.Equal(ResultCodes.InvalidCode, wrong.ResultCode);
            Assert.True(afterWrong.IsSelfCheckInCodeRequired);
            Assert.False(afterWrong.IsCheckedIn);
            Assert.True(right.Data);
            Assert.True(afterRight.IsCheckedIn);
        }

        [Fact]
        public async Task SurveyWithARequiredAnswerMissingIsRefusedAndAnAnsweredOneIsClosed()
        {
            var form = (await Post<EventSurveyDetailModel>("GetEventSurveyDetail", Maria, ("eventId", "105"), ("surveyId", "1001"))).Data.SurveyForm;
            // Builds a submission for survey 1001 as Maria around whatever form it is given, so
            // the same helper sends the form both unfilled and filled.
            EventSurveyResponseModel Response(ObservableCollection<MobileFormElements> f) => new EventSurveyResponseModel(Maria.Email, Maria.Password, EventId, 1001, f);

            // The form goes back exactly as fetched, with its answers unset, so the missing
            // required answer is refused by name ("Your company").
            var incomplete = await Post<bool>("SubmitEventSurveyResponse", Response(form));
            // Single needs exactly one element of each of these three types in the form, or the
            // test fails before submitting.
            form.Single(f => f.ElementType == MobileFormElementType.ShortText).MobileShortTextFormElement.Value = "Lopez Consulting";
            form.Single(f => f.ElementType == MobileFormElementType.DropDownList).MobileDropDownListFormElement.Value = "Day 2";
            form.Single(f => f.ElementType == MobileFormElementType.RadioButton).MobileRadioButtonFormElement.Value = "Good";
            var complete = await Post<bool>("SubmitEventSurveyResponse", Response(form));
            // Sending the same completed form again is refused as already done, which is what
            // closes the survey for Maria.
            var again = await Post<bool>("SubmitEventSurveyResponse", Response(form));
            var detail = (await Post<EventSurveyDetailModel>("GetEventSurveyDetail", Maria, ("eventId", "105"), ("surveyId", "1001"))).Data;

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
            // Olivia is the organiser account; Ana, whose credentials are written out here, holds
            // the MAUI workshop option and Maria does not.
            var organiser = new GuideCredentialsModel(AppTest.Olivia, AppTest.OliviaPassword);
            var ana = new GuideCredentialsModel("ana.silva@fjord.example", "Fjord-1");
            const int mauiWorkshop = 804;

            // An attendee may not send notifications, so this send with an empty option list is
            // refused before anything reaches the outbox.
            var byAttendee = await Post<bool>("SendNotification", new SendNotificationModel(Maria.Email, Maria.Password, EventId, "Hi", "All", new List<int>()));
            var sent = await Post<bool>("SendNotification", new SendNotificationModel(organiser.Email, organiser.Password, EventId, "MAUI workshop", "Lab 2 opens at 12:45.", new List<int> { mauiWorkshop }));
            var anasList = (await Post<List<NotificationModel>>("GetNotificationListForRegistrant", ana, ("eventId", "105"))).Data;
            var mariasList = (await Post<List<NotificationModel>>("GetNotificationListForRegistrant", Maria, ("eventId", "105"))).Data;
            // Single holds only if the refused send wrote no push file, leaving exactly one from
            // the organiser's send.
            var push = File.ReadAllText(Directory.GetFiles(Server.OutboxDir, "*-push.txt").Single());

            Assert.Equal(ResultCodes.AccessDenied, byAttendee.ResultCode);
            Assert.True(sent.Data);
            Assert.Contains(anasList, n => n.NotificationName == "MAUI workshop" && !n.IsRead);
            Assert.DoesNotContain(mariasList, n => n.NotificationName == "MAUI workshop");
            // The trailing newline pins the whole tag, so a longer tag that merely starts with
            // u-9, such as u-90, would not pass.
            Assert.Contains("Tags: u-9" + Environment.NewLine, push);
            Assert.Contains("Lab 2 opens at 12:45.", push);
        }
    }
}
