/*
 * Drives a create-or-edit form for a trainer through the trainers API. Navigation query attributes
 * may switch the form into edit mode by setting EditId, after which LoadAsync fills the fields
 * from the server. SubmitAsync builds one payload for either case, sends it to update or create
 * depending on EditId, and then closes the form. IsBusy and ErrorMessage are shared by both
 * commands and reset at the start of each.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Helpers;
using Welnovik.Core.Models;

namespace Welnovik.App.ViewModels;

/// <summary>Create / edit trainer form (save-and-return = <see cref="RequestClose"/>).</summary>
public partial class NewTrainerViewModel : ObservableObject, IQueryAttributable
{
    private readonly ITrainersApi _api;
    private readonly IDialogService _dialogs;

    [ObservableProperty] private string name = "";
    [ObservableProperty] private string specialty = "";
    [ObservableProperty] private string phone = "";
    [ObservableProperty] private string email = "";
    /// <summary>
    /// Held as text for the entry field and only parsed during submit, where an unparseable value
    /// becomes 0 and others are clamped to 0–100, so "150" is sent as 100.
    /// </summary>
    [ObservableProperty] private string commissionPct = "0";

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;

    /// <summary>
    /// The NotifyPropertyChangedFor list keeps the page title, heading and button label in step
    /// whenever the form switches between create and edit mode.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsNew), nameof(PageTitle), nameof(PageHeading), nameof(SubmitLabel))]
    private long? editId;

    public bool IsNew => EditId == null;
    public string PageTitle => IsNew ? "مدرب جديد" : "تعديل مدرب";
    public string PageHeading => IsNew ? "إضافة مدرب" : "تعديل بيانات المدرب";
    public string SubmitLabel => IsNew ? "إضافة المدرب" : "حفظ التعديلات";

    public Action? RequestClose { get; set; }
    private async Task GoBackAsync()
    {
        // A host-supplied close callback takes precedence, and Shell navigation back is used only
        // when none is set.
        if (RequestClose != null) { RequestClose(); return; }
        await Shell.Current.GoToAsync("..");
    }

    public NewTrainerViewModel(ITrainersApi api, IDialogService dialogs)
    {
        _api = api; _dialogs = dialogs;
    }

    /// <summary>
    /// A missing, non-numeric or non-positive id leaves the form in create mode. The window's
    /// activation loads right after.
    /// </summary>
    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("id", out var id))
        {
            // A value of "12" switches to edit mode, while "0", "-3" or "abc" are ignored and
            // leave any earlier EditId unchanged.
            if (long.TryParse(id?.ToString(), out var tid) && tid > 0)
                EditId = tid;
        }
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // Loads only in edit mode and only while Name is still empty, so a repeated activation
        // does not overwrite text the user has already typed.
        if (EditId is not long id || !string.IsNullOrEmpty(Name)) return;
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var env = await _api.ShowAsync(id);
            if (!env.Ok || env.Data is null)
            {
                ErrorMessage = env.Error?.Message ?? "تعذّر تحميل المدرب";
                return;
            }
            Name = env.Data.Name;
            Specialty = env.Data.Specialty ?? "";
            Phone = env.Data.Phone ?? "";
            Email = env.Data.Email ?? "";
            // The "0.##" format drops trailing zeros, so 12.50 is shown as "12.5".
            CommissionPct = env.Data.CommissionPct.ToString("0.##");
        }
        catch (System.Exception ex) { ErrorMessage = ApiErrorReader.Message(ex, "تعذّر تحميل المدرب"); }
        finally { IsBusy = false; }
    }

    private bool CanSubmit() => !string.IsNullOrWhiteSpace(Name);

    [RelayCommand]
    public async Task SubmitAsync()
    {
        // A blank or whitespace-only name stops the submit with a warning toast, and no API call
        // is made.
        if (!CanSubmit()) { _dialogs.Toast("اسم المدرب مطلوب", ToastKind.Warning); return; }
        IsBusy = true; ErrorMessage = null;
        try
        {
            decimal d = 0m;
            // Optional fields that are blank are sent as null rather than as empty strings, and
            // every field is trimmed.
            object payload = new
            {
                name = Name.Trim(),
                specialty = string.IsNullOrWhiteSpace(Specialty) ? null : Specialty.Trim(),
                phone = string.IsNullOrWhiteSpace(Phone) ? null : Phone.Trim(),
                email = string.IsNullOrWhiteSpace(Email) ? null : Email.Trim(),
                commission_pct = NumberInput.TryParseDecimal(CommissionPct, out d) ? System.Math.Clamp(d, 0m, 100m) : 0m
            };

            ApiEnvelope<TrainerRow> resp;
            if (EditId is long id)
                resp = await _api.UpdateAsync(id, payload);
            else
                resp = await _api.CreateAsync(payload);

            // On failure the form stays open with the server message or a mode-specific fallback,
            // so the user can correct the input and retry.
            if (!resp.Ok) { ErrorMessage = resp.Error?.Message ?? (IsNew ? "فشل إضافة المدرب" : "فشل حفظ التعديلات"); return; }

            _dialogs.Toast(IsNew ? "تمت إضافة المدرب" : "تم حفظ التعديلات", ToastKind.Success);
            await GoBackAsync();
        }
        catch (System.Exception ex) { ErrorMessage = ApiErrorReader.Message(ex, "فشل الحفظ"); }
        finally { IsBusy = false; }
    }
}
