/*
 * Pairs a migration status with an Exception, which can be left null.
 */
using BadgerNotes.Data.Enums;

namespace BadgerNotes.Data.Models;
public class MigrationResult
{
    public MigrationStatus MigrationStatus { get; set; }
    public Exception Exception { get; set; }
}
