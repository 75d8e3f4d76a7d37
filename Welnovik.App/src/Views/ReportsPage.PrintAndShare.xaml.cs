/*
 * Hosts the reports view and connects it to a ReportsViewModel taken from the application service
 * provider. Loading sets that view model as the binding context, subscribes to its print and share
 * requests, waits for its data and then attaches a window activation hook once. Unloading removes
 * those subscriptions and disposes the hook. Print requests are forwarded only for report keys in
 * a fixed set, while share requests are always forwarded.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Welnovik.App.Data;
using Welnovik.App.Navigation;
using Welnovik.App.Platform;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Core.Models;
using Welnovik.Data.Repositories;

namespace Welnovik.App.Views;

public partial class ReportsPage : ContentView, IWindowContent
{
    /// <summary>
    /// Membership is checked without regard to letter case, so a key that differs only in case
    /// still prints; any key not listed here is ignored without notice.
    /// </summary>
    private static readonly HashSet<string> PrintableReports = new(StringComparer.OrdinalIgnoreCase)
    {
        ReportsViewModel.ReportDailySales,
        ReportsViewModel.ReportSalesPayments,
        ReportsViewModel.ReportTopMedicines,
        ReportsViewModel.ReportDailyExpenses,
        ReportsViewModel.ReportInventoryValue,
        ReportsViewModel.ReportShortageList,
        ReportsViewModel.ReportExpiryRisk,
        ReportsViewModel.ReportSupplierDebts,
        ReportsViewModel.ReportCollections,
        ReportsViewModel.ReportVatReport,
        ReportsViewModel.ReportAuditLog
    };

    /// <summary>
    /// Assigned in OnLoaded; members that can run before that check it for null.
    /// </summary>
    private ReportsViewModel _viewModel = null!;
    private IWindowActivationHook? _windowHook;

    public ReportsPage()
    {
        InitializeComponent();
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    public UIElement RootElement => this;

    private async void OnLoaded(object? sender, EventArgs e)
    {
        try
        {
            _viewModel = MainServices.ServiceProvider.GetRequiredService<ReportsViewModel>();
            BindingContext = _viewModel;
            _viewModel.PrintRequested += OnPrintRequested;
            _viewModel.ShareRequested += OnShareRequested;

            await _viewModel.EnsureLoadedAsync();

            // OnUnloaded disposes the hook and resets this field to null, so each later load
            // attaches a new hook instead of stacking handlers.
            if (_windowHook is null)
            {
                _windowHook = PointerActivationServices.Attach(ContentGrid, ContentHost);
                _windowHook.Activated += OnWindowActivated;
            }

            SearchEntry?.Focus();
        }
        catch (Exception ex)
        {
            // Handler is async void, so failures are logged here and not rethrown; if no logger is
            // registered, nothing is recorded.
            MainServices.ServiceProvider.GetService<ILogger<ReportsPage>>()?.LogError(ex, "Failed to load ReportsPage");
        }
    }

    private void OnUnloaded(object? sender, EventArgs e)
    {
        try
        {
            if (_viewModel is not null)
            {
                _viewModel.PrintRequested -= OnPrintRequested;
                _viewModel.ShareRequested -= OnShareRequested;
            }

            if (_windowHook is not null)
            {
                _windowHook.Activated -= OnWindowActivated;
                _windowHook.Dispose();
                _windowHook = null;
            }
        }
        catch (Exception ex)
        {
            MainServices.ServiceProvider.GetService<ILogger<ReportsPage>>()?.LogError(ex, "Failed to unload ReportsPage");
        }
    }

    public void FocusPrimaryInput()
    {
        if (_viewModel?.HasData == true)
        {
            SearchEntry?.Focus();
        }
    }

    private void OnWindowActivated(object? sender, EventArgs e)
    {
        // Focus moves to the search box only while the view model reports that it has data.
        if (_viewModel?.HasData == true)
        {
            SearchEntry?.Focus();
        }
    }

    private async void OnPrintRequested(object? sender, (string ReportKey, string Html) e)
    {
        if (!PrintableReports.Contains(e.ReportKey))
        {
            return;
        }

        await PrintHelper.PrintAsync(e.Html, $"WELNOVIK {e.ReportKey}");
    }

    private async void OnShareRequested(object? sender, (string ReportKey, string Html) e)
    {
        // Unlike printing, sharing has no report-key check.
        await PrintHelper.SaveAndShareHtmlAsync(e.Html, $"WELNOVIK {e.ReportKey}");
    }
}
