/*
 * Builds a vertical list of check boxes from a list of strings and keeps a parallel list of
 * booleans recording which boxes are ticked. Assigning ItemsSource tears down and rebuilds every
 * child, and wires each box's CheckedChanged to OnCheckedChanged, which writes into
 * SelectedIndexes at the box's position in Items. Setting HasOther to true appends a caption and a
 * text Entry, and typing in it flows back into OtherValue through OnOtherTextChanged. The
 * ItemsSource rebuild clears all Children, so HasOther must become true after ItemsSource is set,
 * or the next rebuild removes the Other section.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls.CheckBox
{
    /// <summary>
    /// Children hold the visible boxes and labels in display order, while Items holds only the
    /// boxes. An index into Items therefore matches an index into SelectedIndexes but not
    /// necessarily one into Children.
    /// </summary>
    public class CheckBoxGroupControl : StackLayout
    {
        /// <summary>
        /// Gives each instance its own Items and SelectedIndexes, so no group uses the single List
        /// object supplied as the property's default value.
        /// </summary>
        public CheckBoxGroupControl()
        {
            Items = new ObservableCollection<CustomCheckBox>();
            SelectedIndexes = new List<bool>();
        }

        /// <summary>
        /// Set only by the HasOther callback, so it stays null until the Other section exists; an
        /// OtherValue change before then throws inside its callback and is only logged.
        /// </summary>
        public Entry OtherEntry { get; set; }

        /// <summary>
        /// The check boxes in the order they were built, one per ItemsSource entry;
        /// OnCheckedChanged uses a box's position here as its SelectedIndexes index.
        /// </summary>
        private ObservableCollection<CustomCheckBox> Items { get; set; }

        /// <summary>
        /// On each new ItemsSource, the callback unhooks and drops the old boxes, clears
        /// SelectedIndexes and all Children, then builds one box per string. If ItemsSource is
        /// null, the foreach throws after this clearing, the catch logs it and the group is left
        /// empty.
        /// </summary>
        private static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
            typeof(IEnumerable<string>), typeof(CheckBoxGroupControl), null, BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
            {
                try
                {
                    if (!(bindable is CheckBoxGroupControl control))
                        return;

                    if (control.Items == null)
                        control.Items = new ObservableCollection<CustomCheckBox>();

                    // Unhooked before clearing so that discarded boxes can no longer write into
                    // SelectedIndexes.
                    foreach (var item in control.Items)
                        item.CheckedChanged -= control.OnCheckedChanged;
                    control.Items.Clear();
                    control.SelectedIndexes.Clear();

                    // This also removes any Other section that HasOther added earlier.
                    control.Children.Clear();

                    var i = 0;
                    // Example: entries "Yes" and "No*!*Explain" give Children [box Yes, box No,
                    // label Explain], Items [Yes, No] with Ids 0 and 1, and SelectedIndexes
                    // [false, false].
                    foreach (var itemsSourceString in control.ItemsSource)
                    {
                        // Text before the separator becomes the caption, and any text after it
                        // becomes an extra label beneath the box; with StringSplitOptions.None, an
                        // entry without the separator yields a single element.
                        var split = itemsSourceString.Split(new[] {"*!*"}, StringSplitOptions.None);
                        var caption = "";
                        if (split.Length >= 1)
                            caption = split[0];
                        var checkBox = new CustomCheckBox
                        {
                            Id = i++,
                            Caption = caption
                        };
                        // Bound to the group rather than copied, so later changes to the group's
                        // color and font size reach every box.
                        checkBox.SetBinding(CustomCheckBox.CaptionForegroundColorProperty,
                            new Binding(nameof(CaptionForegroundColor), BindingMode.Default, null, null, null, control));
                        checkBox.SetBinding(CustomCheckBox.FontSizeProperty,
                            new Binding(nameof(FontSize), BindingMode.Default, null, null, null, control));
                        checkBox.CheckedChanged += control.OnCheckedChanged;
                        control.Items.Add(checkBox);
                        control.Children.Add(checkBox);

                        // A missing or empty second part adds no label.
                        if (split.Length > 1)
                        {
                            var opentext = split[1];
                            if (!string.IsNullOrEmpty(opentext))
                            {
                                var label = new Label
                                {
                                    Text = opentext,
                                    TextColor = (Color) Application.Current
                                        .Resources["AccentTextColor"]
                                };
                                // The left margin indents the label under its box, and the amount
                                // differs per platform.
                                switch (Device.RuntimePlatform)
                                {
                                    case "iOS":
                                        label.Margin = new Thickness(40, 5, 0, 5);
                                        break;
                                    case "Android":
                                        label.Margin = new Thickness(32, 0, 0, 0);
                                        break;
                                    default:
                                        label.Margin = new Thickness(27, 5, 0, 5);
                                        break;
                                }

                                label.SetBinding(Label.FontSizeProperty,
                                    new Binding(nameof(FontSize), BindingMode.Default, null, null, null, control));
                                control.Children.Add(label);
                            }
                        }

                        // One false per box, appended in step with Items so that both lists share
                        // indexes.
                        control.SelectedIndexes.Add(false);
                        // This sits inside the loop, so the iOS shift is applied only when
                        // ItemsSource has at least one entry.
                        if (Device.RuntimePlatform == "iOS")
                            control.Margin = new Thickness(-10, 0, 0, 0);
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged, not rethrown, so whatever children were built before the
                    // failure stay in place.
                    e.LogException();
                }
            });

        /// <summary>
        /// OnCheckedChanged changes this list's elements in place, so the property keeps the same
        /// list object while its contents change.
        /// </summary>
        private static readonly BindableProperty SelectedIndexesProperty =
            BindableProperty.Create(nameof(SelectedIndexes), typeof(List<bool>),
                typeof(CheckBoxGroupControl), new List<bool>(), BindingMode.TwoWay);

        /// <summary>
        /// Only a change to true does anything: it appends a label and an Entry after the current
        /// children, and a later change to false removes nothing.
        /// </summary>
        private static readonly BindableProperty HasOtherProperty = BindableProperty.Create(nameof(HasOther),
            typeof(bool), typeof(CheckBoxGroupControl), default(bool), BindingMode.OneWay, null,
            (bindable, oldValue, newValue) =>
            {
                try
                {
                    if (!(bool) newValue)
                        return;

                    if (!(bindable is CheckBoxGroupControl control))
                        return;
                    if (control.HasOther)
                    {
                        var stackLayout = new StackLayout
                        {
                            Orientation = StackOrientation.Vertical,
                            Spacing = 5
                        };

                        // Color and font size are copied once here rather than bound, so later
                        // changes to the group's CaptionForegroundColor or FontSize don't reach
                        // the Other caption or Entry.
                        var otherText = new Label
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            Text = LocalizedResources.strings.Other,
                            TextColor = control.CaptionForegroundColor,
                            FontSize = control.FontSize
                        };
                        stackLayout.Children.Add(otherText);

                        // Starts with the current OtherValue, so a value set before HasOther
                        // became true still appears.
                        var otherEntry = new Entry
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            WidthRequest = 800,
                            MinimumWidthRequest = 150,
                            Text = control.OtherValue,
                            TextColor = control.CaptionForegroundColor,
                            FontSize = control.FontSize
                        };
                        control.OtherEntry = otherEntry;
                        // Typing writes into OtherValue through OnOtherTextChanged.
                        otherEntry.TextChanged += control.OnOtherTextChanged;
                        stackLayout.Children.Add(otherEntry);

                        if (Device.RuntimePlatform == "iOS")
                            stackLayout.Margin = new Thickness(10, 0, 0, 0);

                        control.Children.Add(stackLayout);
                    }
                }
                catch (Exception e)
                {
                    e.LogException();
                }
            });

        /// <summary>
        /// Pushes a new OtherValue into the Entry; when the change came from typing, the Entry
        /// already holds this text.
        /// </summary>
        private static readonly BindableProperty OtherValueProperty = BindableProperty.Create(nameof(OtherValue),
            typeof(string), typeof(CheckBoxGroupControl), string.Empty, BindingMode.TwoWay, null,
            (bindable, oldValue, newValue) =>
            {
                try
                {
                    if (!(bindable is CheckBoxGroupControl control))
                        return;
                    control.OtherEntry.Text = (string) newValue;
                }
                catch (Exception e)
                {
                    e.LogException();
                }
            });

        /// <summary>
        /// The default is read from Application.Current.Resources when the class's static fields
        /// are initialized, so an Application defining TextColor must already exist by then.
        /// </summary>
        private static readonly BindableProperty CaptionForegroundColorProperty =
            BindableProperty.Create(nameof(CaptionForegroundColor), typeof(Color), typeof(CheckBoxGroupControl),
                (Color) Application.Current.Resources["TextColor"]);

        private static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize),
            typeof(double), typeof(CheckBoxGroupControl), 12.0);

        public IEnumerable<string> ItemsSource
        {
            get => (IEnumerable<string>) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public List<bool> SelectedIndexes
        {
            get => (List<bool>) GetValue(SelectedIndexesProperty);
            set => SetValue(SelectedIndexesProperty, value);
        }

        public bool HasOther
        {
            get => (bool) GetValue(HasOtherProperty);
            set => SetValue(HasOtherProperty, value);
        }

        public string OtherValue
        {
            get => (string) GetValue(OtherValueProperty);
            set => SetValue(OtherValueProperty, value);
        }

        public Color CaptionForegroundColor
        {
            get => (Color) GetValue(CaptionForegroundColorProperty);
            set => SetValue(CaptionForegroundColorProperty, value);
        }

        public double FontSize
        {
            get => (double) GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        /// <summary>
        /// Finds the sender's position in Items and stores its new state at the same position in
        /// SelectedIndexes; both branches amount to storing e.Value. For example, ticking the
        /// second box sets SelectedIndexes[1] to true. A box that is not in Items gives -1, and the
        /// indexer then throws, which the catch logs.
        /// </summary>
        void OnCheckedChanged(object sender, EventArgs<bool> e)
        {
            try
            {
                if (!(sender is CustomCheckBox checkBox))
                    return;
                var id = Items.IndexOf(checkBox);
                if (!e.Value)
                {
                    SelectedIndexes[id] = false;
                }
                else if (e.Value)
                {
                    SelectedIndexes[id] = true;
                }
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        /// <summary>
        /// Copies the typed text into OtherValue so that a two-way binding on it receives the text;
        /// the property callback then sets the Entry's Text to the same string.
        /// </summary>
        void OnOtherTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                OtherValue = e.NewTextValue;
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
    }
}
