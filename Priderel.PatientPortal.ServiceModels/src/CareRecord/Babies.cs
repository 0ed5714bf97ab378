/*
 * A list of Baby that renders the babies' first names as one readable phrase.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Priderel.PatientPortal.ServiceModels.CareRecord
{
    public class Babies : List<Baby>
    {
        public override string ToString()
        {
            // Entries whose first name is null or whitespace are dropped before counting, so an
            // all-blank list returns an empty string.
            var names = this.Where(x => string.IsNullOrWhiteSpace(x.FirstName) == false).Select(x => x.FirstName).ToArray();
            
            if (names.Count() == 0)
            {
                return "";
            }
            else if (names.Count() == 1)
            {
                return names.First();
            }
            else
            {
                // All but the last name are joined with commas and the last one follows an
                // ampersand; for example A, B and C give "A, B & C".
                return string.Join(", ", names, 0, names.Count() - 1) + " & " + names.LastOrDefault();
            }
        }
    }
}
