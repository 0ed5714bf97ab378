/*
 * Groups error messages under string keys, and ToString flattens every message into one string
 * without the keys.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Priderel.PatientPortal.ServiceModels
{
    public class ErrorResponse
    {
        public Dictionary<string, List<string>> Errors { get; set; }

        public ErrorResponse()
        {
            Errors = new Dictionary<string, List<string>>();
        }
        
        public override string ToString()
        {
            var result = new StringBuilder();
            foreach (var entry in Errors)
            {
                foreach (var message in entry.Value)
                {
                    // The separator goes only between messages, so keys and empty lists add
                    // nothing: messages "Required" and "Too low" give "Required. Too low", and an
                    // empty dictionary gives an empty string.
                    if (result.Length > 0)
                        result.Append(". ");

                    result.Append(message);
                }
            }
            return result.ToString();
        }
    }
}
