/*
 * Exercises the e-form layer directly: a field model's BSON round trip, the template chosen for
 * each field type, the rows EForm keeps in step with its field collection, and the limits
 * MinMaxIntEntry enforces. Each test builds its own controls only after EnsurePhone has installed
 * a phone, which the MAUI controls need.
 */
using System.Collections.ObjectModel;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Extensions;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models;

namespace BadgerNotes.Tests.Framework;

/// <summary>
/// The e-form rules the editor pages rest on: how a field is stored, drawn and validated.
/// </summary>
[Collection(MauiCollection.Name)]
public class EFormTests
{
    public EFormTests() => FrameworkTestKit.EnsurePhone();

    [Fact]
    public void AFieldStoredAsBsonComesBackWithItsValueAndState()
    {
        var field = new EFormFieldModel(FieldType.DigMultiText, "lnNotes", "Feeling well", "Notes", maxValue: 5, guidanceText: "Anything else?")
        {
            IsValid = false,
            IsVisible = false,
            HasCellSeparator = true,
            GroupId = "grp1"
        };

        // Serialising and then deserialising must keep the value, description, limit and guidance
        // text as well as every flag set above, while IsModified comes back false.
        var copy = EFormsExtensions.ConvertByteArrayToEFormModelValue(EFormsExtensions.ConvertEFormModelValueToByteArray(field));

        Assert.Equal((FieldType.DigMultiText, "lnNotes", "Feeling well", "Notes", (int?)5, "Anything else?"),
            (copy.FieldType, copy.FieldName, (string)copy.Value, copy.FieldDescription, copy.MaxValue, copy.GuidanceText));
        Assert.Equal((false, false, true, "grp1", false), (copy.IsValid, copy.IsVisible, copy.HasCellSeparator, copy.GroupId, copy.IsModified));
        // A null field serialises to null rather than throwing.
        Assert.Null(EFormsExtensions.ConvertEFormModelValueToByteArray(null));
    }

    [Fact]
    public void EachFieldIsDrawnByTheTemplateOfItsTypeAndRowsFollowTheFields()
    {
        var selector = new EFormTemplateSelector();
        // The container argument is null; the template is picked from the field's type alone.
        DataTemplate TemplateOf(FieldType type) => selector.SelectTemplate(new EFormFieldModel(type, "f", null), null);
        Assert.IsType<DigDateTemplate>(TemplateOf(FieldType.DigDate));
        Assert.IsType<DigGroupHeaderTemplate>(TemplateOf(FieldType.SectionHeader));
        Assert.IsType<SeparatorTemplate>(TemplateOf(FieldType.Spacer));
        // Two requests for the same type return the same template instance, so templates are
        // reused across fields.
        Assert.Same(TemplateOf(FieldType.DigNumeric), TemplateOf(FieldType.DigNumeric));

        var fields = new ObservableCollection<EFormFieldModel> { new(FieldType.Spacer, string.Empty, null), new(FieldType.Checkbox, "Sms", false) };
        // EForm builds one child per field when the collection is assigned. It adds another when a
        // field is added later, so it follows the collection's changes.
        var form = new EForm { FormFields = fields };
        Assert.Equal(2, form.Children.Count);
        fields.Add(new EFormFieldModel(FieldType.Checkbox, "Email", true) { IsVisible = false });
        Assert.Equal(3, form.Children.Count);
        // An invisible field still gets a row, drawn hidden.
        Assert.False(((View)form.Children[2]).IsVisible);

        ((Grid)form.Children[1]).Children.OfType<ToggleSwitch>().Single().ToggleSwitchValue();
        Assert.Equal((true, true), ((bool)fields[1].Value, fields[1].IsModified));
    }

    [Fact]
    public void ANumberIsValidOnlyWithinItsLimits()
    {
        var entry = new MinMaxIntEntry { MinValue = 1, MaxValue = 10 };
        var typed = (Entry)entry.Content;
        (bool, object) Type(string text)
        {
            typed.Text = text;
            return (entry.IsValid, entry.Value);
        }

        // Inside the limits of 1 to 10, a number is valid and parsed to an int; 11 is parsed but
        // fails the upper limit.
        Assert.Equal((true, (object)7), Type("7"));
        Assert.Equal((false, (object)11), Type("11"));
        // Text that is not a whole number is invalid.
        Assert.False(Type("7a").Item1);
        // Empty text counts as valid, with a null value.
        Assert.Equal((true, (object)null), Type(""));
        // With both limits set to zero, 250 is accepted, so zero limits impose no range.
        entry.MaxValue = 0;
        entry.MinValue = 0;
        Assert.Equal((true, (object)250), Type("250"));
    }
}
