/*
 * Checks Maria's notes at the current Developer Days through the screen and against the store.
 * Notes are read from the summary, the Agenda, Exhibitors and Speakers lists, and a speaker's own
 * page; they are added, edited and deleted, then mailed as a workbook. The store checks use
 * MariasNotes, while RowOf turns a note's text into its row number where the order is not fixed.
 * The last tests check that an empty note is refused and that notes need a registration.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using FentevikApi;
using Xunit;

namespace Fentevik.Tests.Guide.Notes
{
    /// <summary>
    /// The private notes that Maria keeps at Fjord Developer Days (the seed gives her one on the opening
    /// keynote, one on Priya Raman, one on Cloudwise): the summary, the session, speaker and exhibitor
    /// notes, their export by mail; then the rules they rest on.
    /// </summary>
    public class NotesTests : GuideAppTest
    {
        /// <summary>Logs in as Maria, opens the event and its notes summary.</summary>
        private void OpenNotesSummary() => Open(strings.Notes, "Speakers | 1");

        /// <summary>The number of the list row that starts with the text.</summary>
        private int RowOf(string text) => int.Parse(Regex.Match(Screen.Text, $@"(\d+)\. {Regex.Escape(text)}").Groups[1].Value);

        /// <summary>
        /// Filters the store's notes by Maria's user id and a kind. Tests keep a returned Note and
        /// check it again after an edit, so they rely on it being the store's own object.
        /// </summary>
        private List<Note> MariasNotes(string kind) =>
            InStore(s => s.Notes.Where(n => n.UserId == MariaUserId && n.Kind == kind).ToList());

        [Fact]
        public void SummaryCountsTheNotesOfEachKindAndOpensTheirList()
        {
            OpenNotesSummary();
            Assert.Contains(Page(strings.Notes), Screen.Text);
            // One seeded note of each kind gives a count of one per row.
            Assert.Contains("1. Agenda | 1", Screen.Text);
            Assert.Contains("2. Exhibitors | 1", Screen.Text);
            Assert.Contains("3. Speakers | 1", Screen.Text);
            Assert.Contains("[ Export Notes ]", Screen.Text);

            Do("tap Speakers", "-- Priya Raman --");
            Assert.Contains(Page("Speakers"), Screen.Text);
            Assert.Contains("1. Follow up on her slides about build caches.", Screen.Text);
        }

        [Fact]
        public void SessionNoteIsAddedEditedAndDeleted()
        {
            OpenNotesSummary();
            // The Agenda list groups notes under session titles; the seeded note is on the opening
            // keynote.
            Do("tap Agenda", "-- Opening keynote: the next ten years of developer tools --");

            Do($"tap {strings.AddNote}", Page(strings.AddNote));
            Screen.Send($"select {strings.Select} Building resilient cloud services");
            Screen.Send($"type {strings.Note} Ask how they test failover.");
            Do($"tap {strings.Submit}", "-- Building resilient cloud services --");
            // Single with a predicate fails unless exactly one session note points at session 502.
            var note = Assert.Single(MariasNotes("Session"), n => n.TargetId == 502);
            Assert.Equal("Ask how they test failover.", note.Text);

            // The groups go by session title, so the new note is row 1; tapping it opens it to edit.
            Do("pick 1", $"{strings.Select}: <Building resilient cloud services>");
            Assert.Contains(Page(strings.UpdateNote), Screen.Text);
            Assert.Contains("Note: [Ask how they test failover.]", Screen.Text);
            Screen.Send($"select {strings.Select} Mobile apps that work offline");
            Screen.Send($"type {strings.Note} Ask how they test failover and offline sync.");
            Do($"tap {strings.Submit}", "-- Mobile apps that work offline --");
            Assert.Contains("1. Ask how they test failover and offline sync.", Screen.Text);
            Assert.DoesNotContain("Building resilient cloud services", Screen.Text);
            // The same Note object now points at session 504 with the new text, so editing changed
            // the note rather than adding one.
            Assert.Equal((504, "Ask how they test failover and offline sync."), (note.TargetId, note.Text));

            // Tapping the delete icon on row 1 asks for confirmation before anything is removed.
            Do("pick 1 ic_delete.png", strings.DeleteNoteMessage);
            Do($"answer {strings.Delete}", "1. Ask about the roadmap for the command line tools.");
            Assert.DoesNotContain("offline sync", Screen.Text);
            // Only the seeded keynote note (session 501) is left.
            Assert.Equal(new[] { 501 }, MariasNotes("Session").Select(n => n.TargetId));
        }

        [Fact]
        public void SpeakerNoteIsAddedEditedAndDeletedFromTheSpeakersPage()
        {
            Open("Speakers", "Priya Raman");
            Do("tap Priya Raman", "Priya has built developer tools");
            Do($"tap {strings.Notes}", Page(string.Format(strings.NotesFor, "Priya Raman")));
            Screen.WaitFor("1. Follow up on her slides about build caches.");

            // The speaker comes chosen.
            Do($"tap {strings.AddNote}", $"{strings.Select}: <Priya Raman>");
            Screen.Send($"type {strings.Note} Ask for the build cache benchmarks.");
            // The new note's row number is not fixed, so the wait matches its text followed by the
            // row separator.
            Do($"tap {strings.Submit}", ". Ask for the build cache benchmarks. |");
            var note = Assert.Single(MariasNotes("Speaker"), n => n.Text == "Ask for the build cache benchmarks.");
            // 601 is the speaker the page was opened from.
            Assert.Equal(601, note.TargetId);

            // Both notes are in Priya's group, the newest first.
            Do($"pick {RowOf("Ask for the build cache benchmarks.")}", $"{strings.Select}: <Priya Raman>");
            Screen.Send($"type {strings.Note} Ask for the benchmarks and the slides.");
            Do($"tap {strings.Submit}", ". Ask for the benchmarks and the slides. |");
            // The kept Note object shows the new text, so the edit updated the stored note.
            Assert.Equal("Ask for the benchmarks and the slides.", note.Text);

            Do($"pick {RowOf("Ask for the benchmarks and the slides.")} ic_delete.png", strings.DeleteNoteMessage);
            Do($"answer {strings.Delete}", "1. Follow up on her slides about build caches.");
            Assert.Equal(new[] { "Follow up on her slides about build caches." }, MariasNotes("Speaker").Select(n => n.Text));
        }

        [Fact]
        public void ExhibitorNoteIsAddedEditedAndDeleted()
        {
            OpenNotesSummary();
            Do("tap Exhibitors", "-- Cloudwise --");

            Do($"tap {strings.AddNote}", Page(strings.AddNote));
            // Opened from the summary, no exhibitor is chosen; the picker shows its placeholder.
            Assert.Contains($"{strings.Select}: <{strings.Select}>", Screen.Text);
            Screen.Send($"select {strings.Select} Contoso Labs");
            Screen.Send($"type {strings.Note} Contoso demo at 3pm.");
            // Cloudwise's seeded note comes first, so Contoso Labs' new note is row 2.
            Do($"tap {strings.Submit}", "2. Contoso demo at 3pm.");
            Assert.Contains("-- Contoso Labs --", Screen.Text);
            var note = Assert.Single(MariasNotes("Exhibitor"), n => n.TargetId == 207);

            Do("pick 2", $"{strings.Select}: <Contoso Labs>");
            Assert.Contains("Note: [Contoso demo at 3pm.]", Screen.Text);
            Screen.Send($"type {strings.Note} Contoso demo moved to 4pm.");
            Do($"tap {strings.Submit}", "2. Contoso demo moved to 4pm.");
            Assert.Equal("Contoso demo moved to 4pm.", note.Text);

            // Deleting Cloudwise's note leaves Contoso's alone, now row 1.
            Do("pick 1 ic_delete.png", strings.DeleteNoteMessage);
            Do($"answer {strings.Delete}", "1. Contoso demo moved to 4pm.");
            Assert.DoesNotContain("Cloudwise", Screen.Text);
            // Only the new note for exhibitor 207 remains.
            Assert.Equal(new[] { 207 }, MariasNotes("Exhibitor").Select(n => n.TargetId));
        }

        [Fact]
        public void NotesAreMailedAsTheChosenFileType()
        {
            OpenNotesSummary();
            Do("tap Export Notes", "File type: <Csv>");
            // The form shows how many notes will be exported: three, one of each kind.
            Assert.Contains($"3\n{strings.Notes}", Screen.Text);

            Screen.Send("type Email maria.work@attendee");
            // An address with no domain suffix brings up the missing-email alert, and OK returns
            // to the form as it was.
            Do($"tap {strings.Send}", strings.EmailMissingMessage);
            Do($"answer {strings.Ok}", "File type: <Csv>");
            Screen.Send("type Email maria.work@attendee.example");
            Screen.Send("select File type Excel");
            Do($"tap {strings.Send}", "[ Export Notes ]");

            // The first mail in a fresh outbox is numbered 0001, and its attachment carries the
            // same number.
            var mail = File.ReadAllText(Path.Combine(Server.OutboxDir, "0001-mail.txt"));
            Assert.Contains("To: maria.work@attendee.example", mail);
            Assert.Contains("Attachment: 0001-notes.xlsx", mail);
            using var workbook = ZipFile.OpenRead(Path.Combine(Server.OutboxDir, "0001-notes.xlsx"));
            // An xlsx file is a zip archive; the worksheet entry is read as text so each seeded
            // note's text can be found in it.
            using var sheet = new StreamReader(workbook.Entries.Single(e => e.FullName.Contains("worksheets/")).Open());
            var cells = sheet.ReadToEnd();
            Assert.Contains("Ask about the roadmap for the command line tools.", cells);
            Assert.Contains("Follow up on her slides about build caches.", cells);
            Assert.Contains("Ask for the Nordic region pricing.", cells);
        }

        [Fact]
        public void EmptyNoteIsNotSaved()
        {
            OpenNotesSummary();
            Do("tap Agenda", "-- Opening keynote: the next ten years of developer tools --");
            Do($"tap {strings.AddNote}", Page(strings.AddNote));
            Screen.Send($"select {strings.Select} Building resilient cloud services");

            // Submitting with no text raises an alert titled Note, and nothing new is stored.
            Do($"tap {strings.Submit}", strings.NoteCannotBeNullMessage);
            Assert.Contains($"--- alert: {strings.Note} ---", Screen.Text);
            Do($"answer {strings.Ok}", Page(strings.AddNote));
            Assert.Single(MariasNotes("Session"));
        }

        [Fact]
        public void NotesNeedARegistrationForTheEvent()
        {
            // Lena has an account but is not registered for Fjord Developer Days: she finds it by search.
            LogIn(Lena, LenaPassword, Page(strings.MyEvents));
            SearchEvents("Fjord");
            OpenDashboard();

            // The Notes page opens but shows only the message, with no summary rows and no export.
            Do($"tap {strings.Notes}", strings.RegistrationRequiredToAccessNotesMessage);
            Assert.Contains(Page(strings.Notes), Screen.Text);
            Assert.DoesNotContain("Agenda |", Screen.Text);
            Assert.DoesNotContain("Export Notes", Screen.Text);
        }
    }
}
