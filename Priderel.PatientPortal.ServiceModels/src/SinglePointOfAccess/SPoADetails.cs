/*
 * Extends DIGViewerBase with single point of access data: the care location settings and user IP
 * address attached for submission, and a list of hide/show source line item ids.
 * SetGroupsToDisplay replaces the displayed groups and those ids together after construction.
 * SinglePointOfAccessResponseModel reports the care location, any new record id, a badger id and
 * whether record creation succeeded.
 */
using System;
using System.Collections.Generic;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;

namespace Priderel.PatientPortal.ServiceModels.SinglePointOfAccess
{
    public class SinglePointOfAccessDetails : DIGViewerBase
    {
        public SinglePointOfAccessDetails()
        {
            
        }

        /// <summary>
        /// Passes a new empty list as the base's groups argument and gives
        /// HideShowSourceLineItemIds its own empty list, so neither list starts out null here.
        /// </summary>
        public SinglePointOfAccessDetails(Guid? entityId,
                                            string title,
                                            DataItemGroupViewModel digViewModel,
                                            bool isEditable) : base(entityId, 
                                                                    title, 
                                                                    digViewModel, 
                                                                    isEditable,
                                                                    new List<string>())
        {
            HideShowSourceLineItemIds = new List<string>();
        }

        /// <summary>
        /// hideShowSourceLineItemIds is kept as passed, including null, while groupsToDisplay goes
        /// to the base constructor.
        /// </summary>
        public SinglePointOfAccessDetails(Guid? entityId,
                                            string title,
                                            DataItemGroupViewModel digViewModel,
                                            bool isEditable,
                                            List<string> groupsToDisplay,
                                            List<string> hideShowSourceLineItemIds) : base(entityId, 
                                                                                            title, 
                                                                                            digViewModel, 
                                                                                            isEditable, 
                                                                                            groupsToDisplay)
        {
            HideShowSourceLineItemIds = hideShowSourceLineItemIds;
        }

        /// <summary>
        /// No constructor sets this or UserIPAddress, so both stay null until
        /// PrepareForUserSubmission or a setter assigns them.
        /// </summary>
        public SinglePointOfAccessCareLocationConfiguration CareLocationSettings { get; set; }
        public List<string> HideShowSourceLineItemIds { get; set; }
        public string UserIPAddress { get; set; }

        /// <summary>
        /// Sets both lists in one call. GroupsToDisplay is inherited and is assigned directly here.
        /// Both references are stored without copying.
        /// </summary>
        public void SetGroupsToDisplay(List<string> groupsToDisplay, List<string> hideShowSourceLineItemIds)
        {
            GroupsToDisplay = groupsToDisplay;
            HideShowSourceLineItemIds = hideShowSourceLineItemIds;
        }
        
        /// <summary>
        /// Only attaches the settings and IP address. Calling it again overwrites both, and null
        /// arguments are stored as null.
        /// </summary>
        public void PrepareForUserSubmission(SinglePointOfAccessCareLocationConfiguration careLocationSettings, string userIPAddress)
        {
            CareLocationSettings = careLocationSettings;
            UserIPAddress = userIPAddress;
        }
    }

    public class SinglePointOfAccessResponseModel

    {
        public SinglePointOfAccessResponseModel()
        {
        }

        public Guid CareLocationEntityId { get; set; }
        /// <summary>
        /// Nullable, so a response can carry no new record id. Nothing here ties its value to
        /// RecordCreatedSuccessfully.
        /// </summary>
        public Guid? NewRecordEntityId { get; set; }
        public string BadgerId { get; set; }
        public bool RecordCreatedSuccessfully { get; set; }
    }
}
