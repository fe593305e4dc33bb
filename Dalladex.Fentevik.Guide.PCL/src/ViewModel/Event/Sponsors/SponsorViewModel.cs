/*
 * Loads and presents one sponsor's detail for the selected event. The constructor stores the
 * sponsor id, and GetData must be called afterwards. GetData fetches the detail on a worker thread
 * and copies it into notifying properties. It then decides which contact links to show from the
 * event settings and the attendee list, and builds the link commands. A non-success result code is
 * handed to GeneralErrorApiResultHandle only after the worker finishes.
 */
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sponsors
{
	public class SponsorViewModel : BaseViewModel
	{
        #region Fields

        private string _name;
		private string _descriptionForDisplay;
		private string _email;
		private Command _emailLinkCommand;
		private string _logoUri;
		private string _videoUri;
		private Command _youTubeHyperlinkCommand;
		private string _website;
		private Command _websiteHyperlinkCommand;
		private string _facebookHandle;
		private Command _facebookHyperlinkCommand;
		private string _twitterHandle;
		private Command _twitterHyperlinkCommand;
		private bool _showMessagingLink;
		private bool _showMeetingLink;
        private bool _showEmailLink;
        private string _sponsorshipLevelCaption;

        #endregion

        #region Private Properties

        /// <summary>
        /// Set only by the id constructor; it stays 0 if that constructor returns early or the
        /// parameterless one is used.
        /// </summary>
        private int SponsorId { get; }

        /// <summary>
        /// Written inside the worker task and read after the await to decide on error handling.
        /// </summary>
        private ResultCodes DataFetchResultCode { get; set; }

        #endregion

        #region Public Properties

		public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChange(nameof(Name)); }
        }

        /// <summary>
        /// ShortDescription and LongDescription are the two sources for DescriptionForDisplay.
        /// </summary>
        private string ShortDescription { get; set; }

        private string LongDescription { get; set; }

		public string DescriptionForDisplay
		{
			get { return _descriptionForDisplay; }
			set { _descriptionForDisplay = value; RaisePropertyChange(nameof(DescriptionForDisplay)); }
		}

		public string Email
        {
            get { return _email; }
            set { _email = value; RaisePropertyChange(nameof(Email)); }
        }

        public Command EmailLinkCommand
        {
            get { return _emailLinkCommand; }
            set { _emailLinkCommand = value; RaisePropertyChange(nameof(EmailLinkCommand)); }
        }

        public string LogoUri
        {
            get { return _logoUri; }
            set { _logoUri = value; RaisePropertyChange(nameof(LogoUri)); }
        }

        public string VideoUri
		{
			get { return _videoUri; }
			private set { _videoUri = value; RaisePropertyChange(nameof(VideoUri)); }
		}

		public Command YouTubeHyperlinkCommand
		{
			get { return _youTubeHyperlinkCommand; }
			private set { _youTubeHyperlinkCommand = value; RaisePropertyChange(nameof(YouTubeHyperlinkCommand)); }
		}

		public string Website
        {
            get { return _website; }
            set { _website = value; RaisePropertyChange(nameof(Website)); }
        }

        public Command WebsiteHyperlinkCommand
        {
            get { return _websiteHyperlinkCommand; }
            set { _websiteHyperlinkCommand = value; RaisePropertyChange(nameof(WebsiteHyperlinkCommand)); }
        }

		public string FacebookHandle
		{
			get { return _facebookHandle; }
			set { _facebookHandle = value; RaisePropertyChange(nameof(FacebookHandle)); }
		}

        public Command FacebookHyperlinkCommand
        {
            get { return _facebookHyperlinkCommand; }
            set { _facebookHyperlinkCommand = value; RaisePropertyChange(nameof(FacebookHyperlinkCommand)); }
        }

		public string TwitterHandle
		{
			get { return _twitterHandle; }
			set { _twitterHandle = value; RaisePropertyChange(nameof(TwitterHandle)); }
		}

        public Command TwitterHyperlinkCommand
        {
            get { return _twitterHyperlinkCommand; }
            set { _twitterHyperlinkCommand = value; RaisePropertyChange(nameof(TwitterHyperlinkCommand)); }
        }

		public bool ShowMessagingLink
		{
			get { return _showMessagingLink; }
			set { _showMessagingLink = value;  RaisePropertyChange(nameof(ShowMessagingLink)); }
		}

		public bool ShowMeetingLink
		{
			get { return _showMeetingLink; }
			set { _showMeetingLink = value;  RaisePropertyChange(nameof(ShowMeetingLink)); }
		}

        public bool ShowEmailLink
        {
            get { return _showEmailLink; }
            set { _showEmailLink = value; RaisePropertyChange(nameof(ShowEmailLink)); }
        }

        public string SponsorshipLevelCaption
        {
            get { return _sponsorshipLevelCaption; }
            set { _sponsorshipLevelCaption = value; RaisePropertyChange(nameof(SponsorshipLevelCaption)); }
        }

        #endregion

        public SponsorViewModel()
		{ }

        public SponsorViewModel(int eventSponsorId)
		{
			// Without a loaded event the page goes back to the root and SponsorId stays 0.
			if (!SelectedEventHelper.Instance.IsLoaded())
			{
				NavigationService.GoToRootPage();
				return;
			}

			SponsorId = eventSponsorId;
		}

		/// <summary>
		/// This is async void, so callers cannot await it; every exception is caught and logged
		/// here.
		/// </summary>
		public async void GetData()
		{
			try
			{
				IsBusy = true;

				await Task.Run(() =>
				{
					var eventSponsorDetailResult = GuideApiClient.GetEventSponsorDetail(SponsorId);
					// A null result is treated as GeneralError; any other code is kept as returned
					// and checked below.
					if (eventSponsorDetailResult == null || eventSponsorDetailResult.ResultCode == ResultCodes.GeneralError)
					 {
						DataFetchResultCode = ResultCodes.GeneralError;
						return;
					}

					EventSponsorDetailModel eventSponsorDetail = eventSponsorDetailResult.Data;
					DataFetchResultCode = eventSponsorDetailResult.ResultCode;

					// Nothing is copied for a non-success code, so all properties keep their
					// earlier values.
					if (DataFetchResultCode != ResultCodes.Success)
						return;

                    // These setters and their change notifications run on the worker thread
                    // started by Task.Run.
                    Name = eventSponsorDetail.Name;
                    SponsorshipLevelCaption = eventSponsorDetail.SponsorshipLevelCaption;
                    ShortDescription = eventSponsorDetail.Description;
                    LongDescription = eventSponsorDetail.LongDescription;
                    // The long description wins, then the short one, then "". For example, with an
                    // empty long description and a short one of "Gold sponsor", the display shows
                    // "Gold sponsor".
                    DescriptionForDisplay = !string.IsNullOrEmpty(LongDescription) ? LongDescription : !string.IsNullOrEmpty(ShortDescription) ? ShortDescription : "";
					Email = eventSponsorDetail.Email;
                    // The email link needs both the profile flag and a non-empty address.
                    ShowEmailLink = eventSponsorDetail.ShowEmailInProfile && !string.IsNullOrEmpty(eventSponsorDetail.Email);
                    LogoUri = eventSponsorDetail.LogoUri;
                    Website = eventSponsorDetail.Website;
                    VideoUri = eventSponsorDetail.VideoUri;
                    FacebookHandle = eventSponsorDetail.FacebookHandle;
                    TwitterHandle = eventSponsorDetail.TwitterHandle;

					EventInfoModel eventInfo = SelectedEventHelper.Instance.EventInfo;

					// The sponsor counts as registered when an attendee's email matches the
					// sponsor's ignoring case and that attendee shares their profile; a sponsor
					// with no email never matches.
					bool isUserRegistered = !string.IsNullOrEmpty(eventSponsorDetail.Email) && SelectedEventHelper.Instance.AttendeeList.Any(u => string.Equals(u.Email, eventSponsorDetail.Email, StringComparison.OrdinalIgnoreCase) && u.ShareProfile);
					// Both messaging and meetings also require the event to show its attendee
					// list.
					bool showMessaging = eventInfo.ShowAttendeeList && eventInfo.ShowEventMessagesInApp;
					bool showMeeting = eventInfo.ShowAttendeeList && eventInfo.ShowEventMeetingsInApp;

					ShowMessagingLink = showMessaging && isUserRegistered;
					ShowMeetingLink = showMeeting && isUserRegistered;
                    // The commands are built from the values assigned above, so they must come
                    // after them.
                    WebsiteHyperlinkCommand = ThirdPartyLinkHelper.GetWebsiteLinkCommand(Website);
                    FacebookHyperlinkCommand = ThirdPartyLinkHelper.GetFacebookLinkCommand(FacebookHandle);
                    TwitterHyperlinkCommand = ThirdPartyLinkHelper.GetTwitterLinkCommand(TwitterHandle);
                    EmailLinkCommand = ThirdPartyLinkHelper.GetEmailLinkCommand(Email);
                    // The video link uses the same website link helper.
                    YouTubeHyperlinkCommand = ThirdPartyLinkHelper.GetWebsiteLinkCommand(VideoUri);
                });

                // This runs after the worker finishes, back in the caller's context.
                if (DataFetchResultCode != ResultCodes.Success)
                    GeneralErrorApiResultHandle(DataFetchResultCode);
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
			finally
			{
				// IsLoaded is set even after a failed fetch or an exception, so the page leaves
				// its loading state either way.
				IsLoaded = true;
				IsBusy = false;
			}
		}
	}
}
