/*
 * Describes one enum choice in a pick list: its numeric value, label, optional indicator colour
 * and automation id. It starts with no colour flagged.
 */
using Microsoft.Maui.Graphics;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models
{
    public class EnumPickListItemModel
    {
        public int EnumId { get; set; }
        public string Description { get; set; }
        public Color IndicatorColor { get; set; }
        public bool HasColor { get; set; }
        public int AutomationId { get; set; }
        public bool IsNotSetValue { get; set; }

        public EnumPickListItemModel()
        {
            HasColor = false;
        }
    }
}
