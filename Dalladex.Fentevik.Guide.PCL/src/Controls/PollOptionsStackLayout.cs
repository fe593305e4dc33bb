/*
 * Shows a poll's options as a vertical stack and rebuilds its children each time a new ItemsSource
 * is assigned. Each PollOptionModel becomes a PollOptionGrid, or a PollOtherOptionGrid when
 * IsOtherOption is set. Each child gets the model as its binding context and a tap recognizer. A
 * tap is raised again as OptionClickedEvent with the tapped model. Focus and text changes from an
 * other-option grid are passed on with this layout as sender. Exceptions in these paths are logged
 * rather than thrown to the caller.
 */
using System;
using System.Collections;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Models;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
  public class PollOptionsStackLayout : StackLayout
  {
    public event OptionClickedEventHandler OptionClickedEvent;
    public event OtherOptionTextChangedEventHandler OtherOptionTextChangedEvent;
    public event OtherOptionFocusedEventHandler OtherOptionFocusedEvent;
    public delegate void OptionClickedEventHandler(object sender, PollOptionModel args);
    public delegate void OtherOptionFocusedEventHandler(object sender, FocusEventArgs args);
    public delegate void OtherOptionTextChangedEventHandler(object sender, EventArgs args);

    /// <summary>
    /// The callback rebuilds on each new value, including null, which leaves the stack empty.
    /// Xamarin.Forms skips the callback when the same instance is assigned again. Changes made
    /// inside the same collection are not picked up.
    /// </summary>
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
      "ItemsSource",
      typeof(IEnumerable),
      typeof(PollOptionsStackLayout),
      default(IEnumerable),
      BindingMode.OneWay,
      null,
      (bindable, oldValue, newValue) =>
      {
        var target = (PollOptionsStackLayout) bindable;
        target.PopulateItems();
      });


    public IEnumerable ItemsSource
    {
      get => (IEnumerable) GetValue(ItemsSourceProperty);
      set => SetValue(ItemsSourceProperty, value);
    }

    private void PopulateItems()
    {
      try
      {
        // Existing children are removed. Items from each newly assigned source replace them.
        foreach (var existing in Children)
        {
          // This layout's handlers are detached from other-option grids before they are discarded.
          if (existing is PollOtherOptionGrid oldOther)
          {
            oldOther.OtherTextBoxFocusedEvent -= OtherTextBoxFocused;
            oldOther.OtherTextBoxOnTextChangedEvent -= OtherTextBoxOnTextChangedEvent;
          }
        }
        Children.Clear();

        if (ItemsSource == null)
          return;

        foreach (var option in ItemsSource)
        {
          // Items that are not PollOptionModel are skipped, so a mixed source shows only its model
          // entries.
          var model = option as PollOptionModel;

          if (model == null)
            continue;

          Grid child;

          if (model.IsOtherOption)
          {
            var otherOption = new PollOtherOptionGrid(model.IsMultiSelect);
            otherOption.OtherTextBoxFocusedEvent += OtherTextBoxFocused;
            otherOption.OtherTextBoxOnTextChangedEvent += OtherTextBoxOnTextChangedEvent;
            child = otherOption;
          }
          else
          {
            child = new PollOptionGrid();
          }

          // The item itself is the tap parameter, which TapGestureRecognizerOnTapped reads back as
          // the model.
          var tgr = new TapGestureRecognizer
          {
            CommandParameter = option
          };
          tgr.Tapped += TapGestureRecognizerOnTapped;
          child.GestureRecognizers.Add(tgr);

          // The binding context lets the child grid's own bindings read the model's values.
          child.BindingContext = option;
          Children.Add(child);
        }
      }
      catch (Exception ex)
      {
        ex.LogException();
      }
    }

    private void TapGestureRecognizerOnTapped(object sender, EventArgs e)
    {
      try
      {
        var args = (TappedEventArgs) e;
        if (args == null)
          return;

        // Parameter is the item set in PopulateItems, which is always a PollOptionModel because
        // other items are skipped there.
        var selectedOption = args.Parameter as PollOptionModel;
        OptionClickedEvent?.Invoke(this, selectedOption);
      }
      catch (Exception ex)
      {
        ex.LogException();
      }
    }

    private void OtherTextBoxOnTextChangedEvent(object sender, EventArgs e)
    {
      try
      {
        // The original arguments are passed on unchanged, but the sender becomes this layout
        // rather than the inner grid.
        OtherOptionTextChangedEvent?.Invoke(this, e);
      }
      catch (Exception ex)
      {
        ex.LogException();
      }
    }

    private void OtherTextBoxFocused(object sender, FocusEventArgs e)
    {
      try
      {
        OtherOptionFocusedEvent?.Invoke(this, e);
      }
      catch (Exception ex)
      {
        ex.LogException();
      }
    }
  }
}
