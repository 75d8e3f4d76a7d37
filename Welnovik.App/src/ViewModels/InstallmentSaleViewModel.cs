/*
 * Runs an installment sale screen. Product and customer searches fill observable lists, and a cart
 * of CartLine rows feeds the computed totals. The installment inputs (down payment, periods,
 * period length, extra percentage and first date) feed a markup and a local schedule preview built
 * by InstallmentScheduler. Every change to the cart or to those inputs goes through RefreshTotals,
 * which raises the derived-total notices, rebuilds the preview and re-checks whether submit is
 * allowed. Submitting checks the drawer shift gate and the customer, posts the sale to the
 * invoices API, reads back the invoice number, resets the form and closes the screen.
 */
using System.Globalization;
using System.Collections.ObjectModel;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Helpers;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;

namespace Welnovik.App.ViewModels;

/// <summary>
/// شاشة البيع بالتقسيط — مستقلة عن شاشة POS الكاش: عميل مطلوب + إنشاء فاتورة بنمط
/// <c>installment</c> يولّد جدول دفعات تلقائياً في الخادم.
/// </summary>
public partial class InstallmentSaleViewModel : ObservableObject
{
    private readonly ProductRepository _products;
    private readonly CustomerRepository _customers;
    private readonly IInvoicesApi _invoicesApi;
    private readonly DrawerRepository _drawer;
    private readonly CompanySettingsRepository _settings;
    private readonly IAuthService _auth;

    /// <summary>
    /// Injected by the page that hosts this VM, so a successful invoice
    /// submit can dismiss the screen instead of stranding the user with
    /// the same form still mounted.
    /// </summary>
    public Action? RequestClose { get; set; }

    /// <summary>
    /// The host's RequestClose callback wins; only when none is set does closing navigate through
    /// Shell to the "installments-list" route.
    /// </summary>
    private Task GoBackAsync()
    {
        if (RequestClose is not null)
        {
            RequestClose();
            return Task.CompletedTask;
        }
        return Shell.Current.GoToAsync("installments-list");
    }

    [ObservableProperty]
    private string productSearchText = "";

    [ObservableProperty]
    private string customerSearchText = "";

    [ObservableProperty]
    private Customer? selectedCustomer;

    [ObservableProperty]
    private bool isBusy;

    [ObservableProperty]
    private string? errorMessage;

    [ObservableProperty]
    private string? lastInvoiceNo;

    [ObservableProperty]
    private bool shiftOpen;

    [ObservableProperty]
    private bool shiftGateBlocking;

    [ObservableProperty]
    private decimal downPayment;

    /// <summary>
    /// By default the sale has three periods of one month each, with the first installment one
    /// month from today.
    /// </summary>
    [ObservableProperty]
    private int periods = 3;

    [ObservableProperty]
    private int periodLengthMonths = 1;

    [ObservableProperty]
    private decimal extraPct;

    [ObservableProperty]
    private DateTime initialDate = DateTime.Today.AddMonths(1);

    /// <summary>
    /// The customer is part of CanSubmit but not of any total, so only the command's enabled state
    /// is re-checked.
    /// </summary>
    partial void OnSelectedCustomerChanged(Customer? value) => SubmitCommand.NotifyCanExecuteChanged();

    /// <summary>
    /// Each installment input changes Markup, the financed amount or the schedule dates, so all of
    /// them funnel through RefreshTotals.
    /// </summary>
    partial void OnDownPaymentChanged(decimal value) => RefreshTotals();

    partial void OnPeriodsChanged(int value) => RefreshTotals();

    partial void OnPeriodLengthMonthsChanged(int value) => RefreshTotals();

    partial void OnExtraPctChanged(decimal value) => RefreshTotals();

    partial void OnInitialDateChanged(DateTime value) => RefreshTotals();

    public ObservableCollection<Product> VisibleProducts { get; } = new();

    public ObservableCollection<Customer> VisibleCustomers { get; } = new();

    public ObservableCollection<CartLine> Cart { get; } = new();

    public ObservableCollection<InstallmentScheduleRow> Preview { get; } = new();

