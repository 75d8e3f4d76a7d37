/*
 * Drives a refund screen for a single invoice. Navigation query values select either an offline
 * invoice by local GUID or a server invoice by numeric id, and LoadAsync fills Lines from the API
 * or, when that call throws, from the local repository. Every line's property changes re-raise
 * RefundTotal so the shown total follows edits. SubmitAsync validates the selection, applies the
 * drawer shift rule for cash refunds, asks for confirmation, passes the refund to the sync service
 * and, when a drawer session was found, logs a refund movement before closing. SubmitAsync relies
 * on Lines, InvoiceId and the local id that loading sets.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Helpers;
using Welnovik.Core.Serialization;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;
using Welnovik.Sync;

namespace Welnovik.App.ViewModels;

/// <summary>
/// شاشة المرتجع — تُفتح من الفاتورة عبر Shell أو من الصفحة العامة
/// التي تمرّر RequestClose. الخروج يتبع مسار فتحها نفسه.
/// </summary>
public partial class RefundModalViewModel : ObservableObject, IQueryAttributable
{
    private readonly IInvoicesApi _api;
    private readonly InvoiceRepository _invoices;
    private readonly SyncService _sync;
    private readonly DrawerRepository _drawer;
    private readonly IAuthService _auth;
    private readonly IDialogService _dialogs;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;

    [ObservableProperty] private long invoiceId;
    /// <summary>
    /// Set from the query or by the offline fallback in LoadAsync; once set, every later load reads
    /// the local store instead of the API.
    /// </summary>
    private Guid? _invoiceLocalId;      // فواتير الأوفلاين
    private readonly CompanySettingsRepository _settings;

    public decimal RefundTotal => Lines.Sum(l => l.Refund);

    public Action? RequestClose { get; set; }

    /// <summary>
    /// RequestClose wins when assigned; otherwise the screen pops one Shell level.
    /// </summary>
    private async Task GoBackAsync()
    {
        if (RequestClose is not null) { RequestClose(); return; }         // الصفحة العامة
        await Shell.Current.GoToAsync("..");                               // ShellNavigateTapped: طبقة Shell
    }

    [ObservableProperty] private string invoiceNo = "";
    [ObservableProperty] private string refundMethod = "cash";
    [ObservableProperty] private string reason = "";

    public ObservableCollection<RefundLine> Lines { get; } = new();

    public RefundModalViewModel(IInvoicesApi api, InvoiceRepository invoices, SyncService sync, DrawerRepository drawer, CompanySettingsRepository settings, IAuthService auth, IDialogService dialogs)
    { _api = api; _invoices = invoices; _sync = sync; _drawer = drawer; _settings = settings; _auth = auth; _dialogs = dialogs; }

    /// <summary>
    /// localId is checked first, so it wins when both keys are present; values that fail to parse
    /// are ignored, and if neither parses nothing is loaded.
    /// </summary>
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("localId", out var localIdValue) && Guid.TryParse(localIdValue?.ToString(), out var invoiceLocalId))
        { _invoiceLocalId = invoiceLocalId; await LoadAsync(); return; }
        if (query.TryGetValue("id", out var idValue) && long.TryParse(idValue?.ToString(), out var id))
        { InvoiceId = id; await LoadAsync(); }
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // Skips overlapping calls while busy and calls made before any invoice has been
        // identified.
        if (IsBusy || (InvoiceId <= 0 && _invoiceLocalId is null)) return;
        IsBusy = true; ErrorMessage = null;
        try
        {
            if (_invoiceLocalId is not null) { await LoadFromLocalAsync(_invoiceLocalId.Value); return; }
            try
            {
                var env = await _api.ShowAsync(InvoiceId);
                if (env.Ok && env.Data is not null)
                {
                    // Round-trips env.Data through JSON with WelnovikJson.Options to convert it to
                    // InvoiceDetail.
                    var detail = JsonSerializer.Deserialize<InvoiceDetail>(
                        JsonSerializer.Serialize(env.Data), WelnovikJson.Options);
                    if (detail is not null) { ApplyDetail(detail); return; }
                }
                // Reached when the envelope is not Ok, has no data, or deserializes to null.
                ErrorMessage = env.Error?.Message ?? "تعذّر تحميل الفاتورة";
            }
            catch
            {
                // Any exception from the API call falls back to the local copy by server id, and
                // the local id is kept so later loads and submit use the local path.
                var inv = await _invoices.GetByServerIdAsync(InvoiceId);
                if (inv is null) { ErrorMessage = "لا يوجد اتصال والفاتورة غير موجودة محليًا"; return; }
                _invoiceLocalId = inv.LocalId; await LoadFromLocalAsync(inv.LocalId);
            }
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }

    private void ApplyDetail(InvoiceDetail detail)
    {
        InvoiceNo = detail.InvoiceNo;
        // Clearing first keeps a reload from duplicating lines.
        Lines.Clear();
        foreach (var it in detail.Items)
            AddLine(new RefundLine { ProductId = it.ProductId, Sku = it.Sku, Name = it.Name, UnitPrice = it.UnitPrice, OriginalQty = it.Quantity, Quantity = it.Quantity, TaxRate = it.TaxRate });
        OnPropertyChanged(nameof(RefundTotal));
    }

    private async Task LoadFromLocalAsync(Guid localId)
    {
        var inv = await _invoices.GetAsync(localId);
        if (inv is null) { ErrorMessage = "الفاتورة غير موجودة محليًا"; return; }
        // A local invoice with no ServerId gets InvoiceId 0, which makes SubmitAsync send the
        // local id instead.
        InvoiceId = inv.ServerId ?? 0; InvoiceNo = inv.InvoiceNo;
        Lines.Clear();
        foreach (var it in await _invoices.GetItemsAsync(localId))
            AddLine(new RefundLine { ProductId = it.ProductId, Sku = it.SkuSnapshot, Name = it.NameSnapshot, UnitPrice = it.UnitPrice, OriginalQty = it.Quantity, Quantity = it.Quantity, TaxRate = it.TaxRate });
        OnPropertyChanged(nameof(RefundTotal));
    }

    private void AddLine(RefundLine line)
    {
        // Any change on a line, such as quantity or selection, re-raises RefundTotal.
        line.PropertyChanged += (_, _) => OnPropertyChanged(nameof(RefundTotal));
        Lines.Add(line);
    }

    [RelayCommand]
    public async Task SubmitAsync()
    {
        // Checked lines with quantity 0 are dropped, so selecting only zero-quantity lines shows
        // the warning below.
        var selected = Lines.Where(l => l.IsSelected && l.Quantity > 0).ToList();
        if (selected.Count == 0) { _dialogs.Toast("اختر صنف واحد على الأقل", ToastKind.Warning); return; }
        // Example: OriginalQty 3 with Quantity 5 blocks submission.
        if (selected.Any(l => l.Quantity > l.OriginalQty))
        { _dialogs.Toast("كمية المرتجع أكبر من كمية الفاتورة", ToastKind.Warning); return; }

        var user = _auth.CurrentUser;
        if (user is null) { _dialogs.Toast("لا توجد جلسة مستخدم", ToastKind.Error); return; }
        // قفل الدرج: المرتجع النقدي يتطلّب شيفت مفتوح عند تفعيل الدرج
        DrawerSession? session = null;
        // The session is only looked up for cash; for other methods it stays null, so no drawer
        // movement is logged.
        if (ShiftLockHelper.IsCash(RefundMethod))
        {
            session = await _drawer.CurrentForCashierAsync(user.Id, user.BranchId ?? 0);
        }
        // Blocks only when RefundCanProceed is false and HoldsDrawer is true for this user.
        if (!ShiftLockHelper.RefundCanProceed(await _settings.DrawerEnabledAsync(), RefundMethod, session is not null) && ShiftLockHelper.HoldsDrawer(user))
        { _dialogs.Toast("يجب فتح شيفت (جلسة درج) أولاً قبل أي حركة نقدية · اذهب لشاشة الدرج واضغط \"فتح شيفت\"", ToastKind.Warning); return; }

        if (!await _dialogs.ConfirmAsync("تأكيد المرتجع", $"إجمالي المرتجع: {MoneyFormatter.Format(RefundTotal)}؟", "تأكيد", "إلغاء")) return;
        IsBusy = true;
        try
        {
            var lines = selected.Select(s => new RefundLineInput(s.ProductId, s.Quantity, s.UnitPrice, s.TaxRate, s.Sku, s.Name)).ToList();
            // Exactly one id is passed: InvoiceId 42 gives (42, null); InvoiceId 0 gives (null,
            // _invoiceLocalId).
            await _sync.RecordInvoiceRefundAsync(InvoiceId > 0 ? InvoiceId : null, InvoiceId <= 0 ? _invoiceLocalId : null,
                lines, RefundMethod, string.IsNullOrWhiteSpace(Reason) ? null : Reason, user.BranchId ?? 1, user.Id);
            if (session is not null)
            { try { await _drawer.RecordMovementAsync(new DrawerMovement { SessionLocalId = session.LocalId, Kind = "refund", Amount = RefundTotal, RefTable = "invoices", Notes = "مرتجع " + InvoiceNo }); } catch { } }
            _dialogs.Toast("تم تسجيل المرتجع (سيُزامن تلقائيًا)", ToastKind.Success);
            await GoBackAsync();
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }
}
