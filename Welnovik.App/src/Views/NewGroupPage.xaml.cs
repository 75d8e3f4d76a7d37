namespace Welnovik.App.Views;

using Welnovik.App.Services;
using Welnovik.App.ViewModels;

/// <summary>
/// صفحة إنشاء/تعديل مجموعة — محتوى يُعرض داخل النافذة الرئيسية عبر
/// IWindowContent مع شريط علوي/شريط حالة متّسقين.
/// </summary>
public partial class NewGroupPage : ContentView, IWindowContent
{
    private readonly NewGroupViewModel _vm;

    public NewGroupPage(NewGroupViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;

        // The view model has no direct reference to the window host, so its close request is
        // routed through this page's RequestClose event; the host subscribes to that event, which
        // is raised only if someone is listening.
        _vm.RequestClose = () => RequestClose?.Invoke();

        // تحديث العنوان في الشريط العلوي عندما يتغير عنوان الصفحة.
        _vm.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(NewGroupViewModel.PageTitle))
            {
                // Title is computed from PageTitle and has no change notification of its own, so
                // it must be raised here for the top bar to refresh.
                OnPropertyChanged(nameof(Title));
            }
        };
    }

    public event Action? RequestClose;
    /// <summary>
    /// Data is loaded on each activation rather than in the constructor.
    /// </summary>
    public System.Threading.Tasks.Task OnActivatedAsync() => _vm.LoadAsync();
    public System.Threading.Tasks.Task OnClosingAsync() => System.Threading.Tasks.Task.CompletedTask;

    /// <summary>
    /// عنوان الشريط العلوي المتّسق — يتبع PageTitle في نموذج العرض.
    /// IWindowContent يتطلب Title؛ يُحدَّث عند تغيير PageTitle عبر
    /// PropertyChanged أعلاه.
    /// </summary>
    public string Title => _vm.PageTitle;

    private void OnCancelClicked(object? sender, EventArgs e)
    {
        RequestClose?.Invoke();
    }
}
