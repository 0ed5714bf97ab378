/*
 * Keeps an offline copy of reference-library data (knibblets, libraries and heading tree nodes) in
 * a local database reached through IDatabaseContextService, and turns stored rows back into the
 * online models on read. Each Persist replaces a cached item by deleting its row by Id and
 * inserting a freshly converted one, while the Get and Search methods query those rows and convert
 * them through ReferenceLibraryRepositoryHelpers. Knibblet tags live in a separate
 * OfflineDisplayIdPair table, linked by RelatedItemId and a Type string, so knibblet reads fetch
 * them per item and attach them during conversion. Evict methods remove single rows or empty all
 * four tables.
 */
using BadgerNotes.Data.Enums;
using BadgerNotes.Data.Helpers;
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Services.Interfaces;
using ReferenceLibraryXPlatform;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BadgerNotes.Data.Repositories
{
    public class ReferenceLibraryRepository : IReferenceLibraryCache
    {
        /// <summary>
        /// The only state this class holds; every read and write goes through this service, so
        /// nothing is cached in memory here.
        /// </summary>
        private IDatabaseContextService _databaseContextService;

        public ReferenceLibraryRepository(IDatabaseContextService databaseContextService)
        {
            _databaseContextService = databaseContextService;
        }

        public Knibblet? GetKnibblet(ClientKnibbletRequest request)
        {
            // Returns a row only if it is strictly newer than the request's LastUpdatedUtc; a row
            // updated at exactly that time, or earlier, gives null, just as a missing row does.
            var items = _databaseContextService.Query<OfflineKnibblet>("SELECT * FROM OfflineKnibblet WHERE Id = ? AND LastUpdatedUtc > ?", request.Id, request.LastUpdatedUtc);
            var offlineKnibblet = items.FirstOrDefault();

            if (offlineKnibblet != null)
            {
                // Tags come from a second query keyed by the knibblet Id and the Tags type, so
                // pairs stored under any other type are not attached.
                var tags = ReferenceLibraryRepositoryHelpers.ConvertOfflineToOnline(GetOfflineDisplayIdPairs(offlineKnibblet.Id, DisplayIdPairType.Tags));
                return ReferenceLibraryRepositoryHelpers.ConvertOfflineToOnline(offlineKnibblet, tags);
            }
            return null;
        }

        public Library? GetLibrary(Guid libraryId)
        {
            var items = _databaseContextService.Query<OfflineLibrary>("SELECT * FROM OfflineLibrary WHERE Id = ?", libraryId);
            // FirstOrDefault yields null when no row matches, and that null is handed to the
            // helper as it is.
            return ReferenceLibraryRepositoryHelpers.ConvertOfflineToOnline(items.FirstOrDefault());
        }

        public IEnumerable<Library> GetAllLibrarys()
        {
            var items = _databaseContextService.Query<OfflineLibrary>("SELECT * FROM OfflineLibrary");
            // An empty table gives null rather than an empty sequence, so callers have to check
            // for null before enumerating.
            if (items != null && items.Count > 0)
            {
                List<Library> libraryList = new List<Library>();
                foreach (OfflineLibrary lib in items)
                {
                    libraryList.Add(ReferenceLibraryRepositoryHelpers.ConvertOfflineToOnline(lib));
                }
                return libraryList;
            }
            else
            {
                return null;
            }
        }
        public TreeNode? GetHeadingTree(Guid headingId)
        {
            var items = _databaseContextService.Query<OfflineTreeNode>("SELECT * FROM OfflineTreeNode WHERE Id = ?", headingId);
            return ReferenceLibraryRepositoryHelpers.ConvertOfflineToOnline(items.FirstOrDefault());
        }

        public List<Knibblet>? Search(KnibbletSearchParams searchParams)
        {
            var whereClause = string.Empty;
            var args = new List<string>();

            // The placeholders bind by position in the order args is filled: the type name first,
            // then one value per DisplayName, then the topic values. For example, tags ["a","b"]
            // and topic ["t1"] give " AND (p.Type = ? AND (p.DisplayName = ? OR p.DisplayName =
            // ?)) AND (k.TopicId = ?)" with args ["Tags","a","b","t1"].
            if (searchParams.Tags?.Include != null && searchParams.Tags.Include.Count > 0)
            {
                args.Add(DisplayIdPairType.Tags.ToString());
                var displayNameWhere = new List<string>();
                foreach (var id in searchParams.Tags.Include)
                {
                    displayNameWhere.Add("p.DisplayName = ?");
                    args.Add(id);
                }
                var displayNameWhereOperator = " AND (p.Type = ? AND (" + string.Join(" OR ", displayNameWhere) + "))";

                whereClause = displayNameWhereOperator;
            }
            // The topic filter is ANDed after any tag filter, so a knibblet must match both when
            // both are given.
            if (searchParams.TopicIds?.Include != null && searchParams.TopicIds.Include.Count > 0)
            {
                var whereTopicObject = new List<string>();
                foreach (var id in searchParams.TopicIds.Include)
                {
                    whereTopicObject.Add("k.TopicId = ?");
                    args.Add(id);
                }
                whereClause = whereClause + " AND (" + string.Join(" OR ", whereTopicObject) + ")";
            }

            // "WHERE 1 = 1" lets each optional filter begin with " AND"; with neither filter set,
            // every cached knibblet is returned.
            var sqlQuery = @"SELECT k.*
                        FROM OfflineKnibblet k
                            LEFT OUTER JOIN OfflineDisplayIdPair p ON p.RelatedItemId = k.Id
                        WHERE 1 = 1" + whereClause;

            // The left join yields one row per matching pair. Without a tag filter, a knibblet
            // with three pairs comes back three times, so DistinctBy keeps the first row for each
            // Id.
            var offlineKnibblets = _databaseContextService.Query<OfflineKnibblet>(sqlQuery, args.ToArray()).DistinctBy(k => k.Id);
            List<Knibblet> offlineToReturn = new List<Knibblet>();
            foreach (var item in offlineKnibblets)
            {
                // Each result costs one extra tag query, because the join above only filters and
                // its pair columns are not read.
                var tags = ReferenceLibraryRepositoryHelpers.ConvertOfflineToOnline(GetOfflineDisplayIdPairs(item.Id, DisplayIdPairType.Tags));
                var convertedKnibblet = ReferenceLibraryRepositoryHelpers.ConvertOfflineToOnline(item, tags);
                offlineToReturn.Add(convertedKnibblet);
            }

            return offlineToReturn;
        }

        /// <summary>
        /// Cached libraries whose title contains QueryString, one page (From, Size) in title order.
        /// Libraries are cached without tags, so Tags is not matched.
        /// </summary>
        public List<Library> Search(LibrarySearchParams searchParams)
            => _databaseContextService.Query<OfflineLibrary>("SELECT * FROM OfflineLibrary WHERE Title LIKE ? ORDER BY Title LIMIT ? OFFSET ?",
                    "%" + searchParams.QueryString + "%", searchParams.Size, searchParams.From)
                .Select(l => ReferenceLibraryRepositoryHelpers.ConvertOfflineToOnline(l)).ToList();

        public void Persist(ClientKnibbletRequest request, Knibblet knibblet)
        {
            // Removes every pair of any type for this item, so tags dropped since the last persist
            // do not linger.
            _databaseContextService.ExecuteScalar<int>("DELETE FROM OfflineDisplayIdPair WHERE RelatedItemId = ?", knibblet.Id);

            // The old row is removed before the insert, so persisting the same Id again replaces
            // the entry rather than duplicating it.
            _databaseContextService.Delete<OfflineKnibblet>(knibblet.Id);

            var offline = ReferenceLibraryRepositoryHelpers.ConvertOnlineToOffline(knibblet);
            // Exceptions from the insert and the tag writes are caught and dropped, while the
            // deletes above sit outside this block and propagate. A failure partway leaves the
            // knibblet with only the tags written so far.
            try
            {
                if (offline != null)
                {
                    _databaseContextService.Insert(offline);

                    if (knibblet.Tags != null)
                    {
                        foreach (var tag in knibblet.Tags)
                        {
                            var tagDisplayIdPair = ReferenceLibraryRepositoryHelpers.ConvertOnlineToOffline(tag, DisplayIdPairType.Tags);

                            if (tagDisplayIdPair != null)
                            {
                                tagDisplayIdPair.RelatedItemId = knibblet.Id;

                                OfflineDisplayIdPair offlineDisplayIdPair = new OfflineDisplayIdPair()
                                {
                                    DisplayName = tagDisplayIdPair.DisplayName,
                                    Id = tagDisplayIdPair.Id,
                                    RelatedItemId = tagDisplayIdPair.RelatedItemId,
                                    Type =tagDisplayIdPair.Type
                                };

                                // Each item keeps its own row of a tag that other items share;
                                // a pair already stored for this knibblet is updated rather than
                                // inserted twice.
                                if (HasOfflineDisplayIdPair(tagDisplayIdPair.Id, knibblet.Id))
                                {
                                    // After the delete above, this branch is reached only when the
                                    // same tag Id appears more than once in knibblet.Tags.
                                    _databaseContextService.Update(offlineDisplayIdPair);
                                }
                                else
                                {
                                    _databaseContextService.Insert(offlineDisplayIdPair);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void Persist(Library library)
        {
            // The delete happens before conversion, so if the helper returns null the library is
            // simply no longer cached.
            _databaseContextService.Delete<OfflineLibrary>(library.Id);
            var offline = ReferenceLibraryRepositoryHelpers.ConvertOnlineToOffline(library);
            if (offline != null)
            {
                _databaseContextService.Insert(offline);
            }
        }

        public void Persist(TreeNode heading)
        {
            // The same delete-then-insert replacement by Id applies to heading nodes.
            _databaseContextService.Delete<OfflineTreeNode>(heading.Id);
            var offline = ReferenceLibraryRepositoryHelpers.ConvertOnlineToOffline(heading);
            if (offline != null)
            {
                _databaseContextService.Insert(offline);
            }
        }

        public void EvictHeadingFromPersistence(Guid headingId)
        {
            _databaseContextService.Delete<OfflineTreeNode>(headingId);
        }

        public void EvictLibraryFromPersistence(Guid libraryId)
        {
            _databaseContextService.Delete<OfflineLibrary>(libraryId);
        }

        public void EvictKnibbletFromPersistence(Guid knibbletId)
        {
            // Only the OfflineKnibblet row is removed. Its OfflineDisplayIdPair rows stay until a
            // later Persist for the same Id or EvictAll.
            _databaseContextService.Delete<OfflineKnibblet>(knibbletId);
        }

        public void EvictAll()
        {
            // Empties all four cache tables, tag pairs included, as four separate statements.
            _databaseContextService.Execute("DELETE FROM OfflineLibrary");
            _databaseContextService.Execute("DELETE FROM OfflineKnibblet");
            _databaseContextService.Execute("DELETE FROM OfflineTreeNode");
            _databaseContextService.Execute("DELETE FROM OfflineDisplayIdPair");
        }

        private List<OfflineDisplayIdPair> GetOfflineDisplayIdPairs(Guid relatedItemId, DisplayIdPairType type)
        {
            // Type is stored as the enum's name string, the same form Search passes for p.Type.
            return _databaseContextService.Query<OfflineDisplayIdPair>("SELECT * FROM OfflineDisplayIdPair WHERE RelatedItemId = ? AND Type = ?", relatedItemId, type.ToString());
        }

        private bool HasOfflineDisplayIdPair(Guid id, Guid relatedItemId)
        {
            // True when at least one pair with this tag Id is already linked to the given item.
            return _databaseContextService.ExecuteScalar<int>("SELECT COUNT(*) FROM OfflineDisplayIdPair WHERE Id = ? AND RelatedItemId = ?", id, relatedItemId) > 0;
        }
    }
}
