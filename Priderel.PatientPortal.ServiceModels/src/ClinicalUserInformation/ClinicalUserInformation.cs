namespace Priderel.PatientPortal.ServiceModels.ClinicalUserInformation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ClinicalTeam
    {
        public ClinicalTeam()
        {
        }

        /// <summary>
        /// Id is nullable, so a team can be sent without one.
        /// </summary>
        public ClinicalTeam(Guid? id, string name, List<ClinicalUser> clinicalUsers)
        {
            Id = id;
            Name = name;
            ClinicalUsers = clinicalUsers;
        }

        public Guid? Id { get; set; }

        public string Name { get; set; }

        public List<ClinicalUser> ClinicalUsers { get; set; }
    }

    public class ClinicalUser
    {
        public ClinicalUser()
        {
        }

        public ClinicalUser(Guid userId, string forename, string surname, Guid? displayPictureId, string bio)
        {
            UserId = userId;
            Forename = forename;
            Surname = surname;
            DisplayPictureId = displayPictureId;
            Bio = bio;
        }

        public Guid UserId { get; set; }

        public string Forename { get; set; }

        public string Surname { get; set; }

        public Guid? DisplayPictureId { get; set; }

        public string Bio { get; set; }
    }

    public class UserSupportTeam
    {
        public UserSupportTeam()
        {
        }

        public UserSupportTeam(ClinicalUser namedConsultant, ClinicalUser namedMidwife, ClinicalTeam clinicalTeam)
        {
            NamedConsultant = namedConsultant;
            NamedMidwife = namedMidwife;
            ClinicalTeam = clinicalTeam;
        }

        public ClinicalUser NamedConsultant { get; set; }

        public ClinicalUser NamedMidwife { get; set; }

        public ClinicalTeam ClinicalTeam { get; set; }

        /// <summary>
        /// Determines if the user support team has any member
        /// </summary>
        /// <returns>True if the team contains any member, otherwise false</returns>
        public bool HasAnyMembers()
        {
            return NamedConsultant != null || NamedMidwife != null || (ClinicalTeam?.ClinicalUsers != null && ClinicalTeam.ClinicalUsers.Count > 0);
        }

        /// <summary>
        /// Determines if the provided display picture id exists amongst the clinical team
        /// </summary>
        /// <param name="displayPictureId">The display picture id to check for existence within the clinical team</param>
        /// <returns>True if the display picture id is found within the clinical team, otherwise false</returns>
        public bool DisplayPictureExistsWithinTeam(Guid displayPictureId)
        {
            if (NamedConsultant?.DisplayPictureId != null && NamedConsultant.DisplayPictureId == displayPictureId)
            {
                return true;
            }
            if (NamedMidwife?.DisplayPictureId != null && NamedMidwife.DisplayPictureId == displayPictureId)
            {
                return true;
            }
            if (ClinicalTeam?.ClinicalUsers != null && ClinicalTeam.ClinicalUsers.Count > 0)
            {
                return ClinicalTeam.ClinicalUsers.Where(user => user.DisplayPictureId == displayPictureId).Count() > 0;
            }

            return false;
        }
    }
}
