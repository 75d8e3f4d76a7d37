/*
 * Turns a receipt document into one ESC/POS byte buffer and sends it to a network printer over raw
 * TCP. It also offers a reachability probe and a cash-drawer pulse. Each public operation opens
 * its own short-lived TcpClient, writes, flushes and disposes it. The configured timeout, linked
 * to the caller's token, limits only the connect step. RenderEscPos builds the whole receipt in
 * memory before any connection is made, padding text lines to a fixed column count and
 * interleaving them with command bytes from EscPos.
 */
using System.Net.Sockets;
using System.Text;

namespace Welnovik.Core.Hardware;

/// <summary>
/// ESC/POS thermal receipt printer over TCP (port 9100, the standard "raw
/// JetDirect" port used by almost every 80mm network receipt printer).
///
/// Renders an Arabic receipt: selects code page 864 on the printer but sends
/// the text as UTF-8 — verify against target hardware.
/// </summary>
public sealed class EscPosTcpPrinter : IReceiptPrinter
{
    private readonly string _host;
    private readonly int _port;
    private readonly int _connectTimeoutMs;
    /// <summary>
    /// Characters per printed line; this sets the separator length, the item-table widths and the
    /// right alignment of totals.
    /// </summary>
    private readonly int _columns;

    public string Name { get; }

    public EscPosTcpPrinter(string host, int port = 9100, int columns = 48, int connectTimeoutMs = 2000)
    {
        _host = host;
        _port = port;
        _columns = columns;
        _connectTimeoutMs = connectTimeoutMs;
        // Name is derived from the target endpoint, so two instances pointing at the same host and
        // port report the same name.
        Name = $"ESC/POS @ {host}:{port}";
    }

    public async Task<bool> IsAvailableAsync(CancellationToken ct = default)
    {
        try
        {
            using var client = new TcpClient();
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            // The linked source cancels on either the caller's token or the timeout. Any failure,
            // including caller cancellation, is reported as false rather than thrown.
            cts.CancelAfter(_connectTimeoutMs);
            await client.ConnectAsync(_host, _port, cts.Token);
            return client.Connected;
        }
        catch { return false; }
    }

    public async Task PrintAsync(ReceiptDocument doc, CancellationToken ct = default)
    {
        // Rendering happens first, so a rendering exception never opens a socket.
        var bytes = RenderEscPos(doc);
        using var client = new TcpClient();
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        cts.CancelAfter(_connectTimeoutMs);
        await client.ConnectAsync(_host, _port, cts.Token);
        await using var stream = client.GetStream();
        // The write and flush use the caller's token, not cts, so the timeout covers connecting
        // only. Errors here propagate to the caller.
        await stream.WriteAsync(bytes, ct);
        await stream.FlushAsync(ct);
    }

    /// <summary>
    /// The drawer pulse is sent on its own connection, so the drawer can be opened without printing
    /// anything.
    /// </summary>
    public async Task OpenDrawerAsync(CancellationToken ct = default)
    {
        // ESC p 0 50 250 — open drawer pulse on pin 2, 100ms, 500ms.
        byte[] cmd = [0x1B, 0x70, 0x00, 0x32, 0xFA];
        using var client = new TcpClient();
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        cts.CancelAfter(_connectTimeoutMs);
        await client.ConnectAsync(_host, _port, cts.Token);
        await using var stream = client.GetStream();
        await stream.WriteAsync(cmd, ct);
        await stream.FlushAsync(ct);
    }

