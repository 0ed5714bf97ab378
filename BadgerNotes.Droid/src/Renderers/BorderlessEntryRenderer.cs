/*
 * Android renderer that draws a Xamarin.Forms Entry with no background and no padding. It maps the
 * entry's horizontal text alignment to native gravity, with the text always centred vertically.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using BadgerNotes.Events;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System;

namespace BadgerNotes.Droid.Renderers
{
    public class BorderlessEntryRenderer : EntryRenderer
    {
        public BorderlessEntryRenderer() : base(Android.App.Application.Context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // The styling is applied on every element change that has a native control, not only
            // on the first attach.
            if (Control != null)
            {
                this.Control.SetBackground(null);

                // The alignment is read only here, so a later change to HorizontalTextAlignment is
                // not applied by this renderer.
                this.Control.Gravity = this.GetGravityFlags();

                Control.SetPadding(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Start, Center and End are each combined with CenterVertical. Any other alignment value
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        GravityFlags GetGravityFlags()
        {
            switch (this.Element.HorizontalTextAlignment)
            {
                case TextAlignment.Start:
                    return GravityFlags.Start | GravityFlags.CenterVertical;

                case TextAlignment.Center:
                    return GravityFlags.Center | GravityFlags.CenterVertical;

                case TextAlignment.End:
                    return GravityFlags.End | GravityFlags.CenterVertical;
            }
            throw new ArgumentOutOfRangeException();
        }
    }
}
