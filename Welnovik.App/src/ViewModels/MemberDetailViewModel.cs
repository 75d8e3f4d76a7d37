using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Refit;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.App.Views;
using Welnovik.Core.Helpers;
using Welnovik.Core.Models;

namespace Welnovik.App.ViewModels;

/// <summary>
/// Member file: header, visits / invoices / info tabs, and the lifecycle actions (renew, freeze,
/// unfreeze, edit, deactivate / reactivate, photo, card). Every action shows the member the server
/// returns.
/// </summary>
public partial class MemberDetailViewModel : ObservableObject, IQueryAttributable
{
    private readonly IMembersApi _api;
    private readonly IMembershipPlansApi _plansApi;
    private readonly IDialogService _dialogs;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private long serverId;

    /// <summary>
    /// Every derived property and the send-card command's CanExecute depend on Member, so each
    /// assignment refreshes them all.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Name), nameof(HasMember),
        nameof(CanDeactivate), nameof(CanReactivate), nameof(CanRenew), nameof(CanFreeze), nameof(CanUnfreeze),
        nameof(PhoneText), nameof(EmailText), nameof(GenderText), nameof(GroupText), nameof(SinceText), nameof(NotesText))]
    [NotifyCanExecuteChangedFor(nameof(SendCardCommand))]
    private MemberDetail? member;

    public string Name => Member?.Name ?? "";
    public bool HasMember => Member is not null;

    public bool CanDeactivate => Member is not null && MembersLifecycle.CanDeactivate(Member.IsActive);
    public bool CanReactivate => Member is not null && MembersLifecycle.CanReactivate(Member.IsActive);
    public bool CanRenew => Member is not null && MembersLifecycle.CanRenew(Member.Status, Member.IsActive);
    public bool CanFreeze => Member is not null && MembersLifecycle.CanFreeze(Member.Status, Member.IsActive);
    public bool CanUnfreeze => Member is not null && MembersLifecycle.CanUnfreeze(Member.Status, Member.IsActive);

    // ── info tab ──
    public string PhoneText => Member?.Phone is { Length: > 0 } p ? p : "—";
    public string EmailText => Member?.Email is { Length: > 0 } e ? e : "—";
    public string GenderText => Member?.Gender switch { "m" => "ذكر", "f" => "أنثى", _ => "—" };
    public string GroupText => Member?.GroupOrDash ?? "—";
    public string SinceText => Member?.StartsText ?? "—";
    public string NotesText => Member?.Notes is { Length: > 0 } n ? n : "—";

    // ── tabs (attendance first) ──
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsAttendanceTab), nameof(IsInvoicesTab), nameof(IsInfoTab))]
    private string selectedTab = "attendance";
    public bool IsAttendanceTab => SelectedTab == "attendance";
    public bool IsInvoicesTab => SelectedTab == "invoices";
    public bool IsInfoTab => SelectedTab == "info";

    public ObservableCollection<MemberVisit> Visits { get; } = new();
    public ObservableCollection<MemberInvoice> Invoices { get; } = new();
    public bool NoVisits => Visits.Count == 0;
    public bool NoInvoices => Invoices.Count == 0;

    // ── renew overlay ──
    [ObservableProperty] private bool isRenewOpen;
    public ObservableCollection<MembershipPlan> Plans { get; } = new();
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsRenewSessions), nameof(IsRenewDuration), nameof(RenewSessionsText))]
    private MembershipPlan? selectedRenewPlan;
    public bool IsRenewSessions => SelectedRenewPlan?.IsSessions == true;
    public bool IsRenewDuration => !IsRenewSessions;
    public string RenewSessionsText => SelectedRenewPlan is { IsSessions: true } p
        ? $"{p.SessionCount ?? 0} حصة" + (p.ValidityDays is > 0 ? $" — صالحة {p.ValidityDays} يوماً" : "")
        : "";
    [ObservableProperty] private string renewMonthsText = "1";
    [ObservableProperty] private string renewMethod = "cash";
    [ObservableProperty] private string renewAmountText = "";

    public MemberDetailViewModel(IMembersApi api, IMembershipPlansApi plansApi, IDialogService dialogs)
    {
        _api = api;
        _plansApi = plansApi;
        _dialogs = dialogs;
        // The empty-state flags follow any change to the lists.
        Visits.CollectionChanged += (_, _) => OnPropertyChanged(nameof(NoVisits));
        Invoices.CollectionChanged += (_, _) => OnPropertyChanged(nameof(NoInvoices));
    }

    /// <summary>
    /// Any id that is missing, not a number, or not positive is ignored, and nothing loads.
    /// </summary>
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The first load comes from here: the page's activation reloads only once Member is set.
        if (query.TryGetValue("id", out var v) && long.TryParse(v?.ToString(), out var id) && id > 0)
        {
            ServerId = id;
            await LoadAsync();
        }
    }

    /// <summary>Visits and invoices follow the member, so every reply refills both lists.</summary>
    partial void OnMemberChanged(MemberDetail? value)
    {
        Visits.Clear();
        Invoices.Clear();
        if (value is null) return;
        foreach (var visit in value.RecentAttendance ?? new List<MemberVisit>()) Visits.Add(visit);
        foreach (var invoice in value.Invoices ?? new List<MemberInvoice>()) Invoices.Add(invoice);
    }

    partial void OnSelectedRenewPlanChanged(MembershipPlan? value)
    {
        // For a sessions plan the months text is left alone. A duration plan with no month count
        // gives 1.
        if (value is { IsSessions: false }) RenewMonthsText = (value.DurationMonths ?? 1).ToString();
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // ServerId 0 means no member was opened yet.
        if (IsBusy || ServerId <= 0) return;
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var env = await _api.ShowAsync(ServerId);
            // A success reply with no data is treated as an error, and the current Member is kept.
            if (!env.Ok || env.Data is null)
            {
                ErrorMessage = env.Error?.Message ?? "تعذّر تحميل ملف العضو";
                return;
            }
            Member = env.Data;
        }
        catch (Exception ex) { ErrorMessage = ApiErrorReader.Message(ex, "تعذّر تحميل ملف العضو"); }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public void SelectTab(string? tab)
    {
        // Unknown tab names are ignored.
        if (tab is "attendance" or "invoices" or "info") SelectedTab = tab;
    }

    [RelayCommand]
    public void Edit()
    {
        if (ServerId <= 0) return;
        // When the edit window closes, this window is activated again and reloads.
        Nav.Open<NewMemberPage>(new Dictionary<string, object?> { ["id"] = ServerId });
    }

    [RelayCommand]
    public async Task DeactivateAsync()
    {
        if (!CanDeactivate) return;
        if (!await _dialogs.ConfirmAsync("تعطيل العضو", $"تعطيل العضو «{Name}»؟ لن يتمكن من تسجيل الدخول.", "تعطيل")) return;
        await RunAsync(() => _api.UpdateAsync(ServerId, new { is_active = 0 }), "تم تعطيل العضو", "تعذّر تعطيل العضو");
    }

    [RelayCommand]
    public async Task ReactivateAsync()
    {
        if (!CanReactivate) return;
        if (!await _dialogs.ConfirmAsync("إعادة تفعيل العضو", $"إعادة تفعيل العضو «{Name}»؟", "تفعيل")) return;
        await RunAsync(() => _api.UpdateAsync(ServerId, new { is_active = 1 }), "تمت إعادة تفعيل العضو", "تعذّر إعادة التفعيل");
    }

    // ── renew ──

    [RelayCommand]
    public async Task OpenRenewAsync()
    {
        if (!CanRenew) return;
        // Plans are loaded once per view model, and later openings reuse them. Only active plans
        // are kept, and a null reply falls back to Legacy.
        if (Plans.Count == 0)
        {
            List<MembershipPlan> plans;
            // As on the registration form, the built-in plans stand in when the server's cannot be read.
            try { plans = (await _plansApi.ListAsync()).Data ?? MembershipPlan.Legacy(); }
            catch { plans = MembershipPlan.Legacy(); }
            foreach (var p in plans.Where(p => p.IsActive)) Plans.Add(p);
            if (Plans.Count == 0) { _dialogs.Toast("لا توجد خطط اشتراك مفعّلة", ToastKind.Warning); return; }
        }
        // The member's current plan is preselected; the amount blank means the plan price.
        SelectedRenewPlan = Plans.FirstOrDefault(p => p.Code == Member?.Plan) ?? Plans[0];
        // This is also set for a sessions plan, but ConfirmRenewAsync ignores it there.
        RenewMonthsText = (SelectedRenewPlan.DurationMonths ?? 1).ToString();
        RenewMethod = "cash";
        RenewAmountText = "";
        IsRenewOpen = true;
    }

    [RelayCommand]
    public void SetRenewMethod(string? method)
    {
        if (!string.IsNullOrEmpty(method)) RenewMethod = method;
    }

    [RelayCommand]
    public void CancelRenew() => IsRenewOpen = false;

    [RelayCommand]
    public async Task ConfirmRenewAsync()
    {
        if (SelectedRenewPlan is not { } plan) { _dialogs.Toast("اختر الخطة", ToastKind.Warning); return; }
        int? months = null;
        if (!plan.IsSessions)
        {
            // Months are needed only for duration plans and must be a positive whole number.
            if (!int.TryParse(RenewMonthsText?.Trim(), out var m) || m <= 0)
            { _dialogs.Toast("عدد الشهور غير صحيح", ToastKind.Warning); return; }
            months = m;
        }
        decimal? amount = null;
        // A blank amount sends null. Zero is accepted and a negative amount is refused.
        if (!string.IsNullOrWhiteSpace(RenewAmountText))
        {
            if (!NumberInput.TryParseDecimal(RenewAmountText, out var a) || a < 0)
            { _dialogs.Toast("المبلغ غير صحيح", ToastKind.Warning); return; }
            amount = a;
        }
        // For a sessions plan, months stays null.
        var body = new { plan = plan.Code, months, method = RenewMethod, amount };
        // On failure the overlay stays open so the entry can be corrected.
        if (await RunAsync(() => _api.RenewAsync(ServerId, body), "تم تجديد الاشتراك", "تعذّر التجديد"))
            IsRenewOpen = false;
    }

    // ── freeze / unfreeze ──

    [RelayCommand]
    public async Task FreezeAsync()
    {
        if (!CanFreeze) return;
        if (!await _dialogs.ConfirmAsync("تجميد الاشتراك", $"تجميد اشتراك «{Name}»؟", "تجميد")) return;
        // The freeze request is sent with an empty body.
        await RunAsync(() => _api.FreezeAsync(ServerId, new { }), "تم تجميد الاشتراك", "تعذّر التجميد");
    }

    [RelayCommand]
    public async Task UnfreezeAsync()
    {
        if (!CanUnfreeze) return;
        await RunAsync(() => _api.UnfreezeAsync(ServerId), "تم فك التجميد", "تعذّر فك التجميد");
    }

    // ── photo ──

    /// <summary>
    /// Image files by extension. FilePickerFileType.Images has no table on a target without a
    /// platform (its type fails to initialise there), so the list is given here.
    /// </summary>
    private static readonly FilePickerFileType ImageFiles = new(new Dictionary<DevicePlatform, IEnumerable<string>>
    {
        [DevicePlatform.WinUI] = new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp" },
        [DevicePlatform.MacCatalyst] = new[] { "public.image" },
    });

    [RelayCommand]
    public async Task ChangePhotoAsync()
    {
        // The picker opens before IsBusy is set. IsBusy covers only the upload.
        if (ServerId <= 0 || IsBusy) return;
        FileResult? file;
        try
        {
            file = await FilePicker.Default.PickAsync(new PickOptions
            {
                PickerTitle = "اختر صورة العضو",
                FileTypes = ImageFiles,
            });
        }
        catch (Exception ex) { _dialogs.Toast(ApiErrorReader.Message(ex, "تعذّر اختيار الصورة"), ToastKind.Error); return; }
        if (file is null) return;

        IsBusy = true;
        ErrorMessage = null;
        var uploaded = false;
        try
        {
            // Read from the picked path: FileResult.OpenReadAsync exists only on the platform targets.
            await using var stream = File.OpenRead(file.FullPath);
            var env = await _api.UploadPhotoAsync(ServerId,
                new StreamPart(stream, file.FileName, string.IsNullOrEmpty(file.ContentType) ? "image/jpeg" : file.ContentType));
            if (!env.Ok) ErrorMessage = env.Error?.Message ?? "تعذّر رفع الصورة";
            else uploaded = true;
        }
        catch (Exception ex) { ErrorMessage = ApiErrorReader.Message(ex, "تعذّر رفع الصورة"); }
        finally { IsBusy = false; }
        // The reload runs after the finally block because LoadAsync returns early while IsBusy is
        // true.
        if (uploaded) { _dialogs.Toast("تم تحديث الصورة", ToastKind.Success); await LoadAsync(); }
    }

    [RelayCommand]
    public async Task RemovePhotoAsync()
    {
        // Nothing happens unless the member has a photo.
        if (ServerId <= 0 || IsBusy || Member?.HasPhoto != true) return;
        if (!await _dialogs.ConfirmAsync("حذف الصورة", "حذف صورة العضو؟", "حذف")) return;
        IsBusy = true;
        ErrorMessage = null;
        var removed = false;
        try
        {
            var env = await _api.DeletePhotoAsync(ServerId);
            if (!env.Ok) ErrorMessage = env.Error?.Message ?? "تعذّر حذف الصورة";
            else removed = true;
        }
        catch (Exception ex) { ErrorMessage = ApiErrorReader.Message(ex, "تعذّر حذف الصورة"); }
        finally { IsBusy = false; }
        // As with the upload, the reload must come after IsBusy is cleared.
        if (removed) { _dialogs.Toast("تم حذف الصورة", ToastKind.Success); await LoadAsync(); }
    }

    // ── member card ──

    private bool CanSendCard() => !string.IsNullOrWhiteSpace(Member?.CardUrl);

    [RelayCommand(CanExecute = nameof(CanSendCard))]
    public async Task SendCardAsync()
    {
        // A null or empty card URL does nothing.
        if (Member?.CardUrl is not { Length: > 0 } url) return;
        try
        {
            // Open the card in the browser; where no browser opens, hand the link to the share sheet.
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && await Launcher.Default.OpenAsync(uri)) return;
            await Share.Default.RequestAsync(new ShareTextRequest { Title = $"بطاقة العضو {Name}", Uri = url });
        }
        catch (Exception ex) { _dialogs.Toast(ApiErrorReader.Message(ex, "تعذّر فتح بطاقة العضو"), ToastKind.Error); }
    }

    /// <summary>
    /// Runs one member action and shows the member in the reply. Returns true on success.
    /// </summary>
    private async Task<bool> RunAsync(Func<Task<ApiEnvelope<MemberDetail>>> call, string success, string fallback)
    {
        // A busy screen returns false, and callers read that as failure, so the renew overlay
        // stays open.
        if (IsBusy || ServerId <= 0) return false;
        IsBusy = true;
        ErrorMessage = null;
        MemberDetail? reply;
        try
        {
            var env = await call();
            if (!env.Ok)
            {
                ErrorMessage = env.Error?.Message ?? fallback;
                _dialogs.Toast(ErrorMessage, ToastKind.Error);
                return false;
            }
            reply = env.Data;
            // A null reply keeps the current member until the reload below.
            if (reply is not null) Member = reply;
            _dialogs.Toast(success, ToastKind.Success);
        }
        catch (Exception ex)
        {
            ErrorMessage = ApiErrorReader.Message(ex, fallback);
            _dialogs.Toast(ErrorMessage, ToastKind.Error);
            return false;
        }
        finally { IsBusy = false; }
        // A reply without the member body: fetch the file again.
        if (reply is null) await LoadAsync();
        return true;
    }
}
