/*
 * Kinds of content block, numbered from one, so zero matches none.
 */
namespace Priderel.PatientPortal.ServiceModels.GenericContent
{
    public enum ContentType
    {
        Paragraph = 1,
        ListItems = 2,
        Subheader = 3,
        Image = 4,
        Hint = 5
    }
}
