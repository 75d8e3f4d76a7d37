/*
 * The dashboard view takes its DashboardViewModel from the service container and keeps the view
 * model told of the usable width, so the view model can decide whether the tertiary rail shows.
 * Width arrives in two ways. When a handler attaches, a probed shell width seeds the view model
 * and the shell window's SizeChanged is subscribed. After that, each Bounds change passes
 * Bounds.Width, except during the first 200 ms of the stopwatch shared with the PropertyChanged
 * handler. InitializeComponent builds the layout in code, binding each control to view-model
 * properties by name.
 */
using System.Diagnostics;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using Welnovik.App.ViewModels;
using Welnovik.App.Services;

namespace Welnovik.App.Views;

public partial class DashboardPage : ContentView, IWindowContent
{
    public DashboardPage()
    {
        Debug.WriteLine("[DashboardPage.ctor] start");
        try
        {
            // ATTENTION: Ne PAS appeler InitializeComponent() ici.
            // XamlXTypeResolutionException: https://go.microsoft.com/fwlink/?linkid=2337165
            Debug.WriteLine("[DashboardPage.ctor] setting BindingContext");
            // Set before either handler is registered, so the `is DashboardViewModel` checks in
            // both handlers can succeed.
            BindingContext = ServiceHelper.GetRequiredService<DashboardViewModel>();

            // YAML-360-3 : remplace le bornage layout (LayoutBoundsChanged n'est
            // pas câblé dans le content-control, ResponsiveTertiaryRail ne
            // s'appliquait donc jamais et la rail masquée n'était déclenchée
            // que par SizeChanged à l'agrandissement). PropertyChanged détecte
            // Bounds même quand Width/Height ne sont pas posés (W=H=-1).
            // YAML-360-3 grace window: pendant ~200 ms après attach, le layout
            // Bounds change souvent un peu (rail droite ajoutée au second pass).
            // On ignore ces changements pour éviter un cycle bascule→revert.
            _attachedHandlerStopwatch = Stopwatch.StartNew();
            PropertyChanged += (_, e) =>
            {
                // Width and Height changes are only logged; Bounds alone drives the view model.
                if (e.PropertyName == nameof(Width) || e.PropertyName == nameof(Height))
                {
                    Debug.WriteLine($"[DashboardPage] PropertyChanged {e.PropertyName}={(e.PropertyName == "Width" ? Width : Height)}");
                }

                if (e.PropertyName == nameof(Bounds))
                {
                    // Example: a Bounds change 150 ms after the stopwatch started is dropped,
                    // while one at 250 ms sends Bounds.Width to the view model.
                    if (_attachedHandlerStopwatch.ElapsedMilliseconds < 200)
                    {
                        Debug.WriteLine($"[DashboardPage] Bounds pulse ignoré (grace {_attachedHandlerStopwatch.ElapsedMilliseconds} ms)");
                    }
                    else if (BindingContext is DashboardViewModel vm)
                    {
                        Debug.WriteLine($"[DashboardPage] Bounds PropertyChanged -> ApplyTertiaryRailUsableWidth({Bounds.Width}x{Bounds.Height})");
                        vm.ApplyTertiaryRailUsableWidth(Bounds.Width);
                    }
                    else
                    {
                        // Reached when BindingContext has been replaced by anything other than a
                        // DashboardViewModel, or cleared.
                        Debug.WriteLine($"[DashboardPage] Bounds PropertyChanged but BindingContext is {BindingContext?.GetType().Name ?? "null"}");
                    }
                }
            };

            // YAML-360-2/360-3 : seed immédiat avec la largeur shell pour que
            // IsRightTertiaryRailVisible=false soit appliqué dès le premier layout.
            // Pas dans ctor : le shell pas encore attaché (Width/Height = -1).
            HandlerChanged += (_, _) =>
            {
                // HandlerChanged also fires when the handler is removed; the null check keeps that
                // case from subscribing or seeding.
                if (Handler != null && BindingContext is DashboardViewModel vm)
                {
                    var probedWidth = ResolveShellWidth();
                    Debug.WriteLine($"[DashboardPage] HandlerChanged -> AttachShellSizeChanged() probedWidth={probedWidth}");
                    _shellWindow = ResolveShellWindow();
                    if (_shellWindow != null)
                    {
                        _shellWindow.SizeChanged += OnShellWindowSizeChanged;
                    }
                    AttachShellSizeChanged();
                    // A width of zero or less means the shell is not measured yet, so no seed is
                    // sent and the first value comes from later size or Bounds events.
                    if (probedWidth > 0)
                    {
                        Debug.WriteLine($"[DashboardPage] HandlerChanged seed: ApplyTertiaryRailUsableWidth({probedWidth})");
                        vm.ApplyTertiaryRailUsableWidth(probedWidth);
                    }
                }
            };
            Debug.WriteLine("[DashboardPage.ctor] handler registered");

            Debug.WriteLine("[DashboardPage.ctor] BindingContext assigned successfully");
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"[DashboardPage.ctor] EXCEPTION: {ex.Message}");
            Debug.WriteLine($"[DashboardPage.ctor] STACK: {ex.StackTrace}");
            System.Diagnostics.Trace.WriteLine($"[DashboardPage.ctor] EXCEPTION: {ex}");
            // Logs to both Debug and Trace before rethrowing with the original stack; Trace output
            // remains in builds where Debug calls are compiled out.
            throw;
        }
    }

    private static ViewModels.DashboardViewModel GetViewModel() => ServiceHelper.GetRequiredService<ViewModels.DashboardViewModel>();

    /// <summary>
    /// The error banner stays hidden while ErrorMessage is null and appears for any other value.
    /// IsRefreshing is TwoWay, so a pull gesture writes IsBusy back to the view model.
    /// </summary>
    private void InitializeComponent()
    {
        var refreshView = new RefreshView();
        refreshView.SetBinding(RefreshView.CommandProperty, nameof(DashboardViewModel.LoadCommand));
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, nameof(DashboardViewModel.IsBusy), BindingMode.TwoWay);

        var root = new VerticalStackLayout { Spacing = 16, Padding = new Thickness(16) };

        var reloadButton = new Button { Text = "Actualiser", HorizontalOptions = LayoutOptions.End };
        reloadButton.SetBinding(Button.CommandProperty, nameof(DashboardViewModel.LoadCommand));
        root.Children.Add(reloadButton);

        var errorBanner = new Border { Padding = new Thickness(8) };
        var errorVisibilityTrigger = new DataTrigger(typeof(Border))
        {
            Binding = new Binding(nameof(DashboardViewModel.ErrorMessage)),
            Value = null
        };
        errorVisibilityTrigger.Setters.Add(new Setter { Property = IsVisibleProperty, Value = false });
        errorBanner.Triggers.Add(errorVisibilityTrigger);
        var errorLabel = new Label { TextColor = Colors.Red };
        errorLabel.SetBinding(Label.TextProperty, nameof(DashboardViewModel.ErrorMessage));
        errorBanner.Content = errorLabel;
        root.Children.Add(errorBanner);

        var kpiRow = new HorizontalStackLayout { Spacing = 12 };
        kpiRow.Children.Add(BuildKpiCard(
            nameof(DashboardViewModel.SalesTodayFormatted),
            nameof(DashboardViewModel.SalesHasDelta),
            nameof(DashboardViewModel.SalesDeltaText),
            nameof(DashboardViewModel.SalesDeltaPositive),
            nameof(DashboardViewModel.SalesSparkData)));
        kpiRow.Children.Add(BuildKpiCard(
            nameof(DashboardViewModel.InvoiceCountFormatted),
            nameof(DashboardViewModel.InvoiceHasDelta),
            nameof(DashboardViewModel.InvoiceDeltaText),
            nameof(DashboardViewModel.InvoiceDeltaPositive),
            nameof(DashboardViewModel.InvoiceSparkData)));
        kpiRow.Children.Add(BuildKpiCard(
            nameof(DashboardViewModel.AvgInvoiceFormatted),
            nameof(DashboardViewModel.AvgHasDelta),
            nameof(DashboardViewModel.AvgDeltaText),
            nameof(DashboardViewModel.AvgDeltaPositive),
            nameof(DashboardViewModel.AvgSparkData)));
        kpiRow.Children.Add(BuildKpiCard(
            nameof(DashboardViewModel.ProfitTodayFormatted),
            nameof(DashboardViewModel.ProfitHasDelta),
            nameof(DashboardViewModel.ProfitDeltaText),
            nameof(DashboardViewModel.ProfitDeltaPositive),
            nameof(DashboardViewModel.ProfitSparkData)));
        root.Children.Add(kpiRow);

        var recentInvoicesList = new CollectionView();
        recentInvoicesList.SetBinding(ItemsView.ItemsSourceProperty, nameof(DashboardViewModel.RecentInvoices));
        root.Children.Add(recentInvoicesList);

        var lowStockList = new CollectionView();
        lowStockList.SetBinding(ItemsView.ItemsSourceProperty, nameof(DashboardViewModel.LowStock));
        root.Children.Add(lowStockList);

        var topProductsList = new CollectionView();
        topProductsList.SetBinding(ItemsView.ItemsSourceProperty, nameof(DashboardViewModel.TopProducts));
        root.Children.Add(topProductsList);

        var busyIndicator = new ActivityIndicator();
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(DashboardViewModel.IsBusy));
        busyIndicator.SetBinding(IsVisibleProperty, nameof(DashboardViewModel.IsBusy));
        root.Children.Add(busyIndicator);

        refreshView.Content = new ScrollView { Content = root };
        Content = refreshView;
    }

    /// <summary>
    /// Each path names a view-model property. The delta label is visible only when the has-delta
    /// property is true. It turns green when the positive flag is true and red when it is false;
    /// any other value matches neither trigger, so the default color stays.
    /// </summary>
    private static View BuildKpiCard(string valuePath, string hasDeltaPath, string deltaTextPath, string deltaPositivePath, string sparkPath)
    {
        var card = new VerticalStackLayout { Spacing = 4, Padding = new Thickness(12) };

        var valueLabel = new Label { FontSize = 24, FontAttributes = FontAttributes.Bold };
        valueLabel.SetBinding(Label.TextProperty, valuePath);
        card.Children.Add(valueLabel);

        var deltaLabel = new Label();
        deltaLabel.SetBinding(IsVisibleProperty, hasDeltaPath);
        deltaLabel.SetBinding(Label.TextProperty, deltaTextPath);
        var positiveTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding(deltaPositivePath), Value = true };
        positiveTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Colors.Green });
        var negativeTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding(deltaPositivePath), Value = false };
        negativeTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Colors.Red });
        deltaLabel.Triggers.Add(positiveTrigger);
        deltaLabel.Triggers.Add(negativeTrigger);
        card.Children.Add(deltaLabel);

        var spark = new ContentView { HeightRequest = 32 };
        // Sets the spark series as the 32-unit host's BindingContext, so content placed inside
        // binds relative to that data.
        spark.SetBinding(BindingContextProperty, sparkPath);
        card.Children.Add(spark);

        return new Border { Content = card };
    }
}
