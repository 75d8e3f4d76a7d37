/*
 * Backs an accounts screen with three tabs: account balances with per-type totals, a journal list
 * and a trial balance for a date range. Balances come from the API first and fall back to the
 * local repository when the server is unreachable or returns an error; the journal and trial
 * balance come only from the API. All three loaders share IsBusy as one guard, so while one runs
 * the others return at once.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using Welnovik.Api;
using Welnovik.Core.Models;
using Welnovik.Core.Serialization;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;

namespace Welnovik.App.ViewModels;

public partial class AccountsViewModel : ObservableObject
{
    private readonly AccountRepository _repo;
    private readonly IAccountsApi _api;
    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private TrialBalanceReport? trialBalance;

    public bool ShowChart => ActiveTab == "chart";
    public bool ShowJournal => ActiveTab == "journal";
    public bool ShowTrialBalance => ActiveTab == "trial_balance";

    public ObservableCollection<Account> Balances { get; } = new();
    public ObservableCollection<JournalEntryRow> Journal { get; } = new();
    /// <summary>
    /// Defaults to the first day of the current month, and TbTo to today, both taken once when the
    /// view model is created.
    /// </summary>
    [ObservableProperty] private System.DateTime tbFrom = new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, 1);
    [ObservableProperty] private System.DateTime tbTo = System.DateTime.Today;
    /// <summary>
    /// Changing ActiveTab also raises change notifications for the three Show flags, which compare
    /// against the same literal tab keys that SelectTabAsync receives.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowChart), nameof(ShowJournal), nameof(ShowTrialBalance))]
    private string activeTab = "chart";

    public AccountsViewModel(AccountRepository repo, IAccountsApi api)
    {
        _repo = repo;
        _api = api;
    }

    [RelayCommand]
    public async Task SelectTabAsync(string? tab)
    {
        if (string.IsNullOrEmpty(tab)) return;
        ActiveTab = tab;
        // Loads only when the list is empty or the report is null, so later visits reuse it; if
        // another load is running the call returns early and a later visit retries.
        if (tab == "journal" && Journal.Count == 0) await LoadJournalAsync();
        if (tab == "trial_balance" && TrialBalance == null) await LoadTrialBalanceAsync();
    }

    [RelayCommand]
    public async Task LoadJournalAsync()
    {
        if (IsBusy) return;
        IsBusy = true; ErrorMessage = null;
        try
        {
            var env = await _api.JournalAsync(null, null, null, 1, 100);
            if (!env.Ok)
            {
                ErrorMessage = env.Error?.Message ?? "تعذّر تحميل القيود";
                return;
            }
            // Cleared only after a successful response, so a failed call leaves the previous rows
            // visible.
            Journal.Clear();
            foreach (var item in env.Data ?? Enumerable.Empty<object>())
            {
                // Each item is serialized back to JSON and read as a JournalEntryRow with the
                // shared options; items that read as null are skipped.
                var row = JsonSerializer.Deserialize<JournalEntryRow>(JsonSerializer.Serialize(item), WelnovikJson.Options);
                if (row != null) Journal.Add(row);
            }
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public async Task LoadTrialBalanceAsync()
    {
        if (IsBusy) return;
        IsBusy = true; ErrorMessage = null;
        try
        {
            // Dates are sent as year-month-day with the invariant culture so the user's calendar
            // or digits do not change the query text.
            var env = await _api.TrialBalanceAsync(TbFrom.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), TbTo.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            if (!env.Ok)
            {
                ErrorMessage = env.Error?.Message ?? "تعذّر تحميل ميزان المراجعة";
                return;
            }
            TrialBalance = env.Data;
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        if (IsBusy) return;
        IsBusy = true; ErrorMessage = null;
        try
        {
            try
            {
                var env = await _api.BalancesAsync();
                if (env.Ok)
                {
                    Balances.Clear();
                    foreach (var item in env.Data ?? Enumerable.Empty<object>())
                    {
                        var json = JsonSerializer.SerializeToElement(item, WelnovikJson.Options);
                        // Missing fields fall back to defaults, and a missing type counts the row
                        // as an asset. Numbers may arrive as JSON strings; the shared options read
                        // both forms.
                        Balances.Add(new Account
                        {
                            ServerId = json.TryGetProperty("id", out var id) ? id.Deserialize<long>(WelnovikJson.Options) : 0,
                            Code = json.TryGetProperty("code", out var c) ? c.GetString() ?? "" : "",
                            NameAr = json.TryGetProperty("name_ar", out var n) ? n.GetString() ?? "" : "",
                            Type = json.TryGetProperty("type", out var t) ? t.GetString() ?? "asset" : "asset",
                            Balance = json.TryGetProperty("balance", out var b) ? b.Deserialize<decimal>(WelnovikJson.Options) : 0,
                            IsActive = true
                        });
                    }
                    // Totals are computed from Balances on every read and nothing else raises
                    // their change events, so they are raised by hand after each refill.
                    OnPropertyChanged(nameof(TotalAssets));
                    OnPropertyChanged(nameof(TotalLiabilities));
                    OnPropertyChanged(nameof(TotalEquity));
                    OnPropertyChanged(nameof(TotalRevenue));
                    OnPropertyChanged(nameof(TotalExpenses));
                    return;
                }
                // An error response keeps this message and still falls through to the local
                // balances below, so local data is shown alongside the error.
                ErrorMessage = env.Error?.Message ?? "تعذّر تحميل الأرصدة";
            }
            catch (Exception e) when (ApiErrorReader.IsUnreachable(e))
            {
                // محلي
            }
            var list = await _repo.BalancesAsync();
            Balances.Clear();
            foreach (var a in list) Balances.Add(a);
            OnPropertyChanged(nameof(TotalAssets));
            OnPropertyChanged(nameof(TotalLiabilities));
            OnPropertyChanged(nameof(TotalEquity));
            OnPropertyChanged(nameof(TotalRevenue));
            OnPropertyChanged(nameof(TotalExpenses));
        }
        catch (Exception e) { ErrorMessage = e.Message; }
        finally { IsBusy = false; }
    }

    /// <summary>
    /// Sums match the type string exactly, so a type outside the five keys counts in no total; for
    /// rows asset 100, asset 50 and liability 30, TotalAssets is 150 and TotalLiabilities is 30.
    /// </summary>
    public decimal TotalAssets => Balances.Where(a => a.Type == "asset").Sum(a => a.Balance);
    public decimal TotalLiabilities => Balances.Where(a => a.Type == "liability").Sum(a => a.Balance);
    public decimal TotalEquity => Balances.Where(a => a.Type == "equity").Sum(a => a.Balance);
    public decimal TotalRevenue => Balances.Where(a => a.Type == "revenue").Sum(a => a.Balance);
    public decimal TotalExpenses => Balances.Where(a => a.Type == "expense").Sum(a => a.Balance);
}
