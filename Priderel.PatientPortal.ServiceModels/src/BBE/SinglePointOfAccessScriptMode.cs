/*
 * Chooses HTML or PDF output; HtmlReport, at zero, is the default.
 */
namespace Priderel.PatientPortal.ServiceModels.BBE
{
    public enum SinglePointOfAccessScriptMode
    {
        HtmlReport = 0,
        PDFReport = 1
    }
}
