using System;
using Priderel.PatientPortal.ServiceModels.Reports;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IOfflineReportTypeDetail.
/// </summary>
public interface IOfflineReportTypeDetail
{
    /// <summary>
    /// Gets or sets the report identifier.
    /// </summary>
    /// <value>The report identifier.</value>
    int ReportId { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    string Name { get; set; }

    /// <summary>
    /// Gets or sets the entity identifier.
    /// </summary>
    /// <value>The entity identifier.</value>
    Guid EntityId { get; set; }

    /// <summary>
    /// Gets or sets the order.
    /// </summary>
    /// <value>The order.</value>
    int Order { get; set; }

    /// <summary>
    /// Gets or sets the type of the report.
    /// </summary>
    /// <value>The type of the report.</value>
    string ReportTypeId { get; set; }

    /// <summary>
    /// Gets or sets the reports.
    /// </summary>
    /// <value>The reports.</value>
    string Reports { get; set; }

    /// <summary>
    /// Gets or sets the report mode.
    /// </summary>
    /// <value>The report mode.</value>
    ReportMode ReportMode { get; set; }

    /// <summary>
    /// Gets or sets the reports count.
    /// </summary>
    /// <value>The reports count.</value>
    int ReportsCount { get; set; }
}
