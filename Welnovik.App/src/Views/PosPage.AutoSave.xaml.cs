/*
 * Backs a point-of-sale view. The constructor subscribes to the view model's PropertyChanged
 * event, sets the initial panels and labels, configures a repeating auto-save timer and a
 * one-second clock timer, then starts loading data asynchronously. Changes to IsBusy and
 * HasUnsavedChanges drive the status indicator colour and the timer label. Each auto-save tick
 * creates an invoice only when there are unsaved changes and nothing is busy or saving. Most
 * button handlers forward to view model commands, while the keypad handlers edit the quantity
 * entry text and copy the parsed value into Quantity.
 */
using System.ComponentModel;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Microsoft.Maui.Layouts;

namespace Welnovik.App.Views;

public partial class PosPage : ContentView, IWindowContent
{
    private readonly PosViewModel _viewModel;
    private IDispatcherTimer? _autoSaveTimer;
    /// <summary>
    /// Interval in seconds between auto-save ticks, turned into a TimeSpan for the timer below.
    /// </summary>
    private const int AutoSaveInterval = 30; // seconds

    public PosPage(PosViewModel viewModel)
    {
        InitializeComponent();

        _viewModel = viewModel;
        // Subscribed before LoadInitialData runs, so property changes raised during initialization
        // already update the indicator.
        _viewModel.PropertyChanged += ViewModel_PropertyChanged;

        // Initialize UI components visibility state
        _customersPanel.IsVisible = true;
        _financialPanel.IsVisible = false;
        _checkPanel.IsVisible = false;
        _statusLabel.Text = "Ready";
        _timerLabel.Text = "00:00:00";
        _clockLabel.Text = DateTime.Now.ToString("HH:mm");

        // Setup auto-save timer and clock timer
        _autoSaveTimer = Dispatcher.CreateTimer();
        _autoSaveTimer.Interval = TimeSpan.FromSeconds(AutoSaveInterval);
        _autoSaveTimer.IsRepeating = true;
        _autoSaveTimer.Tick += AutoSaveTimer_Tick;

        // Refreshing every second keeps the HH:mm text at most about a second behind a minute
        // change.
        var clockTimer = Dispatcher.CreateTimer();
        clockTimer.Interval = TimeSpan.FromSeconds(1);
        clockTimer.IsRepeating = true;
        clockTimer.Tick += (s, e) => _clockLabel.Text = DateTime.Now.ToString("HH:mm");
        clockTimer.Start();

        // Not awaited, so the constructor returns before InitializeAsync completes and the view
        // shows the defaults set above until UpdateUIState runs.
        LoadInitialData();
    }

    public Microsoft.UI.Xaml.UIElement? PlatformContent => null;

    public void OnAppearing() {}
    public void OnDisappearing() {}

