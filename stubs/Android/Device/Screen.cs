// Stands in for the Android renderers and the touch screen: shows the page on top as text (printed
// whenever it changes) and carries out a user's commands on it. See Commands in Execute.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidStandIn
{
    public sealed class Screen : IDisposable
    {
        private static TextWriter _consoleOut;
        private static TextWriter _consoleError;

        private readonly UiLoop _loop;
        private readonly StringBuilder _output = new StringBuilder();
        private readonly List<object> _alerts = new List<object>();
        private readonly List<Page> _appeared = new List<Page>();
        private readonly Dictionary<Type, bool> _hasRenderer = new Dictionary<Type, bool>();
        private List<Item> _items = new List<Item>();
        private volatile string _text = "";
        private bool _disposed;

        internal Screen(UiLoop loop)
        {
            _loop = loop;
            Current = this;
            _consoleOut ??= Console.Out;
            _consoleError ??= Console.Error;
            Console.SetOut(new Recorder(_consoleOut, _output));
            Console.SetError(new Recorder(_consoleError, _output));

            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, args) => AddAlert(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet", (page, args) => AddAlert(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, "Xamarin.SendPrompt", (page, args) => AddAlert(args));
            loop.Drained = Refresh;
        }

        internal static Screen Current { get; private set; }

        /// <summary>The activity on screen; renderers get it as their context.</summary>
        internal Activity Activity { get; set; }

        /// <summary>What the screen shows now (the page on top, and an alert over it).</summary>
        public string Text => _text;

        /// <summary>All that the app printed since it started: screens, notifications, opened links, errors.</summary>
        public string Output
        {
            get { lock (_output) return _output.ToString(); }
        }

        /// <summary>Carries out one command on the UI loop, as a user would, and returns once it has run.</summary>
        public void Send(string command)
        {
            if (_disposed) throw new InvalidOperationException("The app has stopped.");
            _loop.Invoke(() =>
            {
                try
                {
                    Execute(command.Trim());
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"[crash] {e}");
                }
                Refresh();
            });
        }

        /// <summary>Waits until the screen shows the text; throws with what it shows otherwise.</summary>
        public void WaitFor(string text, int timeoutMs = 15000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!Text.Contains(text, StringComparison.OrdinalIgnoreCase))
            {
                if (DateTime.UtcNow > end)
                {
                    var output = Output;
                    throw new TimeoutException($"\"{text}\" was not shown within {timeoutMs} ms. The screen shows:\n{Text}\n--- last output ---\n{output.Substring(Math.Max(0, output.Length - 4000))}");
                }
                Thread.Sleep(50);
            }
        }

        /// <summary>Waits until the app has been idle a moment (or 10 s passed), so that what a command set going shows.</summary>
        internal void Settle()
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!_loop.IsIdleFor(TimeSpan.FromMilliseconds(300)) && DateTime.UtcNow < end) Thread.Sleep(50);
        }

        public void Quit() => Dispose();

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _loop.Stop();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, "Xamarin.SendAlert");
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet");
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, "Xamarin.SendPrompt");
            Console.SetOut(_consoleOut);
            Console.SetError(_consoleError);
            if (Current == this) Current = null;
        }

        private void AddAlert(object args)
        {
            lock (_alerts) _alerts.Add(args);
            _loop.Post(() => { });
        }

        // ---- Showing ---------------------------------------------------------------------------

        /// <summary>Shows the page on top: pages it covers disappear, pages it brings appear, and it is printed if it changed.</summary>
        internal void Refresh()
        {
            if (_disposed) return;
            var page = (Page)null;
            for (var i = 0; i < 5; i++)
            {
                var shown = Shown(out page);
                foreach (var gone in _appeared.Where(p => !shown.Contains(p)).Reverse().ToList())
                {
                    _appeared.Remove(gone);
                    Guard(gone.SendDisappearing);
                }
                var changed = false;
                foreach (var added in shown.Where(p => !_appeared.Contains(p)).ToList())
                {
                    _appeared.Add(added);
                    added.IsPlatformEnabled = true;
                    CreateRenderer(added);
                    Guard(added.SendAppearing);
                    changed = true;
                }
                if (!changed) break;
            }

            var view = new PageText(this);
            view.Render(page);
            _items = view.Items;
            var text = view.ToString();
            if (text == _text) return;
            _text = text;
            Console.WriteLine($"----------------------------------------\n{text}");
        }

        /// <summary>An exception from the app's page events is printed, as a crash would show; the screen goes on.</summary>
        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"[crash] {e}");
            }
        }

        /// <summary>The pages on screen now (containers first) and the one whose content shows.</summary>
        private List<Page> Shown(out Page top)
        {
            var shown = new List<Page>();
            top = null;
            var root = Xamarin.Forms.Application.Current?.MainPage;
            if (root == null) return shown;
            var modal = root.Navigation.ModalStack.LastOrDefault();
            top = Expand(modal ?? root, shown);
            var popup = Popups().LastOrDefault();
            if (popup != null) top = Expand(popup, shown);
            return shown;
        }

        private static Page Expand(Page page, List<Page> shown)
        {
            shown.Add(page);
            switch (page)
            {
                case FlyoutPage flyout:
                    var menu = Expand(flyout.Flyout, shown);
                    var detail = Expand(flyout.Detail, shown);
                    return flyout.IsPresented ? menu : detail;
                case NavigationPage navigation when navigation.CurrentPage != null:
                    return Expand(navigation.CurrentPage, shown);
                case TabbedPage tabbed when tabbed.CurrentPage != null:
                    return Expand(tabbed.CurrentPage, shown);
                default:
                    return page;
            }
        }

        /// <summary>The pages on the popup stack of Rg.Plugins.Popup's stand-in, when the app has it.</summary>
        internal static List<Page> Popups()
        {
            var navigation = PopupNavigation();
            var stack = navigation?.GetType().GetProperty("PopupStack")?.GetValue(navigation) as IEnumerable;
            return stack?.OfType<Page>().ToList() ?? new List<Page>();
        }

        internal static object PopupNavigation() =>
            FindType("Rg.Plugins.Popup.Services.PopupNavigation")?.GetProperty("Instance")?.GetValue(null);

        private static Type FindType(string name) => Launcher.AppAssemblies.Select(a => a.GetType(name)).FirstOrDefault(t => t != null);

        /// <summary>Creates the renderer registered for the element's type, once, as the platform does when it shows it.</summary>
        private IVisualElementRenderer CreateRenderer(VisualElement element)
        {
            var renderer = Platform.GetRenderer(element);
            if (renderer != null) return renderer;
            var type = element.GetType();
            // Only element types that Registrar.Registered has a handler for get a renderer here,
            // and the lookup is cached per type for this screen. On Android every shown element
            // gets a renderer, built-in controls included.
            if (!_hasRenderer.TryGetValue(type, out var has)) _hasRenderer[type] = has = Registrar.Registered.GetHandlerType(type) != null;
            return has ? Platform.CreateRendererWithContext(element, Activity) : null;
        }

        // ---- Commands --------------------------------------------------------------------------

        private void Execute(string command)
        {
            var space = command.IndexOf(' ');
            var verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : command.Substring(space + 1).Trim();
            switch (verb)
            {
                case "tap": Tap(rest); break;
                case "type": Type(rest); break;
                case "pick": Pick(rest); break;
                case "toggle": Toggle(rest); break;
                case "select": Select(rest); break;
                case "back": Back(); break;
                case "menu": Menu(); break;
                case "answer": Answer(rest); break;
                case "scan": Scan(rest); break;
                case "push": Push(rest); break;
                case "newtoken": if (Firebase.Messaging.FirebaseMessaging.IssueToken() == null) Console.WriteLine("[screen] the app takes no push messages"); break;
                case "refresh": PullToRefresh(); break;
                default: Console.WriteLine($"[screen] unknown command \"{command}\"; commands: tap TEXT, type FIELD TEXT, pick N, toggle FIELD, select FIELD ITEM, back, menu, answer TEXT, scan CODE, push MESSAGE, newtoken, refresh, quit"); break;
            }
        }

        private void Tap(string text)
        {
            var items = _items.SelectMany(i => i.Inside.Append(i)).Where(i => i.Tap != null).ToList();
            var item = items.FirstOrDefault(i => Same(i.Text, text) || i.Parts.Any(p => Same(p, text)))
                       ?? items.FirstOrDefault(i => i.Text.Contains(text, StringComparison.OrdinalIgnoreCase));
            if (item == null) Console.WriteLine($"[screen] nothing to tap shows \"{text}\"");
            else item.Tap();
        }

        /// <summary>"pick N" taps row N; "pick N TEXT" taps the button or tappable label TEXT inside row N.</summary>
        private void Pick(string arguments)
        {
            var space = arguments.IndexOf(' ');
            var number = space < 0 ? arguments : arguments.Substring(0, space);
            var text = space < 0 ? "" : arguments.Substring(space + 1).Trim();
            var item = _items.FirstOrDefault(i => i.Row > 0 && i.Row.ToString() == number);
            if (item != null && text.Length > 0)
                item = item.Inside.FirstOrDefault(i => Same(i.Text, text)) ?? item.Inside.FirstOrDefault(i => i.Text.Contains(text, StringComparison.OrdinalIgnoreCase));
            if (item?.Tap == null) Console.WriteLine($"[screen] no row {arguments} on this screen");
            else item.Tap();
        }

        private void Type(string fieldAndText)
        {
            var (item, text) = Field(fieldAndText, i => i.Type != null);
            if (item == null) Console.WriteLine($"[screen] no field to type in for \"{fieldAndText}\"");
            else item.Type(text);
        }

        private void Toggle(string field)
        {
            var (item, rest) = Field(field, i => i.Toggle != null);
            if (item == null || rest.Length > 0) Console.WriteLine($"[screen] no switch or checkbox \"{field}\"");
            else item.Toggle();
        }

        private void Select(string fieldAndItem)
        {
            var (item, choice) = Field(fieldAndItem, i => i.Select != null);
            if (item == null) Console.WriteLine($"[screen] no picker for \"{fieldAndItem}\"");
            else if (!item.Select(choice)) Console.WriteLine($"[screen] \"{item.Text}\" has no item \"{choice}\"");
        }

        /// <summary>The field whose name is the longest start of the arguments, and what follows the name.</summary>
        private (Item, string) Field(string arguments, Func<Item, bool> kind)
        {
            var best = _items.Where(kind)
                .SelectMany(i => i.Names.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => (item: i, name: n.Trim().TrimEnd(':', '*', ' '))))
                .Where(c => c.name.Length > 0 && arguments.StartsWith(c.name, StringComparison.OrdinalIgnoreCase)
                            && (arguments.Length == c.name.Length || arguments[c.name.Length] == ' '))
                .OrderByDescending(c => c.name.Length)
                .FirstOrDefault();
            return best.item == null ? (null, arguments) : (best.item, arguments.Substring(best.name.Length).Trim());
        }

        private void Back()
        {
            var popup = Popups().LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed()) PopPopup();
                return;
            }
            var root = Xamarin.Forms.Application.Current?.MainPage;
            var modal = root?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) root.Navigation.PopModalAsync();
                return;
            }
            if (root == null || !root.SendBackButtonPressed()) Console.WriteLine("[screen] nothing to go back to: the app would close");
        }

        internal static void PopPopup()
        {
            var navigation = PopupNavigation();
            navigation.GetType().GetMethod("PopAsync", new[] { typeof(bool) }).Invoke(navigation, new object[] { false });
        }

        private void Menu()
        {
            var root = Xamarin.Forms.Application.Current?.MainPage;
            var flyout = root?.Navigation.ModalStack.LastOrDefault() as FlyoutPage ?? root as FlyoutPage;
            if (flyout == null) Console.WriteLine("[screen] this screen has no menu");
            else flyout.IsPresented = true;
        }

        private void Answer(string text)
        {
            object alert;
            lock (_alerts) alert = _alerts.LastOrDefault();
            switch (alert)
            {
                case AlertArguments a when Same(a.Accept, text) || Same(a.Cancel, text):
                    Remove(alert);
                    a.SetResult(Same(a.Accept, text));
                    break;
                case ActionSheetArguments s when s.Buttons.Concat(new[] { s.Cancel, s.Destruction }).Any(b => Same(b, text)):
                    Remove(alert);
                    s.SetResult(s.Buttons.Concat(new[] { s.Cancel, s.Destruction }).First(b => Same(b, text)));
                    break;
                // A prompt has no field to type in here. The answer is taken as the typed value
                // and confirms it at once, so any text other than the Cancel button's becomes the
                // result, even the Accept button's text. The Cancel text gives null, as cancelling
                // does on a device.
                case PromptArguments p:
                    Remove(alert);
                    p.SetResult(Same(p.Cancel, text) ? null : text);
                    break;
                case null:
                    Console.WriteLine("[screen] no alert to answer");
                    break;
                default:
                    Console.WriteLine($"[screen] the alert has no button \"{text}\"");
                    break;
            }
        }

        private void Remove(object alert)
        {
            lock (_alerts) _alerts.Remove(alert);
        }

        private void Scan(string code)
        {
            var deliver = FindType("ZXing.Mobile.MobileBarcodeScanner")?.GetMethod("DeliverScan", new[] { typeof(string) });
            if (deliver == null || !(bool)deliver.Invoke(null, new object[] { code })) Console.WriteLine("[screen] no scanner is open");
        }

        /// <summary>Delivers a push message to the head's messaging service, as FCM would.</summary>
        private void Push(string message)
        {
            var service = Firebase.Messaging.FirebaseMessaging.Service();
            if (service == null)
            {
                Console.WriteLine("[screen] the app takes no push messages");
                return;
            }
            service.OnMessageReceived(new Firebase.Messaging.RemoteMessage(new Dictionary<string, string> { ["message"] = message }));
        }

        /// <summary>Pulls down the first list on the page on top that refreshes when pulled, as a finger would.</summary>
        private void PullToRefresh()
        {
            Shown(out var page);
            var pulled = page == null ? null : PageText.Descendants(page).FirstOrDefault(e => e is ListView l && l.IsPullToRefreshEnabled || e is RefreshView);
            switch (pulled)
            {
                case ListView listView:
                    ((IListViewController)listView).SendRefreshing();
                    break;
                case RefreshView refreshView when refreshView.IsEnabled:
                    refreshView.IsRefreshing = true;
                    break;
                default:
                    Console.WriteLine("[screen] nothing on this screen refreshes when pulled");
                    break;
            }
        }

        private static bool Same(string a, string b) => a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        // ---- The text of a page ----------------------------------------------------------------

        /// <summary>One thing on screen that a command can act on.</summary>
        private sealed class Item
        {
            public string Text = "";
            public List<string> Parts = new List<string>();
            public List<string> Names = new List<string>();
            public int Row;
            public Action Tap;
            public Action<string> Type;
            public Action Toggle;
            public Func<string, bool> Select;
            /// <summary>A row's buttons, image buttons and tappable labels, each tappable by its own text.</summary>
            public List<Item> Inside = new List<Item>();
        }

        /// <summary>Renders one page: its lines in tree order and the items they show.</summary>
        private sealed class PageText
        {
            private readonly Screen _screen;
            private readonly List<string> _lines = new List<string>();
            private readonly List<Item> _waitingForLabel = new List<Item>();
            private string _lastLabel;
            private int _rows;
            private int _dates;
            private int _times;

            public PageText(Screen screen) => _screen = screen;

            public List<Item> Items { get; } = new List<Item>();

            public override string ToString() => string.Join("\n", _lines);

            public void Render(Page page)
            {
                if (page == null)
                {
                    _lines.Add("(no page)");
                    return;
                }

                var menu = Ancestors(page).OfType<FlyoutPage>().Any(f => !f.IsPresented);
                _lines.Add($"=== {(string.IsNullOrEmpty(page.Title) ? $"({page.GetType().Name})" : page.Title)} ===" + (menu ? "   [menu]" : ""));
                var toolbar = Ancestors(page).SelectMany(p => p.ToolbarItems).ToList();
                if (toolbar.Count > 0)
                {
                    // An item without text shows its icon, as an image button does.
                    string Shows(ToolbarItem t) => string.IsNullOrEmpty(t.Text) && t.IconImageSource != null ? $"image {Source(t.IconImageSource)}" : t.Text;
                    _lines.Add("toolbar: " + string.Join(" ", toolbar.Select(t => $"[ {Shows(t)} ]")));
                    foreach (var toolbarItem in toolbar)
                    {
                        var item = toolbarItem;
                        Items.Add(new Item { Text = Shows(item) ?? "", Tap = () => ((IMenuItemController)item).Activate() });
                    }
                }
                var tabbed = Ancestors(page).OfType<TabbedPage>().LastOrDefault();
                if (tabbed != null)
                {
                    _lines.Add("tabs: " + string.Join(" ", tabbed.Children.Select(t => t == tabbed.CurrentPage ? $"[*{t.Title}*]" : $"[ {t.Title} ]")));
                    foreach (var tab in tabbed.Children)
                    {
                        var child = tab;
                        Items.Add(new Item { Text = tab.Title ?? "", Tap = () => tabbed.CurrentPage = child });
                    }
                }
                Visit(page);
                RenderAlert();
            }

            /// <summary>The pages from the app's root down to this one.</summary>
            private static IEnumerable<Page> Ancestors(Page page)
            {
                var pages = new List<Page>();
                for (Element e = page; e != null; e = e.Parent)
                {
                    if (e is Page p) pages.Insert(0, p);
                }
                return pages;
            }

            private void RenderAlert()
            {
                object alert;
                lock (_screen._alerts) alert = _screen._alerts.LastOrDefault();
                switch (alert)
                {
                    case AlertArguments a:
                        _lines.Add($"--- alert: {a.Title} ---");
                        if (!string.IsNullOrEmpty(a.Message)) _lines.Add(a.Message);
                        _lines.Add(string.Join(" ", new[] { a.Cancel, a.Accept }.Where(b => b != null).Select(b => $"[ {b} ]")));
                        break;
                    case ActionSheetArguments s:
                        _lines.Add($"--- choose: {s.Title} ---");
                        _lines.AddRange(s.Buttons.Concat(new[] { s.Destruction, s.Cancel }).Where(b => b != null).Select(b => $"[ {b} ]"));
                        break;
                    case PromptArguments p:
                        _lines.Add($"--- prompt: {p.Title} ---");
                        if (!string.IsNullOrEmpty(p.Message)) _lines.Add(p.Message);
                        _lines.Add($"{p.Placeholder}: [{p.InitialValue}]");
                        _lines.Add(string.Join(" ", new[] { p.Cancel, p.Accept }.Where(b => b != null).Select(b => $"[ {b} ]")));
                        break;
                }
            }

            private void Visit(Element element)
            {
                if (element is VisualElement visual)
                {
                    if (!visual.IsVisible) return;
                    var renderer = _screen.CreateRenderer(visual);
                    if (renderer != null && RenderNative(renderer)) return;
                }

                switch (element)
                {
                    case Label label:
                        var text = LabelText(label);
                        if (string.IsNullOrEmpty(text)) return;
                        if (Tappable(label) != null)
                        {
                            AddTappable(label, text);
                            return;
                        }
                        _lines.Add(text);
                        _lastLabel = text;
                        foreach (var waiting in _waitingForLabel) waiting.Names.Add(text);
                        _waitingForLabel.Clear();
                        return;
                    case Button button:
                        AddLine($"[ {button.Text} ]", new Item { Text = button.Text ?? "", Tap = () => { if (button.IsEnabled) ((IButtonController)button).SendClicked(); } });
                        return;
                    case ImageButton imageButton:
                        AddLine($"[ image {Source(imageButton.Source)} ]", new Item { Text = Source(imageButton.Source), Tap = () => { if (imageButton.IsEnabled) ((IButtonController)imageButton).SendClicked(); } });
                        return;
                    case Entry entry:
                        AddField(entry, entry.Placeholder, entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : entry.Text,
                            t => TypeInto(entry, () => entry.Text = t));
                        return;
                    case Editor editor:
                        AddField(editor, editor.Placeholder, editor.Text, t => TypeInto(editor, () => editor.Text = t));
                        return;
                    case DatePicker datePicker:
                        // Dates are shown and typed as yyyy-MM-dd whatever the picker's Format is.
                        // On Android the picker shows the date in its Format (the short date
                        // pattern by default), and the user picks it in a dialog.
                        AddField(datePicker, Numbered("date", ref _dates), datePicker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), t =>
                        {
                            if (DateTime.TryParseExact(t, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) datePicker.Date = date;
                            else Console.WriteLine($"[screen] \"{t}\" is not a date (yyyy-MM-dd)");
                        });
                        return;
                    case TimePicker timePicker:
                        // Times are shown as 24-hour hh:mm and typed as h:mm, so typing 9:05 sets
                        // 09:05; Format is ignored. On Android the picker uses its Format, the
                        // short time pattern by default.
                        AddField(timePicker, Numbered("time", ref _times), timePicker.Time.ToString(@"hh\:mm"), t =>
                        {
                            if (TimeSpan.TryParseExact(t, @"h\:mm", CultureInfo.InvariantCulture, out var time)) timePicker.Time = time;
                            else Console.WriteLine($"[screen] \"{t}\" is not a time (HH:mm)");
                        });
                        return;
                    case Slider slider:
                        // The user drags the slider to a value: "type slider 8".
                        AddField(slider, "slider", slider.Value.ToString(CultureInfo.InvariantCulture), t =>
                        {
                            if (double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out var value)) slider.Value = value;
                            else Console.WriteLine($"[screen] \"{t}\" is not a number");
                        });
                        return;
                    case SearchBar searchBar:
                        AddField(searchBar, searchBar.Placeholder, searchBar.Text, t => { searchBar.Text = t; ((ISearchBarController)searchBar).OnSearchButtonPressed(); });
                        return;
                    case Switch toggle:
                        AddToggle(toggle, $"switch: {(toggle.IsToggled ? "on" : "off")}", () => toggle.IsToggled = !toggle.IsToggled);
                        return;
                    case CheckBox checkBox:
                        AddToggle(checkBox, checkBox.IsChecked ? "[x]" : "[ ]", () => checkBox.IsChecked = !checkBox.IsChecked);
                        return;
                    case Picker picker:
                        var pickerItem = new Item
                        {
                            Text = picker.Title ?? "",
                            Names = { picker.Title, XName(picker), _lastLabel },
                            Select = choice =>
                            {
                                var index = picker.Items.ToList().FindIndex(i => Same(i, choice));
                                if (index < 0) index = picker.Items.ToList().FindIndex(i => i.Contains(choice, StringComparison.OrdinalIgnoreCase));
                                if (index >= 0) picker.SelectedIndex = index;
                                return index >= 0;
                            },
                        };
                        var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                        AddLine($"{picker.Title}: <{selected}>", pickerItem);
                        return;
                    case ActivityIndicator indicator:
                        if (indicator.IsRunning) _lines.Add("(busy)");
                        return;
                    case WebView webView:
                        _lines.Add($"[web: {(webView.Source as UrlWebViewSource)?.Url ?? HtmlText(webView.Source)}]");
                        return;
                    case ListView listView:
                        RenderList(listView);
                        return;
                    case ItemsView itemsView:
                        RenderItems(itemsView);
                        return;
                    case Image image:
                        if (Tappable(image) != null) AddTappable(image, $"image {Source(image.Source)}");
                        return;
                    case Xamarin.Forms.View view when Tappable(view) != null:
                        var tappableText = string.Join(" | ", Texts(view));
                        AddTappable(view, tappableText);
                        // A field inside stays typable (a poll's "other" answer), named by the view's text.
                        foreach (var field in Descendants(view).Where(d => d is Entry || d is Editor).ToList())
                        {
                            _lastLabel = tappableText;
                            Visit(field);
                        }
                        return;
                }

                var rows = element is Layout layout && BindableLayout.GetItemsSource(layout) != null;
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                {
                    if (rows && child is Xamarin.Forms.View row) AddRow(row, () => TapInside(row));
                    else Visit(child);
                }
            }

            /// <summary>A control that a renderer replaced with a native view the screen can show.</summary>
            private bool RenderNative(IVisualElementRenderer renderer)
            {
                var control = renderer.GetType().GetProperty("Control")?.GetValue(renderer);
                switch (control)
                {
                    case Android.Widget.CompoundButton button:
                        AddToggle((VisualElement)renderer.Element, $"{(button.Checked ? "[x]" : "[ ]")} {button.Text}".TrimEnd(), () => button.Checked = !button.Checked, button.Text);
                        return true;
                    case Android.Widget.LinearLayout row when row.ChildCount > 0 && Enumerable.Range(0, row.ChildCount).All(i => row.GetChildAt(i) is Android.Widget.ImageView):
                        // A row of star images (the head's rating): "*" for a filled star, "." for an empty one; "tap star N" clicks one.
                        var stars = Enumerable.Range(0, row.ChildCount).Select(i => (Android.Widget.ImageView)row.GetChildAt(i)).ToList();
                        var filled = DrawableId("yellowstar");
                        _lines.Add($"rating: [{string.Concat(stars.Select(s => s.ImageResource == filled ? '*' : '.'))}]");
                        for (var i = 0; i < stars.Count; i++)
                        {
                            var star = stars[i];
                            Items.Add(new Item { Text = $"star {i + 1}", Tap = star.PerformClick });
                        }
                        return true;
                    case Android.Webkit.WebView webView:
                        _lines.Add($"[web: {webView.Url ?? HtmlText(((WebView)renderer.Element).Source)}]");
                        return true;
                    default:
                        return false;
                }
            }

            /// <summary>The id (in the head's Resource.Drawable) of the drawable whose file has this name.</summary>
            private static int? DrawableId(string name) =>
                (int?)Launcher.Head.GetTypes().Where(t => t.Name == "Drawable" && t.DeclaringType?.Name == "Resource")
                    .SelectMany(t => t.GetFields()).FirstOrDefault(f => f.IsLiteral && f.Name == name)?.GetRawConstantValue();

            /// <summary>"date" for the first date picker on the page, then "date 2", "date 3"...</summary>
            private static string Numbered(string kind, ref int count) => ++count == 1 ? kind : $"{kind} {count}";

            /// <summary>The user taps into the field, types, and moves on: Focused, the text, then Unfocused (pages may save then).</summary>
            private static void TypeInto(VisualElement field, Action type)
            {
                ((IElementController)field).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                // The whole text is assigned at once, so TextChanged fires at most once for it. On
                // a device the keyboard changes the text one key at a time.
                type();
                ((IElementController)field).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            }

            private void AddLine(string line, Item item)
            {
                _lines.Add(line);
                Items.Add(item);
            }

            private void AddField(VisualElement field, string placeholder, string text, Action<string> type)
            {
                var line = string.IsNullOrEmpty(placeholder) ? $"[{text}]" : $"{placeholder}: [{text}]";
                AddLine(line, new Item { Text = placeholder ?? "", Names = { placeholder, XName(field), _lastLabel }, Type = type });
            }

            private void AddToggle(VisualElement element, string line, Action toggle, string caption = null)
            {
                var item = new Item { Text = caption ?? _lastLabel ?? "", Names = { caption, XName(element), _lastLabel }, Toggle = toggle, Tap = toggle };
                if (caption == null) _waitingForLabel.Add(item);
                AddLine(line, item);
            }

            private void AddTappable(Xamarin.Forms.View view, string text)
            {
                var recognizer = Tappable(view);
                AddLine($"[ {text} ]", new Item { Text = text, Parts = Texts(view), Tap = () => recognizer.SendTapped(view) });
            }

            private void AddRow(Xamarin.Forms.View row, Action tap) => AddRow(Texts(row), tap, row);

            private void AddRow(List<string> texts, Action tap, Element row = null)
            {
                var number = ++_rows;
                var text = string.Join(" | ", texts);
                AddLine($"{number}. {text}", new Item { Text = text, Parts = texts, Row = number, Tap = tap, Inside = row == null ? new List<Item>() : TappablesInside(row) });
            }

            private static List<Item> TappablesInside(Element row)
            {
                var items = new List<Item>();
                foreach (var element in Descendants(row))
                {
                    switch (element)
                    {
                        case Button button:
                            items.Add(new Item { Text = button.Text ?? "", Tap = () => { if (button.IsEnabled) ((IButtonController)button).SendClicked(); } });
                            break;
                        case ImageButton imageButton:
                            items.Add(new Item { Text = Source(imageButton.Source), Tap = () => { if (imageButton.IsEnabled) ((IButtonController)imageButton).SendClicked(); } });
                            break;
                        case Label label when Tappable(label) != null:
                            items.Add(new Item { Text = LabelText(label) ?? "", Tap = () => Tappable(label).SendTapped(label) });
                            break;
                    }
                }
                return items;
            }

            private void RenderList(ListView listView)
            {
                var controller = (IListViewController)listView;
                var cells = (ITemplatedItemsList<Cell>)listView.TemplatedItems;
                if (listView.IsGroupingEnabled)
                {
                    for (var g = 0; g < cells.Count; g++)
                    {
                        var group = cells.GetGroup(g);
                        var header = CellTexts(group.HeaderContent);
                        if (header.Count > 0) _lines.Add($"-- {string.Join(" | ", header)} --");
                        for (var i = 0; i < group.Count; i++)
                        {
                            var cell = group[i];
                            _screen.Appear(controller, cell);
                            var (groupIndex, index) = (g, i);
                            var view = (cell as ViewCell)?.View;
                            if (cell.IsEnabled) AddRow(CellTexts(cell), () => { if (view == null || !TapInside(view)) controller.NotifyRowTapped(groupIndex, index, cell); }, view);
                        }
                    }
                    return;
                }
                for (var i = 0; i < cells.Count; i++)
                {
                    var cell = cells[i];
                    _screen.Appear(controller, cell);
                    var index = i;
                    var view = (cell as ViewCell)?.View;
                    AddRow(CellTexts(cell), () => { if (view == null || !TapInside(view)) controller.NotifyRowTapped(index, cell); }, view);
                }
            }

            private void RenderItems(ItemsView itemsView)
            {
                var items = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                if (items.Count == 0 && itemsView.EmptyView is string empty) _lines.Add(empty);
                foreach (var item in items)
                {
                    var row = _screen.ItemView(itemsView, item);
                    if (row == null)
                    {
                        AddRow(new List<string> { item?.ToString() }, () => Select(itemsView, item));
                        continue;
                    }
                    AddRow(row, () =>
                    {
                        if (!TapInside(row)) Select(itemsView, item);
                    });
                }
            }

            private static void Select(ItemsView itemsView, object item)
            {
                if (itemsView is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None) selectable.SelectedItem = item;
            }

            /// <summary>A row's tap goes to the first tappable view or button inside it.</summary>
            private static bool TapInside(Element row)
            {
                // A tap on a row goes to the first tap gesture, button or image button inside it,
                // in tree order. Only a list or collection row with none of these is selected or
                // reported as tapped. On a device the touch goes to whatever lies under the
                // finger.
                foreach (var element in Descendants(row))
                {
                    if (element is Xamarin.Forms.View view && Tappable(view) is TapGestureRecognizer recognizer)
                    {
                        recognizer.SendTapped(view);
                        return true;
                    }
                    if (element is Button || element is ImageButton)
                    {
                        ((IButtonController)element).SendClicked();
                        return true;
                    }
                }
                return false;
            }

            internal static IEnumerable<Element> Descendants(Element element)
            {
                yield return element;
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                {
                    if (child is VisualElement v && !v.IsVisible) continue;
                    foreach (var d in Descendants(child)) yield return d;
                }
            }

            private static List<string> CellTexts(Cell cell)
            {
                switch (cell)
                {
                    case null: return new List<string>();
                    case TextCell text: return new[] { text.Text, text.Detail }.Where(t => !string.IsNullOrEmpty(t)).ToList();
                    case SwitchCell toggle: return new List<string> { $"{toggle.Text}: {(toggle.On ? "on" : "off")}" };
                    case EntryCell entry: return new List<string> { $"{entry.Label}: [{entry.Text}]" };
                    case ViewCell viewCell when viewCell.View != null: return Texts(viewCell.View);
                    default: return new List<string>();
                }
            }

            /// <summary>The visible texts inside a view, in tree order.</summary>
            private static List<string> Texts(Element element)
            {
                var texts = new List<string>();
                foreach (var e in Descendants(element))
                {
                    switch (e)
                    {
                        case Label label: texts.Add(LabelText(label)); break;
                        case Button button: texts.Add(button.Text); break;
                        case ImageButton imageButton: texts.Add($"image {Source(imageButton.Source)}"); break;
                        case Entry entry: texts.Add(entry.Text ?? entry.Placeholder); break;
                        case Switch toggle: texts.Add(toggle.IsToggled ? "on" : "off"); break;
                    }
                }
                texts = texts.Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
                if (texts.Count == 0)
                {
                    var image = Descendants(element).OfType<Image>().FirstOrDefault();
                    if (image != null) texts.Add($"image {Source(image.Source)}");
                }
                return texts;
            }

            /// <summary>What an HTML source shows: its text, the tags dropped.</summary>
            private static string HtmlText(WebViewSource source) =>
                source is HtmlWebViewSource html ? System.Text.RegularExpressions.Regex.Replace(html.Html ?? "", @"(\s*<[^>]*>\s*)+", " ").Trim() : null;

            private static string LabelText(Label label) =>
                label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

            private static TapGestureRecognizer Tappable(Xamarin.Forms.View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();

            private static string Source(ImageSource source)
            {
                switch (source)
                {
                    case FileImageSource file: return file.File;
                    case UriImageSource uri: return uri.Uri?.ToString();
                    case FontImageSource font: return font.Glyph;
                    default: return "";
                }
            }

            /// <summary>The x:Name of the element: the page's field that holds it.</summary>
            private static string XName(Element element)
            {
                for (var e = element.Parent; e != null; e = e.Parent)
                {
                    var field = e.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(f => typeof(Element).IsAssignableFrom(f.FieldType) && ReferenceEquals(f.GetValue(e), element));
                    if (field != null) return field.Name;
                    if (e is Page) break;
                }
                return null;
            }
        }

        private readonly System.Runtime.CompilerServices.ConditionalWeakTable<Cell, object> _appearedCells =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Cell, object>();

        /// <summary>A list row shown for the first time appears (ItemAppearing), as the platform's list does for the rows it shows.</summary>
        private void Appear(IListViewController list, Cell cell)
        {
            // Each cell appears once for the life of this screen, posted just after the first
            // render that lists it. Every listed row appears, not only those in view. On Android,
            // ItemAppearing fires for rows as they scroll into view, and again each time they
            // return.
            if (_appearedCells.TryGetValue(cell, out _)) return;
            _appearedCells.Add(cell, null);
            _loop.Post(() => Guard(() => list.SendCellAppearing(cell)));
        }

        /// <summary>The view an ItemsView's template makes for an item, made once and kept while the item is listed.</summary>
        private readonly System.Runtime.CompilerServices.ConditionalWeakTable<ItemsView, Dictionary<object, Xamarin.Forms.View>> _itemViews =
            new System.Runtime.CompilerServices.ConditionalWeakTable<ItemsView, Dictionary<object, Xamarin.Forms.View>>();

        private Xamarin.Forms.View ItemView(ItemsView itemsView, object item)
        {
            if (item == null) return null;
            // Views are kept per item, with items compared by Equals, so every item in the source
            // gets a view at once and keeps it across renders. Android's CollectionView builds
            // views only for visible items and recycles them.
            var views = _itemViews.GetOrCreateValue(itemsView);
            if (views.TryGetValue(item, out var view)) return view;
            var template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : itemsView.ItemTemplate;
            view = template?.CreateContent() as Xamarin.Forms.View;
            if (view == null) return null;
            view.BindingContext = item;
            view.Parent = itemsView;
            views[item] = view;
            return view;
        }

        /// <summary>Writes through to the console and keeps what was written.</summary>
        private sealed class Recorder : TextWriter
        {
            private readonly TextWriter _inner;
            private readonly StringBuilder _record;

            public Recorder(TextWriter inner, StringBuilder record)
            {
                _inner = inner;
                _record = record;
            }

            public override Encoding Encoding => _inner.Encoding;

            // The console is written outside the record's lock: writing standard error takes the
            // lock of Console.Out, which a writer of Console.Out holds while it waits for the record.
            public override void Write(char value)
            {
                lock (_record) _record.Append(value);
                _inner.Write(value);
            }

            public override void Write(string value)
            {
                lock (_record) _record.Append(value);
                _inner.Write(value);
            }

            public override void WriteLine(string value) => Write(value + Environment.NewLine);

            public override void Flush() => _inner.Flush();
        }
    }
}
