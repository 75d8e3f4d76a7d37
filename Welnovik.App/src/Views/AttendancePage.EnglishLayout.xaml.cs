/*
 * Builds the attendance screen in code, binding scan, check-in, counts and today's list to
 * AttendanceViewModel.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class AttendancePage : ContentView, IWindowContent
{
    public AttendancePage(AttendanceViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    /// <summary>
    /// Kiosk mode hides the counts and list, leaving the header, scan row and result.
    /// </summary>
    private void InitializeComponent()
    {
        var kioskButton = new Button { Text = "Kiosk mode" };
        kioskButton.SetBinding(Button.CommandProperty, nameof(AttendanceViewModel.ToggleKioskCommand));
        var kioskTrigger = new DataTrigger(typeof(Button))
        {
            Binding = new Binding(nameof(AttendanceViewModel.IsKiosk)),
            Value = true
        };
        kioskTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = "Exit kiosk" });
        kioskButton.Triggers.Add(kioskTrigger);

        var dateLabel = new Label { FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
        dateLabel.SetBinding(Label.TextProperty, nameof(AttendanceViewModel.DateText));

        var offlineLabel = new Label { Text = "Offline", TextColor = Colors.OrangeRed, VerticalOptions = LayoutOptions.Center };
        offlineLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(AttendanceViewModel.IsOffline));

        var header = new HorizontalStackLayout { Spacing = 12, Children = { dateLabel, offlineLabel, kioskButton } };

        var totalLabel = new Label();
        totalLabel.SetBinding(Label.TextProperty, nameof(AttendanceViewModel.TodayTotalText));
        var maleLabel = new Label();
        maleLabel.SetBinding(Label.TextProperty, nameof(AttendanceViewModel.MaleText));
        var femaleLabel = new Label();
        femaleLabel.SetBinding(Label.TextProperty, nameof(AttendanceViewModel.FemaleText));
        var distinctLabel = new Label();
        distinctLabel.SetBinding(Label.TextProperty, nameof(AttendanceViewModel.DistinctText));

        var stats = new HorizontalStackLayout { Spacing = 24, Children = { totalLabel, maleLabel, femaleLabel, distinctLabel } };
        stats.SetBinding(VisualElement.IsVisibleProperty, nameof(AttendanceViewModel.IsNotKiosk));

        var scanEntry = new Entry { Placeholder = "Scan code", WidthRequest = 320 };
        scanEntry.SetBinding(Entry.TextProperty, nameof(AttendanceViewModel.ScanCode), BindingMode.TwoWay);
        scanEntry.SetBinding(Entry.ReturnCommandProperty, nameof(AttendanceViewModel.CheckInCommand));

        var busyIndicator = new ActivityIndicator();
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(AttendanceViewModel.IsBusy));

        var checkInButton = new Button { Text = "Check in" };
        checkInButton.SetBinding(Button.CommandProperty, nameof(AttendanceViewModel.CheckInCommand));

        var scanRow = new HorizontalStackLayout { Spacing = 12, Children = { scanEntry, checkInButton, busyIndicator } };

        var statusLabel = new Label { FontSize = 20, TextColor = Colors.IndianRed };
        statusLabel.SetBinding(Label.TextProperty, nameof(AttendanceViewModel.StatusMessage));
        var statusTrigger = new DataTrigger(typeof(Label))
        {
            Binding = new Binding(nameof(AttendanceViewModel.IsLastCheckInSuccess)),
            Value = true
        };
        statusTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Colors.SeaGreen });
        statusLabel.Triggers.Add(statusTrigger);

        var memberLabel = new Label();
        memberLabel.SetBinding(Label.TextProperty, nameof(AttendanceViewModel.LastMemberSub));
        var memberTrigger = new DataTrigger(typeof(Label))
        {
            Binding = new Binding(nameof(AttendanceViewModel.LastMemberSub)),
            Value = string.Empty
        };
        memberTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
        memberLabel.Triggers.Add(memberTrigger);

        var resultBorder = new Border
        {
            Padding = 12,
            Stroke = Colors.IndianRed,
            Content = new VerticalStackLayout { Spacing = 4, Children = { statusLabel, memberLabel } }
        };
        resultBorder.SetBinding(VisualElement.IsVisibleProperty, nameof(AttendanceViewModel.HasResult));
        var resultTrigger = new DataTrigger(typeof(Border))
        {
            Binding = new Binding(nameof(AttendanceViewModel.IsLastCheckInSuccess)),
            Value = true
        };
        resultTrigger.Setters.Add(new Setter { Property = Border.StrokeProperty, Value = Colors.SeaGreen });
        resultBorder.Triggers.Add(resultTrigger);

        var todayList = new CollectionView();
        todayList.SetBinding(ItemsView.ItemsSourceProperty, nameof(AttendanceViewModel.Today));

        var refreshView = new RefreshView { Content = todayList };
        refreshView.SetBinding(RefreshView.CommandProperty, nameof(AttendanceViewModel.LoadCommand));
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, nameof(AttendanceViewModel.IsBusy), BindingMode.OneWay);
        refreshView.SetBinding(VisualElement.IsVisibleProperty, nameof(AttendanceViewModel.IsNotKiosk));

        var root = new Grid
        {
            Padding = 16,
            RowSpacing = 12,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };
        root.Add(header, 0, 0);
        root.Add(stats, 0, 1);
        root.Add(scanRow, 0, 2);
        root.Add(resultBorder, 0, 3);
        root.Add(refreshView, 0, 4);

        Content = root;
    }
}
