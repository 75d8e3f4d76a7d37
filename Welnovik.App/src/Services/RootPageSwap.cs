using Microsoft.Maui.Controls;

namespace Welnovik.App.Services;

/// <summary>
/// Replaces the window's root page, retrying a few times with growing delays when
/// WinUI throws a transient COMException shortly after startup. Every root swap
/// (login, verify OTP, setup, Shell) goes through here.
/// </summary>
public static class RootPageSwap
{
    public static async Task ToAsync(Func<Page> factory)
    {
        // At most five attempts; waits grow as 200, 400, 600 and 800 ms, and the fifth failure is
        // thrown to the caller.
        for (var attempt = 1; ; attempt++)
        {
            try
            {
                // The factory is called again on every attempt, so each retry builds a fresh page.
                Application.Current!.Windows[0].Page = factory();
                break;
            }
            catch (System.Runtime.InteropServices.COMException) when (attempt < 5)
            {
                await Task.Delay(200 * attempt);
            }
        }
    }
}