    private byte[] RenderEscPos(ReceiptDocument d)
    {
        var ms = new MemoryStream();
        // Init resets the printer first so settings from a previous job do not leak into the code
        // page, alignment and size set next.
        ms.Write(EscPos.Init);
        ms.Write(EscPos.Cp864);
        ms.Write(EscPos.AlignCenter);
        ms.Write(EscPos.SizeLarge);
        WriteLine(ms, d.Header);
        ms.Write(EscPos.SizeNormal);
        if (!string.IsNullOrEmpty(d.CompanyAddress)) WriteLine(ms, d.CompanyAddress);
        if (!string.IsNullOrEmpty(d.CompanyPhone))   WriteLine(ms, "☎ " + d.CompanyPhone);
        if (!string.IsNullOrEmpty(d.CompanyTaxNo))   WriteLine(ms, "رقم ضريبي: " + d.CompanyTaxNo);
        // The dash count equals _columns, so the separator fills exactly one line.
        WriteLine(ms, new string('-', _columns));
        ms.Write(EscPos.AlignLeft);
        WriteLine(ms, "فاتورة: " + d.InvoiceNo);
        WriteLine(ms, $"التاريخ: {d.IssuedAt.ToLocalTime():yyyy-MM-dd HH:mm}");
        if (!string.IsNullOrEmpty(d.CashierName)) WriteLine(ms, "كاشير: " + d.CashierName);
        if (!string.IsNullOrEmpty(d.CustomerName)) WriteLine(ms, "عميل: " + d.CustomerName);
        WriteLine(ms, new string('-', _columns));
        // The widths always sum to _columns. With the default 48, the name gets 28 and quantity,
        // price and total get 6, 7 and 7.
        WriteLine(ms, PadColumns("الصنف", "كمية", "سعر", "إجمالي", _columns - 20, 6, 7, 7));
        WriteLine(ms, new string('-', _columns));
        foreach (var l in d.Lines)
        {
            // Quantity drops trailing zeros (2.50 prints as 2.5), while price and total always
            // show two decimals.
            WriteLine(ms, PadColumns(l.Name, l.Quantity.ToString("0.##"), l.UnitPrice.ToString("0.00"), l.LineTotal.ToString("0.00"), _columns - 20, 6, 7, 7));
        }
        WriteLine(ms, new string('-', _columns));
        WriteLine(ms, RightPad($"الإجمالي قبل الضريبة:", Helpers.MoneyFormatter.Format(d.Subtotal, d.Currency, 2)));
        WriteLine(ms, RightPad($"الضريبة:", Helpers.MoneyFormatter.Format(d.TaxTotal, d.Currency, 2)));
        // Only the grand total line is printed large; the size is reset right after it.
        ms.Write(EscPos.SizeLarge);
        WriteLine(ms, RightPad("الإجمالي:", Helpers.MoneyFormatter.Format(d.GrandTotal, d.Currency, 2)));
        ms.Write(EscPos.SizeNormal);
        WriteLine(ms, RightPad("المدفوع:", Helpers.MoneyFormatter.Format(d.Paid, d.Currency, 2)));
        // Change is printed only when positive.
        if (d.Change > 0) WriteLine(ms, RightPad("الباقي:", Helpers.MoneyFormatter.Format(d.Change, d.Currency, 2)));
        WriteLine(ms, "طريقة الدفع: " + ArPaymentMethod(d.PaymentMethod));
        WriteLine(ms, "");

        // ZATCA QR (Tag-Length-Value). Empty payload skips the block — used
        // by non-Egypt tenants so a default receipt doesn't print a useless QR.
        if (!string.IsNullOrEmpty(d.QrPayload))
        {
            // The QR is centered and alignment is then restored to left so later text is
            // unaffected.
            ms.Write(EscPos.AlignCenter);
            ms.Write(EscPos.QrCode(d.QrPayload));
            ms.Write(EscPos.AlignLeft);
            WriteLine(ms, "");
        }

        if (!string.IsNullOrEmpty(d.Footer))
        {
            ms.Write(EscPos.AlignCenter);
            WriteLine(ms, d.Footer);
            ms.Write(EscPos.AlignLeft);
        }
        WriteLine(ms, "شكراً لتعاملكم معنا");
        // Five line feeds advance the paper past the print head before the cut.
        ms.Write(EscPos.Feed(5));
        ms.Write(EscPos.Cut);
        return ms.ToArray();
    }

    private static void WriteLine(MemoryStream ms, string text)
    {
        // CP-864 mapping is printer-specific; we send UTF-8 by default and
        // many modern printers auto-detect. Hardware teams should verify.
        var bytes = Encoding.UTF8.GetBytes(text + "\n");
        // Each call emits the text plus one newline, so every WriteLine becomes one printed line.
        ms.Write(bytes);
    }

