/*
 * Drives the lead retrieval app through screen commands and then checks the screen text, the
 * server store or the mail outbox. Two private helpers chain the navigation: the event opens the
 * lead list, and the list opens the details page for lead 401. Each Do pairs a screen action with
 * the text expected after it.
 */
using System.Linq;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.LeadRetrieval
{
    /// <summary>
    /// The captured leads of the Nordic Retail Summit (event 102), which starts with one: Eva Novak,
    /// lead 401, rated 4.
    /// </summary>
    public class LeadTests : LeadAppTest
    {
        private void OpenLeadList()
        {
            OpenEvent(RetailSummit);
            // The tapped text is the lead count formatted for one, so this step only matches while
            // the event holds its single seeded lead.
            Do($"tap {string.Format(strings.LeadsCountsText, 1)}", Page(strings.LeadList));
        }

        private void OpenEvasDetails()
        {
            OpenLeadList();
            Do("tap Eva Novak", Page(strings.LeadDetails));
        }

        [Fact]
        public void LeadListShowsTheCapturedLeadsAndFilters()
        {
            OpenLeadList();
            Assert.Contains("Eva Novak | eva.novak@baltic.example", Screen.Text);

            // The filter text matches nothing in the only lead, so the list should hide it.
            Screen.Send($"type {strings.FilterLeadsPlaceholderText} kim");

            Assert.DoesNotContain("Eva Novak", Screen.Text);
        }

        [Fact]
        public void RatingAndNotesAreSaved()
        {
            OpenEvasDetails();
            Assert.Contains("Baltic Grocers", Screen.Text);
            Assert.Contains($"{strings.Rating}: <4>", Screen.Text);

            Screen.Send($"select {strings.Rating} 2");
            Screen.Send($"type {strings.Notes} Call after the summit");
            Do($"tap {strings.Save}", strings.RecordSaved);
            // The store is read only after the list page returns following the save message.
            Screen.WaitFor(Page(strings.LeadList));

            var lead = Server.Store.Leads.Single(l => l.LeadId == 401);
            Assert.Equal(2, lead.Rating);
            Assert.Equal("Call after the summit", lead.Notes);
        }

        [Fact]
        public void DeletedLeadIsGone()
        {
            OpenEvasDetails();

            Do($"tap {strings.DeleteLeadTitle}", strings.DeleteLeadMessage);
            Do($"answer {strings.Delete}", strings.LeadDeleted);
            // The count text formatted for zero shows the list is now empty.
            Screen.WaitFor(string.Format(strings.LeadsCountsText, 0));

            Assert.DoesNotContain(Server.Store.Leads, l => l.LeadId == 401);
        }

        [Fact]
        public void LeadsAreMailedAsCsvAndAsExcel()
        {
            // The first export keeps the preselected file type, which the .csv check below
            // expects; the second export selects Excel.
            OpenLeadList();
            Do($"tap {strings.Export}", strings.ExportLeadsDescription);
            Screen.Send($"type {strings.Email} boss@northwind.example");
            Do($"tap {strings.SendEmail}", Page(strings.LeadList));
            Do($"tap {strings.Export}", strings.ExportLeadsDescription);
            Screen.Send($"type {strings.Email} boss@northwind.example");
            Screen.Send($"select {strings.FileType} Excel");
            Do($"tap {strings.SendEmail}", Page(strings.LeadList));

            // The row lists first name, last name, email, the seeded rating 4 and the notes.
            Assert.Contains("Eva,Novak,eva.novak@baltic.example,4,Wants a demo in October.", Outbox("*-leads.csv").Single());
            Assert.Single(Outbox("*-leads.xlsx"));
            Assert.All(Outbox("*-mail.txt"), mail => Assert.Contains("To: boss@northwind.example", mail));
        }

        [Fact]
        public void ExportWithNoEmailSendsNothing()
        {
            OpenLeadList();
            Do($"tap {strings.Export}", strings.ExportLeadsDescription);

            Do($"tap {strings.SendEmail}", $"--- alert: {strings.EmailMissingTitle} ---");

            // The pattern "*" matches any outbox file, so the alert must come with no file written
            // at all.
            Assert.Empty(Outbox("*"));
        }
    }
}
