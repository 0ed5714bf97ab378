/*
 * Baby record; DateOfBirth is nullable.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Pregnancies
{
	public class Baby
	{
		public string FirstName { get; set; }
		public string Outcome { get; set; }
		public DateTime? DateOfBirth { get; set; }
	}
}
