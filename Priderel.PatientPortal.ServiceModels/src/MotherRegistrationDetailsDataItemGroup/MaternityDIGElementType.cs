/*
 * Kinds of form element, returned by the element classes' ElementType.
 */
namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
    public enum MaternityDIGElementType
    {
        None,
        Group,
        Line,
        Text,
        TextArea,
        PickList,
        Date,
        Button,
        InfoBox,
        Label
    }
}
