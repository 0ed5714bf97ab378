/*
 * Element kinds for a data item group, numbered 0 to 10 without gaps; Group, at zero, is the
 * default.
 */
namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
    public enum MaternityDIGElementType
    {
        Group = 0,
        Line = 1,
        Text = 2,
        TextArea = 3,
        PickList = 4,
        Label = 5,
        Date = 6,
        CodedSearchItem = 7,
        InfoBox = 8,
        Button = 9,
        Image = 10
    }
}
