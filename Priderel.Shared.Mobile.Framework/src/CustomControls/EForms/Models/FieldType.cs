namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models
{
    /// <summary>
    /// How a form field is shown; EForm draws each with the data template of the same name.
    /// </summary>
    public enum FieldType
    {
        Text,
        Number,
        BaseValue,
        Date,
        Time,
        Switch,
        SinglePicker,
        MultiPicker,
        EnumPicker,
        DigDate,
        DigLabel,
        DigMultiPicker,
        DigMultiText,
        DigNumeric,
        DigSinglePicker,
        SectionHeader,
        Spacer,
        Checkbox
    }
}
