/*
 * Describes a resource as a titled, summarised link with an image id and URL, an entity, a care
 * location and a temporary file name, plus a list wrapper for returning resources. Every member is
 * a plain settable property.
 */
using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Resources
{
    public class ResourceModel 
    {
        public Guid ResourceId { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public string HyperlinkUrl { get; set; }
        public Guid ImageId { get; set; }
        public string ImageUrl { get; set; }
        public Guid EntityID { get; set; }
        public Guid CareLocationId { get; set; }
        public string FilenameTemp { get; set; }
    }


    public class ResourceResponseModel
    {
        public List<ResourceModel> Resources { get; set; }
    }
}
