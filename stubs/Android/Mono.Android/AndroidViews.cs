// Stands in for Mono.Android's Android.Views, Android.Widget, Android.Graphics(.Drawables) and
// Android.Webkit: native views that keep their state (text, checked, children, loaded URL) so that
// renderers run; nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
        internal int ThemeResource;

        /// <summary>
        /// This stub only records the id; Android applies the style to the theme.
        /// </summary>
        protected internal virtual void OnApplyThemeResource(Resources.Theme theme, int resid, bool first) => ThemeResource = resid;
    }

    [Flags]
    public enum GravityFlags
    {
        Left = 3,
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) => Context = context;

        public Context Context { get; }
        public Java.Lang.Object Tag { get; set; }
        public ViewGroup Parent { get; internal set; }
        public Drawable Background { get; set; }

        public event EventHandler Click;

        internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// The padding is dropped here; Android stores it and lays the view out again.
        /// </summary>
        public void SetPaddingRelative(int start, int top, int end, int bottom) { }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        /// <summary>
        /// No parent check here, unlike Android, which throws an IllegalStateException for a child
        /// that already has a parent; Android also takes index -1 as the end, while the list insert
        /// here throws on it.
        /// </summary>
        public void AddView(View child, int index)
        {
            _children.Insert(index, child);
            child.Parent = this;
        }

        public void RemoveView(View child)
        {
            _children.Remove(child);
            child.Parent = null;
        }

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public int ChildCount => _children.Count;
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public class TextView : View
    {
        private static readonly ColorStateList DefaultColors = new ColorStateList(Color.Gray);

        public TextView(Context context) : base(context) => TextColors = DefaultColors;

        public string Text { get; set; }
        public float TextSize { get; set; } = 14;
        public ColorStateList TextColors { get; private set; }

        public void SetTextColor(Color color) => TextColors = new ColorStateList(color);

        public void SetTextColor(ColorStateList colors) => TextColors = colors;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class CompoundButton : Button
    {
        private bool _checked;

        public CompoundButton(Context context) : base(context) { }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) => IsChecked = isChecked;

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }

        public string TextOn { get; set; }
        public string TextOff { get; set; }
        public Drawable TrackDrawable { get; set; }
        public int ThumbTextPadding { get; set; }
        public int SwitchMinWidth { get; set; }
        public int SwitchPadding { get; set; }
        public bool ShowText { get; set; }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public Orientation Orientation { get; set; }

        /// <summary>
        /// The gravity is dropped here; Android stores it for layout.
        /// </summary>
        public void SetGravity(GravityFlags gravity) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        internal int ImageResource { get; private set; }

        public void SetImageResource(int resId) => ImageResource = resId;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a = 255)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color Gray => new Color(128, 128, 128);
        public static Color Green => new Color(0, 128, 0);
        public static Color LightBlue => new Color(173, 216, 230);
        public static Color LightGray => new Color(211, 211, 211);
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }

    public class GradientDrawable : Drawable
    {
        public float CornerRadius { get; private set; }

        public void SetCornerRadius(float radius) => CornerRadius = radius;

        /// <summary>
        /// The stroke is dropped here; Android keeps it to draw the border.
        /// </summary>
        public void SetStroke(int width, Color color) { }
    }

    public class PaintDrawable : Drawable
    {
        public PaintDrawable(Color color) => Color = color;

        public Color Color { get; }

        /// <summary>
        /// The radius is dropped here, unlike GradientDrawable's in this stub; Android rounds the
        /// corners with it.
        /// </summary>
        public void SetCornerRadius(float radius) { }
    }
}

namespace Android.Webkit
{
    public class MimeTypeMap : Java.Lang.Object
    {
        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>
        {
            ["pdf"] = "application/pdf", ["txt"] = "text/plain", ["png"] = "image/png", ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg",
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        /// <summary>
        /// Only the five extensions above are known here, whereas Android knows far more; a null
        /// extension throws in the dictionary lookup, where Android returns null.
        /// </summary>
        public string GetMimeTypeFromExtension(string extension) => Types.TryGetValue(extension, out var type) ? type : null;

        public bool HasMimeType(string mimeType) => Types.ContainsValue(mimeType);
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool AllowContentAccess { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }

        public void SetSupportMultipleWindows(bool support) { }
    }

    public class WebView : Android.Views.ViewGroup
    {
        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();

        /// <summary>The page last loaded; the screen shows it.</summary>
        public string Url { get; private set; }

        public void LoadUrl(string url) => Url = url;
    }
}
