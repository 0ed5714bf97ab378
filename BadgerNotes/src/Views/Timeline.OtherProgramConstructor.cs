/*
 * Gives the Timeline content view a parameterless constructor that builds its visual tree; the
 * class also takes part in Prism's IDestructible teardown.
 */
namespace BadgerNotes.Views;

using BadgerNotes.Models.AdministrationTab;
using BadgerNotes.Models.EncountersTab;
using BadgerNotes.Models.General;
using BadgerNotes.Models.MedicationsTab;
using BadgerNotes.Models.Timeline;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Media;
using Microsoft.Maui.Primitives;
using Prism.Navigation;
using MaterialColors = BadgerNotes.Common.Resources.MaterialColors;
using BadgerNotes.Models.GeneralTab;

public partial class Timeline : ContentView, IDestructible {
    /// <summary>
    /// InitializeComponent creates the child elements from the view's XAML, so it must run before
    /// they are used.
    /// </summary>
    public Timeline() => InitializeComponent();
}
