/*
 * Holds the notes an attendee keeps on sessions, speakers and exhibitors. Each target has its own
 * class, but all three share one shape: note id, target id and name, the text and an optional
 * AddedOn time. NotesSummaryModel counts the notes of each kind.
 */
using System;

namespace Dalladex.Fentevik.Api.Models.Guide
{
    /// <summary>
    /// A saved note as the api returns it; requests name the text Note, answers Notes.
    /// </summary>
    public class SessionNote
    {
        public int SessionNoteId { get; set; }
        public int SessionId { get; set; }
        public string SessionName { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// Nullable, so a note may arrive without a time.
        /// </summary>
        public DateTime? AddedOn { get; set; }
    }

    public class SpeakerNote
    {
        public int SpeakerNoteId { get; set; }
        public int SpeakerId { get; set; }
        public string SpeakerName { get; set; }
        public string Notes { get; set; }
        public DateTime? AddedOn { get; set; }
    }

    public class ExhibitorNote
    {
        public int ExhibitorNoteId { get; set; }
        public int ExhibitorId { get; set; }
        public string ExhibitorName { get; set; }
        public string Notes { get; set; }
        public DateTime? AddedOn { get; set; }
    }

    public class NotesSummaryModel
    {
        public int SessionNotesCount { get; set; }
        public int SpeakerNotesCount { get; set; }
        public int ExhibitorNotesCount { get; set; }
    }
}
