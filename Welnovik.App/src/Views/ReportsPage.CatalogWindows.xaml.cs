using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using Welnovik.App.ViewModels;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

/// <summary>
/// Operational reports screen. Reports from the catalog open as tabbed
/// windows; each window shows daily sales, top products, VAT, stock value,
/// customer debts, loyalty or trainer commissions.
/// </summary>
public partial class ReportsPage : ContentView, Services.IWindowContent
{
    public ReportsPage()
    {
        InitializeComponent();
        // The page creates its own view model; Vm casts BindingContext and would throw if another
        // type were bound.
        BindingContext = new ReportsViewModel();
    }

    private ReportsViewModel Vm => (ReportsViewModel)BindingContext;

    // ------------------------------------------------------------------
    // Event handlers (wire-up only — logic lives in ReportsViewModel).
    // ------------------------------------------------------------------
    private void OnReportSelected(object? sender, SelectionChangedEventArgs e)
    {
        // Selections that are not catalog items, including a cleared selection, open nothing.
        if (e.CurrentSelection.FirstOrDefault() is ReportCatalogItem item)
            Vm.OpenReport(item); // open a window for this report
    }

    private void OnTaskbarTabSelected(object? sender, SelectionChangedEventArgs e)
    {
        var selected = e.CurrentSelection.FirstOrDefault();
        // The window is looked up by reference, so a selected item that is not one of Vm.Windows
        // sets the selection to null.
        Vm.SelectedWindow = Vm.Windows.FirstOrDefault(w => ReferenceEquals(w, selected));
    }

    private async void OnRefresh(object? sender, EventArgs e)
    {
        // Refresh runs before GenerateAsync so the report is regenerated from the refreshed state.
        Vm.Refresh();
        await Vm.GenerateAsync();
    }

    // --- Stock window actions ---
    private void OnStockSourceChanged(object? sender, SelectionChangedEventArgs e)
        => Vm.OnStockSourceChanged();

    private async void OnCheckInStock(object? sender, EventArgs e) => await Vm.CheckInStockAsync();

    private async void OnAdjustStock(object? sender, EventArgs e) => await Vm.ManualAdjustStockAsync();

    private async void OnTransferStock(object? sender, EventArgs e) => await Vm.TransferStockAsync();

    private async void OnPrintReport(object? sender, EventArgs e)
        => await Vm.Ribbon.PrintAsync(this);

    private async void OnExportReportPdf(object? sender, EventArgs e)
        => await Vm.Ribbon.ExportReportPdfAsync();

    private async void OnExportInventoryPdf(object? sender, EventArgs e)
    {
        // The inventory PDF is generated first so the export that follows picks up that document
        // rather than the current report.
        Vm.GenerateInventoryPdf();
        await Vm.Ribbon.ExportReportPdfAsync();
    }

    // ------------------------------------------------------------------
    // IWindowContent — the Ribbon/Taskbar/Search drive this shell through
    // the generic tab model, same as every other window.
    // ------------------------------------------------------------------
    public string WindowTitle => Vm.ActiveReportTitle;

    public string RibbonMode => "Reports";

    public string? ActiveSection => Vm.ActiveReportKey;

    public string? StatusMessage => Vm.Status;

    public IEnumerable<string> TabHeaders => Vm.Windows.Select(w => w.Title);

    public int SelectedTabIndex
    {
        // With no selected window IndexOf returns -1, which callers read as no active tab.
        get => Vm.Windows.IndexOf(Vm.SelectedWindow!);
        // An index outside the window list (such as -1 for no selection) clears the selection
        // rather than throwing.
        set => Vm.SelectedWindow = (value >= 0 && value < Vm.Windows.Count) ? Vm.Windows[value] : null;
    }

    // Reports have no inline editor or inline modal, and PDF export goes
    // through the Ribbon's ExportReportPdfAsync.
    public bool NeedsInlineFrame => false;
    public bool NeedsInlineModal => false;
    /// <summary>
    /// False because PDF export is handled by the Ribbon through ExportReportPdfAsync, not by this
    /// window.
    /// </summary>
    public bool SupportsPdfExport => false;
}
