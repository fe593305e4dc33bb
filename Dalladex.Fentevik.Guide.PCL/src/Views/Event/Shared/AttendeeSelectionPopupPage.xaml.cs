/*
 * Shows a popup list of attendees and hands the one the user picks back through a callback set by
 * the caller. The constructor creates a view model, binds it and subscribes to its error event.
 * The first appearance loads the data. Tapping an attendee reports it and closes the popup, while
 * the close button only closes it. Every handler logs its exceptions instead of letting them
 * escape.
 */
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.AttendeeList;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Shared;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendeeSelectionPopupPage : PopupPage
    {
        /// <summary>
        /// Signature of the callback that a caller assigns to OnAttendeeSelected; it receives the
        /// tapped list item.
        /// </summary>
        public delegate void OnAttendeeSelectedDelegate(AttendeeListItemViewModel attendeeEmail);

        private readonly AttendeeSelectionPopupViewModel _attendeeSelectionPopupViewModel;


        public AttendeeSelectionPopupPage()
        {
            try
            {
                InitializeComponent();

                _attendeeSelectionPopupViewModel = new AttendeeSelectionPopupViewModel();
                // The subscription is made before the page appears, so errors raised by the first
                // GetData call already reach the alert handler.
                _attendeeSelectionPopupViewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _attendeeSelectionPopupViewModel;

            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Optional; when it is unset, a tap still closes the popup, but no caller learns which
        /// attendee was chosen.
        /// </summary>
        public OnAttendeeSelectedDelegate OnAttendeeSelected { get; set; }

        private void OnShowErrorMessage(object sender, AlertEventArgs e)
        {
            // The alert goes through the main thread, so the handler works whichever thread raises
            // the event.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // NOTE: can not show toast inside modal page (atleast in iOS and UWP)
                    base.DisplayAlert(e.Title, e.Message, strings.Ok);
                }
                catch (Exception exception)
                {
                    exception.LogException();
                }
            });
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // IsLoaded prevents a reload when the popup appears again, so the list fetched the
                // first time is kept.
                if (!_attendeeSelectionPopupViewModel.IsLoaded)
                {
                    await _attendeeSelectionPopupViewModel.GetData();
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }        
        
        private async void OnItemTapped(object sender, System.EventArgs eventArgs)
        {

            try
            {
                // Only taps whose parameter is an attendee item count; any other tap leaves the
                // popup open.
                if ((eventArgs as TappedEventArgs)?.Parameter is AttendeeListItemViewModel attendee)
                {
                    // The callback runs before the popup is popped, so the caller receives the
                    // choice even if closing throws.
                    OnAttendeeSelected?.Invoke(attendee);
                    await Navigation.PopPopupAsync();
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private async void OnCloseButtonTapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopPopupAsync();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
    }
}
