/*
 * Android renderer that draws a Xamarin.Forms Editor with no background, no margins and fixed
 * inner padding.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace BadgerNotes.Droid.Renderers
{
    public class BorderlessEditorRenderer : EditorRenderer
    {
        public BorderlessEditorRenderer() : base(Android.App.Application.Context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            // The styling runs only when no previous element was attached, which is the first
            // attach. Any later element change just resets the control's padding to zero.
            if (e.OldElement == null)
            {
                // The background is removed in three ways in a row: colour, resource, and then
                // null. This leaves no underline or border drawable.
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
              
                Control.SetBackgroundResource(Android.Resource.Color.Transparent);
                Control.Background = null;

                // The control's layout parameters are copied with zero margins and applied to the
                // renderer view itself.
                ViewGroup.MarginLayoutParams layoutParams = new ViewGroup.MarginLayoutParams(this.Control.LayoutParameters);
                layoutParams.SetMargins(0, 0, 0, 0);
                this.LayoutParameters = layoutParams;

                // The padding values are raw pixels, so the visible spacing varies with screen
                // density. The padding is set on both the native control and the renderer.
                Control.SetPadding(30, 30, 30, 30);
                this.SetPadding(30, 30, 30, 30);   
            } else
            {
                Control.SetPadding(0, 0, 0, 0);
            }
        }

    }
}
