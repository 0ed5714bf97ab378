using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Models.CareRecord;
using Priderel.PatientPortal.ServiceModels.Leaflets;

namespace BadgerNotes.Services.Interfaces;

public interface ILeafletService
{
    /// <summary>
    /// The SQLite manifestation of the OverviewPage/Leafletcontroller:Leaflets server service
    /// which is a combination of the Library/LibraryTree endpoint that we have to exhaust (with pagination)
    /// and the /dtos/heading endpoint for each resulting heading.
    /// </summary>
    /// <param name="careRecordType">'careRecordType' is the type of care record in use, so that we can filter the libraries</param>
    Task<List<OfflineKnibbletGroup>> GetKnibbletGroupsAsync(Guid entityId, NetworkAccess networkAccess, CancellationToken cancellationToken, CareRecordType careRecordType);

    /// <summary>
    /// A null searchText lists every leaflet.
    /// </summary>
    Task<List<LeafletItem>> GetLeafletItemsAsync(Guid libraryId, Guid entityId, string language, string? searchText, CancellationToken cancellationToken);

    /// <summary>
    /// Returns the ISO 639-3 codes available for the library; pass them to
    /// GetLanguagesForIso6393LanguageCodes.
    /// </summary>
    Task<IEnumerable<string>> GetLeafletLibraryLanguagesAsync(Guid libraryId, Guid entityId, CancellationToken cancellationToken);
}
