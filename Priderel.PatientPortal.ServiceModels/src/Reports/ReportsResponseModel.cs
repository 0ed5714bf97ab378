/*
 * A response list of full reports. Each one extends the summary response with HTML body content
 * and a compression flag.
 */
using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Reports
{
    /// <summary>
    /// Adds nothing to List&lt;ReportResponseModel&gt; and has only the implicit default
    /// constructor, so it starts empty.
    /// </summary>
    public class ReportsResponseModel : List<ReportResponseModel>
    {
    }
    

    public class ReportResponseModel : ReportSummaryResponseModel
    {
        protected ReportResponseModel()
        {
        }

        /// <summary>
        /// Summary arguments go to the base constructor. reportQueryId and reportDate default to
        /// null when omitted.
        /// </summary>
        public ReportResponseModel(Guid entityId, string reportTypeId, string name, string htmlContent, DateTime createdOnUtc, string createdOnLocalFormatted, int order, int version, bool isCompressed, Guid? reportQueryId = null, DateTime? reportDate = null) : base(entityId, reportTypeId, name, createdOnUtc, createdOnLocalFormatted, order, version, reportQueryId, reportDate)
        {
            HtmlContent = htmlContent;
            IsCompressed = isCompressed;
        }

        //HTML body content
        public string HtmlContent { get; set; }

        /// <summary>
        /// Stored as given; nothing here compresses or decompresses HtmlContent.
        /// </summary>
        public bool IsCompressed { get; set; }
    }
}
