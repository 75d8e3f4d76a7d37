/*
 * Contract for window content: title, close-request event, activation and closing hooks.
 */
namespace Welnovik.App.Services;

public interface IWindowContent
{
    string Title { get; }
    event Action RequestClose;

    Task OnActivatedAsync();
    Task OnClosingAsync();
}
