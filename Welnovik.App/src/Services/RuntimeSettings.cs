/*
 * Reads and writes the API and receipt-printer settings straight from device preferences on every
 * access. BuildPrinter builds a printer from the current printer values each time it is called, so
 * a saved change takes effect on the next build.
 */
using Microsoft.Maui.Storage;
using Welnovik.Core.Hardware;

namespace Welnovik.App.Services;

/// <summary>
/// Runtime configuration — API base and receipt-printer settings kept in preferences;
/// the printer is built on demand instead of threading mutable state through DI.
/// </summary>
public sealed class RuntimeSettings
{
    private const string PrinterHostKey = "zw_printer_host";
    private const string PrinterPortKey = "zw_printer_port";
    private const string PrinterColumnsKey = "zw_printer_columns";

    public string ApiBase
    {
        get => Preferences.Default.Get("zw_api_base", "https://welnovik.com/api");
        set => Preferences.Default.Set("zw_api_base", value);
    }

    /// <summary>Empty host = printing disabled (NullReceiptPrinter).</summary>
    public string? PrinterHost
    {
        get => Preferences.Default.Get<string?>(PrinterHostKey, null);
        set
        {
            // Blank or whitespace removes the key, so the getter returns null instead of storing
            // an empty host.
            if (string.IsNullOrWhiteSpace(value))
                Preferences.Default.Remove(PrinterHostKey);
            else
                Preferences.Default.Set(PrinterHostKey, value);
        }
    }

    public int PrinterPort
    {
        get => Preferences.Default.Get(PrinterPortKey, 9100);
        set => Preferences.Default.Set(PrinterPortKey, value);
    }

    public int PrinterColumns
    {
        get => Preferences.Default.Get(PrinterColumnsKey, 48);
        set => Preferences.Default.Set(PrinterColumnsKey, value);
    }

    public IReceiptPrinter BuildPrinter()
    {
        // Read once, so the check and the constructor see the same host. A new printer is created
        // on every call, using the current port and column count.
        var host = PrinterHost;
        if (string.IsNullOrWhiteSpace(host))
            return new NullReceiptPrinter();
        return new EscPosTcpPrinter(host, PrinterPort, PrinterColumns);
    }
}
