using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Extensions;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;

namespace BadgerNotes.ViewModels.BaseViewModels;

/// <summary>
/// Base of the pages that edit a form in an EForm: a data item group (DIG) from the server is
/// shown as DigFields and the edits are written back into it before it is sent. Any edit sets
/// FormHasChanges; with DigAutoSave and a DigAutoSaveEntityId the edits are also kept as a draft
/// on the phone (a snapshot), which the next visit to the same form puts back.
/// </summary>
public class BaseDigEditorViewModel : AppBaseViewModel
{
    private readonly ISnapshotRepository _snapshotRepository;
    /// <summary>
    /// One draft write or delete at a time, so a delete cannot overtake the write before it.
    /// </summary>
    private readonly SemaphoreSlim _snapshotLock = new SemaphoreSlim(1, 1);
    private ObservableCollection<EFormFieldModel> _digFields = new ObservableCollection<EFormFieldModel>();
    private bool _formHasChanges;
    private bool _isDigReadonly;
    private bool _hasError;

    /// <summary>
    /// The form's fields in display order; fields added by a derived view model are followed for
    /// edits too. The form binds it two-way, so a collection set here is followed instead.
    /// </summary>
    public ObservableCollection<EFormFieldModel> DigFields
    {
        get => _digFields;
        set
        {
            _digFields.CollectionChanged -= DigFields_CollectionChanged;
            SetProperty(ref _digFields, value);
            _digFields.CollectionChanged += DigFields_CollectionChanged;
        }
    }

    /// <summary>
    /// Set by any edit of a field's value. Clearing it (after a save) drops the draft.
    /// </summary>
    public bool FormHasChanges
    {
        get => _formHasChanges;
        set
        {
            if (SetProperty(ref _formHasChanges, value) && !value && IsAutoSaved)
            {
                _ = InvokeAsync(DeleteSnapshotAsync);
            }
        }
    }

    /// <summary>
    /// Set before MapDigToEForm: a read-only form shows every line as a label.
    /// </summary>
    public bool IsDigReadonly
    {
        get => _isDigReadonly;
        set => SetProperty(ref _isDigReadonly, value);
    }

    public bool HasError
    {
        get => _hasError;
        set
        {
            // IsEditorVisible depends on this value, so a change notifies it too.
            if (SetProperty(ref _hasError, value))
            {
                RaisePropertyChanged(nameof(IsEditorVisible));
            }
        }
    }

    /// <summary>
    /// Busy does not notify this; the derived view models raise it around their Busy work.
    /// </summary>
    public bool IsEditorVisible => !HasError && !Busy;

    public DelegateCommand SaveCommand { get; protected set; }

    public DelegateCommand CancelCommand { get; protected set; }

    /// <summary>
    /// On by default; the editors that only send on an explicit save turn it off.
    /// </summary>
    protected bool DigAutoSave { get; set; } = true;

    /// <summary>
    /// The id the draft is kept under, with the view model's class name.
    /// </summary>
    protected string DigAutoSaveEntityId { get; set; }

    private bool IsAutoSaved => DigAutoSave && !string.IsNullOrEmpty(DigAutoSaveEntityId);