    private string PadColumns(string name, string qty, string price, string total,
                              int nameWidth, int qtyWidth, int priceWidth, int totalWidth)
    {
        // Names longer than nameWidth are truncated and shorter ones are padded, which keeps the
        // numeric columns aligned. The numbers are left-padded but never truncated.
        name = name.Length > nameWidth ? name[..nameWidth] : name.PadRight(nameWidth);
        qty = qty.PadLeft(qtyWidth);
        price = price.PadLeft(priceWidth);
        total = total.PadLeft(totalWidth);
        return name + qty + price + total;
    }

    /// <summary>
    /// Label and value are right-aligned to the full line width. A string already longer than
    /// _columns comes back unchanged.
    /// </summary>
    private string RightPad(string label, string value) => (label + " " + value).PadLeft(_columns);

    /// <summary>
    /// Unknown codes pass through as given. Null stays null, and the concatenation then prints only
    /// the label.
    /// </summary>
    private static string? ArPaymentMethod(string? m) => m switch
    {
        "cash"          => "نقدي",
        "card"          => "بطاقة",
        "wallet"        => "محفظة إلكترونية",
        "credit"        => "آجل",
        "bank_transfer" => "تحويل بنكي",
        "mixed"         => "مختلط",
        _               => m,
    };
}

/// <summary>Minimal ESC/POS command set.</summary>
internal static class EscPos
{
    public static readonly byte[] Init         = [0x1B, 0x40];
    public static readonly byte[] Cp864        = [0x1B, 0x74, 0x16]; // code page 864 (Arabic)
    public static readonly byte[] AlignLeft    = [0x1B, 0x61, 0x00];
    public static readonly byte[] AlignCenter  = [0x1B, 0x61, 0x01];
    public static readonly byte[] AlignRight   = [0x1B, 0x61, 0x02];
    public static readonly byte[] SizeNormal   = [0x1D, 0x21, 0x00];
    public static readonly byte[] SizeLarge    = [0x1D, 0x21, 0x11];
    public static readonly byte[] BoldOn       = [0x1B, 0x45, 0x01];
    public static readonly byte[] BoldOff      = [0x1B, 0x45, 0x00];
    public static readonly byte[] Cut          = [0x1D, 0x56, 0x42, 0x00]; // partial cut
    /// <summary>
    /// Returns one line-feed byte per requested line; zero gives an empty array.
    /// </summary>
    public static byte[] Feed(int lines) { var b = new byte[lines]; for (int i = 0; i < lines; i++) b[i] = 0x0A; return b; }

    /// <summary>
    /// ESC/POS QR code via the GS ( k function (used by Epson, Star,
    /// Bixolon, Xprinter — most thermal 80mm clones share this command).
    /// </summary>
    public static byte[] QrCode(string payload)
    {
        // The byte count of the UTF-8 encoding, not the character count, drives the length header
        // below.
        var dataBytes = System.Text.Encoding.UTF8.GetBytes(payload);
        var ms = new MemoryStream();
        // Model 2, module size 6, error correction M.
        ms.Write([0x1D, 0x28, 0x6B, 0x04, 0x00, 0x31, 0x41, 0x32, 0x00]); // model: 2
        ms.Write([0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x43, 0x06]);       // size: 6
        ms.Write([0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x45, 0x31]);       // ecLevel: M
        // Store data: two-byte length header (payload length + 3)
        var pL = (byte)((dataBytes.Length + 3) % 256);
        var pH = (byte)((dataBytes.Length + 3) / 256);
        // The store command's length counts the payload plus its three function bytes and is split
        // low byte first. For example, a 300-byte payload gives 303, so pL is 47 and pH is 1.
        ms.Write([0x1D, 0x28, 0x6B, pL, pH, 0x31, 0x50, 0x30]);
        ms.Write(dataBytes);
        // Print stored QR
        ms.Write([0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x51, 0x30]);
        // Returns setup, store and print commands in that order; the print command only prints
        // what the store command placed in the printer's symbol buffer.
        return ms.ToArray();
    }
}
