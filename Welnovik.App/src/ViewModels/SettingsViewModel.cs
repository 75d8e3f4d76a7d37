/*
 * Backs a settings screen that edits local runtime options (server URL, receipt printer), switches
 * language and country, shows sync status, and manages server-side company data, branches, units
 * and membership plans. The constructor copies stored RuntimeSettings values into editable
 * observable fields, and the Save commands write them back. The read-only status properties read
 * live from the localization, auth and sync services and raise no change events of their own, so
 * commands call NotifyAll after changing them. Each admin command that succeeds calls
 * LoadAdminAsync, which refreshes the bound collections in place.
 */
using System.Collections.ObjectModel;
using Welnovik.App.Services;
using Welnovik.Api;
using Welnovik.Sync;
using Welnovik.Core.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Core.Helpers;

namespace Welnovik.App.ViewModels;

public partial class SettingsViewModel : ObservableObject
{
    /// <summary>
    /// Seeds the editable fields from the stored settings. A null PrinterHost becomes an empty
    /// string, so the bound entry always gets a non-null value.
    /// </summary>
    public SettingsViewModel(LocalizationManager l10n, SyncOrchestrator sync, IAuthService auth, RuntimeSettings settings, IDialogService dialogs, ISettingsApi settingsApi, IMembershipPlansApi plansApi)
    {
        _settingsApi = settingsApi;
        _plansApi = plansApi;
        _l10n       = l10n;
        _sync       = sync;
        _auth       = auth;
        _settings   = settings;
        _dialogs    = dialogs;
        ApiBase       = settings.ApiBase;
        PrinterHost   = settings.PrinterHost ?? "";
        PrinterPort   = settings.PrinterPort;
        PrinterColumns = settings.PrinterColumns;
    }

    private readonly LocalizationManager _l10n;
    private readonly SyncOrchestrator _sync;
    private readonly IAuthService _auth;
    private readonly RuntimeSettings _settings;
    private readonly IDialogService _dialogs;
    private readonly ISettingsApi _settingsApi;
    private readonly IMembershipPlansApi _plansApi;
    /// <summary>
    /// Set only by a successful company load in LoadAdminAsync. SaveCompanyAsync edits this object
    /// and sends it back, so saving is refused while it is still null.
    /// </summary>
    private CompanySettings? _company;

    [ObservableProperty] private string apiBase = "";
    [ObservableProperty] private string printerHost = "";
    /// <summary>
    /// These initial values are overwritten in the constructor, so the defaults that matter at
    /// runtime are the fallbacks in SavePrinter.
    /// </summary>
    [ObservableProperty] private int printerPort = 9100;
    [ObservableProperty] private int printerColumns = 48;
    [ObservableProperty] private string? printerTestResult;

    /// <summary>
    /// These are pass-throughs evaluated on every read. Because they raise no PropertyChanged, a
    /// view sees new values only after NotifyAll.
    /// </summary>
    public string CurrentLanguage  => _l10n.Language;
    public string CurrentCountry   => _l10n.Country;
    public string Currency         => _l10n.Currency;
    public decimal VatRate         => _l10n.VatRate;
    public string? CurrentUserName => _auth.CurrentUser?.FullName;
    public string? CurrentBranch   => _auth.CurrentUser?.BranchName;
    public bool SyncRunning        => _sync.IsRunning;
    public int PendingOps          => _sync.PendingOutboxCount;
    public int NeedsAttentionOps   => _sync.NeedsAttentionOutboxCount;
    public DateTime? LastPulledAt  => _sync.LastPulledAt;

    /// <summary>
    /// Each of these commands calls NotifyAll after the switch so the view re-reads the derived
    /// properties, including Currency, VatRate and ShowPlans.
    /// </summary>
    [RelayCommand] public void SetLanguageAr() { _l10n.SetLanguage("ar"); NotifyAll(); }
    [RelayCommand] public void SetLanguageEn() { _l10n.SetLanguage("en"); NotifyAll(); }
    [RelayCommand] public void SetCountryEg()  { _l10n.SetCountry("EG"); NotifyAll(); }
    [RelayCommand] public void SetCountrySa()  { _l10n.SetCountry("SA"); NotifyAll(); }
    [RelayCommand] public void SetCountryAe()  { _l10n.SetCountry("AE"); NotifyAll(); }

