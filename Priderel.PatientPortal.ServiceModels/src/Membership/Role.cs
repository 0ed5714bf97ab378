/*
 * Plain role record: id, owning portal, name and description.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Membership
{
	public class Role
	{
		public Guid RoleId { get; set; }
		public Guid PortalId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
	}
}
