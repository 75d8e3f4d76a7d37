/*
 * Builds the dashboard's right-to-left layout in code: a pull-to-refresh scroll holding a header,
 * an error banner, four KPI tiles and three lists. Content binds by property name to the page's
 * binding context. Styles and colors are looked up by key in application resources.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Welnovik.App.Controls;
using Welnovik.App.ViewModels;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

public partial class DashboardPage : global::Microsoft.Maui.Controls.ContentView, global::Welnovik.App.Services.IWindowContent
{
    /// <summary>
    /// Both the pull gesture and the button run LoadCommand. IsRefreshing is one-way, so the
    /// spinner only follows IsBusy and never writes back.
    /// </summary>
    private void InitializeComponent()
    {
        AutomationId = "DashboardPage";
        FlowDirection = FlowDirection.RightToLeft;

        var refreshView = new RefreshView();
        refreshView.SetBinding(RefreshView.CommandProperty, nameof(DashboardViewModel.LoadCommand));
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, nameof(DashboardViewModel.IsBusy), BindingMode.OneWay);
        refreshView.SetValue(RefreshView.RefreshColorProperty, LookupResource("Brand400"));

        var scrollView = new ScrollView();
        var content = new VerticalStackLayout
        {
            Padding = new Thickness(20),
            Spacing = 18
        };

        // Header with title and refresh button
        var header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)),
            VerticalOptions = LayoutOptions.Start
        };

        var titles = new VerticalStackLayout { Spacing = 4 };
        Grid.SetColumn(titles, 0);
        titles.Children.Add(new Label
        {
            Text = "لوحة التحكم",
            Style = (Style)LookupResource("HeadingXl")
        });
        titles.Children.Add(new Label
        {
            Text = "نظرة عامة على أداء اليوم",
            Style = (Style)LookupResource("SecondaryLabel")
        });
        header.Children.Add(titles);

        var refreshButton = new Button
        {
            AutomationId = "DashboardRefreshButton",
            Text = "تحديث",
            Style = (Style)LookupResource("SecondaryButton"),
            HeightRequest = 38
        };
        Grid.SetColumn(refreshButton, 1);
        refreshButton.SetBinding(Button.CommandProperty, nameof(DashboardViewModel.LoadCommand));
        header.Children.Add(refreshButton);
        content.Children.Add(header);

        // Error banner
        var errorBorder = new Border();
        errorBorder.SetBinding(VisualElement.IsVisibleProperty,
            new Binding(nameof(DashboardViewModel.ErrorMessage),
                converter: (IValueConverter)LookupResource("StringToBoolConverter")));
        errorBorder.Style = (Style)LookupResource("ZwCard");
        errorBorder.SetValue(VisualElement.BackgroundColorProperty, LookupResource("DangerBg"));
        errorBorder.SetValue(Border.StrokeProperty, LookupResource("Danger"));
        errorBorder.Padding = new Thickness(14);

        var errorLabel = new Label();
        errorLabel.SetBinding(Label.TextProperty, nameof(DashboardViewModel.ErrorMessage));
        errorLabel.SetValue(Label.TextColorProperty, LookupResource("Danger"));
        errorLabel.FontSize = 13;
        errorBorder.Content = errorLabel;
        content.Children.Add(errorBorder);

        // KPI tiles
        var kpiGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)),
            ColumnSpacing = 12
        };
        kpiGrid.Children.Add(CreateKpiTile(0, "مبيعات اليوم",
            nameof(DashboardViewModel.SalesTodayFormatted), "cash", "SuccessBg", "Success",
            nameof(DashboardViewModel.SalesHasDelta), nameof(DashboardViewModel.SalesDeltaText),
            nameof(DashboardViewModel.SalesDeltaPositive), nameof(DashboardViewModel.SalesSparkData)));
        kpiGrid.Children.Add(CreateKpiTile(1, "عدد الفواتير",
            nameof(DashboardViewModel.InvoiceCountFormatted), "invoice", "InfoBg", "Info",
            nameof(DashboardViewModel.InvoiceHasDelta), nameof(DashboardViewModel.InvoiceDeltaText),
            nameof(DashboardViewModel.InvoiceDeltaPositive), nameof(DashboardViewModel.InvoiceSparkData)));
        kpiGrid.Children.Add(CreateKpiTile(2, "متوسط الفاتورة",
            nameof(DashboardViewModel.AvgInvoiceFormatted), "receipt", "WarningBg", "Warning",
            nameof(DashboardViewModel.AvgHasDelta), nameof(DashboardViewModel.AvgDeltaText),
            nameof(DashboardViewModel.AvgDeltaPositive), nameof(DashboardViewModel.AvgSparkData)));
        kpiGrid.Children.Add(CreateKpiTile(3, "ربح صافي اليوم",
            nameof(DashboardViewModel.ProfitTodayFormatted), "trending_up", "SuccessBg", "Success",
            nameof(DashboardViewModel.ProfitHasDelta), nameof(DashboardViewModel.ProfitDeltaText),
            nameof(DashboardViewModel.ProfitDeltaPositive), nameof(DashboardViewModel.ProfitSparkData)));
        content.Children.Add(kpiGrid);

        // Recent invoices
        var recentCard = new Border { Style = (Style)LookupResource("ZwCard") };
        var recentStack = new VerticalStackLayout { Spacing = 14 };

        var recentHeader = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto))
        };
        recentHeader.Children.Add(new Label
        {
            Text = "آخر الفواتير",
            Style = (Style)LookupResource("HeadingMd")
        });
        var recentCaption = new Label
        {
            Text = "آخر 6",
            Style = (Style)LookupResource("CaptionLabel")
        };
        Grid.SetColumn(recentCaption, 1);
        recentHeader.Children.Add(recentCaption);
        recentStack.Children.Add(recentHeader);

        var recentList = new CollectionView
        {
            AutomationId = "DashboardRecentInvoicesList",
            EmptyView = "لا توجد فواتير اليوم",
            ItemTemplate = new DataTemplate(CreateRecentInvoiceItem)
        };
        recentList.SetBinding(ItemsView.ItemsSourceProperty, nameof(DashboardViewModel.RecentInvoices));
        recentStack.Children.Add(recentList);
        recentCard.Content = recentStack;
        content.Children.Add(recentCard);

        // Low stock and top products
        var bottomGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)),
            ColumnSpacing = 16
        };

        var lowStockCard = new Border { Style = (Style)LookupResource("ZwCard") };
        Grid.SetColumn(lowStockCard, 0);
        var lowStockStack = new VerticalStackLayout { Spacing = 14 };
        var lowStockTitle = new Label
        {
            Text = "تنبيه مخزون منخفض",
            Style = (Style)LookupResource("HeadingMd")
        };
        lowStockTitle.SetValue(Label.TextColorProperty, LookupResource("Warning"));
        lowStockStack.Children.Add(lowStockTitle);

        var lowStockList = new CollectionView
        {
            AutomationId = "DashboardLowStockList",
            EmptyView = "كل الأصناف في المستوى المطلوب",
            ItemTemplate = new DataTemplate(CreateLowStockItem)
        };
        lowStockList.SetBinding(ItemsView.ItemsSourceProperty, nameof(DashboardViewModel.LowStock));
        lowStockStack.Children.Add(lowStockList);
        lowStockCard.Content = lowStockStack;
        bottomGrid.Children.Add(lowStockCard);

        var topProductsCard = new Border { Style = (Style)LookupResource("ZwCard") };
        Grid.SetColumn(topProductsCard, 1);
        var topProductsStack = new VerticalStackLayout { Spacing = 14 };
        topProductsStack.Children.Add(new Label
        {
            Text = "الأصناف الأكثر مبيعاً",
            Style = (Style)LookupResource("HeadingMd")
        });

        var topProductsList = new CollectionView
        {
            AutomationId = "DashboardTopProductsList",
            EmptyView = "لا توجد مبيعات",
            ItemTemplate = new DataTemplate(CreateTopProductItem)
        };
        topProductsList.SetBinding(ItemsView.ItemsSourceProperty, nameof(DashboardViewModel.TopProducts));
        topProductsStack.Children.Add(topProductsList);
        topProductsCard.Content = topProductsStack;
        bottomGrid.Children.Add(topProductsCard);
        content.Children.Add(bottomGrid);

        // Busy indicator
        var busyIndicator = new ActivityIndicator();
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(DashboardViewModel.IsBusy));
        busyIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(DashboardViewModel.IsBusy));
        busyIndicator.SetValue(ActivityIndicator.ColorProperty, LookupResource("Brand400"));
        busyIndicator.HeightRequest = 28;
        content.Children.Add(busyIndicator);

        scrollView.Content = content;
        refreshView.Content = scrollView;
        Content = refreshView;
    }

    /// <summary>
    /// Label, icon and accent colors are set once as fixed values. Value, delta and sparkline take
    /// property paths and stay bound to the binding context.
    /// </summary>
    private static KpiTile CreateKpiTile(int column, string label, string valuePath, string iconName,
        string accentBgKey, string accentColorKey, string hasDeltaPath, string deltaTextPath,
        string deltaPositivePath, string sparkDataPath)
    {
        var tile = new KpiTile();
        Grid.SetColumn(tile, column);
        tile.SetValue(KpiTile.TileLabelProperty, label);
        tile.SetBinding(KpiTile.TileValueProperty, valuePath);
        tile.SetValue(KpiTile.IconNameProperty, iconName);
        tile.SetValue(KpiTile.AccentBgProperty, LookupResource(accentBgKey));
        tile.SetValue(KpiTile.AccentColorProperty, LookupResource(accentColorKey));
        tile.SetBinding(KpiTile.HasDeltaProperty, hasDeltaPath);
        tile.SetBinding(KpiTile.DeltaTextProperty, deltaTextPath);
        tile.SetBinding(KpiTile.DeltaPositiveProperty, deltaPositivePath);
        tile.SetBinding(KpiTile.SparkDataProperty, sparkDataPath);
        return tile;
    }

    /// <summary>
    /// Reads only the application-level dictionary, so every key must be defined there, and
    /// Application.Current must exist before the page is built.
    /// </summary>
    private static object LookupResource(string key) => Application.Current!.Resources[key];
}