    public InstallmentSaleViewModel(
        ProductRepository products,
        CustomerRepository customers,
        IInvoicesApi invoicesApi,
        DrawerRepository drawer,
        CompanySettingsRepository settings,
        IAuthService auth)
    {
        _products = products;
        _customers = customers;
        _invoicesApi = invoicesApi;
        _drawer = drawer;
        _settings = settings;
        _auth = auth;

        // Adding, removing or clearing lines fires this, but a quantity change on an existing line
        // does not, which is why IncrementLine and DecrementLine call RefreshTotals themselves.
        Cart.CollectionChanged += (_, _) => RefreshTotals();
    }

    /// <summary>
    /// Line totals are treated as tax-inclusive, with net = gross / (1 + rate/100). For example,
    /// gross 115 at 15% gives net 100 and tax 15. Each sum is rounded only after summing, so
    /// Subtotal plus TaxTotal can differ from BaseGrandTotal by a cent.
    /// </summary>
    public decimal Subtotal => Math.Round(Cart.Sum(l => l.LineTotalGross / (1m + l.TaxRate / 100m)), 2);
    public decimal TaxTotal => Math.Round(Cart.Sum(l => l.LineTotalGross - l.LineTotalGross / (1m + l.TaxRate / 100m)), 2);
    public decimal BaseGrandTotal => Math.Round(Cart.Sum(l => l.LineTotalGross), 2);

    public decimal Markup => InstallmentScheduler.CalculateMarkup(BaseGrandTotal, DownPayment, ExtraPct);
    public decimal FinalGrandTotal => BaseGrandTotal + Markup;
    /// <summary>
    /// The clamp at zero means a down payment above the final total gives an empty schedule rather
    /// than negative rows.
    /// </summary>
    public decimal FinancedTotal => Math.Max(0m, FinalGrandTotal - DownPayment);

    /// <summary>
    /// The totals are computed properties with no backing fields, so their change notices have to
    /// be raised by hand here.
    /// </summary>
    private void RefreshTotals()
    {
        OnPropertyChanged(nameof(Subtotal));
        OnPropertyChanged(nameof(TaxTotal));
        OnPropertyChanged(nameof(BaseGrandTotal));
        OnPropertyChanged(nameof(Markup));
        OnPropertyChanged(nameof(FinalGrandTotal));
        OnPropertyChanged(nameof(FinancedTotal));
        RefreshPreview();
        SubmitCommand.NotifyCanExecuteChanged();
    }

    private void RefreshPreview()
    {
        Preview.Clear();
        // With no periods or nothing left to finance, the preview is left empty after the clear.
        if (Periods <= 0 || FinancedTotal <= 0m)
        {
            return;
        }
        var rows = InstallmentScheduler.BuildSchedule(
            FinancedTotal,
            Periods,
            DateOnly.FromDateTime(InitialDate),
            PeriodLengthMonths);
        foreach (var row in rows)
        {
            Preview.Add(row);
        }
    }

    [RelayCommand]
    public async Task SearchProductsAsync()
    {
        // A blank product search still queries the repository, passing null, while a blank
        // customer search below just empties the list without a query.
        var items = await _products.SearchAsync(string.IsNullOrWhiteSpace(ProductSearchText) ? null : ProductSearchText);
        VisibleProducts.Clear();
        foreach (var p in items)
        {
            VisibleProducts.Add(p);
        }
    }

    [RelayCommand]
    public async Task SearchCustomersAsync()
    {
        if (string.IsNullOrWhiteSpace(CustomerSearchText))
        {
            VisibleCustomers.Clear();
            return;
        }
        var items = await _customers.SearchAsync(CustomerSearchText);
        VisibleCustomers.Clear();
        foreach (var c in items)
        {
            VisibleCustomers.Add(c);
        }
    }

    [RelayCommand]
    public void PickCustomer(Customer customer)
    {
        SelectedCustomer = customer;
        VisibleCustomers.Clear();
        // Putting the chosen name into the search box does not start a new search on its own;
        // searches run only through SearchCustomersAsync.
        CustomerSearchText = customer.Name;
    }

    [RelayCommand]
    public void AddToCart(Product product)
    {
        // AddOne's return value decides whether anything is recomputed; when it returns false the
        // totals are left as they were.
        if (CartLine.AddOne(Cart, product)) RefreshTotals();
    }

    [RelayCommand]
    public void RemoveLine(CartLine line) => Cart.Remove(line);

    [RelayCommand]
    public void IncrementLine(CartLine line)
    {
        line.Quantity += 1m;
        RefreshTotals();
    }

