/*
 * Contract for awaited alerts, yes/no confirmations and text prompts with optional placeholder,
 * initial value and keyboard, plus non-awaited toasts tagged by kind.
 */
namespace Welnovik.App.Services;

public interface IDialogService
{
    Task AlertAsync(string title, string message, string ok = "موافق");
    Task<bool> ConfirmAsync(string title, string message, string yes = "نعم", string no = "إلغاء");
    Task<string?> PromptAsync(
        string title,
        string message,
        string ok = "موافق",
        string cancel = "إلغاء",
        string? placeholder = null,
        string? initialValue = null,
        Microsoft.Maui.Keyboard? keyboard = null);
    void Toast(string message, ToastKind kind = ToastKind.Info);
}

public enum ToastKind { Info, Success, Warning, Error }
