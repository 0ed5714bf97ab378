using System;
using BadgerNotes.Data.Models.Interfaces;
using Priderel.PatientPortal.ServiceModels.Reports;
using SQLite;

namespace BadgerNotes.Data.Models.Dal;

/// <summary>
/// BadgerNotes class that contains OfflineReportTypeDetails.
/// </summary>
public class OfflineReportTypeDetails : IOfflineReportTypeDetail
{
    /// <summary>
    /// Gets or sets the report identifier.
    /// </summary>
    /// <value>The report identifier.</value>
    [PrimaryKey]
    [AutoIncrement]
    public int ReportId { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the entity identifier.
    /// </summary>
    /// <value>The entity identifier.</value>
    public Guid EntityId { get; set; }

    /// <summary>
    /// Gets or sets the order.
    /// </summary>
    /// <value>The order.</value>
    public int Order { get; set; }

    /// <summary>
    /// Gets or sets the type of the report.
    /// </summary>
    /// <value>The type of the report.</value>
    public string ReportTypeId { get; set; }

    /// <summary>
    /// Gets or sets the reports.
    /// </summary>
    /// <value>The reports.</value>
    public string Reports { get; set; }

    /// <summary>
    /// Gets or sets the report mode.
    /// </summary>
    /// <value>The report mode.</value>
    public ReportMode ReportMode { get; set; }

    /// <summary>
    /// Gets or sets the reports count.
    /// </summary>
    /// <value>The reports count.</value>
    public int ReportsCount { get; set; }
}
