/*
 * Lays out the shared frame for a data form element control: a five-spaced vertical stack becomes
 * the view's content, and the base constructor can put a question label and a description label at
 * its top. Subclasses add their input views to ControlStackLayout after this constructor has run,
 * so those views appear below the labels. While standard labels are shown, the control listens to
 * the element's PropertyChanged and rebuilds the question label when ValidationErrors changes.
 */
using System;
using System.ComponentModel;
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls.DataFormElements
{
    public abstract class DataFormElementControl<T> : ContentView, IHasElementGuid where T : MobileDataFormElement
    {
        /// <summary>
        /// Null when the control was built without a form element.
        /// </summary>
        public Guid? ElementId => FormElement?.Id;
        protected StackLayout ControlStackLayout { get; set; }
        protected T FormElement { get; set; }
        private Label QuestionLabel { get; set; }
        protected Label DescriptionLabel { get; set; }

        protected DataFormElementControl(T formElement, bool showStandardLabels = true)
        {
            try
            {
                ControlStackLayout = new StackLayout {Spacing = 5};
                Content = ControlStackLayout;

                FormElement = formElement;

                // A null element or showStandardLabels set to false returns before the
                // subscription, so QuestionLabel stays null and the handler is never attached, but
                // subclasses still get the empty stack.
                if (formElement == null || !showStandardLabels) return;

                FormElement.PropertyChanged += OnDataFormElementPropertyChanged;

                QuestionLabel = new Label
                {
                    FormattedText = GetQuestionLabelFormattedString(),
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start
                };
                ControlStackLayout.Children.Add(QuestionLabel);

                // The description label is added only when there is description text.
                if (string.IsNullOrEmpty(FormElement.Description)) return;

                DescriptionLabel = new Label
                {
                    Text = FormElement.Description,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = (Color)Application.Current.Resources["AccentTextColor"],
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 10)
                };
                ControlStackLayout.Children.Add(DescriptionLabel);
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing resource key, is logged, and the children added
                // so far stay in the stack.
                ex.LogException();
            }
        }

        private void OnDataFormElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (FormElement == null) return;

                // Only a ValidationErrors change rebuilds the label; changes to other properties
                // such as Caption leave the old text in place.
                if (e.PropertyName == "ValidationErrors")
                    QuestionLabel.FormattedText = GetQuestionLabelFormattedString();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Builds up to three spans. For example, index 3, caption "Name", a required element and
        /// the error "Missing" give "3. Name" in TextColor, then " *" and " Missing" in
        /// ErrorTextColor.
        /// </summary>
        private FormattedString GetQuestionLabelFormattedString()
        {
            try
            {
                var formattedString = new FormattedString
                {
                    Spans =
                    {
                        new Span
                        {
                            Text = $"{FormElement.DataFieldIndex}. {FormElement.Caption}",
                            TextColor = (Color)Application.Current.Resources["TextColor"]
                        }
                    }
                };

                if (FormElement.IsRequired)
                    formattedString.Spans.Add(new Span
                    {
                        Text = " *",
                        TextColor = (Color)Application.Current.Resources["ErrorTextColor"]
                    });

                if (!string.IsNullOrEmpty(FormElement.ValidationErrors))
                    formattedString.Spans.Add(new Span
                    {
                        Text = $" {FormElement.ValidationErrors}",
                        TextColor = (Color)Application.Current.Resources["ErrorTextColor"]
                    });

                return formattedString;
            }
            catch (Exception ex)
            {
                ex.LogException();
                // A null result leaves the label without formatted text rather than throwing to
                // the caller.
                return null;
            }
        }
    }
}
