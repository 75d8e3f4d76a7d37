#nullable disable
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Welnovik.App.Controls;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views {

    public partial class MembersPage : global::Microsoft.Maui.Controls.ContentView, global::Welnovik.App.Services.IWindowContent {

        private void InitializeComponent() {
            var resources = Application.Current.Resources;

            AutomationId = "MembersPage";
            FlowDirection = FlowDirection.RightToLeft;

            var refreshView = new RefreshView();
            refreshView.SetBinding(RefreshView.CommandProperty, new Binding(nameof(MembersViewModel.LoadCommand)));
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding(nameof(MembersViewModel.IsBusy), BindingMode.OneWay));

            var layout = new Grid {
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Auto)),
                Padding = new Thickness(20),
                RowSpacing = 14,
            };

            // Header: title and "new member" button
            var header = new Grid {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)),
            };
            Grid.SetRow(header, 0);

            var titleStack = new VerticalStackLayout { Spacing = 4 };
            Grid.SetColumn(titleStack, 0);

            var titleLabel = new Label { Text = "المشتركين" };
            titleLabel.SetValue(VisualElement.StyleProperty, resources["HeadingXl"]);
            titleStack.Children.Add(titleLabel);

            var subtitleLabel = new Label { Text = "إدارة الأعضاء والاشتراكات" };
            subtitleLabel.SetValue(VisualElement.StyleProperty, resources["SecondaryLabel"]);
            titleStack.Children.Add(subtitleLabel);

            header.Children.Add(titleStack);

            var newMemberButton = new Button {
                AutomationId = "NewMemberButton",
                Text = "+ مشترك جديد",
            };
            Grid.SetColumn(newMemberButton, 1);
            newMemberButton.SetValue(VisualElement.StyleProperty, resources["PrimaryButton"]);
            newMemberButton.HeightRequest = 40;
            newMemberButton.VerticalOptions = LayoutOptions.Start;
            newMemberButton.SetBinding(Button.CommandProperty, new Binding(nameof(MembersViewModel.NewMemberCommand)));
            header.Children.Add(newMemberButton);

            layout.Children.Add(header);

            // KPI tiles
            var kpiGrid = new Grid {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)),
                ColumnSpacing = 12,
            };
            Grid.SetRow(kpiGrid, 1);

            var totalTile = new KpiTile();
            Grid.SetColumn(totalTile, 0);
            totalTile.SetValue(KpiTile.TileLabelProperty, "المشتركين");
            totalTile.SetBinding(KpiTile.TileValueProperty, new Binding(nameof(MembersViewModel.TotalMembersText)));
            totalTile.SetValue(KpiTile.SubTextProperty, "صالة جيم");
            totalTile.SetValue(KpiTile.IconNameProperty, "users");
            totalTile.SetValue(KpiTile.AccentBgProperty, resources["InfoBg"]);
            totalTile.SetValue(KpiTile.AccentColorProperty, resources["Info"]);
            kpiGrid.Children.Add(totalTile);

            var activeTile = new KpiTile();
            Grid.SetColumn(activeTile, 1);
            activeTile.SetValue(KpiTile.TileLabelProperty, "نشط");
            activeTile.SetBinding(KpiTile.TileValueProperty, new Binding(nameof(MembersViewModel.ActiveMembersText)));
            activeTile.SetBinding(KpiTile.SubTextProperty, new Binding(nameof(MembersViewModel.ActivePctText)));
            activeTile.SetValue(KpiTile.IconNameProperty, "check");
            activeTile.SetValue(KpiTile.AccentBgProperty, resources["SuccessBg"]);
            activeTile.SetValue(KpiTile.AccentColorProperty, resources["Success"]);
            kpiGrid.Children.Add(activeTile);

            var expiringTile = new KpiTile();
            Grid.SetColumn(expiringTile, 2);
            expiringTile.SetValue(KpiTile.TileLabelProperty, "قارب الانتهاء");
            expiringTile.SetBinding(KpiTile.TileValueProperty, new Binding(nameof(MembersViewModel.ExpiringSoonText)));
            expiringTile.SetValue(KpiTile.SubTextProperty, "خلال ٧ أيام");
            expiringTile.SetValue(KpiTile.IconNameProperty, "warning");
            expiringTile.SetValue(KpiTile.AccentBgProperty, resources["WarningBg"]);
            expiringTile.SetValue(KpiTile.AccentColorProperty, resources["Warning"]);
            kpiGrid.Children.Add(expiringTile);

            var expiredTile = new KpiTile();
            Grid.SetColumn(expiredTile, 3);
            expiredTile.SetValue(KpiTile.TileLabelProperty, "منتهي");
            expiredTile.SetBinding(KpiTile.TileValueProperty, new Binding(nameof(MembersViewModel.ExpiredMembersText)));
            expiredTile.SetValue(KpiTile.SubTextProperty, "يحتاج تجديد");
            expiredTile.SetValue(KpiTile.IconNameProperty, "x");
            expiredTile.SetValue(KpiTile.AccentBgProperty, resources["DangerBg"]);
            expiredTile.SetValue(KpiTile.AccentColorProperty, resources["Danger"]);
            kpiGrid.Children.Add(expiredTile);

            layout.Children.Add(kpiGrid);

            // Toolbar: search, status filter, inactive toggle, refresh
            var toolbar = new Grid {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto)),
                ColumnSpacing = 10,
            };
            Grid.SetRow(toolbar, 2);

            var searchEntry = new Entry { AutomationId = "MembersSearchEntry" };
            Grid.SetColumn(searchEntry, 0);
            searchEntry.SetValue(VisualElement.StyleProperty, resources["SearchEntry"]);
            searchEntry.Placeholder = "ابحث بالاسم، الكود، الهاتف...";
            searchEntry.SetBinding(Entry.TextProperty, new Binding(nameof(MembersViewModel.SearchText), BindingMode.TwoWay));
            searchEntry.SetBinding(Entry.ReturnCommandProperty, new Binding(nameof(MembersViewModel.SearchCommand)));
            toolbar.Children.Add(searchEntry);

            var statusPicker = new Picker {
                AutomationId = "MembersStatusPicker",
                Title = "الكل",
            };
            Grid.SetColumn(statusPicker, 1);
            statusPicker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(MembersViewModel.FilterStatus), BindingMode.TwoWay));
            statusPicker.WidthRequest = 120;
            statusPicker.SetValue(VisualElement.BackgroundColorProperty, resources["Bg1"]);
            statusPicker.ItemsSource = new string[] { "", "active", "expired", "frozen" };
            statusPicker.SelectedIndexChanged += (_, _) => _vm.SetStatusCommand.Execute(statusPicker.SelectedItem as string);
            toolbar.Children.Add(statusPicker);

            var inactiveStack = new HorizontalStackLayout {
                Spacing = 4,
                VerticalOptions = LayoutOptions.Center,
            };
            Grid.SetColumn(inactiveStack, 2);

            var showInactiveCheck = new CheckBox { AutomationId = "MembersShowInactiveCheck" };
            showInactiveCheck.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(MembersViewModel.ShowInactive), BindingMode.TwoWay));
            showInactiveCheck.SetValue(CheckBox.ColorProperty, resources["Brand400"]);
            showInactiveCheck.CheckedChanged += (_, _) => _vm.ToggleInactiveCommand.Execute(null);
            inactiveStack.Children.Add(showInactiveCheck);

            var showInactiveLabel = new Label {
                Text = "إظهار المعطّلين",
                FontSize = 12,
            };
            showInactiveLabel.SetValue(Label.TextColorProperty, resources["TextSecondary"]);
            showInactiveLabel.VerticalOptions = LayoutOptions.Center;
            inactiveStack.Children.Add(showInactiveLabel);

            toolbar.Children.Add(inactiveStack);

            var refreshButton = new Button {
                AutomationId = "MembersRefreshButton",
                Text = "تحديث",
            };
            Grid.SetColumn(refreshButton, 3);
            refreshButton.SetValue(VisualElement.StyleProperty, resources["SecondaryButton"]);
            refreshButton.HeightRequest = 40;
            refreshButton.SetBinding(Button.CommandProperty, new Binding(nameof(MembersViewModel.SearchCommand)));
            toolbar.Children.Add(refreshButton);

            layout.Children.Add(toolbar);

            // Offline and error notices
            var noticeStack = new VerticalStackLayout { Spacing = 4 };
            Grid.SetRow(noticeStack, 3);

            var offlineLabel = new Label {
                Text = "بدون اتصال — تعرض النسخة المحلية الأخيرة",
                FontSize = 12,
            };
            offlineLabel.SetValue(Label.TextColorProperty, resources["Warning"]);
            offlineLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(MembersViewModel.IsOffline)));
            noticeStack.Children.Add(offlineLabel);

            var errorLabel = new Label();
            errorLabel.SetBinding(Label.TextProperty, new Binding(nameof(MembersViewModel.ErrorMessage)));
            errorLabel.FontSize = 12;
            errorLabel.SetValue(Label.TextColorProperty, resources["Danger"]);
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(MembersViewModel.ErrorMessage), converter: (IValueConverter)resources["StringToBoolConverter"]));
            noticeStack.Children.Add(errorLabel);

            layout.Children.Add(noticeStack);

            // Members list
            var membersList = new CollectionView { AutomationId = "MembersList" };
            Grid.SetRow(membersList, 4);
            membersList.SetBinding(ItemsView.ItemsSourceProperty, new Binding(nameof(MembersViewModel.Members)));
            membersList.SelectionMode = SelectionMode.Single;
            membersList.SetBinding(SelectableItemsView.SelectedItemProperty, new Binding(nameof(MembersViewModel.SelectedMember), BindingMode.TwoWay));

            var emptyView = new VerticalStackLayout {
                Padding = new Thickness(30),
                Spacing = 8,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            var emptyTitleLabel = new Label { Text = "لا يوجد مشتركين بعد" };
            emptyTitleLabel.SetValue(VisualElement.StyleProperty, resources["HeadingMd"]);
            emptyTitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            emptyView.Children.Add(emptyTitleLabel);

            var emptyHintLabel = new Label { Text = "ابدأ بإضافة أول مشترك من الزر أعلى الشاشة" };
            emptyHintLabel.SetValue(VisualElement.StyleProperty, resources["SecondaryLabel"]);
            emptyHintLabel.HorizontalTextAlignment = TextAlignment.Center;
            emptyView.Children.Add(emptyHintLabel);

            membersList.EmptyView = emptyView;

            var itemTemplate = new DataTemplate();
            var itemTemplateLoader = new MembersPage.MemberItemTemplateLoader();
            itemTemplateLoader.parentValues = new object[] { itemTemplate, membersList, layout, refreshView, this };
            itemTemplateLoader.root = this;
            itemTemplate.LoadTemplate = itemTemplateLoader.LoadDataTemplate;
            membersList.ItemTemplate = itemTemplate;

            layout.Children.Add(membersList);

            // Pager
            var pager = new Grid {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)),
            };
            Grid.SetRow(pager, 5);
            pager.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(MembersViewModel.HasPages)));

            var prevPageButton = new Button {
                AutomationId = "MembersPrevPage",
                Text = "السابق",
            };
            Grid.SetColumn(prevPageButton, 0);
            prevPageButton.SetValue(VisualElement.StyleProperty, resources["GhostButton"]);
            prevPageButton.HeightRequest = 34;
            prevPageButton.SetBinding(VisualElement.IsEnabledProperty, new Binding(nameof(MembersViewModel.CanPrev)));
            prevPageButton.SetBinding(Button.CommandProperty, new Binding(nameof(MembersViewModel.PrevPageCommand)));
            pager.Children.Add(prevPageButton);

            var pageLabel = new Label();
            Grid.SetColumn(pageLabel, 1);
            pageLabel.SetBinding(Label.TextProperty, new Binding(nameof(MembersViewModel.PageText)));
            pageLabel.HorizontalOptions = LayoutOptions.Center;
            pageLabel.VerticalOptions = LayoutOptions.Center;
            pageLabel.FontSize = 12;
            pageLabel.SetValue(Label.TextColorProperty, resources["TextSecondary"]);
            pager.Children.Add(pageLabel);

            var nextPageButton = new Button {
                AutomationId = "MembersNextPage",
                Text = "التالي",
            };
            Grid.SetColumn(nextPageButton, 2);
            nextPageButton.SetValue(VisualElement.StyleProperty, resources["GhostButton"]);
            nextPageButton.HeightRequest = 34;
            nextPageButton.SetBinding(VisualElement.IsEnabledProperty, new Binding(nameof(MembersViewModel.CanNext)));
            nextPageButton.SetBinding(Button.CommandProperty, new Binding(nameof(MembersViewModel.NextPageCommand)));
            pager.Children.Add(nextPageButton);

            layout.Children.Add(pager);

            refreshView.Content = layout;
            Content = refreshView;
        }
    }
}
