namespace BadgerNotes.CustomControls;

/// <summary>
/// Holds the image page's picture. The pinch gestures that zoom and pan it belong to a touch
/// screen, which this build has not: the container shows its content as it is.
/// </summary>
public class PinchToZoomContainer : ContentView
{
}
