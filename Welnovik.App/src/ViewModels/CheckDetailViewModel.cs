/*
 * Holds the state behind a check detail screen: the check, flags for which status actions are
 * offered, and an endorse-to-supplier popup with its search text, result list and selected
 * supplier. Shell fills CheckIdQuery from the "id" route value, and LoadAsync uses it to ask the
 * security session service whether the check is unlocked, which turns editing on or off. The
 * generated commands re-check whether they can run whenever the check, popup state, search text or
 * selected supplier changes. Picking a supplier feeds back into the search text, which in turn
 * re-checks the search-related commands.
 */
using System.Collections.ObjectModel;
using Welnovik.Data.Entities;

namespace Welnovik.App.ViewModels;

[QueryProperty(nameof(CheckIdQuery), "id")]
public partial class CheckDetailViewModel : ObservableObject
{
    private readonly CheckService _checkService;
    private readonly SupplierService _supplierService;
    private readonly SecuritySessionService _securitySessionService;

    public CheckDetailViewModel(
        CheckService checkService,
        SupplierService supplierService,
        SecuritySessionService securitySessionService,
        KeypadManager keypadManager)
    {
        _checkService = checkService;
        _supplierService = supplierService;
        _securitySessionService = securitySessionService;
        KeypadManager = keypadManager;

        // The keypad manager is injected and kept on the view model, and its property changes are
        // routed to this view model from construction onward.
        KeypadManager.PropertyChanged += OnKeypadManagerPropertyChanged;
    }

    /// <summary>
    /// Set by Shell from the "id" query parameter and passed unchanged to the lock-state lookup, so
    /// it is null when the route carries no id.
    /// </summary>
    [ObservableProperty]
    public partial string? CheckIdQuery { get; set; }

    public KeypadManager KeypadManager { get; }

    /// <summary>
    /// Replacing the check re-checks the save, status-action and delete commands, so buttons bound
    /// to them update as soon as a check is loaded or cleared.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCheckCommand))]
    [NotifyCanExecuteChangedFor(nameof(DepositCommand))]
    [NotifyCanExecuteChangedFor(nameof(StartEndorseCommand))]
    [NotifyCanExecuteChangedFor(nameof(BounceCommand))]
    [NotifyCanExecuteChangedFor(nameof(CancelCheckCommand))]
    [NotifyCanExecuteChangedFor(nameof(DeleteCheckCommand))]
    public partial CheckDetail? Check { get; set; }

    [ObservableProperty]
    public partial bool CanDeposit { get; set; }

    [ObservableProperty]
    public partial bool CanEndorse { get; set; }

    [ObservableProperty]
    public partial bool CanClear { get; set; }

    [ObservableProperty]
    public partial bool CanBounce { get; set; }

    [ObservableProperty]
    public partial bool CanCancel { get; set; }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmEndorseCommand))]
    public partial bool IsEndorsePopupOpen { get; set; }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmEndorseCommand))]
    [NotifyCanExecuteChangedFor(nameof(SearchSuppliersCommand))]
    [NotifyCanExecuteChangedFor(nameof(CreateAndSelectSupplierCommand))]
    public partial string SupplierSearchText { get; set; } = string.Empty;

    [ObservableProperty]
    public partial ObservableCollection<Supplier> VisibleSuppliers { get; set; } = [];

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsSupplierSelected))]
    [NotifyCanExecuteChangedFor(nameof(ConfirmEndorseCommand))]
    public partial Supplier? SelectedSupplier { get; set; }

    [ObservableProperty]
    public partial string ErrorMessage { get; set; } = string.Empty;

    [ObservableProperty]
    public partial bool IsEditEnabled { get; set; } = true;

    public bool IsSupplierSelected => SelectedSupplier is not null;

    public ObservableCollection<string> SupplierSuggestions { get; } = [];

    /// <summary>
    /// For example, choosing a supplier named "Acme" sets the search text to "Acme" and empties the
    /// result list. Setting it back to null clears the text but leaves the list as it was. Either
    /// way the search-text change re-checks the confirm, search and create commands.
    /// </summary>
    partial void OnSelectedSupplierChanged(Supplier? value)
    {
        SupplierSearchText = value?.Name ?? string.Empty;
        if (value is not null)
        {
            VisibleSuppliers = [];
        }
    }

    [RelayCommand]
    private async Task LoadAsync()
    {
        // The lock state is scoped to the checks module and this check id, and only an unlocked
        // state enables editing.
        var lockState = await _securitySessionService.GetEntityLockStateAsync(SecurityModuleKeys.Checks, CheckIdQuery, "Check");
        IsEditEnabled = lockState.IsUnlocked;
    }

}
