/*
 * Backs a customer list screen. LoadAsync sends the search text (null when blank) and tier filter
 * to the repository, takes at most 200 results and refills Customers. Every change to that
 * collection recomputes the summary tile strings. OpenCustomer navigates to a detail page keyed by
 * the customer's server id.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using Welnovik.App.Services;
using Welnovik.App.Views;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;

namespace Welnovik.App.ViewModels;

public partial class CustomersViewModel : ObservableObject
{
    private readonly CustomerRepository _customers;

    public ObservableCollection<Customer> Customers { get; } = new();

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string searchText = "";
    [ObservableProperty] private string? filterTier;

    // بطاقات الإحصاء: نص منسَّق جاهز للعرض
    [ObservableProperty] private string totalText = "0";
    [ObservableProperty] private string vipText = "0";
    [ObservableProperty] private string vipSubText = "0٪";
    [ObservableProperty] private string debtsText = "0.00";
    [ObservableProperty] private string debtsSubText = "لـ 0 عملاء";
    [ObservableProperty] private string avgBalanceText = "0.00";

    public CustomersViewModel(CustomerRepository customers)
    {
        _customers = customers;
        // Tiles recompute after Clear and after each single Add, so they track the collection as
        // it fills.
        Customers.CollectionChanged += (_, _) => RecomputeTiles();
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // A load already running makes further calls return at once; the finally block clears the
        // flag even if the search throws.
        if (IsBusy) return;
        IsBusy = true;
        try
        {
            var list = await _customers.SearchAsync(string.IsNullOrWhiteSpace(SearchText) ? null : SearchText, FilterTier, 200);
            Customers.Clear();
            foreach (var c in list) Customers.Add(c);
        }
        finally { IsBusy = false; }
    }

    private void RecomputeTiles()
    {
        var total = Customers.Count;
        var vip = Customers.Count(c => c.Tier == "vip");
        var withDebt = Customers.Where(c => c.CurrentBalance > 0).ToList();
        TotalText = total.ToString();
        VipText = vip.ToString();
        // Math.Max stops division by zero on an empty list; 3 vip of 8 gives 37.5, which rounds to
        // 38.
        VipSubText = $"{(int)Math.Round(vip * 100.0 / Math.Max(1, total))}٪";
        DebtsText = withDebt.Sum(c => c.CurrentBalance).ToString("N2");
        DebtsSubText = $"لـ {withDebt.Count} عملاء";
        // The average covers every customer's balance, zero or negative ones included, while
        // DebtsText sums only positive balances.
        AvgBalanceText = (total == 0 ? 0m : Customers.Sum(c => c.CurrentBalance) / total).ToString("N2");
    }

    [RelayCommand]
    public void OpenCustomer(Customer customer)
    {
        // A null customer or one without a server id does nothing.
        if (customer?.ServerId is null) return;
        Nav.Open<CustomerDetailPage>(new Dictionary<string, object> { ["id"] = customer.ServerId }, $"customer-{customer.ServerId}", "screen");
    }
}
