/*
 * Forwards status picker changes and the view's loaded event to the commands of its
 * MembersViewModel.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

/// <summary>
/// Members grid with summary cards, search, status filter and paging.
/// </summary>
public partial class MembersPage : ContentView, IWindowContent
{
    public MembersPage()
    {
        InitializeComponent();
    }

    private async void OnStatusChanged(object? sender, EventArgs e)
    {

        // Does nothing unless the binding context is a MembersViewModel and the picker holds a
        // string.
        if (BindingContext is MembersViewModel vm && StatusPicker!.SelectedItem is string selectedObj)
        {
            vm.FilterStatus = selectedObj;
            // The search runs only when the command reports it can execute.
            if (vm.SearchCommand.CanExecute(null))
                await vm.SearchCommand.ExecuteAsync(null);
        }
    }

    private async void OnLoaded(object? sender, EventArgs e)
    {
        if (BindingContext is not MembersViewModel vm)
            return;

        // Initialize status picker selection from VM
        if (vm.FilterStatus == "all" && StatusPicker != null)
        { StatusPicker.SelectedIndex = 0; vm.FilterStatus = "all"; }

        await vm.LoadCommand.ExecuteAsync(null);
    }
}
