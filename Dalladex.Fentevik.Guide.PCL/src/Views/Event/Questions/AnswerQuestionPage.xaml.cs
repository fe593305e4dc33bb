/*
 * Builds the page for answering one attendee's question in a session. It creates the view model
 * from the constructor arguments, routes that view model's error event to the page's
 * OnShowErrorMessage handler and binds it, then adds toolbar buttons.
 */
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Questions;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Questions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnswerQuestionPage : BaseContentPage
    {
        public AnswerQuestionPage(int sessionId, int questionId, string question, string attendeeName)
        {
            // Any exception here is logged instead of rethrown, so the page is still constructed
            // with whatever steps finished before the failure.
            try
            {
                InitializeComponent();
                var viewModel = new AnswerQuestionViewModel(sessionId, questionId, question, attendeeName);
                viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = viewModel;

                // The profile button is shown only to users registered for the selected event.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem
                    {
                        Order = ToolbarItemOrder.Primary,
                        Priority = 0,
                        Command = new Command(NavigationService.GoToProfile),
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png")
                    });
                }

                // The home button, which opens the event dashboard, is added for every user.
                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
                });
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
