using System;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IUserRole.
/// </summary>
public interface IUserRole
{
    /// <summary>
    /// Gets or sets the user role identifier.
    /// </summary>
    /// <value>The user role identifier.</value>
    int UserRoleId { get; set; }

    /// <summary>
    /// Gets or sets the ordinal.
    /// </summary>
    /// <value>The ordinal.</value>
    int Ordinal { get; set; }

    /// <summary>
    /// Gets or sets the entity identifier.
    /// </summary>
    /// <value>The entity identifier.</value>
    Guid EntityId { get; set; }

    /// <summary>
    /// Gets or sets the care location identifier.
    /// </summary>
    /// <value>The care location identifier.</value>
    Guid? CareLocationId { get; set; }

    /// <summary>
    /// Gets or sets the role identifier.
    /// </summary>
    /// <value>The role identifier.</value>
    Guid RoleId { get; set; }

    /// <summary>
    /// Gets or sets the name of the entity.
    /// </summary>
    /// <value>The name of the entity.</value>
    string EntityName { get; set; }

    /// <summary>
    /// Gets or sets the name of the role.
    /// </summary>
    /// <value>The name of the role.</value>
    string RoleName { get; set; }

    /// <summary>
    /// Gets or sets the portal identifier.
    /// </summary>
    /// <value>The portal identifier.</value>
    Guid PortalId { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is baby diary.
    /// </summary>
    /// <value><c>true</c> if this instance is baby diary; otherwise, <c>false</c>.</value>
    bool IsBabyDiary { get; set; }

    /// <summary>
    /// Gets or sets the entity descriptor.
    /// </summary>
    /// <value>The entity descriptor.</value>
    string EntityDescriptor { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is open.
    /// </summary>
    /// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
    bool IsOpen { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is hidden.
    /// </summary>
    /// <value><c>true</c> if this instance is hidden; otherwise, <c>false</c>.</value>
    bool IsHidden { get; set; }
}
