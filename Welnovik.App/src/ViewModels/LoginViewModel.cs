/*
 * Signs a user in. If the tenant box is shown and filled, the tenant name is first turned into an
 * API base address and stored in the runtime settings. The user is then authenticated, and on
 * success the root page is replaced with the app shell. IsBusy and ErrorMessage feed the derived
 * properties the form binds to.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Helpers;
using Welnovik.Core.Models;

namespace Welnovik.App.ViewModels;

public partial class LoginViewModel : ObservableObject
{
    private readonly IAuthService _auth;
    private readonly LocalizationManager _l10n;
    private readonly RuntimeSettings _settings;

    [ObservableProperty] private string tenant = "";
    [ObservableProperty] private string username = "";
    [ObservableProperty] private string password = "";

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasError))]
    private string? errorMessage;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsNotBusy), nameof(SubmitLabel))]
    private bool isBusy;

    /// <summary>The tenant box is hidden while WELNOVIK_API_BASE fixes the server.</summary>
    public bool ShowTenant => !ApiBaseResolver.HasEnvOverride;
    public bool HasError => !string.IsNullOrEmpty(ErrorMessage);
    public bool IsNotBusy => !IsBusy;
    public string SubmitLabel => _l10n.T(IsBusy ? "login.busy" : "login.submit");

    public LoginViewModel(IAuthService auth, LocalizationManager l10n, RuntimeSettings settings)
    {
        _auth = auth;
        _l10n = l10n;
        _settings = settings;
    }

    [RelayCommand]
    private async Task LoginAsync()
    {
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            // A blank tenant, or a hidden box, keeps the base address that is already configured.
            if (ShowTenant && !string.IsNullOrWhiteSpace(Tenant))
            {
                var apiBase = ApiBaseRouting.ForTenantInput(Tenant);
                if (apiBase is null) { ErrorMessage = "اسم الشركة غير صحيح"; return; }
                // The address is stored before login so the request goes to that tenant's server.
                // It stays stored even if the login then fails.
                _settings.ApiBase = apiBase;
            }
            await _auth.LoginAsync(Username, Password);
            await RootPageSwap.ToAsync(() => new AppShell());
        }
        catch (ApiException ex)
        {
            // Only ApiException is shown here. Any other exception leaves the message empty and
            // propagates, but finally still clears IsBusy.
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }
}
