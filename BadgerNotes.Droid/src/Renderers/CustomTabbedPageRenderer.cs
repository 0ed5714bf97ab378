/*
 * Tabbed page renderer that keeps the base AppCompat behaviour and adds no overrides. Its
 * constructor resolves a log service from the Prism container.
 */
using Android.Content;
using Android.Graphics;
using BadgerNotes.Services.Interfaces;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace BadgerNotes.Droid.Renderers
{
    public class CustomTabbedPageRenderer : TabbedPageRenderer
    {
        private readonly ILogService _logService;
        private Google.Android.Material.BottomNavigation.BottomNavigationView _bottomNavigationView;

        public CustomTabbedPageRenderer(Context context)
            : base(context)
        {
            // The Prism application and its container must already exist when the renderer is
            // created.
            var container = Prism.PrismApplicationBase.Current.Container;
            _logService = container.Resolve<ILogService>();
        }

    }
}
