/*
 * Checks the Guide app's survey screens for the attendee with MariaRegistrationId: it fills the
 * event feedback survey through screen commands, submits it, and reads the stored response one
 * element type at a time. OpenEventFeedback and AnswerAllButTheVenue are shared steps that leave
 * the required venue question to each test. One test answers it and expects a full submit, and the
 * other leaves it empty and expects the submit to be blocked with nothing stored. Answer reads
 * survey 1001's response by element type, so it relies on the form holding exactly one element of
 * each type it checks.
 */
using System.Linq;
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.Guide.Social
{
    /// <summary>Surveys: the open and submitted lists, and a form with every kind of element.</summary>
    public class SurveyTests : GuideAppTest
    {
        /// <summary>Opens the event feedback survey, which has an element of each type.</summary>
        private void OpenEventFeedback()
        {
            Open("Surveys", "Keynote feedback");
            Assert.Contains("Event feedback", Screen.Text);
            // The test waits for the last question, number 9, so the whole form is shown before
            // any input.
            Do("tap Event feedback", "9. How likely are you to recommend us (0 to 10)?");
        }

        /// <summary>Answers all but the venue question (required).</summary>
        private void AnswerAllButTheVenue()
        {
            // The commands follow the form's order. "type date 2" fills the date of the
            // date-and-time element, which is why the DateTime answer below holds 06/12/2035.
            foreach (var command in new[]
                     {
                         "type 1. Your company Fjord Analytics", "type 2. What should we improve? More coffee", $"select {strings.Select} Day 2",
                         "toggle I would come again", "toggle Mobile", "toggle Data", "type Other Security",
                         "type date 2035-06-09", "type date 2 2035-06-12", "type time 18:00", "type slider 8"
                     })
                Screen.Send(command);
        }

        /// <summary>
        /// Both Single calls fail the test if Maria's response is missing or duplicated, or if the
        /// form has more than one element of that type.
        /// </summary>
        private MobileFormElements Answer(MobileFormElementType type) =>
            Server.Store.SurveyResponses.Single(r => r.SurveyId == 1001 && r.RegistrationId == MariaRegistrationId).Form.Single(f => f.ElementType == type);

        [Fact]
        public void SurveyWithEveryElementTypeIsSubmittedAndNoLongerOpen()
        {
            OpenEventFeedback();
            Assert.Contains("About the event", Screen.Text);
            AnswerAllButTheVenue();
            // Toggling Good answers the venue radio question, which is the one
            // AnswerAllButTheVenue skips.
            Screen.Send("toggle Good");
            // The test waits until the slider shows 8, so the last input has landed before the
            // submit.
            Screen.WaitFor("slider: [8]");

            Do($"tap {strings.Submit}", "(SurveyListPage)");
            WaitUntilGone("Event feedback");
            Assert.Contains("Keynote feedback", Screen.Text);
            Do("tap Submitted", "Event feedback");

            Assert.Equal("Fjord Analytics", Answer(MobileFormElementType.ShortText).MobileShortTextFormElement.Value);
            Assert.Equal("More coffee", Answer(MobileFormElementType.LongText).MobileLongTextFormElement.Value);
            Assert.Equal("Day 2", Answer(MobileFormElementType.DropDownList).MobileDropDownListFormElement.Value);
            Assert.Equal("Yes", Answer(MobileFormElementType.SingleCheckbox).MobileSingleCheckboxFormElement.Value);
            var tracks = Answer(MobileFormElementType.MultiSelectCheckbox).MobileMultiSelectCheckboxFormElement;
            // Mobile and Data were toggled, which are the second and third options, so the first
            // option stays false.
            Assert.Equal(new[] { false, true, true }, tracks.IsSelected);
            Assert.Equal("Security", tracks.OtherValue);
            Assert.Equal("Good", Answer(MobileFormElementType.RadioButton).MobileRadioButtonFormElement.Value);
            // The typed date 2035-06-09 is stored in month/day/year form as 06/09/2035.
            Assert.Equal("06/09/2035", Answer(MobileFormElementType.Date).MobileDateFormElement.Value);
            var left = Answer(MobileFormElementType.DateTime).MobileDateTimeFormElement;
            // The typed time 18:00 is stored in 12-hour parts: hour "6", minute "0" with no
            // leading zero, and "PM".
            Assert.Equal(("06/12/2035", "6", "0", "PM"), (left.Value, left.Hour, left.Minute, left.Meridiem));
            Assert.Equal("8", Answer(MobileFormElementType.Slider).MobileSliderFormElement.Value);
        }

        [Fact]
        public void RequiredQuestionLeftEmptyStopsTheSubmit()
        {
            OpenEventFeedback();
            AnswerAllButTheVenue();

            // Only the empty venue question gets the required-field marker, and the answered
            // question 1 does not.
            Do($"tap {strings.Submit}", $"6. How was the venue? * {strings.RequiredField}");
            Assert.DoesNotContain($"1. Your company * {strings.RequiredField}", Screen.Text);
            // The blocked submit stores no response at all for Maria.
            Assert.Empty(Server.Store.SurveyResponses.Where(r => r.RegistrationId == MariaRegistrationId));
        }
    }
}
