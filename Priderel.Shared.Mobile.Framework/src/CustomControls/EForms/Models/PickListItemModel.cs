/*
 * Describes one pick-list choice keyed by a string Id, with its label and automation id.
 */
namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models
{
    public class PickListItemModel
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public int AutomationId { get; set; }
    }
}
