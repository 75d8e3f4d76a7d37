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
    /// <summary>
    /// Report source; the only thing this view reads data from.
    /// </summary>
    private readonly IReportsService _reports;

    public ObservableCollection<MembershipPlanRow> Plans { get; } = [];

    public ReportsPage(IReportsService reports)
    {
        _reports = reports;
        InitializeComponent();
        // Binding to the page itself exposes Plans to the XAML.
        BindingContext = this;
    }

    /// <summary>
    /// Runs on every parent change, including removal, so each attach or detach triggers a fresh
    /// load. Being async void, an exception from the load cannot be awaited by the caller.
    /// </summary>
    protected override async void OnParentSet()
    {
        base.OnParentSet();
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        var rows = await _reports.GetMembershipReportAsync();
        // Clearing before refilling means a second load replaces rather than appends rows; an
        // empty report leaves the list empty.
        Plans.Clear();
        foreach (var r in rows) Plans.Add(r);
    }

    /// <summary>
    /// Builds one five-column row per plan: the plan label takes the remaining width, and the four
    /// figures size to their content.
    /// </summary>
    private static DataTemplate CreatePlanRowTemplate()
    {
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto)
                }
            };

            var plan = new Label();
            plan.SetBinding(Label.TextProperty, static (MembershipPlanRow r) => r.PlanLabel);
            grid.Add(plan, 0);

            var invoices = new Label();
            invoices.SetBinding(Label.TextProperty, static (MembershipPlanRow r) => r.Invoices);
            grid.Add(invoices, 1);

            var renewals = new Label();
            renewals.SetBinding(Label.TextProperty, static (MembershipPlanRow r) => r.Renewals);
            grid.Add(renewals, 2);

            var revenue = new Label();
            revenue.SetBinding(Label.TextProperty, static (MembershipPlanRow r) => r.Revenue);
            grid.Add(revenue, 3);

            var collected = new Label();
            collected.SetBinding(Label.TextProperty, static (MembershipPlanRow r) => r.Collected);
            grid.Add(collected, 4);

            return grid;
        });
    }
}
