/*
 * Wraps report groups for a reply; the list starts null.
 */
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.BabyDiaryReports
{
    public class BabyDiaryReportsResponseModel
    {
        public List<BabyDiaryReportGroupModel> ReportGroups { get; set; }
    }
}
