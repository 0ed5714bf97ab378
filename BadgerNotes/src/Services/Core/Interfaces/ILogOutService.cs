/*
 * Exposes one asynchronous operation, EndSession, with no arguments and no result.
 */
namespace BadgerNotes.Services.Core.Interfaces;

public interface ILogOutService
{
    Task EndSession();
}
