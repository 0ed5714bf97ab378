/*
 * Holds the details of a friends and family invitation: the invitee's names, email address, mobile
 * number, an activation phrase, and entity roles as EntityRoleSimple items.
 */
using Priderel.PatientPortal.ServiceModels.Membership;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.FriendsAndFamily
{
    public class FriendsAndFamilyInvitationDetails
    {
        /// <summary>
        /// This constructor is protected, so outside code builds an invitation only through the
        /// full constructor, which sets all six properties and stores the roles list reference as
        /// passed.
        /// </summary>
        protected FriendsAndFamilyInvitationDetails()
        {

        }

        public FriendsAndFamilyInvitationDetails(
            string forename,
            string surname,
            string emailAddress,
            string mobileNumber,
            string activationPhrase,
            List<EntityRoleSimple> entityRoles
        )
        {
            Forename = forename;
            Surname = surname;
            EmailAddress = emailAddress;
            MobileNumber = mobileNumber;
            ActivationPhrase = activationPhrase;
            EntityRoles = entityRoles;
        }

        public string Forename { get; set; }

        public string Surname { get; set; }

        public string EmailAddress { get; set; }

        public string MobileNumber { get; set; }

        public string ActivationPhrase { get; set; }

        public List<EntityRoleSimple> EntityRoles { get; set; }
    }
}
