/*
 * A key/value string pair stored in SQLite, where Key is the primary key, so each key appears at
 * most once.
 */
using BadgerNotes.Data.Models.Interfaces;
using SQLite;

namespace BadgerNotes.Data.Models.Dal
{
    public class Configuration : IConfiguration
    {
        [PrimaryKey]
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
