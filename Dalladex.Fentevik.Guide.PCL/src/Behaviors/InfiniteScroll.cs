/*
 * Runs a bound load-more command when a ListView shows its last item. Attaching stores the list
 * view and subscribes to its BindingContextChanged and ItemAppearing events, and detaching
 * unsubscribes both. Whenever the list's binding context changes, the behavior copies it onto
 * itself, so a LoadMoreCommand binding resolves against the list's view model. Every handler
 * catches and logs exceptions instead of letting them propagate.
 */
using System;
using System.Collections;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using System.Windows.Input;
using Xamarin.Forms;

namespace  Dalladex.Fentevik.Guide.PCL.Behaviors
{
    public class InfiniteScroll : Behavior<ListView>
    {
        /// <summary>
        /// This is bindable so it can point at a view-model command; while it stays null, appearing
        /// items trigger nothing.
        /// </summary>
        public static readonly BindableProperty LoadMoreCommandProperty =
                BindableProperty.Create("LoadMoreCommand", typeof(ICommand), typeof(InfiniteScroll), null);

        private ListView _listView;
        public ICommand LoadMoreCommand
        {
            get { return (ICommand)GetValue(LoadMoreCommandProperty); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }

        protected override void OnAttachedTo(ListView listView)
        {
            try
            {
                base.OnAttachedTo(listView);
                _listView = listView;
                listView.BindingContextChanged += Bindable_BindingContextChanged;
                listView.ItemAppearing += InfiniteListView_ItemAppearing;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        
        protected override void OnBindingContextChanged()
        {
            try
            {
                base.OnBindingContextChanged();
                BindingContext = _listView.BindingContext;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            try
            {
                base.OnDetachingFrom(bindable);
                bindable.BindingContextChanged -= Bindable_BindingContextChanged;
                bindable.ItemAppearing -= InfiniteListView_ItemAppearing;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void Bindable_BindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                OnBindingContextChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void InfiniteListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                // When CanExecute returns false the command is not run, so the command itself
                // decides when loading is allowed.
                if (LoadMoreCommand == null || !LoadMoreCommand.CanExecute(null))
                {
                    return;
                }

                var items = _listView.ItemsSource as IList;

                if (items == null)
                {
                    return;
                }

                // With an empty list the index is -1, which List<T> rejects by throwing; the catch
                // below logs that exception.
                var lastItem = items[items.Count - 1];

                var groupedLastItem = lastItem as IList;
                // In grouped lists each element is itself an IList, so the target is the last item
                // of the last group: groups [[a,b],[c,d]] give d.
                var currentItem = groupedLastItem != null ? groupedLastItem[groupedLastItem.Count - 1] : lastItem;

                // This is an object reference comparison, so the appearing item must be the very
                // instance held in the source.
                if (e.Item == currentItem)
                {
                    LoadMoreCommand.Execute(null);
                }
            }     
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
