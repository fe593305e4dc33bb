/*
 * Code-behind for a page where a moderator or speaker handles the questions of one session. The
 * constructor builds the view model, subscribes OnShowErrorMessage to its error event and binds
 * it. OnAppearing asks it for data, and the button handlers pass it the tapped item or question
 * id. Each step sits in a try/catch that only logs, so a failure leaves the page open.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Questions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Questions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModerateQuestionsPage
    {
        private readonly ModerateQuestionsViewModel _viewModel;

        /// <summary>
        /// Only loads the XAML; no view model is created or bound here.
        /// </summary>
        public ModerateQuestionsPage()
        {
            InitializeComponent();
        }

        public ModerateQuestionsPage(int sessionId, bool isSpeaker = false)
        {
            try
            {
                InitializeComponent();

                // With isSpeaker true the title is AnswerQuestions; with false it is
                // ModerateQuestions.
                Title = isSpeaker ? LocalizedResources.strings.AnswerQuestions : LocalizedResources.strings.ModerateQuestions;

                // If anything throws before BindingContext is set, the catch only logs, and the
                // page shows without a binding context or toolbar items.
                _viewModel = new ModerateQuestionsViewModel(sessionId, isSpeaker);
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;

                // The profile button appears only for users registered for the selected event,
                // while the home button below is always added.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem
                    {
                        Command = new Command(NavigationService.GoToProfile),
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png"),
                        Order = ToolbarItemOrder.Primary,
                        Priority = 0
                    });
                }

                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // This runs on every appearance, so returning from another page reloads the
                // questions.
                _viewModel.GetData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void AnswerButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                var button = sender as Button;
                if (button == null) return;

                // Answering passes the whole item view model, while accept and reject pass only an
                // id.
                var questionListItemViewModel = button.CommandParameter as QuestionListItemViewModel;
                if (questionListItemViewModel == null) return;

                _viewModel.AnswerQuestion(questionListItemViewModel);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void AcceptButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                var button = sender as Button;
                if (button == null) return;

                // A null parameter converts to 0 and is dropped by the check below, and "5"
                // becomes 5. A non-numeric string throws a FormatException, which the catch logs.
                int questionId = Convert.ToInt32(button.CommandParameter);
                if (questionId < 1) return;

                _viewModel.MarkQuestionAsAccepted(questionId);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void RejectButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                var button = sender as Button;
                if (button == null) return;

                // Same parsing and guard as the accept handler.
                int questionId = Convert.ToInt32(button.CommandParameter);
                if (questionId < 1) return;

                _viewModel.MarkQuestionAsRejected(questionId);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
