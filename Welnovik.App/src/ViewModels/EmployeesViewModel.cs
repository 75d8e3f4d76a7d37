/*
 * Backs an employee management screen. LoadAsync fills the Employees, Roles and Branches
 * collections from the API. The form commands copy a row, or defaults, into the Form* properties,
 * and SaveAsync sends them back as a create or update. Toggle-active and password reset each ask
 * for confirmation through the dialog service and report failures as alerts. IsBusy is shared by
 * LoadAsync and SaveAsync, so neither starts while the other runs.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Refit;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Models;
using Welnovik.Core.Serialization;

namespace Welnovik.App.ViewModels;

/// <summary>الموظفون: قائمة + نموذج إنشاء/تعديل + تفعيل/تعطيل + إعادة تعيين كلمة السر.</summary>
public partial class EmployeesViewModel : ObservableObject
{
    private readonly IEmployeesApi _api; private readonly ISettingsApi _settings; private readonly IDialogService _dialog;

    /// <summary>
    /// Derived from EditingId without automatic change notification, so NewEmployee and
    /// EditEmployee raise it by hand after changing EditingId.
    /// </summary>
    public bool IsCreating => EditingId == null;

    public ObservableCollection<EmployeeRow> Employees { get; } = new();
    public ObservableCollection<RoleRow> Roles { get; } = new();
    public ObservableCollection<BranchDto> Branches { get; } = new();

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private string headerSubText = "";

    // النموذج
    [ObservableProperty] private bool isFormOpen;
    [ObservableProperty] private long? editingId;
    [ObservableProperty] private string formTitle = "موظف جديد";
    [ObservableProperty] private string formFullName = "";
    [ObservableProperty] private string formUsername = "";
    [ObservableProperty] private string formPassword = "";
    [ObservableProperty] private string formEmail = "";
    [ObservableProperty] private string formPhone = "";
    [ObservableProperty] private RoleRow? formRole;
    [ObservableProperty] private BranchDto? formBranch;
    [ObservableProperty] private bool formIsActive = true;
    [ObservableProperty] private string? formError;

    public EmployeesViewModel(IEmployeesApi api, ISettingsApi settings, IDialogService dialog)
    { _api = api; _settings = settings; _dialog = dialog; }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // Re-entrancy guard: a call made during another load or a save returns at once without
        // refreshing anything.
        if (IsBusy) return;
        IsBusy = true; ErrorMessage = null;
        try
        {
            var list = await _api.ListAsync();
            // Returning before Clear keeps the previous list on screen, and the finally block
            // still resets IsBusy.
            if (!list.Ok) { ErrorMessage = list.Error?.Message ?? "تعذّر تحميل الموظفين"; return; }
            Employees.Clear();
            foreach (var o in list.Data ?? Enumerable.Empty<object>())
            {
                // List items arrive as untyped objects. Serializing each one and reading it back
                // with WelnovikJson.Options turns it into an EmployeeRow. Items that come back null
                // are skipped.
                var e = JsonSerializer.Deserialize<EmployeeRow>(JsonSerializer.Serialize(o), WelnovikJson.Options);
                if (e is not null) Employees.Add(e);
            }
            // With 5 rows of which 3 have IsActive set, the counts shown are 5 and 3.
            HeaderSubText = $"{Employees.Count} موظف · {Employees.Count(e => e.IsActive)} نشط";

            // الأدوار في كل تحميل، والفروع عند فراغها
            var roles = await _api.ListRolesAsync();
            // When the roles call is not Ok, the previously loaded roles are kept rather than
            // cleared.
            if (roles.Ok)
            {
                Roles.Clear();
                foreach (var o in roles.Data ?? Enumerable.Empty<object>())
                { var r = JsonSerializer.Deserialize<RoleRow>(JsonSerializer.Serialize(o), WelnovikJson.Options); if (r is not null) Roles.Add(r); }
            }
            // Branches load only while the collection is empty, so a failed or empty fetch is
            // retried on the next load. The inner catch keeps a branch error from setting
            // ErrorMessage.
            if (Branches.Count == 0)
                try
                {
                    var b = await _settings.ListBranchesAsync();
                    if (b.Ok) foreach (var br in b.Data ?? new List<BranchDto>()) Branches.Add(br);
                }
                catch { /* فرع اختياري */ }
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public void NewEmployee()
    {
        EditingId = null; FormTitle = "موظف جديد";
        FormFullName = FormUsername = FormPassword = FormEmail = FormPhone = "";
        // Prefers the role whose Code is "cashier", then the first role. Both give null when Roles
        // is empty, and SaveAsync then refuses to save.
        FormRole = Roles.FirstOrDefault(r => r.Code == "cashier") ?? Roles.FirstOrDefault();
        FormBranch = Branches.FirstOrDefault();
        FormIsActive = true; FormError = null;
        OnPropertyChanged(nameof(IsCreating));
        IsFormOpen = true;
    }

    [RelayCommand]
    public void EditEmployee(EmployeeRow? e)
    {
        if (e is null) return;
        EditingId = e.Id; FormTitle = "تعديل " + e.FullName;
        // The password starts blank when editing, and SaveAsync leaves a blank password out of the
        // request.
        FormFullName = e.FullName; FormUsername = e.Username; FormPassword = "";
        FormEmail = e.Email ?? ""; FormPhone = e.Phone ?? "";
        // Either lookup gives null when the row's role or branch is not in the loaded lists. A
        // null role blocks saving until one is picked, and a null branch is sent as a null
        // branch_id.
        FormRole = Roles.FirstOrDefault(r => r.Code == e.RoleCode);
        FormBranch = Branches.FirstOrDefault(b => b.Id == e.BranchId);
        FormIsActive = e.IsActive; FormError = null;
        OnPropertyChanged(nameof(IsCreating));
        IsFormOpen = true;
    }

    [RelayCommand] public void CloseForm() => IsFormOpen = false;

    [RelayCommand]
    public async Task SaveAsync()
    {
        if (IsBusy) return;
        FormError = null;
        // Checks run in order and only the first failure is shown. The password is required only
        // while creating.
        if (string.IsNullOrWhiteSpace(FormFullName)) { FormError = "الاسم مطلوب"; return; }
        if (string.IsNullOrWhiteSpace(FormUsername)) { FormError = "اسم المستخدم مطلوب"; return; }
        if (IsCreating && string.IsNullOrWhiteSpace(FormPassword)) { FormError = "كلمة السر مطلوبة للموظف الجديد"; return; }
        if (FormRole is null) { FormError = "اختر الدور الوظيفي"; return; }

        IsBusy = true;
        try
        {
            // Names and optional fields are trimmed, and a blank email or phone is sent as null
            // rather than an empty string.
            var body = new Dictionary<string, object?>
            {
                ["full_name"] = FormFullName.Trim(),
                ["username"] = FormUsername.Trim(),
                ["email"] = string.IsNullOrWhiteSpace(FormEmail) ? null : FormEmail.Trim(),
                ["phone"] = string.IsNullOrWhiteSpace(FormPhone) ? null : FormPhone.Trim(),
                ["role_id"] = FormRole.Id,
                ["branch_id"] = FormBranch?.Id,
                ["is_active"] = FormIsActive,
            };
            // The password is added untrimmed and only when non-blank.
            if (!string.IsNullOrWhiteSpace(FormPassword)) body["password"] = FormPassword;

            // A non-null EditingId selects an update of that id; otherwise a new employee is
            // created.
            var r = EditingId is long id ? await _api.UpdateAsync(id, body)
                                         : await _api.CreateAsync(body);
            if (!r.Ok) { FormError = r.Error?.Message ?? "تعذّر الحفظ"; return; }
            IsFormOpen = false;
            // IsBusy must be cleared first, or LoadAsync would see it set and return without
            // reloading.
            IsBusy = false;
            await LoadAsync();
        }
        catch (Refit.ApiException ex) { FormError = ApiErrorReader.Message(ex, "تعذّر الحفظ"); }
        catch (Exception ex) { FormError = ex.Message; }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public async Task ToggleActiveAsync(EmployeeRow? e)
    {
        if (e is null) return;
        // The prompt wording follows the current state, and the request below sends the opposite
        // value.
        var verb = e.IsActive ? "تعطيل" : "تفعيل";
        if (!await _dialog.ConfirmAsync(verb + " الموظف", verb + " " + e.FullName + "؟", "نعم", "إلغاء")) return;
        try
        {
            // The body carries only is_active, so no other form field is sent.
            var r = await _api.UpdateAsync(e.Id, new Dictionary<string, object?> { ["is_active"] = !e.IsActive });
            if (!r.Ok) { await _dialog.AlertAsync("تعذّر التنفيذ", r.Error?.Message ?? verb, "موافق"); return; }
            // No IsBusy check is made here, so this reload is skipped if a load or save is
            // running.
            await LoadAsync();
        }
        catch (Refit.ApiException ex) { await _dialog.AlertAsync("تعذّر التنفيذ", ApiErrorReader.Message(ex, ex.Message), "موافق"); }
        catch (Exception ex) { await _dialog.AlertAsync("تعذّر التنفيذ", ex.Message, "موافق"); }
    }

    [RelayCommand]
    public async Task ResetPasswordAsync(EmployeeRow? e)
    {
        if (e is null) return;
        if (!await _dialog.ConfirmAsync("إعادة تعيين كلمة السر", "إعادة تعيين كلمة السر لـ " + e.FullName + "؟", "نعم", "إلغاء")) return;
        try
        {
            // Sends an empty body, so the request carries no new password.
            var r = await _api.ResetPasswordAsync(e.Id, new Dictionary<string, object?>());
            if (!r.Ok) { await _dialog.AlertAsync("تعذّر التنفيذ", r.Error?.Message ?? "إعادة التعيين", "موافق"); return; }
            // الخادم قد يُرجع كلمة سر مؤقتة
            string? pwd = null;
            // A temporary password is shown only when the response data is a JsonElement with a
            // "password" property. Otherwise the alert carries a generic completion message.
            if (r.Data is System.Text.Json.JsonElement el && el.TryGetProperty("password", out var p)) pwd = p.GetString();
            await _dialog.AlertAsync("كلمة السر المؤقتة", pwd is null ? "تمت إعادة التعيين" : pwd + "\n\nاحفظها — لن تظهر مرة أخرى", "موافق");
        }
        catch (Refit.ApiException ex) { await _dialog.AlertAsync("تعذّر التنفيذ", ApiErrorReader.Message(ex, ex.Message), "موافق"); }
        catch (Exception ex) { await _dialog.AlertAsync("تعذّر التنفيذ", ex.Message, "موافق"); }
    }
}
