/*
 * Wraps an API lead model for binding. Identity and registration data are copied once into
 * read-only properties. Rating and Notes can change and raise PropertyChanged, so a bound view
 * refreshes. Null notes and null registration fields from the model become empty values, so
 * bindings never receive null.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Dalladex.Fentevik.Api.Models.LeadRetrieval;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Models
{
    /// <summary>
    /// A lead as the details page edits it: rating and notes change, the rest is shown.
    /// </summary>
    public class LeadDetails : INotifyPropertyChanged
    {
        private string _notes;
        private int _rating;

        public LeadDetails(LeadDetailsModel leadDetailsModel)
        {
            LeadId = leadDetailsModel.LeadId;
            RegistrationId = leadDetailsModel.RegistrationId;
            FirstName = leadDetailsModel.FirstName;
            LastName = leadDetailsModel.LastName;
            // The backing fields are set directly here, so building the object raises no change
            // events.
            _rating = leadDetailsModel.Rating;
            _notes = leadDetailsModel.Notes ?? string.Empty;
            RegistrationFields = leadDetailsModel.RegistrationFields ?? new Dictionary<string, string>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int LeadId { get; }

        public int RegistrationId { get; }

        public string FirstName { get; }

        public string LastName { get; }

        /// <summary>
        /// Trim removes the space left when one name part is empty or null: FirstName "Ana" with
        /// LastName null gives "Ana".
        /// </summary>
        public string FullName => $"{FirstName} {LastName}".Trim();

        public IEnumerable<KeyValuePair<string, string>> RegistrationFields { get; }

        public int Rating
        {
            get => _rating;
            set
            {
                // The event is raised on every set, even when the value is the same.
                _rating = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Never null: a cleared note becomes empty.
        /// </summary>
        public string Notes
        {
            get => _notes;
            set
            {
                _notes = value ?? string.Empty;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so Rating's setter reports
        /// "Rating".
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
