/*
 * Drives the guide app's attendee list and attendee pages through text screen commands, each
 * paired with the text the test waits for next. The tests check which registrations are listed and
 * search them, check that 120 seeded registrations all appear, and walk another attendee's page
 * before the signed-in user's own page.
 */
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using FentevikApi;
using Xunit;

namespace Fentevik.Tests.Guide.People
{
    /// <summary>The attendees of Fjord Developer Days: the list and an attendee's page.</summary>
    public class AttendeeTests : GuideAppTest
    {
        [Fact]
        public void AttendeeListShowsSharedProfilesAndIsSearched()
        {
            Open("Attendees", "7. Priya Raman | Principal engineer | Cloudwise");
            Assert.Contains("-- A --\n1. Ana Silva | Data engineer | Fjord Analytics", Screen.Text);
            Assert.Contains("5. Maria Lopez | Consultant | Lopez Consulting", Screen.Text);
            // Erik Hansen hides his profile; Olivia Dahl's registration type is left out of the list.
            Assert.DoesNotContain("Erik Hansen", Screen.Text);
            Assert.DoesNotContain("Olivia Dahl", Screen.Text);
            // The signed-in user's own profile status button shows above the list, and tapping it
            // at the end opens the profile settings page.
            Assert.Contains($"[ {strings.ProfileStatusVisible} ]", Screen.Text);

            Do("type Search ana s", "Search: [ana s]");
            // The matching row is already on screen before the search, so the wait is for the
            // other attendee to leave rather than for a match to appear.
            WaitUntil(() => !Screen.Text.Contains("Priya Raman"), "the search leaves only Ana Silva");
            Assert.Contains("1. Ana Silva", Screen.Text);

            Do($"tap {strings.ProfileStatusVisible}", Page(strings.ProfileSettings));
        }

        [Fact]
        public void AttendeeListLoadsMoreAttendeesAsItsEndShows()
        {
            InStore(s =>
            {
                // Registrations 3001 to 3120 get last names "001" to "120", and the zero padding
                // keeps their text order equal to their number order.
                s.Registrations.AddRange(Enumerable.Range(1, 120).Select(i => new Registration
                {
                    RegistrationId = 3000 + i, EventId = 105, FirstName = "Guest", LastName = i.ToString("000"),
                    Email = $"guest{i}@visitors.example", OptionIds = { 801 }
                }));
                // InStore is given a function here, so the lambda returns a value that is not
                // used.
                return 0;
            });

            // The row that was 7th is awaited as 127th, which is 7 plus the 120 added guests.
            Open("Attendees", "127. Priya Raman");

            Assert.Contains("4. Guest 001", Screen.Text);
            // Guest 001 at row 4 and Guest 120 at row 123 show that the 120 guests fill rows 4 to
            // 123.
            Assert.Contains("123. Guest 120", Screen.Text);
        }

        [Fact]
        public void AttendeePageOffersMessagesAndMeetingsButNotForOneself()
        {
            Open("Attendees", "7. Priya Raman");

            OpenLoaded("tap Ben Carter", Page("Ben Carter"));
            Assert.Contains("Operations manager\nHarbourline Shipping", Screen.Text);
            // Ben's full conference pass takes him to the sessions that need no workshop ticket.
            Screen.WaitFor("2. Building resilient cloud services | 10:30 AM - 11:30 AM");
            Assert.Contains("1. Opening keynote: the next ten years of developer tools | 9:00 AM - 10:00 AM", Screen.Text);
            Assert.DoesNotContain("Hands-on: Kubernetes from zero", Screen.Text);
            OpenLoaded("tap Building resilient cloud services", "Sun, Jun 10 10:30 AM - 11:30 AM");
            Do("back", "[ New Meeting ]");
            Do($"tap {strings.Message}", "Great, I will save you a seat.");
            Do("back", "[ New Meeting ]");
            // The new meeting form lists the opened attendee as its second participant, with a
            // Remove action.
            Do("tap New Meeting", "2. Ben Carter | Harbourline Shipping | Remove");
            Do("back", "[ New Meeting ]");
            Do("back", "7. Priya Raman");

            OpenLoaded("tap Maria Lopez", Page("Maria Lopez"));
            // The signed-in user's own page offers neither a message nor a new meeting.
            Assert.DoesNotContain($"[ {strings.Message} ]", Screen.Text);
            Assert.DoesNotContain("[ New Meeting ]", Screen.Text);
        }
    }
}
