/*
 * Describes form questions as they travel to and from the api. MobileFormElementType names the
 * kind of question, and a MobileFormElements wrapper carries that kind plus one typed element in
 * the matching property. Every typed element derives from MobileDataFormElement, which holds the
 * shared caption, flags and validation state and is the only class here that raises change
 * notifications. Answer types add their own Value, and most add a DefaultValue. The list-based
 * types add Items, and the multi-select and radio types also add an "other" choice with free text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Dalladex.Fentevik.Api.Models.Common.FormElements
{
    /// <summary>
    /// Each member has an explicit number, so its numeric value stays the same if members are
    /// reordered; a new kind needs a number not already taken.
    /// </summary>
    public enum MobileFormElementType
    {
        ShortText = 0,
        LongText = 1,
        DropDownList = 2,
        SingleCheckbox = 3,
        MultiSelectCheckbox = 4,
        RadioButton = 5,
        Heading = 6,
        Paragraph = 7,
        DividingRule = 8,
        Date = 9,
        DateTime = 10,
        SelectionBreak = 11,
        Slider = 12
    }

    /// <summary>
    /// One element of a form: ElementType tells which of the Mobile*FormElement properties holds it;
    /// the others stay null.
    /// </summary>
    public class MobileFormElements
    {
        /// <summary>
        /// Selects which typed property below is expected to be filled; nothing in this class
        /// checks that the chosen property is set or that the others are null.
        /// </summary>
        public MobileFormElementType ElementType { get; set; }
        public MobileShortTextFormElement MobileShortTextFormElement { get; set; }
        public MobileLongTextFormElement MobileLongTextFormElement { get; set; }
        public MobileDropDownListFormElement MobileDropDownListFormElement { get; set; }
        public MobileSingleCheckboxFormElement MobileSingleCheckboxFormElement { get; set; }
        public MobileMultiSelectCheckboxFormElement MobileMultiSelectCheckboxFormElement { get; set; }
        public MobileRadioButtonFormElement MobileRadioButtonFormElement { get; set; }
        public MobileHeadingFormElement MobileHeadingFormElement { get; set; }
        public MobileSelectionBreakFormElement MobileSelectionBreakFormElement { get; set; }
        public MobileDateFormElement MobileDateFormElement { get; set; }
        public MobileDateTimeFormElement MobileDateTimeFormElement { get; set; }
        public MobileSliderFormElement MobileSliderFormElement { get; set; }
    }

    /// <summary>
    /// What every form element has. ValidationErrors raises PropertyChanged, so a control showing
    /// the element redraws its question when a check fails.
    /// </summary>
    public class MobileDataFormElement : INotifyPropertyChanged
    {
        private string _validationErrors;

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid? Id { get; set; }
        public int DataFieldIndex { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public bool IsRequired { get; set; }
        public bool InvisibleToAttendee { get; set; }
        /// <summary>
        /// A plain auto-property: unlike ValidationErrors it raises no PropertyChanged, so a view
        /// bound to it sees a change only when it reads the value again.
        /// </summary>
        public bool HasValidationErrors { get; set; }

        public string ValidationErrors
        {
            get => _validationErrors;
            set
            {
                // Strings compare by value, so setting the same text again, or null over null,
                // raises no PropertyChanged and a bound control does not redraw needlessly.
                if (_validationErrors == value) return;
                _validationErrors = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the call in the
        /// ValidationErrors setter reports "ValidationErrors" without passing it.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class MobileShortTextFormElement : MobileDataFormElement
    {
        public string Value { get; set; }
        public string DefaultValue { get; set; }
    }

    /// <summary>
    /// Adds no members; it reuses Value and DefaultValue from the short-text element and differs
    /// only by type.
    /// </summary>
    public class MobileLongTextFormElement : MobileShortTextFormElement
    {
    }

    public class MobileDropDownListFormElement : MobileDataFormElement, IHasMobileListItems
    {
        public List<string> Items { get; set; }
        public string Value { get; set; }
        public string DefaultValue { get; set; }
    }

    /// <summary>
    /// Value is "Yes" or "No".
    /// </summary>
    public class MobileSingleCheckboxFormElement : MobileDataFormElement
    {
        public string Value { get; set; }
        public string DefaultValue { get; set; }
    }

    /// <summary>
    /// IsSelected holds one flag per item.
    /// </summary>
    public class MobileMultiSelectCheckboxFormElement : MobileDataFormElement, IHasMobileListItems, IHasOtherOption
    {
        public List<string> Items { get; set; }
        /// <summary>
        /// Read by index together with Items: with Items [A, B, C] and IsSelected [true, false,
        /// true], A and C are chosen, so the two lists need the same length.
        /// </summary>
        public List<bool> IsSelected { get; set; }
        public bool IncludeOtherOption { get; set; }
        public string OtherValue { get; set; }
        /// <summary>
        /// This element has a Value but, unlike the other answer types, no DefaultValue.
        /// </summary>
        public string Value { get; set; }
    }

    public class MobileRadioButtonFormElement : MobileDataFormElement, IHasMobileListItems, IHasOtherOption
    {
        public List<string> Items { get; set; }
        public bool IncludeOtherOption { get; set; }
        public string OtherValue { get; set; }
        public string Value { get; set; }
        public string DefaultValue { get; set; }
    }

    public class MobileHeadingFormElement : MobileDataFormElement
    {
    }

    public class MobileSelectionBreakFormElement : MobileDataFormElement
    {
    }

    /// <summary>
    /// Value and DefaultValue hold a date in the invariant culture's short format.
    /// </summary>
    public class MobileDateFormElement : MobileDataFormElement
    {
        public string Value { get; set; }
        public string DefaultValue { get; set; }
    }

    /// <summary>
    /// The date is in Value; the time of day is kept apart as a 12-hour Hour, Minute and Meridiem
    /// ("AM" or "PM").
    /// </summary>
    public class MobileDateTimeFormElement : MobileDataFormElement
    {
        public string Value { get; set; }
        public string DefaultValue { get; set; }
        public string Hour { get; set; }
        public string Minute { get; set; }
        /// <summary>
        /// With Hour and Minute this gives the time of day, so 14:30 is held as Hour 2, Minute 30
        /// and Meridiem "PM", all as strings.
        /// </summary>
        public string Meridiem { get; set; }
        public string DefaultHour { get; set; }
        public string DefaultMinute { get; set; }
        public string DefaultMeridiem { get; set; }
    }

    public class MobileSliderFormElement : MobileDataFormElement
    {
        /// <summary>
        /// The range, preset and step are doubles, while the chosen Value is a string like the
        /// other answers, so it must be parsed before it can be compared with them.
        /// </summary>
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public double DefaultValue { get; set; }
        public double Step { get; set; }
        public string Value { get; set; }
    }
}
