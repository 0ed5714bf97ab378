/*
 * Response base carrying error messages in a list that starts empty, so callers can add to it
 * without null checks.
 */
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels
{
    public class BaseResponseModel
    {
        public List<string> Errors { get; set; }

        public BaseResponseModel()
        {
            Errors = new List<string>();
        }
    }
}
