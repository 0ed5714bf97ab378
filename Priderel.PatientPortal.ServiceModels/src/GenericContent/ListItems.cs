/*
 * A content item tagged ContentType.ListItems that holds a list of strings, stored as passed.
 */
namespace Priderel.PatientPortal.ServiceModels.GenericContent
{
    using System.Collections.Generic;

    public class ListItems : BaseContent
    {
        public List<string> Items { get; set; }

        public ListItems(List<string> items) : base(ContentType.ListItems)
        {
            Items = items;
        }
    }
}
