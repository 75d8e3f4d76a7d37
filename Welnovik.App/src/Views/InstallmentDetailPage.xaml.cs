/*
 * Shows the installment schedule as a content view that plugs into a window host and binds to the
 * supplied view model; its activation and closing hooks complete at once.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
namespace Welnovik.App.Views
{
    /// <summary>شاشة جدول الأقساط كصفحة كاملة داخل المحتوى</summary>
    public partial class InstallmentDetailPage : global::Microsoft.Maui.Controls.ContentView, global::Welnovik.App.Services.IWindowContent
    {
        public InstallmentDetailPage(InstallmentDetailViewModel vm)
        {
            InitializeComponent();
            // Bindings declared in the page's XAML resolve against this view model.
            BindingContext = vm;
        }

        public string Title => "جدول الأقساط";

        public event Action? RequestClose;

        /// <summary>
        /// Returns an already completed task, so the host can await it without waiting on any work.
        /// </summary>
        public Task OnActivatedAsync() => Task.CompletedTask;
        public Task OnClosingAsync() => Task.CompletedTask;
    }
}
