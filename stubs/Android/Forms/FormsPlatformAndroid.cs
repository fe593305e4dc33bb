// Stands in for Xamarin.Forms.Platform.Android (and Xamarin.Forms.Material's FormsMaterial):
// Forms.Init, FormsAppCompatActivity, the renderer base classes and the ExportRenderer attribute.
// Forms.Init installs the stand-in device's platform services; the screen (AndroidStandIn.Screen)
// plays the part of the renderers that draw pages.
using System;
using System.ComponentModel;
using System.Reflection;
using Android.Content;
using Android.OS;
using AndroidStandIn;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Installs the device's platform services (Android, a phone, the UI loop), the system
        /// styles, and registers the [assembly: Dependency] and [assembly: ExportRenderer] types of
        /// the app's assemblies.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always Phone and the flow direction always left to right in this stub,
            // where Xamarin.Forms reads both from the device's configuration.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            Ticker.SetDefault(null);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }

    public static class FormsMaterial
    {
        /// <summary>Marks the Material visual as installed, as the Material renderers' package does.</summary>
        public static void Init(Context context, Bundle bundle) =>
            typeof(VisualMarker).GetMethod("RegisterMaterial", BindingFlags.Static | BindingFlags.NonPublic)?.Invoke(null, null);
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }

        public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals) : base(handler, target, supportedVisuals) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        private Application _application;
        private bool _started;

        protected FormsAppCompatActivity() { }

        /// <summary>Makes the app current and shows its MainPage (the screen reads it from Application.Current).</summary>
        protected void LoadApplication(Application application)
        {
            Application.Current = application ?? throw new ArgumentNullException(nameof(application));
            _application = application;
        }

        /// <summary>The first start after OnCreate sends the app its start, as the platform does.</summary>
        protected internal override void OnStart()
        {
            base.OnStart();
            if (_started || _application == null) return;
            _started = true;
            _application.SendStart();
        }
    }

    /// <summary>The platform's element-to-renderer bookkeeping.</summary>
    public static class Platform
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<VisualElement, IVisualElementRenderer> Renderers =
            new System.Runtime.CompilerServices.ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        public static IVisualElementRenderer GetRenderer(VisualElement element) => Renderers.TryGetValue(element, out var renderer) ? renderer : null;

        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer) => Renderers.AddOrUpdate(element, renderer);

        /// <summary>Creates the renderer registered for the element's type (null when none is) and gives it the element.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var type = Registrar.Registered.GetHandlerType(element.GetType());
            // When no renderer is registered for the element's type, this stub gives null, unlike
            // Xamarin.Forms, which falls back to a default renderer.
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type)) return null;
            var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, context);
            SetRenderer(element, renderer);
            renderer.SetElement(element);
            return renderer;
        }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class FormsViewGroup : global::Android.Views.ViewGroup
    {
        public FormsViewGroup(Context context) : base(context) { }
    }

    public class VisualElementRenderer<TElement> : FormsViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null) oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = (TElement)element;
            if (Element != null) Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null) RemoveView(Control);
            Control = control;
            AddView(control, 0);
        }
    }

    public class FormsEditTextBase : global::Android.Widget.EditText
    {
        public FormsEditTextBase(Context context) : base(context) { }
    }

    public class FormsEditText : FormsEditTextBase
    {
        public FormsEditText(Context context) : base(context) { }
    }

    public abstract class EditorRendererBase<TControl> : ViewRenderer<Editor, TControl> where TControl : global::Android.Widget.EditText
    {
        protected EditorRendererBase(Context context) : base(context) { }

        protected abstract TControl CreateNativeControl();

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            if (Control == null) SetNativeControl(CreateNativeControl());
            // Text goes only from the Editor to the control in this stub; the Xamarin.Forms editor
            // renderer also writes what the user types back to Editor.Text.
            Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Editor.TextProperty.PropertyName && Control != null) Control.Text = Element.Text;
        }
    }

    public class EditorRenderer : EditorRendererBase<FormsEditText>
    {
        public EditorRenderer(Context context) : base(context) { }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            if (Control == null) SetNativeControl(new global::Android.Webkit.WebView(Context));
            Load();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName) Load();
        }

        private void Load()
        {
            // Only URL sources load in this stub; Xamarin.Forms also loads an HtmlWebViewSource's
            // markup into the web view.
            if (Element?.Source is UrlWebViewSource source && !string.IsNullOrEmpty(source.Url)) Control.LoadUrl(source.Url);
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color) =>
            new global::Android.Graphics.Color((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }

    public static class ViewExtensions
    {
        public static void RemoveFromParent(this AView view) => view.Parent?.RemoveView(view);

        public static void SetBackground(this AView view, global::Android.Graphics.Drawables.Drawable drawable) => view.Background = drawable;
    }
}