    [RelayCommand]
    public async Task SyncNowAsync()
    {
        // Awaiting the flush before NotifyAll makes PendingOps, NeedsAttentionOps and LastPulledAt
        // reflect the state after the sync attempt.
        await _sync.FlushNowAsync();
        NotifyAll();
    }

    [RelayCommand]
    public void SaveServerUrl()
    {
        // UriKind.Absolute rejects relative text such as a bare host name. On failure the method
        // returns without changing the stored setting.
        if (string.IsNullOrWhiteSpace(ApiBase) || !Uri.IsWellFormedUriString(ApiBase, UriKind.Absolute))
        { _dialogs.Toast("الرابط غير صحيح — يجب أن يبدأ بـ https://", ToastKind.Warning); return; }
        // Trailing slashes are stripped before storing. For example, a value ending in "/api//" is
        // saved ending in "/api".
        _settings.ApiBase = ApiBase.TrimEnd('/');
        _dialogs.Toast("تم حفظ الرابط — سيُستخدم في الطلب التالي", ToastKind.Success);
    }

    [RelayCommand]
    public void SavePrinter()
    {
        _settings.PrinterHost    = PrinterHost;
        // Zero or negative entries fall back to 9100 and 48 in the stored settings. The bound
        // fields themselves keep the entered value.
        _settings.PrinterPort    = PrinterPort > 0 ? PrinterPort : 9100;
        _settings.PrinterColumns = PrinterColumns > 0 ? PrinterColumns : 48;
        _dialogs.Toast("تم حفظ بيانات الطابعة", ToastKind.Success);
    }

    [RelayCommand]
    public async Task TestPrinterAsync()
    {
        PrinterTestResult = "جاري الاختبار...";
        try
        {
            // The printer is built from _settings, not from the bound fields, so the test uses the
            // last saved host and port. Unsaved edits are not tested.
            var printer = _settings.BuildPrinter();
            var available = await printer.IsAvailableAsync(default);
            PrinterTestResult = available ? "✓ الطابعة جاهزة" : "✗ لا يمكن الوصول للطابعة — تحقق من الـ IP والشبكة";
        }
        catch (Exception ex) { PrinterTestResult = $"✗ {ex.Message}"; }
    }

