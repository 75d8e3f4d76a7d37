/*
 * Builds the attendance screen's right-to-left layout in code: a header, four KPI tiles, a scan
 * card and today's list. Each control binds to binding-context properties by name, and takes its
 * styles and colors from application resources.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Controls.Shapes;
using Welnovik.App.Controls;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class AttendancePage : ContentView, Services.IWindowContent
{
    private Entry ScanEntry;

    [MemberNotNull(nameof(ScanEntry))]
    private void InitializeComponent()
    {
        AutomationId = "AttendancePage";
        FlowDirection = FlowDirection.RightToLeft;

        var rootGrid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)),
            Padding = new Thickness(20),
            RowSpacing = 14
        };

        // Header
        var headerGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto))
        };
        Grid.SetRow(headerGrid, 0);

        var titleStack = new VerticalStackLayout { Spacing = 4 };
        Grid.SetColumn(titleStack, 0);
        titleStack.Children.Add(new Label
        {
            Text = "الحضور",
            Style = (Style)FindResource("HeadingXl")
        });
        titleStack.Children.Add(new Label
        {
            Text = "سجّل دخول الأعضاء بالباركود أو رقم الكود",
            Style = (Style)FindResource("SecondaryLabel")
        });
        headerGrid.Children.Add(titleStack);

        var headerActions = new VerticalStackLayout
        {
            Spacing = 6,
            HorizontalOptions = LayoutOptions.End
        };
        Grid.SetColumn(headerActions, 1);

        var kioskButton = new Button
        {
            AutomationId = "AttendanceKioskButton",
            Text = "وضع الكشك",
            Style = (Style)FindResource("SecondaryButton"),
            HeightRequest = 34
        };
        kioskButton.SetBinding(Button.CommandProperty, "ToggleKioskCommand");
        var kioskTrigger = new DataTrigger(typeof(Button))
        {
            Binding = new Binding("IsKiosk"),
            Value = "True"
        };
        kioskTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = "خروج من وضع الكشك" });
        kioskButton.Triggers.Add(kioskTrigger);
        headerActions.Children.Add(kioskButton);

        var dateLabel = new Label
        {
            FontFamily = "JetBrainsMono",
            FontSize = 12,
            HorizontalOptions = LayoutOptions.End
        };
        dateLabel.SetBinding(Label.TextProperty, "DateText");
        dateLabel.SetValue(Label.TextColorProperty, FindResource("TextSecondary"));
        headerActions.Children.Add(dateLabel);

        var offlineLabel = new Label
        {
            Text = "بدون اتصال",
            FontSize = 11,
            HorizontalOptions = LayoutOptions.End
        };
        offlineLabel.SetValue(Label.TextColorProperty, FindResource("Warning"));
        offlineLabel.SetBinding(VisualElement.IsVisibleProperty, "IsOffline");
        headerActions.Children.Add(offlineLabel);

        headerGrid.Children.Add(headerActions);
        rootGrid.Children.Add(headerGrid);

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
        Grid.SetRow(kpiGrid, 1);
        kpiGrid.SetBinding(VisualElement.IsVisibleProperty, "IsNotKiosk");
        kpiGrid.Children.Add(CreateKpiTile(0, "حضور اليوم", "TodayTotalText", "سجل دخول", "login", "SuccessBg", "Success"));
        kpiGrid.Children.Add(CreateKpiTile(1, "ذكور", "MaleText", "من حضور اليوم", "user", "InfoBg", "Info"));
        kpiGrid.Children.Add(CreateKpiTile(2, "إناث", "FemaleText", "من حضور اليوم", "user", "WarningBg", "Warning"));
        kpiGrid.Children.Add(CreateKpiTile(3, "أعضاء مختلفون", "DistinctText", "بدون تكرار الزيارات", "users", "SuccessBg", "Success"));
        rootGrid.Children.Add(kpiGrid);

        // Scan card
        var scanCard = new Border { Style = (Style)FindResource("ZwCard") };
        Grid.SetRow(scanCard, 2);

        var scanStack = new VerticalStackLayout { Spacing = 12 };

        var scanHint = new Label
        {
            Text = "امسح باركود العضو أو اكتب الكود / الهاتف ثم Enter",
            FontSize = 13
        };
        scanHint.SetValue(Label.TextColorProperty, FindResource("TextSecondary"));
        scanStack.Children.Add(scanHint);

        var scanGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)),
            ColumnSpacing = 10
        };

        ScanEntry = new Entry
        {
            AutomationId = "AttendanceScanCodeEntry",
            StyleId = "ScanEntry",
            Style = (Style)FindResource("ZwEntry"),
            FontFamily = "JetBrainsMono",
            FontSize = 16,
            Placeholder = "GM-0001"
        };
        Grid.SetColumn(ScanEntry, 0);
        ScanEntry.SetBinding(Entry.TextProperty, new Binding("ScanCode", BindingMode.TwoWay));
        ScanEntry.SetBinding(Entry.ReturnCommandProperty, "CheckInCommand");
        scanGrid.Children.Add(ScanEntry);

        var checkInButton = new Button
        {
            AutomationId = "AttendanceCheckInButton",
            Text = "تسجيل دخول",
            Style = (Style)FindResource("PrimaryButton")
        };
        Grid.SetColumn(checkInButton, 1);
        checkInButton.SetBinding(VisualElement.IsEnabledProperty,
            new Binding("IsBusy", converter: (IValueConverter)FindResource("InverseBoolConverter")));
        checkInButton.SetBinding(Button.CommandProperty, "CheckInCommand");
        scanGrid.Children.Add(checkInButton);

        scanStack.Children.Add(scanGrid);

        var resultPanel = new Border
        {
            AutomationId = "AttendanceResultPanel",
            Padding = new Thickness(14),
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10) },
            Stroke = Brush.Transparent
        };
        resultPanel.SetValue(VisualElement.BackgroundColorProperty, FindResource("SuccessBg"));
        resultPanel.SetBinding(VisualElement.IsVisibleProperty, "HasResult");
        var resultFailedTrigger = new DataTrigger(typeof(Border))
        {
            Binding = new Binding("IsLastCheckInSuccess"),
            Value = "False"
        };
        resultFailedTrigger.Setters.Add(new Setter
        {
            Property = VisualElement.BackgroundColorProperty,
            Value = FindResource("DangerBg")
        });
        resultPanel.Triggers.Add(resultFailedTrigger);

        var resultStack = new VerticalStackLayout { Spacing = 3 };

        var statusLabel = new Label
        {
            AutomationId = "AttendanceStatusMessage",
            FontSize = 14,
            FontAttributes = FontAttributes.Bold
        };
        statusLabel.SetBinding(Label.TextProperty, "StatusMessage");
        statusLabel.SetValue(Label.TextColorProperty, FindResource("Success"));
        var statusFailedTrigger = new DataTrigger(typeof(Label))
        {
            Binding = new Binding("IsLastCheckInSuccess"),
            Value = "False"
        };
        statusFailedTrigger.Setters.Add(new Setter
        {
            Property = Label.TextColorProperty,
            Value = FindResource("Danger")
        });
        statusLabel.Triggers.Add(statusFailedTrigger);
        resultStack.Children.Add(statusLabel);

        var memberSubLabel = new Label { FontSize = 12 };
        memberSubLabel.SetBinding(Label.TextProperty, "LastMemberSub");
        memberSubLabel.SetValue(Label.TextColorProperty, FindResource("TextSecondary"));
        memberSubLabel.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("LastMemberSub", converter: (IValueConverter)FindResource("StringToBoolConverter")));
        resultStack.Children.Add(memberSubLabel);

        resultPanel.Content = resultStack;
        scanStack.Children.Add(resultPanel);

        scanCard.Content = scanStack;
        rootGrid.Children.Add(scanCard);

        // Today's list
        var listCard = new Border
        {
            Style = (Style)FindResource("ZwCard"),
            VerticalOptions = LayoutOptions.Fill
        };
        Grid.SetRow(listCard, 3);
        listCard.SetBinding(VisualElement.IsVisibleProperty, "IsNotKiosk");

        var listGrid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)),
            VerticalOptions = LayoutOptions.Fill
        };

        var listHeader = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)),
            Margin = new Thickness(0, 0, 0, 10)
        };
        Grid.SetRow(listHeader, 0);

        var listTitle = new Label
        {
            Text = "سجل الحضور",
            Style = (Style)FindResource("HeadingMd")
        };
        Grid.SetColumn(listTitle, 0);
        listHeader.Children.Add(listTitle);

        var refreshButton = new Button
        {
            AutomationId = "AttendanceRefreshButton",
            Text = "تحديث",
            Style = (Style)FindResource("GhostButton"),
            HeightRequest = 32
        };
        Grid.SetColumn(refreshButton, 1);
        refreshButton.SetBinding(Button.CommandProperty, "LoadCommand");
        listHeader.Children.Add(refreshButton);

        listGrid.Children.Add(listHeader);

        var todayList = new CollectionView { AutomationId = "AttendanceTodayList" };
        Grid.SetRow(todayList, 1);
        todayList.SetBinding(ItemsView.ItemsSourceProperty, "Today");
        todayList.EmptyView = new Label
        {
            Text = "لا يوجد حضور مسجل اليوم",
            Style = (Style)FindResource("SecondaryLabel"),
            Padding = new Thickness(20),
            HorizontalTextAlignment = TextAlignment.Center
        };
        todayList.ItemTemplate = CreateAttendanceRowTemplate();
        listGrid.Children.Add(todayList);

        listCard.Content = listGrid;
        rootGrid.Children.Add(listCard);

        Content = rootGrid;
    }

    private static KpiTile CreateKpiTile(int column, string label, string valuePath, string subText,
        string iconName, string accentBgKey, string accentColorKey)
    {
        var tile = new KpiTile();
        Grid.SetColumn(tile, column);
        tile.SetValue(KpiTile.TileLabelProperty, label);
        // Only the number is bound. The label, subtext, icon and colors stay fixed per tile.
        tile.SetBinding(KpiTile.TileValueProperty, valuePath);
        tile.SetValue(KpiTile.SubTextProperty, subText);
        tile.SetValue(KpiTile.IconNameProperty, iconName);
        tile.SetValue(KpiTile.AccentBgProperty, FindResource(accentBgKey));
        tile.SetValue(KpiTile.AccentColorProperty, FindResource(accentColorKey));
        return tile;
    }

    /// <summary>
    /// Requires a running Application. Values are read once and stored, so later changes to a
    /// resource don't update controls that already exist.
    /// </summary>
    private static object FindResource(string key) => Application.Current!.Resources[key];
}
