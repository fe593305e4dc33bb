// Stand-in for Rg.Plugins.Popup's PopupNavigation: a stack of popups shown over the current page, top last.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public sealed class PopupNavigation
    {
        private readonly List<PopupPage> _stack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        /// <summary>The popups now shown, the top one last.</summary>
        public IReadOnlyList<PopupPage> PopupStack => _stack.AsReadOnly();

        /// <summary>Raised after a popup is shown or closed, so the screen can redraw.</summary>
        public event EventHandler<PopupPage> Pushed;
        public event EventHandler<PopupPage> Popped;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (_stack.Contains(page)) throw new InvalidOperationException("The page is already in the popup stack.");
            // A popup is not inside the navigation tree, so it hangs off the application for its
            // resources and is marked as shown, or its DisplayAlert would never be sent.
            if (page.Parent == null) page.Parent = Application.Current;
            page.IsPlatformEnabled = true;
            _stack.Add(page);
            page.SendAppearing();
            Pushed?.Invoke(this, page);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_stack.Count == 0) throw new InvalidOperationException("No page in the popup stack.");
            var page = _stack[_stack.Count - 1];
            _stack.RemoveAt(_stack.Count - 1);
            page.SendDisappearing();
            Popped?.Invoke(this, page);
            return Task.CompletedTask;
        }
    }
}
