/*
 * Checks whether a care record entity may be shown or hidden, working on one role per entity.
 * Validation deduplicates the roles, then requires the target to exist. When hiding, it also
 * requires another visible entity to remain and the target to be closed.
 */
using Priderel.PatientPortal.ServiceModels.Membership;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Priderel.PatientPortal.ServiceModels.CareRecord.ManageCareRecords
{
    public static class ManageCareRecordsUtilities
    {
        public static List<EntityRole> GetDeduplicatedEntitiesForManageCareRecord(EntityRolesList allEntityRoles)
        {
            // Sorting before grouping keeps each entity's lowest-Ordinal role, and groups stay in
            // first-seen order.
            return
                allEntityRoles
                .OrderBy(entityRole => entityRole.Ordinal)
                .GroupBy(entityRole => entityRole.EntityId)
                .Select(entityRole => entityRole.First())
                .ToList();
        }

        public static ManageCareRecordsResult ValidateEntityForManageCareRecordUpdate(
            EntityRolesList allEntityRoles,
            Guid entityIdToValidate,
            bool intendedIsHiddenValue)
        {
            var allReducedEntityRoles = GetDeduplicatedEntitiesForManageCareRecord(allEntityRoles);

            var targetEntityRole = allReducedEntityRoles.FirstOrDefault(x => x.EntityId == entityIdToValidate);

            if (targetEntityRole == null) { return ManageCareRecordsResult.EntityNotFoundFailure; }

            if (intendedIsHiddenValue)
            {
                // Example: with A visible and B hidden, hiding A fails because no other entity is
                // visible.
                if (!allReducedEntityRoles.Where(x => x.EntityId != entityIdToValidate).Any(x => !x.IsHidden)) { return ManageCareRecordsResult.LastRemainingVisibleEntityFailure; }

                // Runs after the last-visible rule, so that failure wins when both apply; showing
                // an entity skips both checks.
                if (targetEntityRole.IsOpen) { return ManageCareRecordsResult.EntityNotClosedFailure; }
            }

            return ManageCareRecordsResult.Success;
        }
    }
}
