/*
 * Keeps one HospitalContacts object per entity. sqlite-net ignores the object itself, and it is
 * persisted as JSON through HospitalContactsJson.
 */
using BadgerNotes.Data.Models.Interfaces;
using Priderel.PatientPortal.ServiceModels.HospitalContacts;
using Newtonsoft.Json;
using SQLite;

namespace BadgerNotes.Data.Models.Dal
{
	public class OfflineHospitalContacts : IOfflineHospitalContacts
    {
        [PrimaryKey]
        public Guid EntityId { get; set; }

        [Ignore]
        public HospitalContacts HospitalContacts { get; set; }

        public string HospitalContactsJson
        {
            get => HospitalContacts == null ? null : JsonConvert.SerializeObject(HospitalContacts);
            set
            {
                // A null or empty column value is skipped, so HospitalContacts stays null on a
                // fresh instance.
                if (!String.IsNullOrEmpty(value))
                {
                    HospitalContacts = JsonConvert.DeserializeObject<HospitalContacts>(value);
                }
            }
        }
    }
}
