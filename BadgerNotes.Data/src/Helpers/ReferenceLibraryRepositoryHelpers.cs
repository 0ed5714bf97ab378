/*
 * Maps reference-library models (Library, Knibblet, TreeNode, DisplayIdPair) to and from their
 * SQLite row classes. Nested data that a row cannot hold directly, such as a library's tree root,
 * a node's children and a knibblet's related library ids, is flattened to JSON with Newtonsoft on
 * the way to a row and parsed back on the way out. Each single-object converter returns null for
 * null input. A knibblet's tags travel separately: the offline-to-online converter receives them
 * as a list, and each tag is stored as its own row whose type the caller supplies.
 */
using System;
using System.Collections.Generic;
using BadgerNotes.Data.Enums;
using BadgerNotes.Data.Models.Dal;
using Newtonsoft.Json;
using ReferenceLibraryXPlatform;

namespace BadgerNotes.Data.Helpers;

/// <summary>
/// ReferenceLibraryRepositoryHelpers
/// </summary>
public static class ReferenceLibraryRepositoryHelpers
{
    /// <summary>
    /// Converts Offline to Online.
    /// </summary>
    /// <param name="offlineLibrary">The offline library.</param>
    /// <returns>Library</returns>
    public static Library ConvertOfflineToOnline(OfflineLibrary offlineLibrary)
    {
        // A null row maps to a null Library rather than throwing.
        if (offlineLibrary == null) return null;

        // The whole tree is rebuilt from TreeRootJson in one call, and the root's children are
        // parsed along with it. Unlike RelatedLibraryIdsJson below, this column is not checked for
        // empty before parsing.
        return new Library
        {
            Id = offlineLibrary.Id,
            Title = offlineLibrary.Title,
            LastUpdatedUtc = offlineLibrary.LastUpdatedUtc,
            Root = JsonConvert.DeserializeObject<TreeNode>(offlineLibrary.TreeRootJson)
        };
    }

    /// <summary>
    /// Converts Online to Offline.
    /// </summary>
    /// <param name="library">The library.</param>
    /// <returns>OfflineLibrary</returns>
    public static OfflineLibrary ConvertOnlineToOffline(Library library)
    {
        // A null Library maps to a null row.
        if (library == null) return null;
        
        // Root is serialized with all its descendants; a null Root becomes the JSON text null,
        // which parses back to a null Root.
        return new OfflineLibrary
        {
            Id = library.Id,
            Title = library.Title,
            LastUpdatedUtc = library.LastUpdatedUtc,
            TreeRootJson = JsonConvert.SerializeObject(library.Root)
        };
    }

    /// <summary>
    /// Converts Offline to Online.
    /// </summary>
    /// <param name="offlineKnibblet">The offline knibblet.</param>
    /// <param name="tags">The tags.</param>
    /// <returns>Knibblet</returns>
    public static Knibblet ConvertOfflineToOnline(OfflineKnibblet offlineKnibblet, List<DisplayIdPair> tags)
    {
        // A null row maps to a null Knibblet.
        if (offlineKnibblet == null) return null;

        // Starts as an empty list so that a null or empty JSON column still yields a non-null
        // RelatedLibraryIds.
        var relatedLibraryIds = new List<Guid>();

        // Guards the parse, because a row may hold no related ids at all.
        if (!string.IsNullOrEmpty(offlineKnibblet.RelatedLibraryIdsJson))
        {
            // For example, the text ["a1…","b2…"] becomes a list of two Guids, kept in the same
            // order.
            relatedLibraryIds = JsonConvert.DeserializeObject<List<Guid>>(offlineKnibblet.RelatedLibraryIdsJson);
        }
            
        // Tags come from the parameter, not the row; every other field is copied across
        // one-to-one.
        return new Knibblet
        {
            Id = offlineKnibblet.Id,
            Title = offlineKnibblet.Title,
            LastUpdatedUtc = offlineKnibblet.LastUpdatedUtc,
            ActiveNoteTime = offlineKnibblet.ActiveNoteTime,
            MarkdownContent = offlineKnibblet.MarkdownContent,
            HTMLContent = offlineKnibblet.HTMLContent,
            Base64Content = offlineKnibblet.Base64Content,
            KnibbletType = offlineKnibblet.KnibbletType,
            Term = offlineKnibblet.Term,
            TopicId = offlineKnibblet.TopicId,
            FileName = offlineKnibblet.FileName,
            Tags = tags,
            Base64Thumbnail = offlineKnibblet.Base64Thumbnail,
            ThumbnailId = offlineKnibblet.ThumbnailId,
            Url = offlineKnibblet.Url,
            Description = offlineKnibblet.Description,
            LanguageCode = offlineKnibblet.LanguageCode,
            LocalizationKey = offlineKnibblet.LocalizationKey,
            RelatedLibraryIds = relatedLibraryIds
        };
    }

