/*
 * Helper functions that search a data item group's top-level groups for an element by id. The
 * second function builds on the first to read the working stored value of that element's first
 * line item.
 */
using System.Linq;

namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	public static class DataItemGroupHelpers
	{
		/// <summary>
		/// Walks Groups in order and returns the first direct child in any group's Kids whose Id
		/// matches; elements nested inside a child group are not searched, and null is returned
		/// when nothing matches.
		/// </summary>
		public static MaternityDIGElementBase GetDIGLineItem(DataItemGroupViewModel digViewModel, string lineId)
		{
			foreach (MaternityDIGGroup group in digViewModel.Groups)
			{
				MaternityDIGElementBase toReturn = group.Kids.FirstOrDefault(x => x.Id == lineId);

				if (toReturn != null)
				{
					return toReturn;
				}
			}

			return null;
		}

		/// <summary>
		/// The id must name a MaternityDIGLine that has at least one line item; otherwise the cast,
		/// the null result or the index on LineItems throws.
		/// </summary>
		public static string GetDigLineItemStoreValue(DataItemGroupViewModel digViewModel, string lineId)
		{
			//Get the line with the given id
			MaternityDIGLine currentDigLine = (MaternityDIGLine)GetDIGLineItem(digViewModel, lineId);

			//Get the stored value of its first line item
			string storedResult = currentDigLine.LineItems[0].StoredStringWorking;

			return storedResult;
		}
	}
}
