/*
 * Contract for session idle tracking: start, extend and end.
 */
using System.Threading.Tasks;

namespace BadgerNotes.Services.Interfaces
{
    public interface IIdleActivityService
    {
        void ExtendSession();
        Task StartTrackSessionAsync();
        void EndTrackSession();
    }
}
