/*
 * Records one cheque payment, either received from a customer or paid to a supplier, and sends it
 * to the server. The IsCustomer flag drives the whole flow. Changing it clears the chosen party,
 * the search text and both result lists. It also decides which local repository is searched and
 * which API receives the payment. A party is found by searching, then picked from the results, and
 * submitting validates the form, posts an anonymous body and closes the view on success.
 */
using System.Globalization;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Models;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;

namespace Welnovik.App.ViewModels;

public partial class NewCheckViewModel : ObservableObject
{
    private readonly ICustomersApi _customersApi;
    private readonly ISuppliersApi _suppliersApi;
    private readonly CustomerRepository _customers;
    private readonly SupplierRepository _suppliers;
    private readonly IDialogService _dialogs;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;

    [ObservableProperty] private bool isCustomer = true;   // direction: customer pays us

    [ObservableProperty] private string partySearchText = "";
    public ObservableCollection<Customer> VisibleCustomers { get; } = new();
    public ObservableCollection<Supplier> VisibleSuppliers { get; } = new();
    [ObservableProperty] private Customer? selectedCustomer;
    [ObservableProperty] private Supplier? selectedSupplier;

    [ObservableProperty] private decimal amount;
    [ObservableProperty] private string checkNumber = "";
    [ObservableProperty] private string bankName = "";
    [ObservableProperty] private DateTime dueDate = DateTime.Today.AddDays(30);
    [ObservableProperty] private string notes = "";

    public string PartyLabel => IsCustomer ? "العميل (سيسدد الشيك لنا)" : "المورد (سنسدد له بالشيك)";
    public string SelectedPartyName => IsCustomer ? (SelectedCustomer?.Name ?? "") : (SelectedSupplier?.Name ?? "");

    public Action? RequestClose { get; set; }

    private async Task GoBackAsync()
    {
        // When a host has set RequestClose, closing is left to it and shell navigation is skipped;
        // otherwise the shell goes back one level.
        if (RequestClose is not null) { RequestClose(); return; }
        await Shell.Current.GoToAsync("..");
    }

    public NewCheckViewModel(
        ICustomersApi customersApi, ISuppliersApi suppliersApi,
        CustomerRepository customers, SupplierRepository suppliers,
        IDialogService dialogs)
    {
        _customersApi = customersApi; _suppliersApi = suppliersApi;
        _customers = customers; _suppliers = suppliers;
        _dialogs = dialogs;
    }

    partial void OnIsCustomerChanged(bool value)
    {
        // Both selections are dropped so switching back does not bring back a party chosen for the
        // other direction; the two computed labels depend on IsCustomer and are raised by hand.
        SelectedCustomer = null; SelectedSupplier = null;
        PartySearchText = "";
        VisibleCustomers.Clear(); VisibleSuppliers.Clear();
        OnPropertyChanged(nameof(PartyLabel));
        OnPropertyChanged(nameof(SelectedPartyName));
    }

    [RelayCommand]
    public void SetDirection(string direction) => IsCustomer = direction == "in";

    [RelayCommand]
    public async Task SearchPartyAsync()
    {
        // Blank search text empties both lists without querying a repository.
        if (string.IsNullOrWhiteSpace(PartySearchText))
        { VisibleCustomers.Clear(); VisibleSuppliers.Clear(); return; }
        if (IsCustomer)
        {
            // Results are capped at 50, and the list is replaced only after the query returns.
            var results = await _customers.SearchAsync(PartySearchText, null, 50);
            VisibleCustomers.Clear();
            foreach (var r in results) VisibleCustomers.Add(r);
        }
        else
        {
            var results = await _suppliers.SearchAsync(PartySearchText, 50);
            VisibleSuppliers.Clear();
            foreach (var r in results) VisibleSuppliers.Add(r);
        }
    }

    [RelayCommand]
    public void PickCustomer(Customer customer)
    {
        SelectedCustomer = customer; VisibleCustomers.Clear();
        PartySearchText = customer.Name;
        // SelectedPartyName is computed, so setting the selection does not notify it; it is raised
        // here explicitly.
        OnPropertyChanged(nameof(SelectedPartyName));
    }

    [RelayCommand]
    public void PickSupplier(Supplier supplier)
    {
        SelectedSupplier = supplier; VisibleSuppliers.Clear();
        PartySearchText = supplier.Name;
        OnPropertyChanged(nameof(SelectedPartyName));
    }

    /// <summary>
    /// The lifted comparison is false when the selection or its ServerId is null, so a party
    /// without a server id cannot be submitted; an Amount of 0 also fails.
    /// </summary>
    private bool CanSubmit() => Amount > 0
        && !string.IsNullOrWhiteSpace(CheckNumber)
        && (IsCustomer ? SelectedCustomer?.ServerId > 0 : SelectedSupplier?.ServerId > 0);

    [RelayCommand]
    public async Task SubmitAsync()
    {
        // Failed validation only shows a warning toast and leaves ErrorMessage unchanged.
        if (!CanSubmit()) { _dialogs.Toast("أكمل بيانات الشيك أولًا", ToastKind.Warning); return; }
        IsBusy = true; ErrorMessage = null;
        try
        {
            // Blank bank name and notes are sent as null, and the invariant culture keeps the due
            // date format independent of the device's culture and calendar.
            var body = new
            {
                amount = Amount,
                method = "cheque",
                check_no = CheckNumber,
                check_bank = string.IsNullOrWhiteSpace(BankName) ? null : BankName,
                check_due = DueDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                notes = string.IsNullOrWhiteSpace(Notes) ? null : Notes
            };
            // CanSubmit has already ensured that the selected party and its ServerId are present
            // for the active direction.
            ApiEnvelope<object> env = IsCustomer
                ? await _customersApi.PayAsync(SelectedCustomer!.ServerId!.Value, body)
                : await _suppliersApi.PayAsync(SelectedSupplier!.ServerId!.Value, body);

            // On failure the page stays open showing the server's message or a fallback; the
            // finally block resets IsBusy on every path, including this return.
            if (!env.Ok) { ErrorMessage = env.Error?.Message ?? "فشل تسجيل الشيك"; return; }
            _dialogs.Toast("تم تسجيل الشيك", ToastKind.Success);
            await GoBackAsync();
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }
}
