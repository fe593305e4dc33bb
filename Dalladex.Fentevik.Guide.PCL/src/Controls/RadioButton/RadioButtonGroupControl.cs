/*
 * Builds a vertical list of radio options from a sequence of strings, keeps one of them selected,
 * and exposes the choice both as an index and as a text value. Setting ItemsSource rebuilds the
 * CustomRadioButton objects and any detail labels. Setting HasOther to true appends one more
 * option paired with a free-text Entry. Each button reports to OnCheckedChanged, which unchecks
 * the others, writes SelectedIndex and SelectedValue and raises CheckedChanged. SelectedIndex and
 * SelectedValue in turn check the matching button, so a selection can arrive through either
 * property or through a button's Checked being set. Items holds only the buttons, for lookup by
 * Id, while Children also holds the labels and the other row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;

using Xamarin.Forms;


namespace Dalladex.Fentevik.Guide.PCL.Controls.RadioButton
{
    public class RadioButtonGroupControl : StackLayout
    {
        /// <summary>
        /// Raised with the Id of the button that has just become checked, after SelectedIndex and
        /// SelectedValue are updated; the sender passed on is that button, not the group.
        /// </summary>
        public event EventHandler<int> CheckedChanged;

        /// <summary>
        /// As in CustomRadioButton, the default comes from the TextColor resource when the type is
        /// initialised. Each button and the other Entry bind to these two group properties, and
        /// detail labels bind to FontSize, so later changes reach all of them.
        /// </summary>
        private static readonly BindableProperty CaptionForegroundColorProperty = BindableProperty.Create(nameof(CaptionForegroundColor), typeof(Color), typeof(RadioButtonGroupControl), (Color)Application.Current.Resources["TextColor"], BindingMode.TwoWay);
        private static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(RadioButtonGroupControl), 12.0, BindingMode.TwoWay);

        /// <summary>
        /// Rebuilds on every new ItemsSource: the old buttons are detached and dropped, then one
        /// button is created per string with Ids 0, 1, 2 in sequence order, plus a detail label
        /// where the string carries one.
        /// </summary>
        private static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<string>), typeof(RadioButtonGroupControl), default(IEnumerable<string>), BindingMode.TwoWay,
                                                                                               propertyChanged: (bindable, oldValue, newValue) => {
                                                                                                   try
                                                                                                   {
                                                                                                       var group = bindable as RadioButtonGroupControl;
                                                                                                       if (group == null)
                                                                                                           return;

                                                                                                       if (group.Items == null)
                                                                                                           group.Items = new ObservableCollection<CustomRadioButton>();

                                                                                                       // Unsubscribing before Clear stops discarded
                                                                                                       // buttons, including an earlier other option, from
                                                                                                       // still reaching OnCheckedChanged.
                                                                                                       foreach (var item in group.Items)
                                                                                                           item.CheckedChanged -= group.OnCheckedChanged;
                                                                                                       group.Items.Clear();

                                                                                                       // Clearing Children also removes the other row built
                                                                                                       // by HasOther, and nothing here rebuilds it, so that
                                                                                                       // row survives only when HasOther turns true after
                                                                                                       // ItemsSource has been set.
                                                                                                       group.Children.Clear();

                                                                                                       // Ids follow ItemsSource positions, which
                                                                                                       // SelectedIndex and the other option's Id (the item
                                                                                                       // count) both rely on.
                                                                                                       int count = 0;
                                                                                                       // A null ItemsSource, or a null string inside it,
                                                                                                       // throws here; the exception is caught and logged,
                                                                                                       // leaving only the buttons built before that point.
                                                                                                       foreach (var value in group.ItemsSource)
                                                                                                       {
                                                                                                           // Text before the first "*!*" becomes the caption
                                                                                                           // and text after it becomes the detail, so
                                                                                                           // "Red*!*Warm colour" gives caption "Red" and detail
                                                                                                           // "Warm colour", while a string without the marker
                                                                                                           // becomes the caption alone.
                                                                                                           string[] texts = value.Split(new string[] { "*!*" }, StringSplitOptions.None);
                                                                                                           string mainText = "";
                                                                                                           if (texts.Length > 0)
                                                                                                               mainText = texts[0];

                                                                                                           var radioButton = new CustomRadioButton
                                                                                                                             {
                                                                                                                                 Id = count++,
                                                                                                                                 Caption = mainText
                                                                                                                             };

                                                                                                           // These are bindings rather than copied values, so a
                                                                                                           // later change to the group's colour or size also
                                                                                                           // restyles existing buttons.
                                                                                                           radioButton.SetBinding(CustomRadioButton.CaptionForegroundColorProperty, new Binding(nameof(CaptionForegroundColor), source: group));
                                                                                                           radioButton.SetBinding(CustomRadioButton.FontSizeProperty, new Binding(nameof(FontSize), source: group));


                                                                                                           radioButton.CheckedChanged += group.OnCheckedChanged;

                                                                                                           // Items keeps the buttons for lookup by Id, while
                                                                                                           // Children is what gets laid out and also receives
                                                                                                           // detail labels, so the two lists differ in length
                                                                                                           // and index.
                                                                                                           group.Items.Add(radioButton);
                                                                                                           group.Children.Add(radioButton);

                                                                                                           // Only the part after the first marker is used, and
                                                                                                           // only if it is not blank; "A*!*B*!*C" shows caption
                                                                                                           // A and detail B, and C is dropped.
                                                                                                           if (texts.Length > 1)
                                                                                                           {
                                                                                                               var detailText = texts[1];
                                                                                                               if (!String.IsNullOrWhiteSpace(detailText))
                                                                                                               {
                                                                                                                   var detailLabel = new Label
                                                                                                                                     {
                                                                                                                                         Text = detailText,
                                                                                                                                         TextColor = (Color)Application.Current.Resources["AccentTextColor"]
                                                                                                                                     };

                                                                                                                   // The detail label gets a platform-specific left
                                                                                                                   // margin, with 5 above and below except on Android.
                                                                                                                   switch (Device.RuntimePlatform)
                                                                                                                   {
                                                                                                                       case Device.iOS:
                                                                                                                           detailLabel.Margin = new Thickness(40, 5, 0, 5);
                                                                                                                           break;
                                                                                                                       case Device.Android:
                                                                                                                           detailLabel.Margin = new Thickness(32, 0, 0, 0);
                                                                                                                           break;
                                                                                                                       default:
                                                                                                                           detailLabel.Margin = new Thickness(27, 5, 0, 5);
                                                                                                                           break;
                                                                                                                   }

                                                                                                                   // Font size follows the group through a binding, but
                                                                                                                   // the colour is fixed from the AccentTextColor
                                                                                                                   // resource when the label is built and ignores
                                                                                                                   // CaptionForegroundColor.
                                                                                                                   detailLabel.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: group));

                                                                                                                   group.Children.Add(detailLabel);
                                                                                                               }
                                                                                                           }

                                                                                                           // This runs once per item but sets the same left
                                                                                                           // margin each time, so the result does not depend on
                                                                                                           // the count; an empty ItemsSource leaves the margin
                                                                                                           // unchanged.
                                                                                                           if (Device.RuntimePlatform == Device.iOS)
                                                                                                               group.Margin = new Thickness(-10, 0, 0, 0);
                                                                                                       }
                                                                                                   }
                                                                                                   catch (Exception ex)
                                                                                                   {
                                                                                                       ex.LogException();
                                                                                                   }
                                                                                               });

        /// <summary>
        /// OneWayToSource, with -1 meaning nothing selected; assigning an index from code still
        /// runs the callback below, which checks the matching button.
        /// </summary>
        private static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create("SelectedIndex", typeof(int), typeof(RadioButtonGroupControl), -1, BindingMode.OneWayToSource,
                                                                                                 propertyChanged: (bindable, oldValue, newValue) => {
                                                                                                     try
                                                                                                     {
                                                                                                         // Setting -1 returns at once and unchecks nothing,
                                                                                                         // so a previously checked button stays checked.
                                                                                                         if ((int)newValue == -1)
                                                                                                             return;

                                                                                                         var bindableRadioGroup = bindable as RadioButtonGroupControl;
                                                                                                         if (bindableRadioGroup == null)
                                                                                                             return;

                                                                                                         // Checking the button calls OnCheckedChanged, which
                                                                                                         // unchecks the rest and writes SelectedIndex back;
                                                                                                         // because that value is unchanged, Xamarin.Forms
                                                                                                         // does not run this callback again. An index with no
                                                                                                         // matching Id, such as 7 in a three-item group,
                                                                                                         // checks nothing.
                                                                                                         foreach (var button in bindableRadioGroup.Items.Where(button => button.Id == bindableRadioGroup.SelectedIndex))
                                                                                                             button.Checked = true;
                                                                                                     }
                                                                                                     catch (Exception ex)
                                                                                                     {
                                                                                                         ex.LogException();
                                                                                                     }
                                                                                                 });

        /// <summary>
        /// Adds the other row only on a change to true: turning HasOther off leaves an existing row
        /// in place, and switching it off and on again appends a second row.
        /// </summary>
        private static readonly BindableProperty HasOtherProperty = BindableProperty.Create(nameof(HasOther), typeof(bool), typeof(RadioButtonGroupControl), false, BindingMode.TwoWay,
                                                                                            propertyChanged: (bindableObject, oldValue, newValue) => {
                                                                                                try
                                                                                                {
                                                                                                    if (!(bool)newValue)
                                                                                                        return;


                                                                                                    if (!(bindableObject is RadioButtonGroupControl bindableRadioGroup))
                                                                                                        return;

                                                                                                    if (!bindableRadioGroup.HasOther)
                                                                                                        return;


                                                                                                    var otherStackLayout = new StackLayout
                                                                                                                           {
                                                                                                                               Orientation = StackOrientation.Vertical,
                                                                                                                               Spacing = 5
                                                                                                                           };


                                                                                                    // The other option's Id is the item count only when
                                                                                                    // ItemsSource implements ICollection<string>, as a
                                                                                                    // list or array does; otherwise it is 0. With three
                                                                                                    // items it is 3, one past the last regular Id.
                                                                                                    int lastIndex = (bindableRadioGroup.ItemsSource as ICollection<string>)?.Count ?? 0;
                                                                                                    var otherRadioButton = new CustomRadioButton
                                                                                                                           {
                                                                                                                               Id = lastIndex,
                                                                                                                               Caption = LocalizedResources.strings.Other
                                                                                                                           };

                                                                                                    otherRadioButton.SetBinding(CustomRadioButton.CaptionForegroundColorProperty, new Binding(nameof(CaptionForegroundColor), source: bindableRadioGroup));
                                                                                                    otherRadioButton.SetBinding(CustomRadioButton.FontSizeProperty, new Binding(nameof(FontSize), source: bindableRadioGroup));


                                                                                                    // Shares OnCheckedChanged with the regular buttons,
                                                                                                    // so choosing other unchecks them like any option.
                                                                                                    otherRadioButton.CheckedChanged += bindableRadioGroup.OnCheckedChanged;

                                                                                                    // Added to Items for Id lookup but placed in
                                                                                                    // Children only through otherStackLayout, so it
                                                                                                    // appears after all regular options and their
                                                                                                    // details.
                                                                                                    bindableRadioGroup.Items.Add(otherRadioButton);
                                                                                                    otherStackLayout.Children.Add(otherRadioButton);


                                                                                                    var otherTextEntry = new Entry
                                                                                                                         {
                                                                                                                             HorizontalOptions = LayoutOptions.Start,
                                                                                                                             WidthRequest = 770,
                                                                                                                             MinimumWidthRequest = 120,
                                                                                                                             Margin = new Thickness(30, 0, 0, 0)
                                                                                                                         };

                                                                                                    // Typed text takes the caption colour and size
                                                                                                    // through bindings, like the buttons.
                                                                                                    otherTextEntry.SetBinding(Entry.TextColorProperty, new Binding(nameof(CaptionForegroundColor), source: bindableRadioGroup));
                                                                                                    otherTextEntry.SetBinding(Entry.FontSizeProperty, new Binding(nameof(FontSize), source: bindableRadioGroup));


                                                                                                    // OtherEntry stays null until HasOther first turns
                                                                                                    // true; OnCheckedChanged reads it only when HasOther
                                                                                                    // is set, while the OtherValue callback reads it
                                                                                                    // unconditionally.
                                                                                                    bindableRadioGroup.OtherEntry = otherTextEntry;
                                                                                                    otherTextEntry.TextChanged += bindableRadioGroup.OnOtherTextChanged;

                                                                                                    otherStackLayout.Children.Add(otherTextEntry);


                                                                                                    bindableRadioGroup.Children.Add(otherStackLayout);

                                                                                                }
                                                                                                catch (Exception ex)
                                                                                                {
                                                                                                    ex.LogException();
                                                                                                }
                                                                                            });

        /// <summary>
        /// OtherValue mirrors the other Entry's text: OnOtherTextChanged writes typed text here,
        /// and a value assigned from code is pushed into the Entry. That push raises TextChanged,
        /// which assigns the same string back, and because it is unchanged the callback does not
        /// run again.
        /// </summary>
        private static readonly BindableProperty OtherValueProperty = BindableProperty.Create(nameof(OtherValue), typeof(string), typeof(RadioButtonGroupControl), string.Empty, BindingMode.OneWayToSource,
                                                                                               propertyChanged: (bindable, oldValue, newValue) => {
                                                                                                   try
                                                                                                   {
                                                                                                       if (!(bindable is RadioButtonGroupControl radioButtonGroup))
                                                                                                           return;

                                                                                                       // Before HasOther has created the Entry this throws;
                                                                                                       // the exception is caught and logged, and the value
                                                                                                       // stays stored without being placed in any Entry.
                                                                                                       radioButtonGroup.OtherEntry.Text = (string)newValue;
                                                                                                   }
                                                                                                   catch (Exception ex)
                                                                                                   {
                                                                                                       ex.LogException();
                                                                                                   }
                                                                                               });

        /// <summary>
        /// Assigning SelectedValue from code selects the option whose caption matches, through
        /// SelectedIndex and the check that it triggers.
        /// </summary>
        private static readonly BindableProperty SelectedValueProperty = BindableProperty.Create(nameof(SelectedValue), typeof(string), typeof(RadioButtonGroupControl), string.Empty, BindingMode.OneWayToSource,
                                                                                                 propertyChanged: (bindable, oldValue, newValue) => {
                                                                                                     try
                                                                                                     {
                                                                                                         if (!(bindable is RadioButtonGroupControl radioButtonGroup))
                                                                                                             return;

                                                                                                         // While "other" is selected, its own typed text is the answer and must not
                                                                                                         // move the selection to a regular option with the same caption.
                                                                                                         if (radioButtonGroup.HasOther && radioButtonGroup.OtherEntry != null
                                                                                                             && radioButtonGroup.SelectedIndex == ((radioButtonGroup.ItemsSource as ICollection<string>)?.Count ?? 0)
                                                                                                             && (string)newValue == radioButtonGroup.OtherEntry.Text)
                                                                                                             return;

                                                                                                         // Captions are compared after trimming both sides,
                                                                                                         // and every match assigns SelectedIndex, so the last
                                                                                                         // matching button wins; " Yes " matches caption
                                                                                                         // "Yes". A null value trims to null and matches
                                                                                                         // nothing, and no match leaves the selection as it
                                                                                                         // was.
                                                                                                         foreach (var button in radioButtonGroup.Items)
                                                                                                         {
                                                                                                             if (((string)newValue)?.Trim() == button.Caption.Trim())
                                                                                                                 radioButtonGroup.SelectedIndex = button.Id;
                                                                                                         }
                                                                                                     }
                                                                                                     catch (Exception ex)
                                                                                                     {
                                                                                                         ex.LogException();
                                                                                                     }
                                                                                                 });

        /// <summary>
        /// Replacing this from outside does not move the TextChanged subscription or the bindings,
        /// which stay on the Entry created by HasOther.
        /// </summary>
        public Entry OtherEntry { get; set; }
        /// <summary>
        /// Holds only CustomRadioButton instances: the regular ones in ItemsSource order, followed
        /// by the other option if there is one. It is searched by Id or caption, never by position.
        /// </summary>
        private ObservableCollection<CustomRadioButton> Items { get; set; }


        /// <summary>
        /// Creating Items here lets OnCheckedChanged and the SelectedIndex callback enumerate it
        /// even before ItemsSource is set.
        /// </summary>
        public RadioButtonGroupControl()
        {
            this.Items = new ObservableCollection<CustomRadioButton>();
        }

        public IEnumerable<string> ItemsSource
        {
            get => (IEnumerable<string>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public bool HasOther
        {
            get => (bool)GetValue(HasOtherProperty);
            set => SetValue(HasOtherProperty, value);
        }

        public string OtherValue
        {
            get => (string)GetValue(OtherValueProperty);
            set => SetValue(OtherValueProperty, value);
        }

        public Color CaptionForegroundColor
        {
            get => (Color)GetValue(CaptionForegroundColorProperty);
            set => SetValue(CaptionForegroundColorProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public string SelectedValue
        {
            get => (string)GetValue(SelectedValueProperty);
            set => SetValue(SelectedValueProperty, value);
        }


        /// <summary>
        /// Shared handler for every button: on a true notification it unchecks all other buttons,
        /// records the index and value, enables or disables the other Entry and raises the group's
        /// CheckedChanged.
        /// </summary>
        private void OnCheckedChanged(object sender, EventArgs<bool> e)
        {
            try
            {
                // False notifications, including those caused by the unchecking below, end here,
                // which keeps that unchecking from recursing.
                if (!e.Value)
                    return;

                if (!(sender is CustomRadioButton button))
                    return;

                // Uses the same item-count rule as the other option's Id, so the comparison below
                // recognises that option.
                int lastIndex = (ItemsSource as ICollection<string>)?.Count ?? 0;
                foreach (var radioButton in this.Items)
                {
                    // Every button whose Id differs from the sender's is unchecked, whether or not
                    // it was checked.
                    if (!button.Id.Equals(radioButton.Id))
                    {
                        radioButton.Checked = false;
                        continue;
                    }

                    this.SelectedIndex = button.Id;

                    // With three items and HasOther, Id 3 is the other option: its Entry is
                    // enabled and its current text, not the caption, becomes SelectedValue.
                    if (this.HasOther && button.Id == lastIndex)
                    {
                        this.OtherEntry.IsEnabled = true;
                        this.SelectedValue = this.OtherEntry.Text;
                    }
                    else
                    {
                        // Choosing a regular option disables the Entry and reports the caption as
                        // SelectedValue; OtherEntry is touched only under HasOther because it
                        // exists only then.
                        if (this.HasOther)
                            this.OtherEntry.IsEnabled = false;
                        this.SelectedValue = button.Caption;
                    }

                    // Passes on the original sender and the Id, which equals SelectedIndex at this
                    // point.
                    CheckedChanged?.Invoke(sender, radioButton.Id);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Runs as the other Entry's text changes; the text always goes to OtherValue, but becomes
        /// SelectedValue only while the other option is selected.
        /// </summary>
        private void OnOtherTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!(sender is Entry))
                    return;

                int lastIndex = (ItemsSource as ICollection<string>)?.Count ?? 0;
                // With three items, typing while index 3 is selected replaces SelectedValue on
                // each change; while a regular option is selected, the typed text leaves
                // SelectedValue alone.
                if (this.SelectedIndex == lastIndex)
                    this.SelectedValue = e.NewTextValue;

                // Updated unconditionally, so OtherValue keeps the typed text even after a regular
                // option is chosen.
                this.OtherValue = e.NewTextValue;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
