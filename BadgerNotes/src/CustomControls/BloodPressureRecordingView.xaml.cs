/*
 * Exposes earlier hypertensive blood pressure recordings as a bindable property, so a page can
 * bind a list into this reusable view.
 */
using Priderel.PatientPortal.ServiceModels.HealthRecording;

namespace BadgerNotes.CustomControls;

public partial class BloodPressureRecordingView : ContentView
{
    public BloodPressureRecordingView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Registered without a default value, so PreviousRecordings stays null until a binding or
    /// caller sets it.
    /// </summary>
    public static readonly BindableProperty PreviousRecordingsProperty
        = BindableProperty.Create(nameof(PreviousRecordings), typeof(List<HypertensiveBloodPressureRecording>), typeof(BloodPressureRecordingView));
    public List<HypertensiveBloodPressureRecording> PreviousRecordings
    {
        get { return (List<HypertensiveBloodPressureRecording>)GetValue(PreviousRecordingsProperty); }
        set { SetValue(PreviousRecordingsProperty, value); }
    }
}
