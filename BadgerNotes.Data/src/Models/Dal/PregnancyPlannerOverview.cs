using System;
using BadgerNotes.Data.Models.Interfaces;
using SQLite;

namespace BadgerNotes.Data.Models.Dal;

/// <summary>
/// BadgerNotes class that contains PregnancyPlannerOverview.
/// </summary>
public class PregnancyPlannerOverview : IPregnancyPlannerOverview
{
    /// <summary>
    /// Gets or sets the primary key.
    /// </summary>
    /// <value>The primary key.</value>
    [PrimaryKey]
    public string PrimaryKey { get; set; }

    /// <summary>
    /// Gets or sets the entity identifier.
    /// </summary>
    /// <value>The entity identifier.</value>
    public Guid EntityId { get; set; }

    /// <summary>
    /// Gets or sets the entry number key.
    /// </summary>
    /// <value>The entry number key.</value>
    public int EntryNumberKey { get; set; }

    /// <summary>
    /// Gets or sets the overview json.
    /// </summary>
    /// <value>The overview json.</value>
    public string OverviewJson { get; set; }
}
