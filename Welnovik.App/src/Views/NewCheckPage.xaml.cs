/*
 * Hosts the new-check form as window content: it binds the form to its view model and sends both
 * the view model's close request and the cancel click out through its own RequestClose event.
 * Customer and supplier search results are shown as name labels, and tapping one runs the matching
 * pick command on the view model with that row.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Data;

namespace Welnovik.App.Views;

public partial class NewCheckPage : ContentView, IWindowContent
{
    private readonly NewCheckViewModel _vm;

    public NewCheckPage(NewCheckViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
        // The lambda reads RequestClose when it runs, not now, so handlers added after
        // construction are still called; with no handlers it does nothing.
        _vm.RequestClose = () => RequestClose?.Invoke();
    }

    public string Title => "شيك جديد";
    public event Action? RequestClose;
    /// <summary>
    /// There is nothing to load on activation or save on closing, so both return finished tasks.
    /// </summary>
    public Task OnActivatedAsync() => Task.CompletedTask;
    public Task OnClosingAsync()   => Task.CompletedTask;

    private void OnCancelClicked(object? sender, EventArgs e)
        => RequestClose?.Invoke();

    private sealed class CustomerResultTemplate
    {
        internal NewCheckPage root = null!;
        /// <summary>
        /// nameof keeps the binding path in step with the command property's name.
        /// </summary>
        internal object LoadDataTemplate() => PartyRow(nameof(NewCheckViewModel.PickCustomerCommand));
    }

    private sealed class SupplierResultTemplate
    {
        internal NewCheckPage root = null!;
        internal object LoadDataTemplate() => PartyRow(nameof(NewCheckViewModel.PickSupplierCommand));
    }

    /// <summary>
    /// One search result (a Customer or a Supplier, both shown by Name). The lists have no
    /// selection binding, so the tap runs the view model's pick command with the row itself.
    /// </summary>
    private static View PartyRow(string pickCommand)
    {
        var nameLabel = new Label { FontSize = 13, Padding = new Thickness(4, 8) };
        nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

        var tap = new TapGestureRecognizer();
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(pickCommand,
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(NewCheckViewModel))));
        // The path "." passes the whole row object, not one of its properties.
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        nameLabel.GestureRecognizers.Add(tap);
        return nameLabel;
    }
}
