using System;
using Dalladex.Fentevik.Guide.PCL.Controls;
using AGraphics = Android.Graphics;
using AWidget = Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
[assembly: ExportRenderer(typeof(NoTextSwitch), typeof(Dalladex.Fentevik.Guide.Android.Renderers.SwitchRenderer))]

namespace Dalladex.Fentevik.Guide.Android.Renderers
{
    /// <summary>
    /// Class for switch renderer.
    /// </summary>
    public class SwitchRenderer : ViewRenderer<NoTextSwitch, AWidget.Switch>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SwitchRenderer"/> class.
        /// </summary>
        public SwitchRenderer(global::Android.Content.Context context) : base(context) { }

        /// <summary>
        /// Backgroung for On.
        /// </summary>
        AGraphics.Drawables.PaintDrawable _checked;

        /// <summary>
        /// Backgroung for Off.
        /// </summary>
        AGraphics.Drawables.PaintDrawable _unchecked;

        /// <summary>
        /// OnElementChanged.
        /// </summary>
        /// <param name="e">The e.</param>
        protected override void OnElementChanged(ElementChangedEventArgs<NoTextSwitch> e)
        {
            base.OnElementChanged(e);

            // Detach from the old element
            if (e.OldElement != null)
            {
                e.OldElement.Toggled -= ElementToggled;
            }

            if (this.Element == null)
            {
                return;
            }

            var control = new AWidget.Switch(this.Context)
            {
                TextOn = this.Element.TextOn,
                TextOff = this.Element.TextOff
            };

            this._checked = new AGraphics.Drawables.PaintDrawable(AGraphics.Color.LightBlue);
            this._checked.SetCornerRadius(50f);
            this._unchecked = new AGraphics.Drawables.PaintDrawable(AGraphics.Color.LightGray);
            this._unchecked.SetCornerRadius(50f);


            control.TrackDrawable = this.Element.IsToggled ? this._checked : this._unchecked;
            control.ThumbTextPadding = 0;
            control.SetPaddingRelative(0, 0, 0, 0);
            control.Checked = this.Element.IsToggled;
            control.SwitchMinWidth = 52;
            control.SwitchPadding = 0;
            control.ShowText = false;

            control.CheckedChange += this.ControlValueChanged;
            this.Element.Toggled += ElementToggled;

            this.SetNativeControl(control);
        }

        /// <summary>
        /// To handle disposal of unused elements.
        /// </summary>
        /// <param name="disposing">Is disposing or not.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Control.CheckedChange -= this.ControlValueChanged;
                this.Element.Toggled -= ElementToggled;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        ///  Elements to toggled.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void ElementToggled(object sender, ToggledEventArgs e)
        {
            this.Control.Checked = this.Element.IsToggled;
        }

        /// <summary>
        /// Controls the value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void ControlValueChanged(object sender, EventArgs e)
        {
            this.Element.IsToggled = this.Control.Checked;
            this.ToggleBackground();
        }

        /// <summary>
        /// Toggles the background.
        /// </summary>
        private void ToggleBackground()
        {
            this.Control.TrackDrawable = this.Element.IsToggled ? this._checked : this._unchecked;
        }
    }
}
