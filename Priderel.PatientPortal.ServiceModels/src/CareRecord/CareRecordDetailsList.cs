/*
 * A plain list of BaseCareRecordDetails that can also hold derived records.
 */
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.CareRecord
{
    public class CareRecordDetailsList : List<BaseCareRecordDetails>
    {

    }
}
