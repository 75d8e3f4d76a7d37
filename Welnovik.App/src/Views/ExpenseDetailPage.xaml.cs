using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

/// <summary>
/// One expense shown as window content: details, the funding cheque if any, the journal entries
/// and the void action. The view model loads from the query Nav applies to the binding context,
/// so the constructor must set BindingContext.
/// </summary>
public partial class ExpenseDetailPage : ContentView, IWindowContent
{
    public ExpenseDetailPage(ExpenseDetailViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    public string Title => "تفاصيل المصروف";

    public event Action? RequestClose;

    /// <summary>
    /// Nothing to do on activation: the view model loads when the query (the expense id) arrives.
    /// </summary>
    public Task OnActivatedAsync() => Task.CompletedTask;

    public Task OnClosingAsync() => Task.CompletedTask;

    private void OnCloseClicked(object sender, EventArgs e) => RequestClose?.Invoke();
}
