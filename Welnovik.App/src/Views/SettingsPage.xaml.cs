/*
 * Settings view hosted as window content that binds to the supplied view model, has it load admin
 * data on each activation, and does no work on closing.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class SettingsPage : ContentView, IWindowContent
{
    private readonly SettingsViewModel _vm;

    public SettingsPage(SettingsViewModel vm)
    {
        InitializeComponent();
        // Kept in a field as well as bound, so activation can call the view model directly.
        BindingContext = _vm = vm;
    }

    public string Title => "الإعدادات";
    public event Action? RequestClose;

    public Task OnActivatedAsync() => _vm.LoadAdminAsync();
    public Task OnClosingAsync() => Task.CompletedTask;
}
