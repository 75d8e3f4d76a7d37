/*
 * Shows invoice details as a MAUI content view bound to the supplied view model, and plugs into
 * window hosting with a fixed title and activation and closing hooks that finish at once.
 */
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class InvoiceDetailPage : ContentView, IWindowContent
{
    public InvoiceDetailPage(InvoiceDetailViewModel vm)
    {
        InitializeComponent();
        // Setting the view model as binding context lets the bindings from InitializeComponent
        // resolve against it.
        BindingContext = vm;
    }

    public string Title => "تفاصيل الفاتورة";

    public event Action? RequestClose;

    public Task OnActivatedAsync() => Task.CompletedTask;
    public Task OnClosingAsync() => Task.CompletedTask;
}
