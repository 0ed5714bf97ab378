/*
 * Declares a simple store of temp models that can be added, listed in full, counted, or cleared.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Models.Interfaces;

namespace BadgerNotes.Data.Repositories.Interfaces
{
    public interface ITempRepository
    {
        Task Add(ITempModel value);
        Task<List<TempModel>> GetAll();
        Task<string> GetCount();
        Task RemoveAll();
    }
}
