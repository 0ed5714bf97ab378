namespace BadgerNotes.Data.Enums;

/// <summary>
/// BadgerNotes enum that contains MigrationStatus.
/// </summary>
public enum MigrationStatus
{
    /// <summary>
    /// The no database found to migrate
    /// </summary>
    NoDatabaseFoundToMigrate,

    /// <summary>
    /// The migration successful
    /// </summary>
    MigrationSuccessful,

    /// <summary>
    /// The migration failed
    /// </summary>
    MigrationFailed
}
