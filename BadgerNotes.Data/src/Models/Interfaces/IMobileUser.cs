using System;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IMobileUser.
/// </summary>
public interface IMobileUser
{
    /// <summary>
    /// Gets or sets the unique identifier.
    /// </summary>
    /// <value>The unique identifier.</value>
    string Id { get; set; }

    /// <summary>
    /// Gets or sets the name of the display.
    /// </summary>
    /// <value>The name of the display.</value>
    string DisplayName { get; set; }

    /// <summary>
    /// Gets or sets the username.
    /// </summary>
    /// <value>The username.</value>
    string Username { get; set; }

    /// <summary>
    /// Gets or sets the passcode.
    /// </summary>
    /// <value>The passcode.</value>
    string Passcode { get; set; }

    /// <summary>
    /// Gets or sets the password.
    /// </summary>
    /// <value>The password.</value>
    string Password { get; set; }

    /// <summary>
    /// Gets or sets the selected entity id.
    /// </summary>
    /// <value>The selected entity id.</value>
    Guid SelectedEntityId { get; set; }
}
