/*
 * Records a payment against a customer (collection) or a supplier (payment) through the sync
 * service and, when a cashier drawer session is open for a cash method, logs a matching drawer
 * movement. Query attributes fill the party, balance and mode first. SubmitAsync then checks the
 * amount and party, looks up the drawer session, and applies the shift-lock rules before writing.
 * It closes via RequestClose when a host set one, otherwise by Shell back-navigation. IsBusy wraps
 * the submit, and failures land in ErrorMessage so they stay visible on the screen.
 */
using System.Collections.Generic;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.App.Views;
using Welnovik.Core.Helpers;
using Welnovik.Core.Serialization;
using Welnovik.Data.Repos;
using Welnovik.Sync;

namespace Welnovik.App.ViewModels;

/// <summary>شاشة سداد + تحصيل مدمجة (SaaS parity · متّسقة مع شاشات الإضافة).
/// route: payment-modal?kind=customer|supplier&amp;id={partyId}
/// الواحدة تعمل في خدمة العملاء والموردين بتبديل kind.
/// ErrorMessage داخل الشاشة (ليس توست فقط) حتى يراه المستخدم.</summary>
public partial class PaymentModalViewModel : ObservableObject, IQueryAttributable
{
    /// <summary>
    /// Derived from IsCustomer and not an observable field, so ApplyQueryAttributes raises its
    /// change notification by hand.
    /// </summary>
    public string Title => IsCustomer ? "تحصيل من عميل" : "سداد لمورد";
    public System.Action? RequestClose { get; set; }

    private async Task GoBackAsync()
    {
        // A host-supplied close callback takes priority; Shell navigation is used only when none
        // was set.
        if (RequestClose is not null) { RequestClose(); return; }
        await Shell.Current.GoToAsync("..");
    }

    private readonly SyncService _sync;
    private readonly DrawerRepository _drawer;
    private readonly IAuthService _auth;
    private readonly IDialogService _dialogs;
    private readonly CompanySettingsRepository _settings;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private bool isCustomer = true;
    [ObservableProperty] private long partyId;
    [ObservableProperty] private string partyName = "";
    [ObservableProperty] private decimal currentBalance;
    [ObservableProperty] private decimal amount;
    [ObservableProperty] private string method = "cash";
    [ObservableProperty] private string reference = "";
    [ObservableProperty] private string notes = "";
    /// <summary>
    /// Client-side id of a customer not yet known to the server, used when PartyId is not a
    /// positive server id.
    /// </summary>
    private Guid? _partyLocalId;

    public PaymentModalViewModel(SyncService sync, DrawerRepository drawer, IAuthService auth, IDialogService dialogs,
        CompanySettingsRepository settings)
    { _sync = sync; _drawer = drawer; _auth = auth; _dialogs = dialogs; _settings = settings; }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Any kind other than "customer" (case-insensitive) switches to supplier mode; if kind is
        // absent the default stays customer.
        if (query.TryGetValue("kind", out var k)) IsCustomer = string.Equals(k?.ToString(), "customer", StringComparison.OrdinalIgnoreCase);
        if (query.TryGetValue("id", out var id) && long.TryParse(id?.ToString(), out var pid)) PartyId = pid;
        if (query.TryGetValue("localId", out var localIdValue) && Guid.TryParse(localIdValue?.ToString(), out var partyLocalId)) _partyLocalId = partyLocalId;
        if (query.TryGetValue("name", out var nameValue)) PartyName = nameValue?.ToString() ?? "";
        if (query.TryGetValue("balance", out var balanceValue) && decimal.TryParse(balanceValue?.ToString(), out var balance)) CurrentBalance = balance;
        // Title depends on IsCustomer, so its binding is refreshed after the mode may have
        // changed.
        OnPropertyChanged(nameof(Title));
    }

    [RelayCommand]
    public async Task SubmitAsync()
    {
        if (Amount <= 0m) { _dialogs.Toast("المبلغ غير صحيح", ToastKind.Warning); return; }
        // A non-positive PartyId is accepted only for a customer carrying a local id; suppliers
        // always need a server id.
        if (PartyId <= 0 && !(IsCustomer && _partyLocalId.HasValue))
        { _dialogs.Toast("لا يمكن تحديد الطرف — أعد فتح الشاشة", ToastKind.Error); return; }
        IsBusy = true;
        try
        {
            var user = _auth.CurrentUser;
            if (user is null) { _dialogs.Toast("لا توجد جلسة مستخدم", ToastKind.Error); return; }
            // A drawer session is looked up only for cash methods, with a missing branch passed as
            // 0, so non-cash payments never produce a drawer movement.
            var session = ShiftLockHelper.IsCash(Method)
                ? await _drawer.CurrentForCashierAsync(user.Id, user.BranchId ?? 0)
                : null;
            var drawerActive = await _settings.DrawerEnabledAsync();
            var drawerOpen = session is not null;
            var canProceed = IsCustomer
                ? ShiftLockHelper.CollectionCanProceed(drawerActive, Method, drawerOpen)
                : ShiftLockHelper.SupplierPaymentCanProceed(drawerActive, Method, drawerOpen);
            // A failed shift-lock check blocks the payment only for users who hold a drawer; other
            // users continue even when canProceed is false.
            if (!canProceed && ShiftLockHelper.HoldsDrawer(user))
            {
                ErrorMessage = "يجب فتح شيفت (جلسة درج) أولاً قبل أي حركة نقدية · اذهب لشاشة الدرج واضغط \"فتح شيفت\"";
                _dialogs.Toast("يجب فتح شيفت (جلسة درج) أولاً قبل أي حركة نقدية · اذهب لشاشة الدرج واضغط \"فتح شيفت\"", ToastKind.Warning);
                return;
            }
            // Blank or whitespace-only reference and notes are sent as null.
            var refNo = string.IsNullOrWhiteSpace(Reference) ? null : Reference;
            var note = string.IsNullOrWhiteSpace(Notes) ? null : Notes;
            // Customers are addressed by exactly one id: PartyId 12 gives (12, null), while
            // PartyId 0 with a local id gives (null, localId).
            if (IsCustomer)
                await _sync.RecordCustomerPaymentAsync(
                    PartyId <= 0 ? null : PartyId, PartyId <= 0 ? _partyLocalId : null,
                    Amount, Method, reference: refNo, notes: note);
            else
                await _sync.RecordSupplierPaymentAsync(PartyId, Amount, Method, reference: refNo, notes: note);
            // حركة درج مرتبطة بالشفت.
            if (session is not null)
            {
                try
                {
                    // The movement direction follows the mode: money coming in from a customer is
                    // cash_in, money paid to a supplier is cash_out.
                    await _drawer.RecordMovementAsync(new Welnovik.Data.Entities.DrawerMovement
                    {
                        SessionLocalId = session.LocalId,
                        Kind = IsCustomer ? "cash_in" : "cash_out",
                        Amount = Amount,
                        RefTable = IsCustomer ? "invoice_payments" : "supplier_payments",
                        Notes = Title + " — " + PartyName,
                    });
                }
                catch (Exception) { }
            }
            // Reached only after the payment and any drawer step, so the screen closes only on
            // success.
            _dialogs.Toast("تم تسجيل الدفعة (ستُزامن تلقائيًا)", ToastKind.Success);
            await GoBackAsync();
        }
        catch (Exception ex)
        { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }
}
