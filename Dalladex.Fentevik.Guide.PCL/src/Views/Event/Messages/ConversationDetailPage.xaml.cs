using System;
using System.CodeDom.Compiler;
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Messages;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Messages
{
    public partial class ConversationDetailPage : BaseContentPage
    {
        private readonly ConversationDetailViewModel _viewModel;

        public ConversationDetailPage( string recipientEmail )
        {
            try
            {
                InitializeComponent();

                _viewModel = new ConversationDetailViewModel( recipientEmail );
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                _viewModel.ConversationChangedEvent += ScrollToFirstUnreadMessageOrLatestMessage;
                _viewModel.NewMessageAddedToConversationEvent += ScrollToLatestMessage;
                BindingContext = _viewModel;

                if ( SelectedEventHelper.Instance.IsUserRegisteredForEvent() )
                {
                    ToolbarItems.Add(
                        new ToolbarItem
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Priority = 0,
                            Command = _viewModel.ShowUserProfileCommand,
                            IconImageSource = StringHelper.PrependFolderNameToUwpImageName( "ic_info_blue.png" )
                        }
                    );
                }

                if ( SelectedEventHelper.Instance.IsUserRegisteredForEvent() )
                {
                    ToolbarItems.Add(
                        new ToolbarItem
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Priority = 0,
                            Command = new Command( NavigationService.GoToProfile ),
                            IconImageSource = StringHelper.PrependFolderNameToUwpImageName( "ic_profile_blue.png" )
                        }
                    );
                }

                ToolbarItems.Add(
                    new ToolbarItem
                    {
                        Priority = 1,
                        Command = new Command( NavigationService.GoToEventDashboardPage ),
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName( "ic_home_blue.png" )
                    }
                );
            }
            catch ( Exception e )
            {
                e.LogException();
            }
        }

        private void ScrollToLatestMessage()
        {
            try
            {
                if ( _viewModel.MessageHistory == null || _viewModel.MessageHistory.Count <= 0 ) return;

                var lastMessage = _viewModel.MessageHistory[_viewModel.MessageHistory.Count - 1];
                
                MessageCollectionView.ScrollTo( lastMessage, null, ScrollToPosition.MakeVisible, true );
            }
            catch ( Exception e )
            {
                e.LogException();
            }
        }

        private void ScrollToFirstUnreadMessageOrLatestMessage()
        {
            try
            {
                if ( _viewModel.MessageHistory == null || _viewModel.MessageHistory.Count <= 0 ) return;

                var firstUnreadMessage = _viewModel.MessageHistory.FirstOrDefault(m => !m.IsOutgoingMessage && !m.Read );

                if ( firstUnreadMessage == null )
                {
                    ScrollToLatestMessage();
                }
                else
                {
                    MessageCollectionView.ScrollTo( firstUnreadMessage, null, ScrollToPosition.MakeVisible, true );
                }
            }
            catch ( Exception e )
            {
                e.LogException();
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                _viewModel.GetData();
            }
            catch ( Exception e )
            {
                e.LogException();
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                _viewModel.StopTimer();
                base.OnDisappearing();
            }
            catch ( Exception e )
            {
                e.LogException();
            }
        }
    }
}
