/*
 * Builds the list of registration options a notification can go to and tracks which ones are
 * ticked. GetData fetches the options off the UI thread, ticks those whose id is in the list given
 * to the constructor, stores them in RegistrationOptionList and then rebuilds
 * FilteredRegistrationOptionList through ApplyFilter; each later change to FilterText rebuilds the
 * filtered list from the full one. Both lists hold the same option objects, so ticking an option
 * in the filtered view ticks it in the full list too. The commands leave the work to the page by
 * raising OnApply, OnClear and NeedToClose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notifications
{
    /// <summary>
    /// Lists the event's registration options so the organiser can choose who a notification goes
    /// to. The options chosen before the popup opened start selected.
    /// </summary>
    public class RegistrationOptionsPopupViewModel : BaseViewModel
    {
        /// <summary>
        /// Only the ids of these options are read, in GetData, so they can be separate objects from
        /// the fetched ones and still match.
        /// </summary>
        private readonly List<RegistrationOptionViewModel> _selectedRegistrationOptions;
        /// <summary>
        /// Both lists start empty, so ClearCommand and ApplyFilter work on an empty list before
        /// GetData has run.
        /// </summary>
        private ObservableCollection<RegistrationOptionViewModel> _registrationOptionList = new ObservableCollection<RegistrationOptionViewModel>();
        private ObservableCollection<RegistrationOptionViewModel> _filteredRegistrationOptionList = new ObservableCollection<RegistrationOptionViewModel>();
        private string _filterText;

        /// <summary>
        /// Raised by both CloseCommand and ApplyCommand; each event is invoked with ?., so with no
        /// handler attached nothing happens.
        /// </summary>
        public event Action NeedToClose;
        public event Action OnClear;
        public event Action OnApply;

        public ObservableCollection<RegistrationOptionViewModel> RegistrationOptionList
        {
            get => _registrationOptionList;
            set => SetProperty(ref _registrationOptionList, value);
        }

        public ObservableCollection<RegistrationOptionViewModel> FilteredRegistrationOptionList
        {
            get => _filteredRegistrationOptionList;
            set => SetProperty(ref _filteredRegistrationOptionList, value);
        }

        public string FilterText
        {
            get => _filterText;
            set
            {
                // Re-filtering runs only when SetProperty reports a change, so setting the same
                // text again does not rebuild the list.
                if (SetProperty(ref _filterText, value))
                {
                    ApplyFilter();
                }
            }
        }

        public Command ApplyCommand { get; }
        public Command ClearCommand { get; }
        public Command CloseCommand { get; }

        public RegistrationOptionsPopupViewModel() : this(new List<RegistrationOptionViewModel>())
        {
        }

        public RegistrationOptionsPopupViewModel(List<RegistrationOptionViewModel> selectedRegistrationOptions)
        {
            // A null list becomes empty, so the Select in GetData has something to read and no
            // option starts ticked.
            _selectedRegistrationOptions = selectedRegistrationOptions ?? new List<RegistrationOptionViewModel>();

            // Apply hands the selection back before closing, so the caller has it when the popup
            // is gone.
            ApplyCommand = new Command(() =>
            {
                OnApply?.Invoke();
                NeedToClose?.Invoke();
            });
            ClearCommand = new Command(() =>
            {
                // Unticks the full list, not the filtered one, so options hidden by the current
                // filter are cleared too.
                foreach (var registrationOption in RegistrationOptionList)
                {
                    registrationOption.IsSelected = false;
                }
                // Raised after every option is unticked; the popup stays open.
                OnClear?.Invoke();
            });
            CloseCommand = new Command(() => NeedToClose?.Invoke());
        }

        /// <summary>
        /// Fetches the options on a worker thread; a failed fetch leaves the list empty and shows
        /// the error.
        /// </summary>
        public async Task GetData()
        {
            try
            {
                // Cleared in the finally block, so a thrown exception does not leave the page
                // busy.
                IsBusy = true;
                ResultCodes? dataFetchResultCode = null;
                ObservableCollection<RegistrationOptionViewModel> registrationOptions = null;

                // The call and the conversion run on a worker; the results come out through the
                // two captured locals, which are read only after the await.
                await Task.Run(() =>
                {
                    var apiResult = GuideApiClient.GetEventRegistrationOptions();
                    if (apiResult == null)
                    {
                        // A missing answer is treated as a general error.
                        dataFetchResultCode = ResultCodes.GeneralError;
                        return;
                    }

                    dataFetchResultCode = apiResult.ResultCode;
                    if (dataFetchResultCode != ResultCodes.Success) return;

                    registrationOptions = ConvertModelHelper.ConvertApiRegistrationOptionListToViewModels(apiResult.Data);
                });

                // The error is shown but the method goes on, so a failed fetch ends with an empty
                // list and IsLoaded still set.
                if (dataFetchResultCode != ResultCodes.Success)
                {
                    GeneralErrorApiResultHandle(dataFetchResultCode);
                }

                registrationOptions = registrationOptions ?? new ObservableCollection<RegistrationOptionViewModel>();
                // With selected ids 3 and 7 and fetched options 1 to 5, only option 3 starts
                // ticked; id 7 matches nothing.
                var selectedIds = _selectedRegistrationOptions.Select(r => r.RegistrationOptionId).ToList();
                foreach (var registrationOption in registrationOptions)
                {
                    registrationOption.IsSelected = selectedIds.Contains(registrationOption.RegistrationOptionId);
                }

                // The full list is assigned first because ApplyFilter reads
                // RegistrationOptionList.
                RegistrationOptionList = registrationOptions;
                ApplyFilter();
                IsLoaded = true;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Case-insensitive match on the option or its group title; empty text shows every option.
        /// </summary>
        private void ApplyFilter()
        {
            try
            {
                // Whitespace-only text counts as empty; null titles become empty strings, which
                // never contain non-blank text. With "vip", an option titled "VIP Pass" or in a
                // group "Vip guests" matches.
                var filtered = string.IsNullOrWhiteSpace(FilterText)
                    ? RegistrationOptionList
                    : RegistrationOptionList.Where(r => (r.Title ?? string.Empty).IndexOf(FilterText, StringComparison.CurrentCultureIgnoreCase) >= 0
                                                        || (r.RegistrationOptionGroupTitle ?? string.Empty).IndexOf(FilterText, StringComparison.CurrentCultureIgnoreCase) >= 0);

                // A new collection is assigned rather than the old one edited, so the view sees a
                // single property change.
                FilteredRegistrationOptionList = new ObservableCollection<RegistrationOptionViewModel>(filtered);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
