using Welnovik.App.Controls;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

/// <summary>
/// "New Expense" form shown as window content: category, amount, date and
/// beneficiary, a payment method picker with cheque details shown only for
/// cheques, notes, and a fixed cancel / submit bar.
/// </summary>
public partial class NewExpensePage : ContentView, IWindowContent
{
    private readonly NewExpenseViewModel _vm;

    public NewExpensePage(NewExpenseViewModel vm)
    {
        InitializeComponent();
        // The view model is stored so RequestClose can be forwarded; submit-triggered closes and
        // the cancel button both raise this page's RequestClose.
        BindingContext = _vm = vm;

        _vm.RequestClose = () => RequestClose?.Invoke();
    }

    public string Title => "مصروف جديد";

    public event Action? RequestClose;

    /// <summary>
    /// Reloads view-model data each time the window activates.
    /// </summary>
    public Task OnActivatedAsync() => _vm.LoadAsync();

    public Task OnClosingAsync() => Task.CompletedTask;

    private void OnCancelClicked(object sender, EventArgs e) => RequestClose?.Invoke();
}
