/*
 * Shows one survey of an event as a form built at runtime. The constructor creates a
 * SurveyDetailViewModel for the given event and survey ids, hooks its error, form-changed and
 * scroll events, and starts the load. When the form changes, each form element becomes a matching
 * control appended to SurveyFormStackLayout. Scroll requests later find one of those controls by
 * its element id and scroll the page to it. Exceptions in each handler are logged rather than
 * rethrown.
 */
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Guide.PCL.Controls.DataFormElements;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Surveys;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Surveys
{
    public partial class SurveyDetailPage : BaseContentPage
    {
        private readonly SurveyDetailViewModel _viewModel;

        public SurveyDetailPage(int eventId, int surveyId)
		{
		    try
		    {
		        InitializeComponent();
		        _viewModel = new SurveyDetailViewModel(eventId, surveyId);
                // All three handlers are attached before GetData is called, so events raised while
                // it loads reach this page.
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                _viewModel.SurveyFormChangedEvent += OnSurveyFormChanged;
                _viewModel.ScrollToElementEvent += OnScrollToElement;
                _viewModel.GetData();
		        BindingContext = _viewModel;

		        // Only users registered for the event get the profile shortcut; the home item
		        // below is always added.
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

                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png"),
                });
            }
            catch (Exception e)
		    {
		        e.LogException();
		    }
		}

        private void OnScrollToElement(object sender, Helpers.EventArgs<Guid?> elementId)
        {
            try
            {
                // With no event args there is no id to look for, so nothing scrolls.
                if (elementId == null)
                {
                    return;
                }
                // Only children implementing IHasElementGuid are searched, and the first with a
                // matching id is taken. A match that is not a ContentView becomes null and is
                // ignored.
                var element = SurveyFormStackLayout.Children.OfType<IHasElementGuid>().FirstOrDefault(m => m.ElementId == elementId.Value) as ContentView;
                if (element == null)
                {
                    return;
                }
                // Leaves a 30-unit gap above the control. For example, a control at Y 400 scrolls
                // to 370, so it does not sit flush against the top edge.
                var yCoordinate = element.Y - 30;
                // The animated scroll is not awaited, so the handler returns before the scroll
                // finishes.
                SurveyDetailPageScrollView.ScrollToAsync(0, yCoordinate, true);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void OnSurveyFormChanged()
        {
            try
            {
                // A null form builds no controls.
                if (_viewModel.SurveyForm == null)
                {
                    return;
                }
                // Controls are appended in the form's order. Existing children of the layout are
                // not removed here, so each raise of the event adds its elements after any already
                // shown.
                foreach (var element in _viewModel.SurveyForm)
                {
                    if (element == null)
                    {
                        continue;
                    }
                    // Each case hands its own typed sub-element to the matching control. Null
                    // elements are skipped above, and element types without a case add no control.
                    switch (element.ElementType)
                    {
                        case MobileFormElementType.Heading:
                            SurveyFormStackLayout.Children.Add(new HeadingControl(element.MobileHeadingFormElement));
                            break;
                        case MobileFormElementType.SelectionBreak:
                            SurveyFormStackLayout.Children.Add(new SelectionBreakControl(element.MobileSelectionBreakFormElement));
                            break;
                        case MobileFormElementType.ShortText:
                            SurveyFormStackLayout.Children.Add(new ShortTextControl(element.MobileShortTextFormElement));
                            break;
                        case MobileFormElementType.LongText:
                            SurveyFormStackLayout.Children.Add(new LongTextControl(element.MobileLongTextFormElement));
                            break;
                        case MobileFormElementType.Date:
                            SurveyFormStackLayout.Children.Add(new DateControl(element.MobileDateFormElement));
                            break;
                        case MobileFormElementType.DateTime:
                            SurveyFormStackLayout.Children.Add(new DateTimeControl(element.MobileDateTimeFormElement));
                            break;
                        case MobileFormElementType.DropDownList:
                            SurveyFormStackLayout.Children.Add(new DropDownListControl(element.MobileDropDownListFormElement));
                            break;
                        case MobileFormElementType.SingleCheckbox:
                            SurveyFormStackLayout.Children.Add(new SingleCheckBoxControl(element.MobileSingleCheckboxFormElement));
                            break;
                        case MobileFormElementType.MultiSelectCheckbox:
                            SurveyFormStackLayout.Children.Add(new MultiSelectCheckBoxControl(element.MobileMultiSelectCheckboxFormElement));
                            break;
                        case MobileFormElementType.RadioButton:
                            SurveyFormStackLayout.Children.Add(new RadioButtonControl(element.MobileRadioButtonFormElement));
                            break;
                        case MobileFormElementType.Slider:
                            SurveyFormStackLayout.Children.Add(new SliderControl(element.MobileSliderFormElement));
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