    /// <summary>
    /// Converts Online to Offline.
    /// </summary>
    /// <param name="knibblet">The knibblet.</param>
    /// <returns>OfflineKnibblet</returns>
    public static OfflineKnibblet ConvertOnlineToOffline(Knibblet knibblet)
    {
        // A null Knibblet maps to a null row.
        if (knibblet == null) return null;

        // Tags are not copied onto the row; they are stored through the DisplayIdPair converter
        // instead.
        return new OfflineKnibblet
        {
            Id = knibblet.Id,
            Title = knibblet.Title,
            LastUpdatedUtc = knibblet.LastUpdatedUtc,
            ActiveNoteTime = knibblet.ActiveNoteTime,
            MarkdownContent = knibblet.MarkdownContent,
            HTMLContent = knibblet.HTMLContent,
            Base64Content = knibblet.Base64Content,
            KnibbletType = knibblet.KnibbletType,
            Term = knibblet.Term,
            TopicId = knibblet.TopicId,
            FileName = knibblet.FileName,
            Base64Thumbnail = knibblet.Base64Thumbnail,
            ThumbnailId = knibblet.ThumbnailId == null ? Guid.Empty : knibblet.ThumbnailId.GetValueOrDefault(),
            Description = knibblet.Description,
            Url = knibblet.Url,
            LanguageCode = knibblet.LanguageCode,
            LocalizationKey = knibblet.LocalizationKey,
            RelatedLibraryIds = knibblet.RelatedLibraryIds
        };
    }

    /// <summary>
    /// Converts Offline to Online.
    /// </summary>
    /// <param name="offline">The offline.</param>
    /// <returns>Node</returns>
    public static TreeNode ConvertOfflineToOnline(OfflineTreeNode offline)
    {
        // A null row maps to a null TreeNode.
        if (offline == null) return null;

        // ChildrenJson holds the node's entire subtree, so the full list of child nodes is rebuilt
        // here.
        return new TreeNode
        {
            Id = offline.Id,
            Heading = offline.Heading,
            KnibbletType = offline.KnibbletType,
            Children = JsonConvert.DeserializeObject<List<TreeNode>>(offline.ChildrenJson),
            HeadingType = offline.HeadingType,
            ActiveNoteTime = offline.ActiveNoteTime,
            LastUpdatedUtc = offline.LastUpdatedUtc
        };
    }

    /// <summary>
    /// Converts Online to Offline.
    /// </summary>
    /// <param name="online">The online.</param>
    /// <returns>OfflineNode</returns>
    public static OfflineTreeNode ConvertOnlineToOffline(TreeNode online)
    {
        // A null TreeNode maps to a null row.
        if (online == null) return null;

        // Children, including their own descendants, are serialized into a single column.
        return new OfflineTreeNode
        {
            Id = online.Id,
            Heading = online.Heading,
            KnibbletType = online.KnibbletType,
            ChildrenJson = JsonConvert.SerializeObject(online.Children),
            HeadingType = online.HeadingType,
            ActiveNoteTime = online.ActiveNoteTime,
            LastUpdatedUtc = online.LastUpdatedUtc
        };
    }

    /// <summary>
    /// Converts Offline to Online.
    /// </summary>
    /// <param name="offline">The offline.</param>
    /// <returns>DisplayIdPair</returns>
    public static DisplayIdPair ConvertOfflineToOnline(OfflineDisplayIdPair offline)
    {
        // A null row maps to a null DisplayIdPair.
        if (offline == null) return null;

        // Only Id and DisplayName are carried over; note that the online property is spelled
        // Displayname.
        return new DisplayIdPair
        {
            Id = offline.Id,
            Displayname = offline.DisplayName
        };
    }

    /// <summary>
    /// Converts Offline to Online.
    /// </summary>
    /// <param name="offlineList">The offline list.</param>
    /// <returns>List of DisplayIdPair</returns>
    public static List<DisplayIdPair> ConvertOfflineToOnline(List<OfflineDisplayIdPair> offlineList)
    {
        // The result has the same count and order as the input list.
        var list = new List<DisplayIdPair>();

        // offlineList itself must not be null, or the foreach throws.
        foreach (var offline in offlineList)
        {
            // A null entry in the input list becomes a null entry in the output list.
            list.Add(ConvertOfflineToOnline(offline));
        }

        return list;
    }

    /// <summary>
    /// Converts Online to Offline.
    /// </summary>
    /// <param name="online">The online.</param>
    /// <param name="type">The type.</param>
    /// <returns>OfflineDisplayIdPair</returns>
    public static OfflineDisplayIdPair ConvertOnlineToOffline(DisplayIdPair online, DisplayIdPairType type)
    {
        // A null pair maps to a null row.
        if (online == null) return null;

        // The caller supplies Type because DisplayIdPair does not carry one; the enum is stored as
        // its name.
        return new OfflineDisplayIdPair
        {
            Id = online.Id,
            DisplayName = online.Displayname,
            Type = type
        };
    }
}
