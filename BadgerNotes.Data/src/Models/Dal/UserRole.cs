using System;
using BadgerNotes.Data.Models.Interfaces;
using SQLite;

namespace BadgerNotes.Data.Models.Dal;

/// <summary>
/// BadgerNotes class that contains UserRole.
/// </summary>
public class UserRole : IUserRole
{
    /// <summary>
    /// Gets or sets the user role identifier.
    /// </summary>
    /// <value>The user role identifier.</value>
    [PrimaryKey]
    [AutoIncrement]
    public int UserRoleId { get; set; }

    /// <summary>
    /// Gets or sets the ordinal.
    /// </summary>
    /// <value>The ordinal.</value>
    public int Ordinal { get; set; }

    /// <summary>
    /// Gets or sets the entity identifier.
    /// </summary>
    /// <value>The entity identifier.</value>
    public Guid EntityId { get; set; }

    /// <summary>
    /// Gets or sets the care location identifier.
    /// </summary>
    /// <value>The care location identifier.</value>
    public Guid? CareLocationId { get; set; }

    /// <summary>
    /// Gets or sets the role identifier.
    /// </summary>
    /// <value>The role identifier.</value>
    public Guid RoleId { get; set; }

    /// <summary>
    /// Gets or sets the name of the entity.
    /// </summary>
    /// <value>The name of the entity.</value>
    public string EntityName { get; set; }

    /// <summary>
    /// Gets or sets the name of the role.
    /// </summary>
    /// <value>The name of the role.</value>
    public string RoleName { get; set; }

    /// <summary>
    /// Gets or sets the portal identifier.
    /// </summary>
    /// <value>The portal identifier.</value>
    public Guid PortalId { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is baby diary.
    /// </summary>
    /// <value><c>true</c> if this instance is baby diary; otherwise, <c>false</c>.</value>
    public bool IsBabyDiary { get; set; }

    /// <summary>
    /// Gets or sets the entity descriptor.
    /// </summary>
    /// <value>The entity descriptor.</value>
    public string EntityDescriptor { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is open.
    /// </summary>
    /// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
    public bool IsOpen { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is hidden.
    /// </summary>
    /// <value><c>true</c> if this instance is hidden; otherwise, <c>false</c>.</value>
    public bool IsHidden { get; set; }
}
