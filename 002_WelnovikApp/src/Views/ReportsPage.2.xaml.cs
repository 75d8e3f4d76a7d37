using Microsoft.Maui.Controls;
using Welnovik.App.Extensions;
using Welnovik.App.ViewModels;
using Welnovik.App.Services;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

public partial class ReportsPage : ContentView, IWindowContent
{
    public ReportsPage(ReportsViewModel vm)
    {
        try
        {
            InitializeComponent();
            BindingContext = vm;
            vm.LoadCommand.TryExecute(null);
        }
        catch (Exception ex)
        {
            // Any failure while building the view or starting the first load replaces the whole
            // page with an error panel, so the constructor never throws.
            Content = AppError.Panel(ex, "ReportsPage", ThemeManager.GetBrush("Danger", "#EF4444"));
        }
    }

    private void InitializeComponent()
    {
        var refresh = new RefreshView();
        refresh.SetBinding(RefreshView.CommandProperty, nameof(ReportsViewModel.LoadCommand));
        refresh.SetBinding(RefreshView.IsRefreshingProperty, nameof(ReportsViewModel.IsBusy));

        var fromPicker = new DatePicker();
        fromPicker.SetBinding(DatePicker.DateProperty, nameof(ReportsViewModel.FromDate));
        var toPicker = new DatePicker();
        toPicker.SetBinding(DatePicker.DateProperty, nameof(ReportsViewModel.ToDate));
        var loadButton = new Button { Text = "Refresh" };
        loadButton.SetBinding(Button.CommandProperty, nameof(ReportsViewModel.LoadCommand));

        var filters = new HorizontalStackLayout
        {
            Spacing = 8,
            Children =
            {
                new Label { Text = "From", VerticalOptions = LayoutOptions.Center },
                fromPicker,
                new Label { Text = "To", VerticalOptions = LayoutOptions.Center },
                toPicker,
                loadButton
            }
        };

        // Profit and loss
        var pnlCard = new Border { Padding = 12 };
        var pnlHidden = new DataTrigger(typeof(Border))
        {
            Binding = new Binding(nameof(ReportsViewModel.Pnl)),
            Value = null
        };
        pnlHidden.Setters.Add(new Setter { Property = IsVisibleProperty, Value = false });
        pnlCard.Triggers.Add(pnlHidden);

        var pnlValues = new HorizontalStackLayout
        {
            Spacing = 24,
            Children =
            {
                Metric("Revenue", nameof(PnlReport.Revenue), "{0:N2}"),
                Metric("COGS", nameof(PnlReport.Cogs), "{0:N2}"),
                Metric("Gross profit", nameof(PnlReport.GrossProfit), "{0:N2}"),
                Metric("Expenses", nameof(PnlReport.TotalExpenses), "{0:N2}"),
                Metric("Net profit", nameof(PnlReport.NetProfit), "{0:N2}")
            }
        };
        pnlValues.SetBinding(BindingContextProperty, nameof(ReportsViewModel.Pnl));
        pnlCard.Content = new VerticalStackLayout
        {
            Spacing = 8,
            Children = { new Label { Text = "Profit & Loss", FontAttributes = FontAttributes.Bold }, pnlValues }
        };

        // Membership
        var membershipTotals = new HorizontalStackLayout
        {
            Spacing = 24,
            Children =
            {
                Metric("New members", nameof(MembershipReport.NewMembers), "{0}"),
                Metric("Renewals", nameof(MembershipReport.Renewals), "{0}"),
                Metric("Revenue", nameof(MembershipReport.Revenue), "{0:N2}"),
                Metric("Collected", nameof(MembershipReport.Collected), "{0:N2}"),
                Metric("Outstanding", nameof(MembershipReport.Outstanding), "{0:N2}")
            }
        };
        membershipTotals.SetBinding(BindingContextProperty, nameof(ReportsViewModel.Membership));

        var snapshot = new HorizontalStackLayout
        {
            Spacing = 24,
            Children =
            {
                Metric("Total", nameof(MembershipSnapshot.Total), "{0}"),
                Metric("Active", nameof(MembershipSnapshot.Active), "{0}"),
                Metric("Expired", nameof(MembershipSnapshot.Expired), "{0}"),
                Metric("Frozen", nameof(MembershipSnapshot.Frozen), "{0}"),
                Metric("Expiring in 7 days", nameof(MembershipSnapshot.Expiring7d), "{0}")
            }
        };
        snapshot.SetBinding(BindingContextProperty, "Membership.Snapshot");

        var byPlan = new CollectionView();
        byPlan.SetBinding(ItemsView.ItemsSourceProperty, "Membership.ByPlan");

        var attendance = new HorizontalStackLayout
        {
            Spacing = 24,
            Children =
            {
                Metric("Visits", nameof(MembershipAttendance.Visits), "{0}"),
                Metric("Visitors", nameof(MembershipAttendance.Visitors), "{0}")
            }
        };
        attendance.SetBinding(BindingContextProperty, "Membership.Attendance");

        var byGroup = new CollectionView();
        byGroup.SetBinding(ItemsView.ItemsSourceProperty, "Membership.ByGroup");

        var membershipSection = new VerticalStackLayout
        {
            Spacing = 8,
            Children =
            {
                new Label { Text = "Membership", FontAttributes = FontAttributes.Bold },
                membershipTotals,
                snapshot,
                new Label { Text = "By plan" },
                byPlan,
                new Label { Text = "Attendance" },
                attendance,
                new Label { Text = "By group" },
                byGroup
            }
        };
        membershipSection.SetBinding(IsVisibleProperty, nameof(ReportsViewModel.HasMembership));

        // Detailed reports
        var reports = new HorizontalStackLayout
        {
            Spacing = 8,
            Children =
            {
                ReportButton("Sales", "sales"),
                ReportButton("Expenses", "expenses"),
                ReportButton("Inventory", "inventory"),
                ReportButton("Members", "members")
            }
        };

        refresh.Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = 16,
                Spacing = 16,
                Children = { filters, pnlCard, membershipSection, reports }
            }
        };
        Content = refresh;
    }

    private static View Metric(string caption, string path, string format)
    {
        var value = new Label { FontSize = 20, FontAttributes = FontAttributes.Bold };
        // The path resolves against the container's rebound context (Pnl, Membership, Snapshot or
        // Attendance), not against the view model.
        value.SetBinding(Label.TextProperty, new Binding(path, stringFormat: format));
        return new VerticalStackLayout
        {
            Children = { new Label { Text = caption, FontSize = 12 }, value }
        };
    }

    private static Button ReportButton(string text, string key)
    {
        var button = new Button { Text = text, CommandParameter = key };
        // The command comes from the inherited view model; the key string is passed as its
        // parameter.
        button.SetBinding(Button.CommandProperty, nameof(ReportsViewModel.OpenReportCommand));
        return button;
    }
}