    /// <summary>
    /// Declared async void so the constructor can start it. Exceptions from InitializeAsync or
    /// UpdateUIState are caught here and shown in the status label because no caller can observe
    /// them.
    /// </summary>
    private async void LoadInitialData()
    {
        try
        {
            await _viewModel.InitializeAsync();
            UpdateUIState();
        }
        catch (Exception ex)
        {
            _statusLabel.Text = $"Error loading data: {ex.Message}";
        }
    }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // nameof(_viewModel.IsBusy) evaluates to just "IsBusy", so this matches a PropertyName of
        // "IsBusy".
        if (e.PropertyName == nameof(_viewModel.IsBusy))
        {
            UpdateTimerDisplay();
        }
        else if (e.PropertyName == nameof(_viewModel.HasUnsavedChanges))
        {
            // Orange marks pending edits and GreenYellow marks no pending edits. Both branches
            // check the indicator for null before setting its colour.
            if (_viewModel.HasUnsavedChanges && _timerStatusIndicator is not null)
            {
                _timerStatusIndicator.BackgroundColor = Colors.Orange;
            }
            else if (_timerStatusIndicator is not null)
            {
                _timerStatusIndicator.BackgroundColor = Colors.GreenYellow;
            }
        }
    }

    private void UpdateTimerDisplay()
    {
        // While the view model is busy, the timer label resets to zeros and the indicator turns
        // green-yellow.
        if (_viewModel.IsBusy)
        {
            _timerLabel.Text = "00:00:00";
            _timerStatusIndicator.BackgroundColor = Colors.GreenYellow;
            return;
        }
    }

    private async void AutoSaveTimer_Tick(object? sender, EventArgs e)
    {
        // All three conditions must hold. A tick with no unsaved changes, or during a busy or
        // saving operation, does nothing and waits for the next 30-second tick.
        if (_viewModel.HasUnsavedChanges && !_viewModel.IsBusy && !_viewModel.IsSaving)
        {
            await _viewModel.CreateInvoiceAsync();
            // The flag is cleared only after the awaited invoice creation returns, so a failure
            // leaves the changes marked unsaved.
            _viewModel.HasUnsavedChanges = false;
            _statusLabel.Text = "Auto saved";
            _timerStatusIndicator.BackgroundColor = Colors.Yellow;
            // The yellow lasts about 2.5 seconds. The continuation may run off the UI thread, so
            // the colour reset goes back through Dispatcher.Dispatch, and the task is discarded.
            _ = System.Threading.Tasks.Task.Delay(2500).ContinueWith(t =>
                Dispatcher.Dispatch(() => _timerStatusIndicator.BackgroundColor = Colors.GreenYellow));
        }
    }

    private void UpdateUIState()
    {
        // Show BAHS section if company uses bahs
        if (_viewModel.CurrentCompany?.UsesBahs == true)
        {
            _checkPanel.IsVisible = false; // Default view
        }

        _updateButtonsVisibility();
    }

    private void _updateButtonsVisibility()
    {
        // Only a total of exactly zero gets the light-grey style with black text. Any other total,
        // including a negative one, gets RosyBrown with white text and the other label.
        if (_viewModel.InvoiceTotal == 0)
        {
            _cashButton.BackgroundColor = Colors.LightGray;
            _cashButton.TextColor = Colors.Black;
            _cashButton.Text = "كاش";
        }
        else
        {
            _cashButton.BackgroundColor = Colors.RosyBrown;
            _cashButton.TextColor = Colors.White;
            _cashButton.Text = "طباعة";
        }
    }

    // Event Handlers for buttons
    private void OnTabClick(object sender, EventArgs e) 
    {
        // The number is parsed only to confirm the button text is numeric. A numeric tab clears
        // IsEditing, and non-numeric text leaves it unchanged.
        if (sender is Button btn && int.TryParse(btn.Text, out int tabNum))
            _viewModel.IsEditing = false;
    }

    /// <summary>
    /// The financial and check handlers each show one panel and hide the other two, so exactly one
    /// of the three panels is visible after either click.
    /// </summary>
    private void OnFinancialTabClick(object sender, EventArgs e) { _financialPanel.IsVisible = true; _customersPanel.IsVisible = false; _checkPanel.IsVisible = false; }
    private void OnCheckTabClick(object sender, EventArgs e) { _checkPanel.IsVisible = true; _customersPanel.IsVisible = false; _financialPanel.IsVisible = false; }
    /// <summary>
    /// Each of these handlers awaits a single view model call with a null parameter.
    /// </summary>
    private async void OnNewInvoiceClick(object sender, EventArgs e) => await _viewModel.NewInvoiceCommand.ExecuteAsync(null);
    private async void OnDraftClick(object sender, EventArgs e) => await _viewModel.DraftInvoiceCommand.ExecuteAsync(null);
    private async void OnPrintClick(object sender, EventArgs e) => await _viewModel.PrintInvoiceCommand.ExecuteAsync(null);
    private async void OnSaveClick(object sender, EventArgs e) => await _viewModel.SaveInvoiceCommand.ExecuteAsync(null);
    private async void OnDeleteClick(object sender, EventArgs e) => await _viewModel.CreateInvoiceAsync();
    private async void OnSearchClick(object sender, EventArgs e) => await _viewModel.BrowseProductsCommand.ExecuteAsync(null);
    private async void OnProductChanged(object sender, EventArgs e) => await _viewModel.AddProductCommand.ExecuteAsync(null);
    
    private void OnQuantityChanged(object sender, EventArgs e)
    {
        // Only text that parses as a decimal above zero runs EditQuantityCommand; zero, negative
        // or non-numeric text is ignored.
        if (decimal.TryParse(_quantityEntry.Text, out decimal qty) && qty > 0)
            _viewModel.EditQuantityCommand.ExecuteAsync(null);
     }

    private async void OnPriceChanged(object sender, EventArgs e) => await _viewModel.ApplyProductDiscountCommand.ExecuteAsync(null);
    /// <summary>
    /// Digits append to the entry, except that a lone "0" is replaced: from "0", pressing 5 gives
    /// "5", and from "12" it gives "125". Null text becomes "1". Quantity is the int parse of the
    /// result with 1 as fallback.
    /// </summary>
    private void OnKeypadNumberClick(object sender, EventArgs e) { if (sender is Button b && _quantityEntry.Text is string s) _quantityEntry.Text = s.Equals("0") ? b.Text : $"{s}{b.Text}"; else _quantityEntry.Text = "1"; _viewModel.Quantity = int.TryParse(_quantityEntry.Text, out var v) ? v : 1; }
    /// <summary>
    /// Resets the entry text and the view model quantity to 1 together so the two stay in step.
    /// </summary>
    private void OnKeypadResetClick(object sender, EventArgs e) { _quantityEntry.Text = "1"; _viewModel.Quantity = 1; }
    
    private void OnFloaterSelectionChanged(object sender, EventArgs e) {}
    private void OnDisplayModeToggleClick(object sender, EventArgs e) {}
    private void OnRemoveItemClick(object sender, EventArgs e) {}
    private void OnNumberPadClick(object sender, EventArgs e) {}
    private void OnCompanySearchClick(object sender, EventArgs e) {}
    private void OnLocationChanged(object sender, EventArgs e) {}
    private async void OnCustomerSearchClick(object sender, EventArgs e) => await _viewModel.SearchCustomersCommand.ExecuteAsync(null);
    private void OnCustomerNameChanged(object sender, EventArgs e) {}
    private void OnCustomerBalanceChanged(object sender, EventArgs e) {}
    private void OnChequeNumberChanged(object sender, EventArgs e) {}
    private void OnCheckBankSearchClick(object sender, EventArgs e) {}
    private void OnCheckDateChanged(object sender, EventArgs e) {}
    private void OnIssueDateChanged(object sender, EventArgs e) {}
    private void OnCheckClosingChanged(object sender, EventArgs e) {}
    private void OnBeneficiaryNameChanged(object sender, EventArgs e) {}
    private void OnReplaceCheckClick(object sender, EventArgs e) {}
    private void OnBahsAccountSearchClick(object sender, EventArgs e) {}
    private void OnFinancialDiscountChanged(object sender, EventArgs e) {}
    private void OnFinancialDetailedDiscountChanged(object sender, EventArgs e) {}
    private void OnRoundingEnabledToggled(object sender, EventArgs e) {}
    private void OnColorToggleClick(object sender, EventArgs e) {}
    private void OnCouponClick(object sender, EventArgs e) {}
    private void OnDeleteAllClick(object sender, EventArgs e) {}
    private void OnInvoiceOptionsClick(object sender, EventArgs e) {}
    private void OnLoadMoreClick(object sender, EventArgs e) {}
}
