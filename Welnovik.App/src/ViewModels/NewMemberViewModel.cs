/*
 * Drives one form that either registers a new member or edits an existing one, depending on
 * whether a positive id arrived through the navigation query. ApplyQueryAttributes only records
 * that id. LoadAsync must run afterwards to fill the plan and group pickers and, in edit mode, to
 * prefill the fields from the server. Plans fall back to MembershipPlan.Legacy() and groups fall
 * back to the local GroupRepository. SubmitAsync builds an update or a create body from the same
 * bound fields, shows failures through ErrorMessage, and on success shows a toast and navigates
 * back. IsBusy is raised around each server call.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Models;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;

namespace Welnovik.App.ViewModels;

/// <summary>
/// Register (no EditId) or edit (EditId set) a member — same form. Closes via
/// RequestClose (the phone back stack) with a shell fallback.
/// </summary>
public partial class NewMemberViewModel : ObservableObject, IQueryAttributable
{
    private readonly IMembersApi _api;
    private readonly IGroupsApi _groupsApi;
    private readonly IMembershipPlansApi _plansApi;
    private readonly GroupRepository _groups;
    private readonly IDialogService _dialogs;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;

    /// <summary>
    /// Setting EditId makes the view re-read every mode-dependent label and ShowCharge, so one
    /// assignment switches the whole form between modes.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsNew), nameof(PageTitle),
        nameof(PageHeading), nameof(SubmitLabel), nameof(ShowCharge))]
    private long? editId;

    /// <returns>True for register mode, false when editing.</returns>
    public bool IsNew => EditId is null;
    /// <summary>
    /// ShowCharge also depends on ChargeNow, which raises its own change notification for it.
    /// </summary>
    public bool ShowCharge => IsNew && ChargeNow;  // no payment question when editing

    public string PageTitle => IsNew ? "عضو جديد" : "تعديل عضو";
    public string PageHeading => IsNew ? "تسجيل عضو جديد" : "تعديل بيانات العضو";
    public string SubmitLabel => IsNew ? "تسجيل العضو" : "حفظ التعديلات";

    /// <summary>Set by the page code-behind; return to the previous page.</summary>
    public Action? RequestClose { get; set; }

    private async Task GoBackAsync()
    {
        // When the page has set RequestClose, Shell navigation is skipped entirely.
        if (RequestClose is not null) { RequestClose(); return; }          // phone: stack pop
        await Shell.Current.GoToAsync("..");                               // desktop Shell fallback
    }

    [ObservableProperty] private string name = "";
    [ObservableProperty] private string phone = "";
    [ObservableProperty] private string email = "";
    [ObservableProperty] private string gender = "m";
    [ObservableProperty] private string plan = "monthly";      // resolved after load; 30-day first
    public ObservableCollection<MembershipPlan> Plans { get; } = new();
    [ObservableProperty] private MembershipPlan? selectedPlan;
    /// <summary>
    /// Keeps the string Plan in step with the picker; a null selection leaves Plan at its last
    /// code.
    /// </summary>
    partial void OnSelectedPlanChanged(MembershipPlan? value) { if (value is not null) Plan = value.Code; }
    [ObservableProperty] private TrainingGroup? selectedGroup;
    [ObservableProperty] private string notes = "";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(ShowCharge))]
    private bool chargeNow = true;                 // first payment now (default on)

    [ObservableProperty] private string method = "cash";
    /// <summary>
    /// A zero or negative Amount is sent as a null amount inside initial_payment.
    /// </summary>
    [ObservableProperty] private decimal amount;

    public ObservableCollection<TrainingGroup> Groups { get; } = new();

    public NewMemberViewModel(IMembersApi api, IGroupsApi groupsApi, IMembershipPlansApi plansApi, GroupRepository groups, IDialogService dialogs)
    {
        _api = api;
        _groupsApi = groupsApi;
        _plansApi = plansApi;
        _groups = groups;
        _dialogs = dialogs;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Only a positive numeric id switches to edit mode. A missing or invalid id leaves the
        // form in register mode. No load here: the window's activation loads right after.
        if (query.TryGetValue("id", out var raw) && long.TryParse(raw?.ToString(), out var id) && id > 0)
            EditId = id;
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // Plans and Groups are filled only while empty, so repeated activations neither duplicate
        // entries nor fetch again.
        if (Plans.Count == 0)
        {
            // Plans come from the API (admin-managed) — the 30-day plan is primary.
            List<MembershipPlan> plans;
            try
            {
                // Null data, a thrown call, or an empty result (next line) all switch to
                // MembershipPlan.Legacy(); Plans[0] below relies on that list not being empty.
                plans = (await _plansApi.ListAsync()).Data ?? MembershipPlan.Legacy();
            }
            catch { plans = MembershipPlan.Legacy(); }
            if (plans.Count == 0) plans = MembershipPlan.Legacy();
            GymLabels.SetCatalog(plans);
            foreach (var p in plans) Plans.Add(p);
            // Picks the plan whose code equals the current Plan (default "monthly"), else the
            // first one; assigning SelectedPlan then rewrites Plan through OnSelectedPlanChanged.
            SelectedPlan = Plans.FirstOrDefault(p => p.Code == Plan) ?? Plans[0];
        }

        if (Groups.Count == 0)
        {
            try   // groups come from the gym API
            {
                // Each API row becomes a TrainingGroup whose ServerId is the row id; group
                // matching and the submitted group_id both use ServerId.
                foreach (var g in (await _groupsApi.ListAsync()).Data ?? new List<GroupRow>())
                    Groups.Add(new TrainingGroup { ServerId = g.Id, Name = g.Name, TrainerName = g.TrainerName, Capacity = g.Capacity, Enrolled = g.Enrolled });
            }
            catch
            {
                foreach (var g in await _groups.AllAsync())   // offline fallback
                    Groups.Add(g);
            }
        }

        // An empty Name marks the form as not yet prefilled. If loading fails, Name stays empty,
        // so the next LoadAsync call tries again.
        if (EditId is { } id && string.IsNullOrEmpty(Name))   // prefill edit mode once
        {
            IsBusy = true; ErrorMessage = null;
            try
            {
                var env = await _api.ShowAsync(id);
                // Returning here still runs finally, but it skips the pending group match for this
                // call.
                if (!env.Ok || env.Data is null) { ErrorMessage = env.Error?.Message ?? "تعذّر تحميل العضو"; return; }
                var m = env.Data;
                Name = m.Name; Phone = m.Phone ?? ""; Email = m.Email ?? "";
                Gender = m.Gender; Plan = m.Plan; Notes = m.Notes ?? "";
                // If the server's plan code is not in Plans, the previous selection stays, yet
                // Plan keeps the server's code and is what gets submitted.
                SelectedPlan = Plans.FirstOrDefault(p => p.Code == m.Plan) ?? SelectedPlan;
                // The group is matched after the groups have loaded, and the id is kept so a later
                // call can match it if no group matches now.
                _pendingGroupId = m.GroupId;   // matched against Groups below
                ChargeNow = false;             // editing never charges
            }
            catch (Exception ex) { ErrorMessage = ApiErrorReader.Message(ex, "تعذّر تحميل العضو"); }
            finally { IsBusy = false; }
        }

        if (_pendingGroupId is { } gid)
        {
            SelectedGroup = Groups.FirstOrDefault(g => g.ServerId == gid);
            // The id is cleared only on a match; otherwise SelectedGroup is null and the match is
            // retried on the next load.
            if (SelectedGroup is not null) _pendingGroupId = null;
        }
    }

    /// <summary>
    /// Server group id from the edit prefill that is still waiting to be matched in Groups; null
    /// when nothing is pending.
    /// </summary>
    private long? _pendingGroupId;

    [RelayCommand]
    public void SetGender(string value) => Gender = value;

    [RelayCommand]
    public void SetPlan(string value) => Plan = value;

    [RelayCommand]
    public void SetMethod(string value) => Method = value;

    /// <summary>
    /// A whitespace-only name counts as missing.
    /// </summary>
    private bool CanSubmit() => !string.IsNullOrWhiteSpace(Name);

    [RelayCommand]
    public async Task SubmitAsync()
    {
        // Validation reports through a toast rather than ErrorMessage and returns before IsBusy is
        // set.
        if (!CanSubmit()) { _dialogs.Toast("اسم العضو مطلوب", ToastKind.Warning); return; }
        IsBusy = true; ErrorMessage = null;
        try
        {
            // The edit path sends no initial_payment, so ChargeNow, Method and Amount have no
            // effect here.
            if (EditId is { } id)
            {
                // Edit mode — PUT the profile (plan change does not bill).
                var updateBody = new
                {
                    name = Name.Trim(),
                    phone = string.IsNullOrWhiteSpace(Phone) ? null : Phone.Trim(),
                    email = string.IsNullOrWhiteSpace(Email) ? null : Email.Trim(),
                    gender = Gender,
                    plan = Plan,
                    group_id = SelectedGroup?.ServerId,
                    notes = string.IsNullOrWhiteSpace(Notes) ? null : Notes,
                };
                // The update body carries the profile fields, plan and group.
                var updated = await _api.UpdateAsync(id, updateBody);
                if (!updated.Ok) { ErrorMessage = updated.Error?.Message ?? "فشل حفظ التعديلات"; return; }
                _dialogs.Toast("تم حفظ التعديلات", ToastKind.Success);
                await GoBackAsync();
                return;
            }

            // Register mode — POST; charge the first period right away when asked.
            var initial = ChargeNow ? (object)new { method = Method, amount = Amount > 0 ? (object)Amount : null } : null;
            // Example: with ChargeNow on, Method "cash" and Amount 0, initial_payment is sent as
            // method "cash" with a null amount; with ChargeNow off, initial_payment is null. Blank
            // phone, email and notes are sent as null.
            var createBody = new
            {
                name = Name.Trim(),
                phone = string.IsNullOrWhiteSpace(Phone) ? null : Phone.Trim(),
                email = string.IsNullOrWhiteSpace(Email) ? null : Email.Trim(),
                gender = Gender,
                plan = Plan,
                group_id = SelectedGroup?.ServerId,
                notes = string.IsNullOrWhiteSpace(Notes) ? null : Notes,
                initial_payment = initial,
            };
            var env = await _api.CreateAsync(createBody);
            // On failure the form stays open with its values, so the user can correct them and
            // submit again.
            if (!env.Ok) { ErrorMessage = env.Error?.Message ?? "فشل تسجيل العضو"; return; }
            _dialogs.Toast("تم تسجيل العضو", ToastKind.Success);
            await GoBackAsync();
        }
        catch (Exception ex)
        {
            // This also catches exceptions thrown by GoBackAsync after a successful save, so the
            // error text can appear even though the server accepted the data.
            ErrorMessage = ApiErrorReader.Message(ex, "فشل الحفظ");
        }
        finally { IsBusy = false; }
    }
}