    public BaseDigEditorViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService,
        ISnapshotRepository snapshotRepository, IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _snapshotRepository = snapshotRepository;
        _digFields.CollectionChanged += DigFields_CollectionChanged;
    }

    /// <summary>
    /// Builds the fields from the DIG: each group's caption as a section header, then one
    /// field per line, holding the value of the line's first item (as DataItemGroupHelpers reads
    /// it), and a label for an item that stands alone in a group (an info box). A draft kept for
    /// this form is put back and counts as a change. The fields replace DigFields on the main
    /// thread, unless the token is cancelled first.
    /// </summary>
    protected async Task MapDigToEForm(DataItemGroupViewModel digViewModel, CancellationToken cancellationToken = default)
    {
        var fields = new List<EFormFieldModel>();
        foreach (var group in digViewModel.Groups)
        {
            fields.Add(new EFormFieldModel(FieldType.SectionHeader, group.Id, group.FormCaption) { IsVisible = group.Display });
            foreach (var element in group.Kids)
            {
                if (element is MaternityDIGLine line)
                {
                    fields.Add(CreateField(line.Id, line.FormCaption, line.LineItems.FirstOrDefault(), line.Mandatory, group.Display && line.Display, line.ReadOnly));
                }
                else if (element is MaternityDIGLineItemBase item)
                {
                    fields.Add(CreateField(item.Id, (item as MaternityDIGInfoBox)?.Title, item, false, group.Display && item.Display, true));
                }
            }
        }

        var restored = IsAutoSaved && !IsDigReadonly && await RestoreSnapshotAsync(fields).ConfigureAwait(false);
        if (cancellationToken.IsCancellationRequested)
        {
            return;
        }

        DeviceService.BeginInvokeOnMainThread(() =>
        {
            DigFields.Clear();
            foreach (var field in fields)
            {
                DigFields.Add(field);
            }

            FormHasChanges = restored;
        });
    }

    /// <summary>
    /// Writes each editable field back into its line's first item: the text or number, the picked
    /// choices (their store strings joined as the selection), or the date.
    /// </summary>
    protected void MapEFormToDig(DataItemGroupViewModel digViewModel)
    {
        foreach (var field in DigFields.Where(field => field.FieldType != FieldType.SectionHeader && field.FieldType != FieldType.DigLabel))
        {
            if (DataItemGroupHelpers.GetDIGLineItem(digViewModel, field.FieldName) is not MaternityDIGLine { LineItems.Count: > 0 } line)
            {
                continue;
            }

            var item = line.LineItems[0];
            switch (item)
            {
                case MaternityDIGPickList pickList:
                    var picked = ((IEnumerable<EditablePickerItemModel>)field.Value ?? Enumerable.Empty<EditablePickerItemModel>()).Where(choice => choice.IsSelected).ToList();
                    foreach (var choice in pickList.Choices)
                    {
                        var pick = picked.FirstOrDefault(p => p.ItemId == choice.StoreString);
                        choice.Selected = pick != null;
                        choice.ExtraFieldValue = choice.HasExtraField ? pick?.EditValue : choice.ExtraFieldValue;
                    }

                    pickList.Selection = pickList.StoredStringWorking = string.Join(",", picked.Select(p => p.ItemId));
                    pickList.OutputString = string.Join(", ", picked.Select(p => p.ItemValue));
                    break;
                case MaternityDIGDate date:
                    date.SelectedDate = field.Value as DateTime?;
                    date.StoredStringWorking = date.OutputString = date.SelectedDate?.ToString(date.IncludesTime ? "s" : "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    break;
                default:
                    item.StoredStringWorking = item.OutputString = field.Value?.ToString();
                    break;
            }
        }
    }

    /// <summary>
    /// A displayed required field left empty is marked invalid, so the form shows its warning;
    /// the form is valid when no displayed field is invalid (the entries mark bad input invalid).
    /// </summary>
    protected bool IsFormValid()
    {
        foreach (var field in DigFields.Where(field => field.IsVisible && field.IsRequired && IsEmpty(field.Value)))
        {
            field.IsValid = false;
        }

        return DigFields.Where(field => field.IsVisible).All(field => field.IsValid);
    }

    /// <summary>
    /// A line of a read-only form, a read-only line or item, and an item with nothing to enter are
    /// labels showing the item's value; the others are entries of their item's kind, with the
    /// line's caption above them.
    /// </summary>
    private EFormFieldModel CreateField(string id, string caption, MaternityDIGLineItemBase item, bool mandatory, bool display, bool readOnly)
    {
        if (IsDigReadonly || readOnly || item == null || item.ReadOnly || item is MaternityDIGInfoBox or MaternityDIGLabel or MaternityDIGButton)
        {
            return new EFormFieldModel(FieldType.DigLabel, id, item == null ? null : DisplayValue(item), caption) { IsVisible = display };
        }

        var field = item switch
        {
            MaternityDIGTextBox { NumericDetails: not null } number => new EFormFieldModel(FieldType.DigNumeric, id,
                int.TryParse(number.StoredStringWorking, out var value) ? value : null, caption, Limit(number.NumericDetails.NumberRange.Min), Limit(number.NumericDetails.NumberRange.Max)),
            MaternityDIGPickList pickList => CreatePickerField(id, caption, pickList),
            MaternityDIGDate date => new EFormFieldModel(FieldType.DigDate, id, date.SelectedDate, caption),
            _ => new EFormFieldModel(FieldType.DigMultiText, id, item.StoredStringWorking, caption),
        };
        field.GuidanceText = caption;
        field.WarningMessage = string.Format(AppResources.DigFieldInvalidWarning, caption);
        field.IsRequired = mandatory || item.Mandatory;
        field.IsVisible = display && item.Display;
        return field;
    }

    /// <summary>
    /// A radio list picks one choice, any other style several; headings are not choices.
    /// </summary>
    private static EFormFieldModel CreatePickerField(string id, string caption, MaternityDIGPickList pickList)
    {
        var choices = pickList.Choices.Where(choice => !choice.IsHeading).Select((choice, index) => new EditablePickerItemModel
        {
            ItemId = choice.StoreString,
            ItemValue = choice.DisplayString,
            IsSelected = choice.Selected,
            IsEditable = choice.HasExtraField,
            EditValue = choice.ExtraFieldValue,
            AutomationId = index
        }).ToList();
        return new EFormFieldModel(pickList.Style == "Radio" ? FieldType.DigSinglePicker : FieldType.DigMultiPicker, id, choices, caption, pickList: choices);
    }

    private static object DisplayValue(MaternityDIGLineItemBase item) => item switch
    {
        MaternityDIGInfoBox infoBox => infoBox.Content,
        MaternityDIGButton button => button.Text,
        MaternityDIGDate { SelectedDate: not null } date => date.SelectedDate.Value.ToString(date.IncludesTime ? "g" : "d"),
        _ => string.IsNullOrEmpty(item.OutputString) ? item.StoredStringWorking : item.OutputString,
    };

    /// <summary>
    /// The range's unset ends (double's own limits) become int's.
    /// </summary>
    private static int Limit(double bound) => (int)Math.Clamp(bound, int.MinValue, int.MaxValue);

    private static bool IsEmpty(object value) => value switch
    {
        null => true,
        string text => string.IsNullOrWhiteSpace(text),
        IEnumerable<EditablePickerItemModel> choices => !choices.Any(choice => choice.IsSelected),
        _ => false,
    };

    private void DigFields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (EFormFieldModel field in e.NewItems ?? Array.Empty<EFormFieldModel>())
        {
            field.PropertyChanged += DigField_PropertyChanged;
        }

        foreach (EFormFieldModel field in e.OldItems ?? Array.Empty<EFormFieldModel>())
        {
            field.PropertyChanged -= DigField_PropertyChanged;
        }
    }

    private void DigField_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(EFormFieldModel.Value))
        {
            return;
        }

        FormHasChanges = true;
        if (IsAutoSaved)
        {
            _ = InvokeAsync(SaveSnapshotAsync);
        }
    }

    /// <summary>
    /// The draft holds the edited fields, each stored whole.
    /// </summary>
    private async Task SaveSnapshotAsync()
    {
        await _snapshotLock.WaitAsync().ConfigureAwait(false);
        try
        {
            await DeleteKeptSnapshotAsync().ConfigureAwait(false);
            var snapshot = new Snapshot { SnapshotId = Guid.NewGuid(), ClassName = GetType().Name, Id = DigAutoSaveEntityId, UtcTimestamp = DateTime.UtcNow };
            var values = DigFields.Where(field => field.IsModified).Select(field => new SnapshotValue
            {
                SnapshotValueId = Guid.NewGuid(),
                SnapshotId = snapshot.SnapshotId,
                FieldName = field.FieldName,
                FieldValue = EFormsExtensions.ConvertEFormModelValueToByteArray(field)
            }).ToList();
            await _snapshotRepository.InsertSnapshotAsync(snapshot, values).ConfigureAwait(false);
        }
        finally
        {
            _snapshotLock.Release();
        }
    }

    private async Task DeleteSnapshotAsync()
    {
        await _snapshotLock.WaitAsync().ConfigureAwait(false);
        try
        {
            await DeleteKeptSnapshotAsync().ConfigureAwait(false);
        }
        finally
        {
            _snapshotLock.Release();
        }
    }

    private async Task DeleteKeptSnapshotAsync()
    {
        var snapshot = await _snapshotRepository.GetSnapShotAsync(GetType().Name, DigAutoSaveEntityId).ConfigureAwait(false);
        if (snapshot != null)
        {
            await _snapshotRepository.DeleteSnapshotAsync(snapshot.SnapshotId).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Puts the draft's values into the fields of the same name; true when any came back.
    /// </summary>
    private async Task<bool> RestoreSnapshotAsync(List<EFormFieldModel> fields)
    {
        var snapshot = await _snapshotRepository.GetSnapShotAsync(GetType().Name, DigAutoSaveEntityId).ConfigureAwait(false);
        if (snapshot == null)
        {
            return false;
        }

        var restored = false;
        foreach (var value in await _snapshotRepository.GetSnapShotValuesAsync(snapshot.SnapshotId).ConfigureAwait(false))
        {
            var field = fields.FirstOrDefault(f => f.FieldName == value.FieldName && f.FieldType != FieldType.DigLabel);
            if (field != null)
            {
                field.Value = EFormsExtensions.ConvertByteArrayToEFormModelValue(value.FieldValue).Value;
                restored = true;
            }
        }

        return restored;
    }
}
