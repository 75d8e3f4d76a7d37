/*
 * Fills the icon-variant and account-data-store pickers with labelled values, binds a new settings
 * view model, and preselects each picker's entry whose value matches the view model's current
 * setting. Both pickers need their items before the matching runs.
 */
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Welnovik.App.Services;
using Welnovik.Core.ViewModels;
using Welnovik.Data.Embedded;

namespace Welnovik.App.Views;

public partial class SettingsPage : ContentView, IWindowContent
{
    /// <summary>
    /// Pairs a shown label with a stored value; ToString returns the label so the picker displays
    /// it.
    /// </summary>
    private sealed class Option<T>(string label, T value)
    {
        public string Label { get; } = label;
        public T Value { get; } = value;
        public override string ToString() => Label;
    }

    public SettingsPage()
    {
        // Must run first so the named pickers exist before their items are set.
        InitializeComponent();
        IconVariantPicker.ItemsSource = new[]
        {
            new Option<string>("Filled icon", StartupLanguageIconService.IconVariantFilled),
            new Option<string>("White-outlined icon", StartupLanguageIconService.IconVariantWhiteOutline)
        };
        AccountDataStorePicker.ItemsSource = new[]
        {
            new Option<string>("Protected local", Preferences.AccountDataStoreProtectedLocal),
            new Option<string>("Server during updates", Preferences.AccountDataStoreServerDuringUpdates),
            new Option<string>("Server always", Preferences.AccountDataStoreServerAlways)
        };

        var viewModel = new SettingsViewModel();
        BindingContext = viewModel;
        // Counts the options before the first match, giving its index; with no match the count
        // equals the option count, e.g. 2 here.
        var iconIndex = IconVariantPicker.ItemsSource.Cast<Option<string>>()
            .TakeWhile(option => option.Value != viewModel.IconVariant).Count();
        // A count of 2 is out of range, so selection falls back to the first option.
        IconVariantPicker.SelectedIndex = iconIndex >= IconVariantPicker.Items.Count ? 0 : iconIndex;
        var accountDataIndex = AccountDataStorePicker.ItemsSource.Cast<Option<string>>()
            .TakeWhile(option => option.Value != viewModel.AccountDataStore).Count();
        // Same fallback: no match gives 3, which selects the first option.
        AccountDataStorePicker.SelectedIndex = accountDataIndex >= AccountDataStorePicker.Items.Count
            ? 0 : accountDataIndex;
        UpdateSearchSelectionLayout();
    }
}
