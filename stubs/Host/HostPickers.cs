// File picker and launcher stand-ins: a pick waits for "answer <path>" ("answer cancel" picks
// nothing); an opened link is shown once in the printed tree as ">> open <uri>".
using System.Collections.Concurrent;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace Welnovik.Host;

internal sealed class HostFilePicker(HeadlessPlatform host) : IFilePicker
{
    public async Task<FileResult?> PickAsync(PickOptions? options = null)
    {
        var path = await host.Ask("file", options?.PickerTitle ?? "", []);
        if (string.IsNullOrWhiteSpace(path) || path == "cancel") return null;
        var type = Path.GetExtension(path).ToLowerInvariant() switch
        {
            ".png" => "image/png", ".jpg" or ".jpeg" => "image/jpeg", ".gif" => "image/gif", ".webp" => "image/webp", ".pdf" => "application/pdf",
            _ => "application/octet-stream",
        };
        return new FileResult(Path.GetFullPath(path), type);
    }

    public async Task<IEnumerable<FileResult?>> PickMultipleAsync(PickOptions? options = null) =>
        await PickAsync(options) is { } one ? [one] : [];
}

internal sealed class HostLauncher(ConcurrentQueue<string> opened) : ILauncher
{
    /// <summary>
    /// Always true, unlike MAUI, which asks the platform whether an app can handle the URI.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    /// <summary>
    /// Only queues the URI; nothing is launched.
    /// </summary>
    public Task<bool> OpenAsync(Uri uri) { opened.Enqueue(uri.ToString()); return Task.FromResult(true); }
    public Task<bool> OpenAsync(OpenFileRequest request) { opened.Enqueue(request.File?.FullPath ?? ""); return Task.FromResult(true); }
    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}
