/*
 * Holds one entity-and-role pairing for a user, and a list type that filters and chooses among
 * such pairings. EntityRole is filled by one of four constructors, which set different subsets of
 * its properties, or by the protected parameterless one, which leaves every property at its
 * default. EntityRolesList is a List<EntityRole>. VisibleEntityRoles drops hidden entries, and
 * GetMostRecentVisibleEntityRole builds on that result to return the visible entry with the
 * highest Ordinal, optionally skipping one entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Priderel.PatientPortal.ServiceModels.Membership
{
	public class EntityRole
	{
		public int Ordinal { get; set; }
		public Guid EntityId { get; set; }
		public Guid? CareLocationId { get; set; }
		public string EntityName { get; set; }
		public string EntityDescriptor { get; set; }
		public Guid RoleId { get; set; }
		public Guid PortalId { get; set; }
		public string RoleName { get; set; }
		public bool IsOpen { get; set; }
		public bool IsHidden { get; set; }
		/// <summary>
		/// Recomputed on every read from PortalId, so it follows later changes to PortalId; the
		/// constructors taking three or eight arguments never set PortalId and leave it at the Guid
		/// default.
		/// </summary>
		public bool IsMaternityNotesRole => PortalId == Security.PatientPortals.MaternityNotesId;
		public bool IsBabyDiaryRole => PortalId == Security.PatientPortals.BabyDiaryId;

		protected EntityRole()
		{
			// iOS 
		}

		/// <summary>
		/// Sets only the entity id, name and hidden flag; Ordinal stays 0, RoleId and PortalId stay
		/// default, IsOpen stays false and CareLocationId stays null.
		/// </summary>
		public EntityRole( Guid entityId, string entityName, bool isHidden)
		{
			EntityId = entityId;
			EntityName = entityName;
			IsHidden = isHidden;
		}

		public EntityRole(Guid entityId, Guid? careLocationId, string entityName, string entityDescriptor, Guid roleId, Guid portalId, string roleName, bool isOpen, bool isHidden)
		{
			EntityId = entityId;
			CareLocationId = careLocationId;
			EntityName = entityName;
			EntityDescriptor = entityDescriptor;
			RoleId = roleId;
			PortalId = portalId;
			RoleName = roleName;
			IsOpen = isOpen;
			IsHidden = isHidden;
		}

		public EntityRole(int ordinal, Guid entityId, Guid? careLocationId, string entityName, string entityDescriptor, Guid roleId, Guid portalId, string roleName, bool isOpen, bool isHidden)
		{
			Ordinal = ordinal;
			EntityId = entityId;
			CareLocationId = careLocationId;
			EntityName = entityName;
			EntityDescriptor = entityDescriptor;
			RoleId = roleId;
			PortalId = portalId;
			RoleName = roleName;
			IsOpen = isOpen;
			IsHidden = isHidden;
		}

		/// <summary>
		/// Unlike the ten-argument overload this one takes no portal id or open flag, so PortalId
		/// keeps its default and IsOpen stays false.
		/// </summary>
		public EntityRole(int ordinal, Guid entityId, Guid? careLocationId, string entityName, string entityDescriptor, Guid roleId, string roleName, bool isHidden)
		{
			Ordinal = ordinal;
			EntityId = entityId;
			CareLocationId = careLocationId;
			EntityName = entityName;
			EntityDescriptor = entityDescriptor;
			RoleId = roleId;
			RoleName = roleName;
			IsHidden = isHidden;
		}
	}

	public class EntityRoleSimple
	{
		public Guid EntityId { get; set; }
		public Guid RoleId { get; set; }

		protected EntityRoleSimple()
		{
			// iOS
		}

		public EntityRoleSimple( Guid entityId, Guid roleId)
		{
			EntityId = entityId;
			RoleId = roleId;
		}
	}

	public class EntityRolesList : List<EntityRole>
	{
		public EntityRolesList()
		{
		}

		public EntityRolesList(List<EntityRole> entityRoles)
		{
			AddRange(entityRoles);
		}

		/// <summary>
		/// Builds a new list on every read; adding or removing there leaves this list unchanged,
		/// but the entries are the same EntityRole objects, so editing one edits it here too.
		/// </summary>
		public EntityRolesList VisibleEntityRoles => new EntityRolesList(this.Where(x => !x.IsHidden).ToList());

		/// <summary>
		/// Returns null when no visible entry remains after the optional exclusion, for example
		/// when the list is empty or every entry is hidden.
		/// </summary>
		public EntityRole GetMostRecentVisibleEntityRole(Guid? entityIdToExclude = null)
		{
			// The EntityRolesList result converts implicitly because it derives from
			// List<EntityRole>.
			List<EntityRole> allVisibleEntityRoles = VisibleEntityRoles;

			if ( entityIdToExclude != null )
			{
				// Compares a Guid with a Guid? using the lifted operator; this step only runs when
				// an id was passed, so a null argument excludes nothing.
				allVisibleEntityRoles = allVisibleEntityRoles.Where(x => x.EntityId != entityIdToExclude).ToList();
			}

			// OrderByDescending is stable, so among equal Ordinals the earliest entry in the list
			// wins; e.g. visible ordinals 1, 3, 3, 2 return the first entry with 3.
			return allVisibleEntityRoles.OrderByDescending(x => x.Ordinal).FirstOrDefault();
		}
	}
}
