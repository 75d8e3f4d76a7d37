/*
 * Shows alerts, confirmations, text prompts and short-lived toasts on the page at the top of the
 * app's first window. Every call finds that page afresh through TopPage, so it follows Shell
 * navigation without stored state. When there is no page, each dialog completes at once with a
 * neutral result instead of throwing.
 */
using Microsoft.Maui.Controls;

namespace Welnovik.App.Services;

/// <summary>Alert/confirm/prompt pass-through to the Shell's current page.</summary>
public sealed class DialogService : IDialogService
{
    public Task AlertAsync(string title, string message, string ok = "موافق")
    {
        var page = TopPage();
        return page is null ? Task.CompletedTask : page.DisplayAlert(title, message, ok);
    }

    public Task<bool> ConfirmAsync(string title, string message, string yes = "نعم", string no = "إلغاء")
    {
        var page = TopPage();
        // No page counts as a declined confirmation.
        return page is null ? Task.FromResult(false) : page.DisplayAlert(title, message, yes, no);
    }

    public Task<string?> PromptAsync(string title, string message, string ok = "موافق", string cancel = "إلغاء",
                                     string? placeholder = null, string? initialValue = null, Keyboard? keyboard = null)
    {
        var page = TopPage();
        // Null is also what a cancelled prompt yields, so a missing page reads as a cancel.
        return page is null
            ? Task.FromResult<string?>(null)
            : page.DisplayPromptAsync(title, message, ok, cancel, placeholder, keyboard: keyboard ?? Keyboard.Default, initialValue: initialValue ?? "");
    }

    /// <summary>Fire-and-forget: adds a floating pill to the current page's layout root that
    /// fades in, holds ~2.4s, fades out, then removes itself.</summary>
    public void Toast(string message, ToastKind kind = ToastKind.Info)
    {
        // Any other page shape drops the toast silently.
        if (TopPage() is not ContentPage page || page.Content is not Layout layout) return;
        var color = kind switch
        {
            ToastKind.Success => Color.FromArgb("#14b466"),
            ToastKind.Warning => Color.FromArgb("#f4b740"),
            ToastKind.Error => Color.FromArgb("#ef4d52"),
            _ => Color.FromArgb("#4aa8ff"),
        };

        // Starts invisible so the fade-in has something to reveal; it is appended as a plain
        // child, so where it appears depends on the host layout.
        var pill = new Border
        {
            BackgroundColor = Color.FromArgb("#141a16"),
            Stroke = color,
            StrokeThickness = 1,
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 10 },
            Padding = new Thickness(16, 10),
            Margin = new Thickness(20, 0, 20, 40),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.End,
            Opacity = 0,
            Content = new Label { Text = message, TextColor = Colors.White, FontSize = 13 },
        };
        layout.Children.Add(pill);
        // Not awaited, so Toast returns while the pill is still animating.
        _ = AnimateAsync(pill, layout);
    }

    private static async Task AnimateAsync(VisualElement element, Layout parent)
    {
        // About 2.8 seconds in all: 180 ms in, a 2400 ms hold, 220 ms out, then the pill is
        // removed from the layout it was added to.
        await element.FadeToAsync(1, 180, Easing.SinIn);
        await Task.Delay(2400);
        await element.FadeToAsync(0, 220, Easing.SinOut);
        parent.Children.Remove(element);
    }

    private static Page? TopPage()
    {
        var app = Application.Current;
        if (app is null || app.Windows.Count == 0) return null;
        var window = app.Windows[0];
        // A Shell yields its current page, or the Shell itself while that is null; any other root
        // page is returned as it is.
        return window.Page is Shell shell ? shell.CurrentPage ?? shell : window.Page;
    }
}
