/*
 * Login page whose XAML bindings resolve against the view model passed into its constructor.
 */
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class LoginPage : ContentPage
{
    public LoginPage(LoginViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
