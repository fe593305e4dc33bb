/*
 * Shows a yes/no question as a numbered checkbox with an optional description and an error label,
 * all stacked in its own layout. The answer is stored in Value as the text "Yes" or "No". The
 * constructor also subscribes to the element's PropertyChanged, so that a later change to
 * ValidationErrors updates the error label's text and visibility. Every method catches and logs
 * its own exceptions.
 */
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Guide.PCL.Controls.CheckBox;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls.DataFormElements
{
    public class SingleCheckBoxControl : DataFormElementControl<MobileSingleCheckboxFormElement>
    {
        /// <summary>
        /// Set near the end of the constructor and read by the property-change handler to show
        /// validation messages.
        /// </summary>
        Label ErrorLabel { get; set; }

        public SingleCheckBoxControl(MobileSingleCheckboxFormElement singleCheckBoxFormElement) : base(singleCheckBoxFormElement, false)
        {
            try
            {
                if (FormElement == null || FormElement.InvisibleToAttendee)
                {
                    return;
                }

                FormElement.PropertyChanged += OnDataFormElementPropertyChanged;

                // Replaces whatever ControlStackLayout held with a new stack, so this control
                // builds its whole layout itself.
                ControlStackLayout = new StackLayout
                {
                    Spacing = 5
                };

                // Two columns: an auto-sized one for the question number and a star column for the
                // checkbox, which takes the remaining width.
                var checkboxGrid = new Grid
                {
                    ColumnSpacing = 5,
                    RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) } },
                    ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }
                };

                // NoWrap keeps the number, such as "3. ", on one line beside the checkbox.
                var questionNumberLabel = new Label
                {
                    Text = $"{FormElement.DataFieldIndex}. ",
                    TextColor = (Color)Application.Current.Resources["TextColor"],
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap
                };

                checkboxGrid.Children.Add(questionNumberLabel, 0, 0);

                // Setting Checked here happens before the handler below is attached, so the
                // start-up state writes nothing. An empty Value falls back to DefaultValue. Only
                // the exact text "Yes" counts as checked.
                var checkBox = new CustomCheckBox
                {
                    Caption = FormElement.Caption,
                    CaptionForegroundColor = (Color)Application.Current.Resources["TextColor"],
                    Checked = string.IsNullOrEmpty(FormElement.Value) ? FormElement.DefaultValue == "Yes" : FormElement.Value == "Yes",
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                };

                checkBox.CheckedChanged += OnCheckedChanged;

                // Stores "Yes" when the default checked the box, so the shown state is saved. An
                // unchecked default leaves Value empty rather than "No".
                if (string.IsNullOrEmpty(FormElement.Value) && checkBox.Checked)
                {
                    FormElement.Value = "Yes";
                }

                if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS a negative left margin pulls the checkbox 10 units toward the number
                    // label.
                    checkBox.Margin = new Thickness(-10, 0, 0, 0);
                }

                checkboxGrid.Children.Add(checkBox, 1, 0);

                ControlStackLayout.Children.Add(checkboxGrid);

                if (!string.IsNullOrEmpty(FormElement.Description))
                {
                    var descriptionLabel = new Label
                    {
                        Text = FormElement.Description,
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        TextColor = (Color)Application.Current.Resources["AccentTextColor"],
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.StartAndExpand
                    };

                    // Per-platform left margins indent the description under the caption, past the
                    // number column.
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                            descriptionLabel.Margin = new Thickness(55, 5, 0, 5);
                            break;
                        case Device.Android:
                            descriptionLabel.Margin = new Thickness(57, 0, 0, 0);
                            break;
                        default:
                            descriptionLabel.Margin = new Thickness(50, 5, 0, 5);
                            break;
                    }

                    ControlStackLayout.Children.Add(descriptionLabel);
                }

                // Starts with the current errors and visibility. The property-change handler keeps
                // both current afterwards.
                ErrorLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                    Text = FormElement.ValidationErrors,
                    TextColor = (Color)Application.Current.Resources["ErrorTextColor"],
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    IsVisible = FormElement.HasValidationErrors
                };

                ControlStackLayout.Children.Add(ErrorLabel);

                Content = ControlStackLayout;
            }
            catch(System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Ignores senders that are not CustomCheckBox. Otherwise an unchecked box stores "No" and
        /// a checked box stores "Yes", so from the first toggle onward Value always holds one of
        /// the two.
        /// </summary>
        void OnCheckedChanged(object sender, EventArgs<bool> e)
        {
            try
            {
                if (!(sender is CustomCheckBox))
                {
                    return;
                }
                if (!e.Value)
                {
                    FormElement.Value = "No";
                }
                if (e.Value)
                {
                    FormElement.Value = "Yes";
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Reacts only to ValidationErrors changes. It reads both the message and
        /// HasValidationErrors at that moment, so a change to HasValidationErrors alone does not
        /// update the label.
        /// </summary>
        void OnDataFormElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (FormElement == null)
                {
                    return;
                }
                if (e.PropertyName == nameof(FormElement.ValidationErrors))
                {
                    ErrorLabel.Text = FormElement.ValidationErrors;
                    ErrorLabel.IsVisible = FormElement.HasValidationErrors;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
