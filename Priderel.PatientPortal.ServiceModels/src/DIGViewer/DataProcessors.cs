/*
 * Turns a list of answers into an XML string of item elements inside an items root, or null when
 * no answer has a standard value.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Priderel.PatientPortal.ServiceModels.DIGViewer
{
    public static class DataProcessors
    {
        public static string ConvertAnswersToXml(List<ConvertAnswersToXmlModel> answerStringsToConvert)
        {
            // Set once any answer is kept. Answers with a blank StandardValue are skipped even if
            // they carry an ExtraFieldValue.
            bool foundAnAnswerOtherThanComment = false;
            var x = new XElement("items");
            foreach (var r in answerStringsToConvert)
            {
                if (string.IsNullOrWhiteSpace(r.StandardValue) == false)
                {
                    foundAnAnswerOtherThanComment = true;
                    if (string.IsNullOrEmpty(r.ExtraFieldValue))
                    {
                        x.Add(new XElement("item",
                            new XAttribute("value", r.StandardValue))
                        );
                    }
                    else
                    {
                        // A non-empty extra value adds an other attribute; for example, value X
                        // with extra value Y gives <item value="X" other="Y" />.
                        x.Add(new XElement("item",
                            new XAttribute("value", r.StandardValue),
                            new XAttribute("other", r.ExtraFieldValue))
                        );
                    }
                }
            }

            if (foundAnAnswerOtherThanComment)
            {
                XDocument doc = new XDocument(x);
                return doc.ToString();
            }
            
            return null;
        }

    }
}
