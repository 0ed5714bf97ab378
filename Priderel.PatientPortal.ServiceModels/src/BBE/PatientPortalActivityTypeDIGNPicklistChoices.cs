/*
 * Picklist values numbered from one, so zero matches no named choice.
 */
namespace Priderel.PatientPortal.ServiceModels.BBE
{
    public enum PatientPortalActivityTypeDIGNPicklistChoices
    {
        registration = 1,
        gpAccessRegistration = 2
    }
}
