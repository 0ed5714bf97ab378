using Prism.Navigation;
using BadgerNotes.Data;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using static Microsoft.Maui.Controls.Shapes.Path;
using BadgerNotes.Views.Charting;
using Prism.Events;
using BadgerNotes.Views.Events;
#if ANDROID
using BadgerNotes.Platforms.Android.Features.Popups;
using static Microsoft.Maui.Controls.AbsoluteLayout;
#else
using BadgerNotes.Features.Popups;
#endif

namespace BadgerNotes.Views;

public partial class Timeline : ContentView, IDestructible
{
    private PointF? first_point = null;
}
