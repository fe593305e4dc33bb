/*
 * Shows the selected event's details on an event information page, reading them on each access
 * from the shared SelectedEventHelper instance instead of holding its own copy. The constructor
 * sends the user to the root page when no event is loaded. GetData must then be called to announce
 * EventDetail and build the link commands on the main thread. The website and email commands are
 * created only when the event supplies those values. The maps command is always created and opens
 * a maps URI for the current platform, built from the event's location summary.
 */
using System;
using System.Net;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.EventInfo
{
    public class EventInfoViewModel : BaseViewModel
    {
        #region Public Properties
        
        /// <summary>
        /// Has no setter, so bindings learn of a new value only when GetData raises a change for it
        /// by name.
        /// </summary>
        public EventInfoModel EventDetail
        {
            get => SelectedEventHelper.Instance.EventInfo;
        }

        public string EventDateAndTime
        {
            // The null-conditional reads pass nulls to the formatter when no event is loaded, so
            // this getter does not throw on a null EventDetail.
            get => StringHelper.GetEventDateTimeString(EventDetail?.EventStartDateInUtc, EventDetail?.EventEndDateInUtc, EventDetail?.EventTimeZone, false, includeTimeZone:true);
        }
        
        private Command _websiteHyperlinkCommand;
        public Command WebsiteHyperlinkCommand
        {
            get => _websiteHyperlinkCommand;
            set
            {
                _websiteHyperlinkCommand = value;
                RaisePropertyChange(nameof(WebsiteHyperlinkCommand));
            }
        }
        
        private Command _openMapsOnDeviceCommand;
        public Command OpenMapsOnDeviceCommand
        {
            get => _openMapsOnDeviceCommand;
            set
            {
                _openMapsOnDeviceCommand = value;
                RaisePropertyChange(nameof(OpenMapsOnDeviceCommand));
            }
        }

        private Command _emailLinkCommand;
        public Command EmailLinkCommand
        {
            get => _emailLinkCommand;
            set
            {
                _emailLinkCommand = value;
                RaisePropertyChange(nameof(EmailLinkCommand));
            }
        }
        
        #endregion Public Properties
        
        #region Constructors
        public EventInfoViewModel()
        {
            // return if no event loaded.
            if (!SelectedEventHelper.Instance.IsLoaded())
            {
                NavigationService.GoToRootPage();
            }
        }
        #endregion
        
        #region Get Data
        /// <summary>
        /// Runs all of the setup on the main thread. When EventDetail is null it navigates to the
        /// root page and returns from the lambda, yet the finally block still marks the view model
        /// loaded and not busy.
        /// </summary>
        public async void GetData()
        {
            try
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    IsBusy = true;

                    if (EventDetail == null)
                    {
                        NavigationService.GoToRootPage();
                        return;
                    }

                    RaisePropertyChange(nameof(EventDetail));
                    
                    // Set preset commands
                    if (!string.IsNullOrEmpty(EventDetail.EventWebsite))
                    {
                        // Not assigned when the event has no website, so the command stays null on
                        // a first load or keeps whatever an earlier call built.
                        WebsiteHyperlinkCommand = ThirdPartyLinkHelper.GetWebsiteLinkCommand(EventDetail.EventWebsite);
                    }
                    
                    OpenMapsOnDeviceCommand = new Command(ExecuteOpenMapsOnDeviceCommand);
                    
                    if (!string.IsNullOrEmpty(EventDetail.ContactEmail))
                    {
                        EmailLinkCommand = ThirdPartyLinkHelper.GetEmailLinkCommand(EventDetail.ContactEmail);
                    }
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                IsLoaded = true;
                IsBusy = false;
            }
        }
        #endregion
        
        private void ExecuteOpenMapsOnDeviceCommand()
        {
            try
            {
                string location = EventDetail.LocationSummary;
                
                // iOS and Android use WebUtility.UrlEncode, which turns a space into '+', so a
                // location of "Hall A" becomes "q=Hall+A". The UWP branch uses
                // Uri.EscapeDataString, which gives "where=Hall%20A". Any other platform matches
                // no case, and nothing is opened.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        Launcher.OpenAsync(new Uri("http://maps.apple.com/?q=" + WebUtility.UrlEncode(location)));
                        break;
                    case Device.Android:
                        Launcher.OpenAsync(new Uri("geo:0,0?q=" + WebUtility.UrlEncode(location)));
                        break;
                    case Device.UWP:
                        Launcher.OpenAsync(new Uri("bingmaps:?where=" + Uri.EscapeDataString(location)));
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
