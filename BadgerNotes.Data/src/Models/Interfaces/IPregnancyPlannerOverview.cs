using System;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IPregnancyPlannerOverview.
/// </summary>
public interface IPregnancyPlannerOverview
{
    /// <summary>
    /// Gets or sets the primary key.
    /// </summary>
    /// <value>The primary key.</value>
    string PrimaryKey { get; set; }

    /// <summary>
    /// Gets or sets the entry number key.
    /// </summary>
    /// <value>The entry number key.</value>
    int EntryNumberKey { get; set; }

    /// <summary>
    /// Gets or sets the entity identifier.
    /// </summary>
    /// <value>The entity identifier.</value>
    Guid EntityId { get; set; }

    /// <summary>
    /// Gets or sets the overview json.
    /// </summary>
    /// <value>The overview json.</value>
    string OverviewJson { get; set; }
}
