/*
 * Describes one navigation menu entry: the text shown, an icon value, the destination it leads to
 * and a count of alerts, with the set of possible destinations as a nested enum.
 */
namespace Dalladex.Fentevik.Guide.PCL.Models
{
    public class MenuItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public MenuItem.Destinations Destination { get; set; }
        public int AlertCount { get; set; }

        /// <summary>
        /// Every member has an explicit number, so a new destination inserted between others would
        /// change the numbers of existing ones unless it gets a fresh value at the end.
        /// </summary>
        public enum Destinations
        {
            Agenda = 0,
            Speakers = 1,
            Exhibitors = 2,
            Sponsors = 3,
            Polls = 4,
            Attendees = 5,
            Surveys = 6,
            EventInfo = 7,
            EventFloorPlan = 8,
            GamesAndPrizes = 9,
            MyRegistration = 10,
            EventMessages = 11,
            EventNotifications = 12,
            SearchEvents = 13,
            Profile = 14,
            MyEvents = 15,
            ReloadEvent = 16,
            SignIn = 17,
            SignOut = 18,
            Settings = 19,
            EventMeetings = 20,
            AllNotes = 21,
            SessionNotes = 22,
            SpeakerNotes = 23,
            ExhibitorNotes = 24,
            Photos = 25,
            MoreInfo = 26
        }
    }
}
