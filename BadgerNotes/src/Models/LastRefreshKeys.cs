/*
 * Constant keys for last-refresh records, each LeafletsService_ followed by the group kind.
 */
namespace BadgerNotes.Models
{
    public static class LastRefreshKeys
    {
        public const string MaternityKnibbletGroupsLastRefreshedKey = "LeafletsService_MaternityKnibbletGroups";
        public const string NeonatalKnibbletGroupsLastRefreshedKey = "LeafletsService_NeonatalKnibbletGroups";
    }
}
