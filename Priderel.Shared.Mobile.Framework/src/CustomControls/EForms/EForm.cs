/*
 * Builds a form as a vertical stack of rows, one per field model, through MAUI's bindable layout.
 * Setting FormFields hands the collection to the layout as its items source. The layout then asks
 * the template selector for each field's template, which is picked by the field's FieldType and
 * built once per type. Field types without a template class, such as Checkbox, get a row assembled
 * in code from a label, a toggle switch and a separator.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms
{
    /// <summary>
    /// A form: one row per field of FormFields, drawn by the template of the field's FieldType.
    /// The rows follow the collection as fields are added or removed.
    /// </summary>
    public class EForm : VerticalStackLayout
    {
        /// <summary>
        /// The items source is replaced on every change of FormFields, so assigning a new
        /// collection rebuilds all rows and a null clears them.
        /// </summary>
        public static readonly BindableProperty FormFieldsProperty = BindableProperty.Create(nameof(FormFields), typeof(IEnumerable<EFormFieldModel>), typeof(EForm), null,
            BindingMode.TwoWay, propertyChanged: (form, _, fields) => BindableLayout.SetItemsSource(form, (IEnumerable<EFormFieldModel>)fields));

        public EForm()
        {
            // Rows sit edge to edge, with any spacing left to the templates.
            Spacing = 0;
            BindableLayout.SetItemTemplateSelector(this, new EFormTemplateSelector());
        }

        public IEnumerable<EFormFieldModel> FormFields
        {
            get => (IEnumerable<EFormFieldModel>)GetValue(FormFieldsProperty);
            set => SetValue(FormFieldsProperty, value);
        }
    }

    /// <summary>
    /// One template instance per field type, made when first needed.
    /// </summary>
    public class EFormTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Keyed by field type. Each form makes its own selector, so each form keeps its own set of
        /// templates.
        /// </summary>
        private readonly Dictionary<FieldType, DataTemplate> _templates = new Dictionary<FieldType, DataTemplate>();

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Every item must be an EFormFieldModel; the cast fails on anything else.
            var fieldType = ((EFormFieldModel)item).FieldType;
            // E.g. three Text fields: the first builds a TextEntryTemplate and stores it, and the
            // other two get that same instance.
            if (!_templates.TryGetValue(fieldType, out var template))
                _templates[fieldType] = template = Create(fieldType);
            return template;
        }

        /// <summary>
        /// The last arm covers every type not listed, Checkbox included.
        /// </summary>
        private static DataTemplate Create(FieldType fieldType) => fieldType switch
        {
            FieldType.Text => new TextEntryTemplate(),
            FieldType.Number => new NumberTemplate(),
            FieldType.BaseValue => new BaseValueTemplate(),
            FieldType.Date => new DatePickerTemplate(),
            FieldType.Time => new TimePickerTemplate(),
            FieldType.Switch => new SwitchTemplate(),
            FieldType.SinglePicker => new SinglePickerTemplate(),
            FieldType.MultiPicker => new MultiPickerTemplate(),
            FieldType.EnumPicker => new EnumPickerTemplate(),
            FieldType.DigDate => new DigDateTemplate(),
            FieldType.DigLabel => new DigLabelTemplate(),
            FieldType.DigMultiPicker => new DigMultiPickerTemplate(),
            FieldType.DigMultiText => new DigMultiTextTemplate(),
            FieldType.DigNumeric => new DigNumericTemplate(),
            FieldType.DigSinglePicker => new DigSinglePickerTemplate(),
            FieldType.SectionHeader => new DigGroupHeaderTemplate(),
            FieldType.Spacer => new SeparatorTemplate(),
            _ => new DataTemplate(CreateCheckboxRow)
        };

        /// <summary>
        /// The guidance text beside a switch holding the field's bool value, then the separator.
        /// </summary>
        private static object CreateCheckboxRow()
        {
            // Each row made here binds to its own field model, which BindableLayout sets as the
            // row's binding context.
            var guidance = new Label { Margin = new Thickness(10), VerticalOptions = LayoutOptions.Center };
            guidance.SetBinding(Label.TextProperty, nameof(EFormFieldModel.GuidanceText));
            guidance.SetDynamicResource(VisualElement.StyleProperty, "EFormGuidanceLabelStyle");
            // The switch edits the field's Value and IsValid two-way, so toggling writes straight
            // back to the model.
            var toggle = new ToggleSwitch { Margin = new Thickness(10, 0, 15, 0) };
            toggle.SetBinding(ToggleSwitch.ValueProperty, nameof(EFormFieldModel.Value), BindingMode.TwoWay);
            toggle.SetBinding(ToggleSwitch.IsValidProperty, nameof(EFormFieldModel.IsValid), BindingMode.TwoWay);
            var separator = new BoxView();
            separator.SetBinding(VisualElement.IsVisibleProperty, nameof(EFormFieldModel.HasCellSeparator));
            separator.SetDynamicResource(VisualElement.StyleProperty, "EFormSeparatorBoxViewStyle");
            // Two columns and two rows: the text fills the left column, the switch takes its own
            // width on the right, and the separator runs under both.
            var row = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) }, RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) } };
            row.Add(guidance);
            row.Add(toggle, 1);
            row.Add(separator, 0, 1);
            Grid.SetColumnSpan(separator, 2);
            // Hiding the field hides its whole row, separator included.
            row.SetBinding(VisualElement.IsVisibleProperty, nameof(EFormFieldModel.IsVisible));
            row.SetDynamicResource(VisualElement.BackgroundColorProperty, "EFormCellBackgroundColor");
            return row;
        }
    }
}
