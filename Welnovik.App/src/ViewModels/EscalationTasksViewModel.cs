/*
 * Loads the user's escalation tasks from IEscalationApi, filtered by status, and shows them in an
 * observable list with per-status counts. It also lets the user move a task to in_progress or
 * done, or create one by hand. Each successful start, done or add calls LoadAsync again, so the
 * list and counts come from the server instead of being edited in place. API envelope errors and
 * thrown exceptions both end up in ErrorMessage.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.Core.Models;

namespace Welnovik.App.ViewModels;

/// <summary>
/// مهام التصعيد — قائمة مهامي + تبديل التصفية + تحديث الحالة (تمت / بدأت) + إضافة مهمة يدوياً
/// (اسم عميل أو رقمه خام — قد لا يكون العميل مسجلاً).
/// </summary>
public partial class EscalationTasksViewModel(IEscalationApi api) : ObservableObject
{
    private readonly IEscalationApi _api = api;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;

    /// <summary>''=الكل، pending، open، in_progress، done — الافتراضي المفتوحة (open).</summary>
    [ObservableProperty] private string filterStatus = "open";

    public ObservableCollection<EscalationTask> Tasks { get; } = new();
    [ObservableProperty] private int openCount;
    [ObservableProperty] private int inProgressCount;
    [ObservableProperty] private int doneCount;

    // نموذج الإضافة
    [ObservableProperty] private bool showAddForm;
    [ObservableProperty] private string newCustomerName = "";
    [ObservableProperty] private string newCustomerRef = "";
    [ObservableProperty] private string newNote = "";
    [ObservableProperty] private string newChannel = "whatsapp";
    [ObservableProperty] private bool newNotify = true;

    [RelayCommand]
    public async Task LoadAsync(CancellationToken ct = default)
    {
        // A load already running makes this call return at once, so a filter changed during a load
        // shows only on the next load.
        if (IsBusy) return;
        IsBusy = true; ErrorMessage = null;
        try
        {
            // A blank or whitespace filter is sent as null, which the "all" choice relies on: ""
            // becomes null, while "open" is sent as-is.
            var r = await _api.ListAsync(string.IsNullOrWhiteSpace(FilterStatus) ? null : FilterStatus, ct: ct);
            // On failure the previous Tasks and counts stay as they were, and a generic message is
            // used when the envelope carries no error.
            if (!r.Ok || r.Data is null) { ErrorMessage = r.Error?.Message ?? "تعذّر تحميل المهام"; return; }

            // The collection is refilled in place because Tasks has no setter and bindings hold
            // this instance.
            Tasks.Clear();
            foreach (var t in r.Data.Tasks) Tasks.Add(t);
            var st = r.Data.Stats;
            // Missing stats reset all three counters to zero.
            OpenCount       = st?.OpenCount       ?? 0;
            InProgressCount = st?.InProgressCount ?? 0;
            DoneCount       = st?.DoneCount       ?? 0;
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public async Task SetFilterAsync(string status)
    {
        // A null argument is stored as "", which means all statuses.
        FilterStatus = status ?? "";
        await LoadAsync();
    }

    [RelayCommand]
    public async Task MarkDoneAsync(EscalationTask? task)
    {
        if (task is null) return;
        await PatchStatusAsync(task, "done");
    }

    [RelayCommand]
    public async Task StartAsync(EscalationTask? task)
    {
        if (task is null) return;
        await PatchStatusAsync(task, "in_progress");
    }

    /// <summary>
    /// Sends only the status field and does not set IsBusy; on success it reloads with the current
    /// filter, so a finished task can drop out of the "open" view.
    /// </summary>
    private async Task PatchStatusAsync(EscalationTask task, string status)
    {
        try
        {
            var r = await _api.UpdateAsync(task.Id, new { status });
            if (!r.Ok) { ErrorMessage = r.Error?.Message ?? "تعذّر التحديث"; return; }
            await LoadAsync();
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
    }

    [RelayCommand] public void ToggleAddForm() => ShowAddForm = !ShowAddForm;

    [RelayCommand]
    public async Task SubmitAddAsync()
    {
        // At least one of name, reference or note is required; channel and notify always have
        // defaults.
        if (string.IsNullOrWhiteSpace(NewCustomerName) &&
            string.IsNullOrWhiteSpace(NewCustomerRef) &&
            string.IsNullOrWhiteSpace(NewNote))
        { ErrorMessage = "اكتب اسم العميل أو رقمه أو وصف المهمة"; return; }

        try
        {
            // Blank fields are sent as trimmed empty strings rather than null, and every manual
            // entry is tagged with source "manual".
            var r = await _api.CreateAsync(new
            {
                channel = NewChannel,
                customer_name = NewCustomerName?.Trim() ?? "",
                customer_ref = NewCustomerRef?.Trim() ?? "",
                note = NewNote?.Trim() ?? "",
                source = "manual",
                notify = NewNotify,
            });
            if (!r.Ok) { ErrorMessage = r.Error?.Message ?? "تعذّر إضافة المهمة"; return; }

            // Clears only the text fields, keeping the chosen channel and notify setting for the
            // next entry.
            NewCustomerName = NewCustomerRef = NewNote = "";
            ShowAddForm = false;
            // Resets the filter to open before reloading, whatever filter was active.
            FilterStatus = "open";
            await LoadAsync();
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
    }
}