    [RelayCommand]
    public async Task LogoutAsync()
    {
        try
        {
            // Runs in a fixed order: sign out, close the other windows, then replace the root page
            // with a fresh LoginPage wrapped in a NavigationPage.
            await _auth.LogoutAsync();
            ServiceLocator.Get<WindowManager>().CloseAll();
            await RootPageSwap.ToAsync(() => new NavigationPage(
                Microsoft.Maui.IPlatformApplication.Current!.Services
                    .GetRequiredService<Views.LoginPage>()));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Lists every computed property that depends on localization or sync state. Any new property
    /// of that kind must be added here, or bound views will not refresh it.
    /// </summary>
    private void NotifyAll()
    {
        OnPropertyChanged(nameof(CurrentLanguage));
        OnPropertyChanged(nameof(CurrentCountry));
        OnPropertyChanged(nameof(ShowPlans));
        OnPropertyChanged(nameof(Currency));
        OnPropertyChanged(nameof(VatRate));
        OnPropertyChanged(nameof(SyncRunning));
        OnPropertyChanged(nameof(PendingOps));
        OnPropertyChanged(nameof(NeedsAttentionOps));
        OnPropertyChanged(nameof(LastPulledAt));
    }

    // ---- Admin: company / branches / units ----
    [ObservableProperty] private string companyName = "";
    [ObservableProperty] private string companyPhone = "";
    [ObservableProperty] private string companyAddress = "";
    [ObservableProperty] private string companyTaxNo = "";
    [ObservableProperty] private string newBranchName = "";
    [ObservableProperty] private string newUnitName = "";
    [ObservableProperty] private string newUnitCode = "";
    /// <summary>
    /// These collections are cleared and refilled in place rather than replaced, so views stay
    /// bound to the same instances.
    /// </summary>
    public ObservableCollection<BranchDto> Branches { get; } = new();
    public ObservableCollection<UnitDto> Units { get; } = new();
    public ObservableCollection<MembershipPlan> Plans { get; } = new();

    [ObservableProperty] private bool isPlanFormOpen;
    /// <summary>
    /// Null means the form is creating a plan. IsCreatingPlan is derived from this value, so
    /// NewPlan and EditPlan raise its change event by hand.
    /// </summary>
    [ObservableProperty] private long? editingPlanId;
    [ObservableProperty] private string planFormTitle = "خطة جديدة";
    [ObservableProperty] private string planCode = "";
    [ObservableProperty] private string planNameAr = "";
    [ObservableProperty] private bool planIsSessions;
    /// <summary>
    /// Numeric plan inputs are held as strings so that any typed text can be shown, then parsed and
    /// reported by SavePlanAsync.
    /// </summary>
    [ObservableProperty] private string planDurationMonths = "1";
    [ObservableProperty] private string planSessionCount = "8";
    [ObservableProperty] private string planValidityDays = "";
    [ObservableProperty] private string planPrice = "0";
    [ObservableProperty] private string? planFormError;
    /// <summary>الخطط تظهر للجيم والأندية والحضانات والتعليم.</summary>
    public bool ShowPlans
    {
        get
        {
            // The comparison is exact and case-sensitive. Any other value, including null, hides
            // the plans section.
            var t = _l10n.BusinessType;
            return t is "gym" or "club" or "daycare" or "education";
        }
    }

    /// <summary>صحيح عند إضافة خطة جديدة، خطأ عند التعديل.</summary>
    public bool IsCreatingPlan => EditingPlanId is null;

    [RelayCommand]
    public async Task LoadAdminAsync(CancellationToken ct = default)
    {
        try
        {
            // The requests run one after another. A result that is not Ok leaves its section
            // unchanged, while an exception skips all remaining requests.
            var r = await _settingsApi.GetCompanyAsync(ct);
            if (r.Ok && r.Data is not null)
            {
                _company = r.Data;
                CompanyName = r.Data.NameAr;
                CompanyPhone = r.Data.Phone ?? "";
                CompanyAddress = r.Data.Address ?? "";
                CompanyTaxNo = r.Data.TaxNo ?? "";
            }
            var b = await _settingsApi.ListBranchesAsync(ct);
            // Null data is treated as an empty list, so an Ok response without data clears the
            // collection.
            if (b.Ok) { Branches.Clear(); foreach (var x in b.Data ?? new()) Branches.Add(x); }
            var u = await _settingsApi.ListUnitsAsync(ct);
            if (u.Ok) { Units.Clear(); foreach (var x in u.Data ?? new()) Units.Add(x); }
            if (ShowPlans)
            {
                var p = await _plansApi.ListAsync(1, ct);
                // The fetched plan list is also passed to GymLabels.SetCatalog after the local
                // collection is refilled.
                if (p.Ok) { Plans.Clear(); foreach (var x in p.Data ?? new()) Plans.Add(x); GymLabels.SetCatalog(p.Data); }
            }
        }
        catch { /* أبقِ النماذج فارغة */ }
        // OnChanged غير مولّد على الخصائص المشتقة — لا بد من إشعار يدوي بعد التحميل
        OnPropertyChanged(nameof(ShowPlans));
    }

    [RelayCommand]
    public async Task SaveCompanyAsync()
    {
        // ابدأ من بيانات منشأة الخادم ثم حدّث الحقول المعروضة فقط.
        if (_company == null)
        { _dialogs.Toast("تعذّر تحميل بيانات المنشأة", ToastKind.Warning); return; }
        // A whitespace-only name is rejected before anything on _company is changed.
        if (string.IsNullOrWhiteSpace(CompanyName))
        { _dialogs.Toast("اسم المنشأة مطلوب", ToastKind.Warning); return; }
        _company.NameAr   = CompanyName.Trim();
        // Blank optional fields are sent as null rather than as empty strings.
        _company.Phone    = string.IsNullOrWhiteSpace(CompanyPhone) ? null : CompanyPhone.Trim();
        _company.Address  = string.IsNullOrWhiteSpace(CompanyAddress) ? null : CompanyAddress.Trim();
        _company.TaxNo    = string.IsNullOrWhiteSpace(CompanyTaxNo) ? null : CompanyTaxNo.Trim();
        try
        {
            // _company has already been changed at this point, so a failed save leaves the edited
            // values in the local copy.
            var r = await _settingsApi.UpdateCompanyAsync(_company);
            _dialogs.Toast(r.Ok ? "تم حفظ بيانات المنشأة" : r.Error?.Message ?? "تعذّر الحفظ", r.Ok ? ToastKind.Success : ToastKind.Error);
        }
        catch (Exception e) { _dialogs.Toast(Welnovik.Api.ApiErrorReader.Message(e, e.Message), ToastKind.Warning); }
    }

    [RelayCommand]
    public async Task AddBranchAsync()
    {
        if (string.IsNullOrWhiteSpace(NewBranchName))
        { _dialogs.Toast("اسم الفرع مطلوب", ToastKind.Warning); return; }
        try
        {
            // The request body is a dictionary with snake_case keys. Only the trimmed Arabic name
            // is sent.
            var r = await _settingsApi.CreateBranchAsync(new Dictionary<string, object?> { ["name_ar"] = NewBranchName.Trim() });
            if (!r.Ok) { _dialogs.Toast(r.Error?.Message ?? "تعذّر إضافة الفرع", ToastKind.Warning); return; }
            NewBranchName = "";
            _dialogs.Toast("تمت إضافة الفرع", ToastKind.Success);
            await LoadAdminAsync();
        }
        catch (Exception ex) { _dialogs.Toast(Welnovik.Api.ApiErrorReader.Message(ex, ex.Message), ToastKind.Warning); }
    }

    [RelayCommand]
    public async Task AddUnitAsync()
    {
        if (string.IsNullOrWhiteSpace(NewUnitName))
        { _dialogs.Toast("اسم الوحدة مطلوب", ToastKind.Warning); return; }
        try
        {
            var payload = new Dictionary<string, object?> { ["name_ar"] = NewUnitName.Trim(),
                ["code"] = string.IsNullOrWhiteSpace(NewUnitCode) ? null : NewUnitCode.Trim() };
            var r = await _settingsApi.CreateUnitAsync(payload);
            if (!r.Ok) { _dialogs.Toast(r.Error?.Message ?? "تعذّر إضافة الوحدة", ToastKind.Warning); return; }
            // The chained assignment clears both inputs after a successful create.
            NewUnitName = NewUnitCode = "";
            _dialogs.Toast("تمت إضافة الوحدة", ToastKind.Success);
            await LoadAdminAsync();
        }
        catch (Exception ex) { _dialogs.Toast(Welnovik.Api.ApiErrorReader.Message(ex, ex.Message), ToastKind.Warning); }
    }

    [RelayCommand]
    public void NewPlan()
    {
        // Resets the form to the create defaults: a duration plan of 1 month, 8 sessions for the
        // sessions kind, no validity limit, and price 0.
        EditingPlanId = null;
        PlanFormTitle = "خطة جديدة";
        OnPropertyChanged(nameof(IsCreatingPlan));
        PlanCode = PlanNameAr = "";
        PlanIsSessions = false;
        PlanDurationMonths = "1";
        PlanSessionCount = "8";
        PlanValidityDays = "";
        PlanPrice = "0";
        PlanFormError = null;
        IsPlanFormOpen = true;
    }

    [RelayCommand]
    public void EditPlan(MembershipPlan p)
    {
        if (p is null) return;
        EditingPlanId = p.Id;
        PlanFormTitle = "تعديل " + p.NameAr;
        OnPropertyChanged(nameof(IsCreatingPlan));
        PlanCode = p.Code;
        PlanNameAr = p.NameAr;
        PlanIsSessions = p.IsSessions;
        // A plan with no stored months shows 1 and one with no session count shows 8, so the form
        // never opens with empty required numbers.
        PlanDurationMonths = (p.DurationMonths ?? 1).ToString();
        PlanSessionCount = (p.SessionCount ?? 8).ToString();
        PlanValidityDays = p.ValidityDays?.ToString() ?? "";
        PlanPrice = NumberInput.Format(p.Price);
        PlanFormError = null;
        IsPlanFormOpen = true;
    }

    [RelayCommand] public void ClosePlanForm() => IsPlanFormOpen = false;

    [RelayCommand]
    public async Task SavePlanAsync()
    {
        PlanFormError = null;
        if (string.IsNullOrWhiteSpace(PlanNameAr))
        { PlanFormError = "اسم الخطة مطلوب"; return; }
        // A negative price parses but is rejected. For example, "-5" gives the error while "0"
        // passes.
        if (!NumberInput.TryParseDecimal(PlanPrice, out var price) || price < 0)
        { PlanFormError = "السعر غير صحيح"; return; }
        var payload = new Dictionary<string, object?>
        {
            ["name_ar"] = PlanNameAr.Trim(),
            ["kind"] = PlanIsSessions ? "sessions" : "duration",
            ["price"] = price,
        };
        // Only the fields for the chosen kind are added to the payload. A validity entry that is
        // blank, zero or not a number is sent as null.
        if (PlanIsSessions)
        {
            if (!int.TryParse(PlanSessionCount, out var sc) || sc <= 0)
            { PlanFormError = "عدد الحصص غير صحيح"; return; }
            payload["session_count"] = sc;
            payload["validity_days"] = int.TryParse(PlanValidityDays, out var vd) && vd > 0 ? vd : null;
        }
        else
        {
            if (!int.TryParse(PlanDurationMonths, out var dm) || dm <= 0)
            { PlanFormError = "عدد الشهور غير صحيح"; return; }
            payload["duration_months"] = dm;
        }
        // The code is sent only when creating a plan. When editing, any value typed into PlanCode
        // is ignored.
        if (EditingPlanId is null && !string.IsNullOrWhiteSpace(PlanCode))
            payload["code"] = PlanCode.Trim();

        try
        {
            // The `is { } pid` pattern unwraps the nullable id, so a set id selects an update and
            // null selects a create.
            var r = EditingPlanId is { } pid
                ? await _plansApi.UpdateAsync(pid, payload)
                : await _plansApi.CreateAsync(payload);
            // On failure the form stays open and the error is shown inside it instead of as a
            // toast.
            if (!r.Ok) { PlanFormError = r.Error?.Message ?? "تعذّر الحفظ"; return; }
            IsPlanFormOpen = false;
            // The list is reloaded before the success toast is shown.
            await LoadAdminAsync();
            _dialogs.Toast("تم حفظ الخطة", ToastKind.Success);
        }
        catch (Exception ex) { PlanFormError = Welnovik.Api.ApiErrorReader.Message(ex, ex.Message); }
    }

    [RelayCommand]
    public async Task ReactivatePlanAsync(MembershipPlan p)
    {
        // Plans that are already active are ignored. Reactivation is a partial update that sends
        // only is_active.
        if (p is null || p.IsActive) return;
        try
        {
            var r = await _plansApi.UpdateAsync(p.Id, new Dictionary<string, object?> { ["is_active"] = 1 });
            if (!r.Ok) { _dialogs.Toast(r.Error?.Message ?? "تعذّر التفعيل", ToastKind.Warning); return; }
            await LoadAdminAsync();
            _dialogs.Toast("تم تفعيل «" + p.NameAr + "»", ToastKind.Success);
        }
        catch (Exception ex) { _dialogs.Toast(Welnovik.Api.ApiErrorReader.Message(ex, ex.Message), ToastKind.Warning); }
    }

    [RelayCommand]
    public async Task DeactivatePlanAsync(MembershipPlan p)
    {
        if (p is null) return;
        // Nothing is sent unless the user confirms. Deactivation is done through DeleteAsync, and
        // success is shown only by the reloaded list, with no toast.
        if (!await _dialogs.ConfirmAsync("إيقاف الخطة", "إيقاف «" + p.NameAr + "»؟ الاشتراكات القائمة عليها لا تتأثر.", "نعم", "إلغاء")) return;
        try
        {
            var r = await _plansApi.DeleteAsync(p.Id);
            if (!r.Ok) { _dialogs.Toast(r.Error?.Message ?? "تعذّر الإيقاف", ToastKind.Warning); return; }
            await LoadAdminAsync();
        }
        catch (Exception ex) { _dialogs.Toast(Welnovik.Api.ApiErrorReader.Message(ex, ex.Message), ToastKind.Warning); }
    }
}
