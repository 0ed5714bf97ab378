/*
 * One answer for DataProcessors.ConvertAnswersToXml: a standard value and an optional extra value.
 */
namespace Priderel.PatientPortal.ServiceModels.DIGViewer
{
    public class ConvertAnswersToXmlModel
    {
        public string StandardValue { get; set; }
        public string ExtraFieldValue { get; set; }

    }

}