    [RelayCommand]
    public void DecrementLine(CartLine line)
    {
        // A line at quantity 1 or less is removed instead of dropping to zero, and that removal
        // refreshes the totals through CollectionChanged.
        if (line.Quantity <= 1m) Cart.Remove(line); else { line.Quantity -= 1m; RefreshTotals(); }
    }

    [RelayCommand]
    public async Task RefreshShiftAsync()
    {
        var user = _auth.CurrentUser;
        // With no logged-in user the shift counts as closed; a missing branch id is passed as 0.
        ShiftOpen = user is not null
            && await _drawer.CurrentForCashierAsync(user.Id, user.BranchId ?? 0L) is not null;
        var drawerEnabled = await _settings.DrawerEnabledAsync();
        // The gate is tested with a nominal amount of 1, so this flag says whether any cash
        // movement would be blocked, whatever the down payment is.
        ShiftGateBlocking = !ShiftLockHelper.CashMovementCanProceed(
            drawerEnabled, 1m, ShiftOpen, ShiftLockHelper.HoldsDrawer(user));
    }

    /// <summary>
    /// The down payment may be zero but must stay strictly below FinalGrandTotal, so some amount is
    /// always left to finance.
    /// </summary>
    private bool CanSubmit() =>
        Cart.Count > 0
        && SelectedCustomer is not null
        && Periods > 0
        && DownPayment >= 0
        && DownPayment < FinalGrandTotal;

    [RelayCommand(CanExecute = nameof(CanSubmit))]
    public async Task SubmitAsync()
    {
        // This stops a second submit from starting while one is still in flight.
        if (IsBusy) return;
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var user = _auth.CurrentUser ?? throw new InvalidOperationException("لا توجد جلسة مستخدم");

            // Shift state is reloaded first so a stale ShiftOpen is not used, and the gate here is
            // tested with the actual DownPayment rather than the nominal 1.
            await RefreshShiftAsync();
            var drawerEnabled = await _settings.DrawerEnabledAsync();
            if (!ShiftLockHelper.CashMovementCanProceed(drawerEnabled, DownPayment, ShiftOpen, ShiftLockHelper.HoldsDrawer(user)))
            {
                ErrorMessage = "يجب فتح شيفت (جلسة درج) أولاً قبل أي حركة نقدية · اذهب لشاشة الدرج واضغط \"فتح شيفت\"";
                return;
            }

            // The customer is checked again because the command's enabled state can lag behind the
            // current state.
            if (SelectedCustomer is not { } customer)
            {
                ErrorMessage = "البيع بالتقسيط يتطلب اختيار عميل";
                return;
            }

            // Only product ids, quantities and discounts are sent, not prices or the local
            // preview. The snake_case member names of this anonymous object become the payload
            // keys.
            var request = new
            {
                branch_id = user.BranchId ?? 1,
                customer_id = customer.ServerId,
                items = Cart.Select(l => new
                {
                    product_id = l.ProductId,
                    quantity = l.Quantity,
                    discount_pct = l.DiscountPct,
                }),
                installment = new
                {
                    down_payment = DownPayment,
                    periods = Periods,
                    period_length_months = PeriodLengthMonths,
                    extra_pct = ExtraPct,
                    initial_date = InitialDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    first_payment_method = "cash",
                },
            };

            var envelope = await _invoicesApi.CreateAsync(request);
            if (!envelope.Ok || envelope.Data is null)
            {
                ErrorMessage = envelope.Error?.Message ?? "فشل إنشاء فاتورة التقسيط";
                return;
            }
            // Data is serialized back to JSON so invoice_no can be read whatever its runtime type
            // is; a missing property leaves LastInvoiceNo null.
            var json = JsonSerializer.Serialize(envelope.Data);
            using var doc = JsonDocument.Parse(json);
            LastInvoiceNo = doc.RootElement.TryGetProperty("invoice_no", out var invNo) ? invNo.GetString() : null;

            // Clearing the cart and resetting DownPayment each trigger RefreshTotals. Periods,
            // period length, extra percentage and first date keep their values for the next sale.
            Cart.Clear();
            SelectedCustomer = null;
            CustomerSearchText = "";
            DownPayment = 0m;
            await GoBackAsync();
        }
        catch (Exception ex)
        {
            // Any failure, including a missing user session, is shown as the error text, and the
            // finally block always clears IsBusy.
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }
}
