/*
 * Loads the membership report into a bindable collection: once the view gets a parent, it fetches
 * rows from the injected reports service and replaces the list contents.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.Core.Interfaces;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

[XamlFilePath("Views\\ReportsPage.xaml")]
public partial class ReportsPage : ContentView, IWindowContent
{
    private readonly IReportsService _reports;

    public ObservableCollection<MembershipPlanRow> Plans { get; } = [];

    public ReportsPage(IReportsService reports)
    {
        _reports = reports;
        InitializeComponent();
        BindingContext = this;
    }

    /// <summary>
    /// Exceptions are caught here because nothing awaits this async void override, so a failed
    /// fetch leaves the list unchanged.
    /// </summary>
    protected override async void OnParentSet()
    {
        base.OnParentSet();
        try
        {
            await LoadAsync();
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex);
        }
    }

    private async Task LoadAsync()
    {
        var rows = await _reports.GetMembershipReportAsync();
        // Clearing first makes each reload replace the rows rather than append duplicates.
        Plans.Clear();
        foreach (var r in rows) Plans.Add(r);
    }
}
