/*
 * Summary and detail records for speakers, exhibitors and sponsors. Summaries feed lists and, for
 * speakers and exhibitors, carry visibility and favourite flags. Details add contact, social and
 * media fields, where Email is paired with a ShowEmailInProfile flag. Speaker details list their
 * sessions through EventSessionSummaryModel, and exhibitor details list documents through
 * DocumentModel.
 */
using System.Collections.Generic;

namespace Dalladex.Fentevik.Api.Models.Guide
{
    public class EventSpeakerSummaryModel
    {
        public int EventSpeakerId { get; set; }
        public int EventId { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string Organization { get; set; }
        public string PhotoUri { get; set; }
        /// <summary>
        /// A double on the summary but an int on the detail record, so a value such as 4.5 fits
        /// only here.
        /// </summary>
        public double Rating { get; set; }
        public bool IsFavorite { get; set; }
        public bool IsVisible { get; set; }
    }

    public class EventSpeakerDetailModel
    {
        public int EventSpeakerId { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string Organization { get; set; }
        public string LongDescription { get; set; }
        public string Website { get; set; }
        /// <summary>
        /// Named FacebookUsername here but FacebookHandle on exhibitors and sponsors, so the two
        /// kinds use different field names.
        /// </summary>
        public string FacebookUsername { get; set; }
        public string TwitterHandle { get; set; }
        public string LinkedInProfile { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Pairs with Email; the model carries the address whatever the flag says.
        /// </summary>
        public bool ShowEmailInProfile { get; set; }
        public string PhotoUri { get; set; }
        public string VideoUri { get; set; }
        public List<EventSessionSummaryModel> SessionList { get; set; }
        public int Rating { get; set; }
        public bool IsFavorite { get; set; }
    }

    public class EventExhibitorSummaryModel
    {
        public int ExhibitorId { get; set; }
        public int EventId { get; set; }
        public string ExhibitorName { get; set; }
        public string Description { get; set; }
        public string LogoUri { get; set; }
        /// <summary>
        /// A string, so booth labels that contain letters, such as "A12", fit.
        /// </summary>
        public string BoothNumber { get; set; }
        public bool IsVisible { get; set; }
        public bool IsFavorite { get; set; }
        public int Rating { get; set; }
    }

    public class EventExhibitorDetailModel
    {
        public int ExhibitorId { get; set; }
        public string ExhibitorName { get; set; }
        public string Phone { get; set; }
        public string Description { get; set; }
        public string LongDescription { get; set; }
        public string Email { get; set; }
        public bool ShowEmailInProfile { get; set; }
        public string LogoUri { get; set; }
        public string VideoUri { get; set; }
        public string Website { get; set; }
        public string FacebookHandle { get; set; }
        public string TwitterHandle { get; set; }
        public string BoothNumber { get; set; }
        public List<DocumentModel> ExhibitorDocuments { get; set; }
        public int Rating { get; set; }
        public bool IsFavorite { get; set; }
        public bool IsVisible { get; set; }
    }

    /// <summary>
    /// Unlike speakers and exhibitors, sponsors carry no IsVisible, IsFavorite or Rating field.
    /// </summary>
    public class EventSponsorSummaryModel
    {
        public int SponsorId { get; set; }
        public int EventId { get; set; }
        public string Name { get; set; }
        public string LogoUri { get; set; }
        public string ShortDescription { get; set; }
    }

    public class EventSponsorDetailModel
    {
        public int SponsorId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The sponsor's level as caption text only; no level number or order is part of this
        /// model.
        /// </summary>
        public string SponsorshipLevelCaption { get; set; }
        public string Description { get; set; }
        public string LongDescription { get; set; }
        public string Email { get; set; }
        public bool ShowEmailInProfile { get; set; }
        public string LogoUri { get; set; }
        public string Website { get; set; }
        public string VideoUri { get; set; }
        public string FacebookHandle { get; set; }
        public string TwitterHandle { get; set; }
    }
}
