/*
 * Wraps a single antenatal summary model as the body of a response.
 */
namespace Priderel.PatientPortal.ServiceModels.HealthRecord
{
    public class AntenatalSummaryResponseModel
    {
	    public AntenatalSummaryModel AntenatalSummary { get; set; }
    }
}
