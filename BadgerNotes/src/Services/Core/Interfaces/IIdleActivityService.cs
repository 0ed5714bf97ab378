/*
 * Starts, extends and ends session tracking; only the start is asynchronous.
 */
namespace BadgerNotes.Services.Core.Interfaces;

public interface IIdleActivityService
{
    void ExtendSession();

    Task StartTrackSessionAsync();

    void EndTrackSession();
}
