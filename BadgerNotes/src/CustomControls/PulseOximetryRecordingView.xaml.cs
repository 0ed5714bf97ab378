/*
 * A content view that takes a list of earlier pulse oximetry recordings through a one-way bindable
 * property.
 */
using System.Diagnostics.CodeAnalysis;
using Priderel.PatientPortal.ServiceModels.HealthRecording;
using PulseOximetryRecording = Priderel.PatientPortal.ServiceModels.HealthRecording.PulseOximetryRecording;

namespace BadgerNotes.CustomControls;

public partial class PulseOximetryRecordingView : ContentView
{
    #region Dependency Properties

    /// <summary>
    /// No default value is given, so PreviousRecordings is null until a binding or caller sets it;
    /// OneWay lets source changes flow into this view but not back.
    /// </summary>
    public static readonly BindableProperty PreviousRecordingsProperty = BindableProperty.Create(
        nameof(PreviousRecordings),
        typeof(List<PulseOximetryRecording>),
        typeof(PulseOximetryRecordingView),
        defaultBindingMode: BindingMode.OneWay);

    #endregion

    #region View Bound Properties

    public List<PulseOximetryRecording>? PreviousRecordings
    {
        // The cast is nullable because the stored value starts out null.
        get => (List<PulseOximetryRecording>?)GetValue(PreviousRecordingsProperty);
        set => SetValue(PreviousRecordingsProperty, value);
    }

    #endregion

    #region Constructors

    public PulseOximetryRecordingView()
    {
        // Loads the view's XAML; it must run before any named elements are touched.
        InitializeComponent();
    }

    #endregion Constructors
}
