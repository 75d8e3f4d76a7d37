/*
 * Builds the reports screen in code as a pull-to-refresh scroll page whose controls bind by
 * property name to a ReportsViewModel, which is expected as the inherited binding context. The
 * date pickers and the Refresh button both drive LoadCommand. The profit-and-loss and membership
 * blocks rebind their own BindingContext to sub-objects, so the shared Metric helper can use short
 * paths. Seven buttons pass a string key to OpenReportCommand, and each detailed part shows only
 * while its Show flag is true, all inside a section gated by HasExtraReport. Row layouts come from
 * DataTemplate factories that build a grid per item with typed bindings.
 */
using Microsoft.Maui.Controls;
using Welnovik.App.ViewModels;
using Welnovik.App.Services;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

public partial class ReportsPage : ContentView, IWindowContent
{
    /// <summary>
    /// Builds the whole view tree at construction time. The refresh spinner follows IsBusy one way,
    /// so the view model alone ends the refreshing state. The profit-and-loss card is hidden by a
    /// DataTrigger while Pnl is null, and its metrics read from Pnl rather than the view model.
    /// </summary>
    private void InitializeComponent()
    {
        var refresh = new RefreshView();
        refresh.SetBinding(RefreshView.CommandProperty, nameof(ReportsViewModel.LoadCommand));
        refresh.SetBinding(RefreshView.IsRefreshingProperty, nameof(ReportsViewModel.IsBusy), BindingMode.OneWay);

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

        var res = Application.Current!.Resources;
        var errorLabel = new Label { TextColor = (Color)res["Danger"] };
        errorLabel.SetBinding(Label.TextProperty, nameof(ReportsViewModel.ErrorMessage));
        errorLabel.SetBinding(IsVisibleProperty, new Binding(nameof(ReportsViewModel.ErrorMessage), converter: (IValueConverter)res["StringToBoolConverter"]));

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

        var byPlan = new CollectionView { ItemTemplate = CreatePlanRowTemplate() };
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

        var byGroup = new CollectionView { ItemTemplate = CreateMembershipGroupRowTemplate() };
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

        // Detailed reports: one button per key OpenReportAsync loads, titled as the section it opens.
        var reports = new HorizontalStackLayout
        {
            Spacing = 8,
            Children =
            {
                ReportButton("المبيعات اليومية", "daily"),
                ReportButton("الأكثر مبيعًا", "top"),
                ReportButton("ضريبة القيمة المضافة", "vat"),
                ReportButton("قيمة المخزون", "stock"),
                ReportButton("مديونيات العملاء", "debts"),
                ReportButton("نقاط الولاء", "loyalty"),
                ReportButton("عمولات المدربين", "commissions")
            }
        };

        // The open report: its title, a close button and the part of the active key.
        var reportTitle = new Label { FontSize = 16, FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
        reportTitle.SetBinding(Label.TextProperty, nameof(ReportsViewModel.ActiveReportTitle));
        var closeButton = new Button { Text = "إغلاق", AutomationId = "ReportsCloseReportButton" };
        closeButton.SetBinding(Button.CommandProperty, nameof(ReportsViewModel.CloseReportCommand));
        var reportHeader = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) } };
        reportHeader.Add(reportTitle, 0);
        reportHeader.Add(closeButton, 1);

        var vatValues = new HorizontalStackLayout
        {
            Spacing = 24,
            Children =
            {
                Metric("صافي المبيعات", nameof(VatReport.SalesNet), "{0:N2}"),
                Metric("ضريبة المخرجات", nameof(VatReport.OutputVat), "{0:N2}"),
                Metric("صافي المشتريات", nameof(VatReport.PurchasesNet), "{0:N2}"),
                Metric("ضريبة المدخلات", nameof(VatReport.InputVat), "{0:N2}"),
                Metric("الضريبة المستحقة", nameof(VatReport.NetVat), "{0:N2}")
            }
        };
        vatValues.SetBinding(BindingContextProperty, nameof(ReportsViewModel.Vat));

        var stockTotal = Metric("إجمالي قيمة المخزون", nameof(InventoryValueReport.TotalValue), "{0:N2}");
        stockTotal.SetBinding(BindingContextProperty, nameof(ReportsViewModel.StockValue));

        var reportSection = new VerticalStackLayout
        {
            Spacing = 8,
            Children =
            {
                reportHeader,
                ReportPart(nameof(ReportsViewModel.ShowDaily), ReportList(nameof(ReportsViewModel.DailySales), CreateDailySalesRowTemplate())),
                ReportPart(nameof(ReportsViewModel.ShowTop), ReportList(nameof(ReportsViewModel.TopProducts), CreateTopProductRowTemplate())),
                // wrapped: vatValues' own context is Vat, the flag lives on the view model
                ReportPart(nameof(ReportsViewModel.ShowVat), new ContentView { Content = vatValues }),
                ReportPart(nameof(ReportsViewModel.ShowStock), new VerticalStackLayout
                {
                    Spacing = 8,
                    Children = { stockTotal, ReportList(nameof(ReportsViewModel.StockByBranch), CreateStockRowTemplate()) }
                }),
                ReportPart(nameof(ReportsViewModel.ShowDebts), ReportList(nameof(ReportsViewModel.Debts), CustomerDebtRowTemplate)),
                ReportPart(nameof(ReportsViewModel.ShowLoyalty), ReportList(nameof(ReportsViewModel.Loyalty), LoyaltyRowTemplate)),
                ReportPart(nameof(ReportsViewModel.ShowCommissions), ReportList(nameof(ReportsViewModel.Commissions), CreateCommissionRowTemplate()))
            }
        };
        reportSection.SetBinding(IsVisibleProperty, nameof(ReportsViewModel.HasExtraReport));

        refresh.Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = 16,
                Spacing = 16,
                Children = { filters, errorLabel, pnlCard, membershipSection, reports, reportSection }
            }
        };
        Content = refresh;
    }

    /// <summary>
    /// Returns a small caption-over-value stack. The path resolves against whatever BindingContext
    /// the returned view ends up with, which is why callers rebind that context to a report object.
    /// </summary>
    private static View Metric(string caption, string path, string format)
    {
        var value = new Label { FontSize = 20, FontAttributes = FontAttributes.Bold };
        // The format applies to the bound value, so with "{0:N2}" under an en-US culture a Revenue
        // of 1234.5 shows as "1,234.50".
        value.SetBinding(Label.TextProperty, new Binding(path, stringFormat: format));
        return new VerticalStackLayout
        {
            Children = { new Label { Text = caption, FontSize = 12 }, value }
        };
    }

    /// <summary>
    /// Binds the part's IsVisible to the flag and returns the same instance. The flag is resolved
    /// against the part's own context, so the part must still inherit the view model and must not
    /// carry a rebound BindingContext.
    /// </summary>
    private static View ReportPart(string flag, View part)
    {
        part.SetBinding(IsVisibleProperty, flag);
        return part;
    }

    private static CollectionView ReportList(string path, DataTemplate template)
    {
        // Builds the AutomationId from the path, so "DailySales" gives "ReportDailySalesList". The
        // EmptyView text appears when the bound collection has no items.
        var list = new CollectionView { ItemTemplate = template, EmptyView = "لا توجد بيانات", AutomationId = "Report" + path + "List" };
        list.SetBinding(ItemsView.ItemsSourceProperty, path);
        return list;
    }

    private static Button ReportButton(string text, string key)
    {
        // The key travels as CommandParameter, so OpenReportCommand receives a string such as
        // "vat" and decides which part to reveal.
        var button = new Button { Text = text, CommandParameter = key };
        button.SetBinding(Button.CommandProperty, nameof(ReportsViewModel.OpenReportCommand));
        return button;
    }

    // Row templates moved from the foreign pieces ReportsPage.MembershipPlans, .DailySalesHistory
    // and .PrintAndShare (customer debts); those files stay out of the build.

    private static DataTemplate CreatePlanRowTemplate()
    {
        // The factory lambda runs once per realised item, so each plan row gets its own
        // five-column grid. The plan label takes the remaining width and the numeric columns size
        // to their content.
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
            // Typed lambda bindings read MembershipPlanRow members directly. The numeric fields
            // are shown with no string format.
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

    /// <summary>Daily sales row: date, invoice count, grand total, tax.</summary>
    private static DataTemplate CreateDailySalesRowTemplate() => new(() =>
    {
        var grid = new Grid
        {
            ColumnSpacing = 12,
            Padding = new Thickness(8, 4),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
            },
        };

        var dateLabel = new Label();
        // The date appears as day, abbreviated month and year, for example "05 Mar 2024", with the
        // month name following the current culture.
        dateLabel.SetBinding(Label.TextProperty, static (DailySalesRow r) => r.SaleDate, stringFormat: "{0:dd MMM yyyy}");
        grid.Add(dateLabel, 0);

        var invoiceLabel = new Label { HorizontalTextAlignment = TextAlignment.End };
        invoiceLabel.SetBinding(Label.TextProperty, static (DailySalesRow r) => r.InvoiceCount, stringFormat: "{0:N0}");
        grid.Add(invoiceLabel, 1);

        var totalLabel = new Label { HorizontalTextAlignment = TextAlignment.End };
        // N0 rounds to whole units with group separators, so a grand total of 1234.56 shows as
        // "1,235".
        totalLabel.SetBinding(Label.TextProperty, static (DailySalesRow r) => r.GrandTotal, stringFormat: "{0:N0}");
        grid.Add(totalLabel, 2);

        var taxLabel = new Label { HorizontalTextAlignment = TextAlignment.End };
        taxLabel.SetBinding(Label.TextProperty, static (DailySalesRow r) => r.TaxTotal, stringFormat: "{0:N0}");
        grid.Add(taxLabel, 3);

        return grid;
    });

    /// <summary>
    /// Unlike the other templates, this is a single shared static instance rather than a factory
    /// call. Its lambda still creates separate labels for every row, and it is exposed internally
    /// so other views can reuse it.
    /// </summary>
    internal static readonly DataTemplate CustomerDebtRowTemplate = new(() =>
    {
        var nameLabel = new Label();
        nameLabel.SetBinding(Label.TextProperty, static (CustomerDebtRow row) => row.Name);

        var phoneLabel = new Label();
        phoneLabel.SetBinding(Label.TextProperty, static (CustomerDebtRow row) => row.Phone);

        var lastInvoiceLabel = new Label();
        lastInvoiceLabel.SetBinding(Label.TextProperty, static (CustomerDebtRow row) => row.LastInvoiceText);

        var balanceLabel = new Label();
        balanceLabel.SetBinding(Label.TextProperty, static (CustomerDebtRow row) => row.CurrentBalance);

        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        // Each label is placed in its own column, with the name column taking the remaining width.
        grid.Add(nameLabel, 0);
        grid.Add(phoneLabel, 1);
        grid.Add(lastInvoiceLabel, 2);
        grid.Add(balanceLabel, 3);
        return grid;
    });
    /// <summary>Top-products row: name, SKU, units sold, sales value.</summary>
    private static DataTemplate CreateTopProductRowTemplate() => new(() =>
    {
        var grid = new Grid
        {
            ColumnSpacing = 12,
            Padding = new Thickness(8, 4),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
            },
        };

        var nameLabel = new Label();
        nameLabel.SetBinding(Label.TextProperty, static (TopProductRow r) => r.NameAr);
        grid.Add(nameLabel, 0);

        var skuLabel = new Label();
        skuLabel.SetBinding(Label.TextProperty, static (TopProductRow r) => r.Sku);
        grid.Add(skuLabel, 1);

        var qtyLabel = new Label { HorizontalTextAlignment = TextAlignment.End };
        // The multiplication sign is prefixed to the quantity, so 12 units show as "× 12".
        qtyLabel.SetBinding(Label.TextProperty, static (TopProductRow r) => r.Quantity, stringFormat: "× {0:N0}");
        grid.Add(qtyLabel, 2);

        var totalLabel = new Label { HorizontalTextAlignment = TextAlignment.End };
        totalLabel.SetBinding(Label.TextProperty, static (TopProductRow r) => r.Total, stringFormat: "{0:N2}");
        grid.Add(totalLabel, 3);

        return grid;
    });

    /// <summary>Stock value row per branch: branch name, units on hand, value at cost.</summary>
    private static DataTemplate CreateStockRowTemplate() => new(() =>
    {
        // Three columns hold the branch name, units on hand and cost value. Units are whole
        // numbers and value is shown to two decimals, for example 58 units worth 1,420.00.
        var grid = new Grid
        {
            ColumnSpacing = 12,
            Padding = new Thickness(8, 4),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
            },
        };

        var branchLabel = new Label();
        branchLabel.SetBinding(Label.TextProperty, static (InventoryBranchRow r) => r.BranchName);
        grid.Add(branchLabel, 0);

        var unitsLabel = new Label { HorizontalTextAlignment = TextAlignment.End };
        unitsLabel.SetBinding(Label.TextProperty, static (InventoryBranchRow r) => r.TotalUnits, stringFormat: "{0:N0}");
        grid.Add(unitsLabel, 1);

        var valueLabel = new Label { HorizontalTextAlignment = TextAlignment.End };
        valueLabel.SetBinding(Label.TextProperty, static (InventoryBranchRow r) => r.CostValue, stringFormat: "{0:N2}");
        grid.Add(valueLabel, 2);

        return grid;
    });
}
