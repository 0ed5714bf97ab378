// Stand-in for Syncfusion.Maui.PdfViewer.SfPdfViewer, a PDF renderer: a plain view that holds the document
// it is given (a Stream or bytes) and draws nothing.
namespace Syncfusion.Maui.PdfViewer;

public class SfPdfViewer : ContentView
{
    public static readonly BindableProperty DocumentSourceProperty =
        BindableProperty.Create(nameof(DocumentSource), typeof(object), typeof(SfPdfViewer));

    public object? DocumentSource { get => GetValue(DocumentSourceProperty); set => SetValue(DocumentSourceProperty, value); }
}
