/*
 * Tests send ESC/POS output from the network printer to a loopback TCP listener that records each
 * connection's bytes, then check the command stream. Listen starts listening before it returns the
 * port, so the printer can connect at once. Its task finishes only after the expected number of
 * connections have closed. Other tests check that optional blocks are left out and that an
 * unreachable printer reports unavailable and throws.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Welnovik.Core.Hardware;

namespace Welnovik.Tests;

public class PrinterTests
{
    /// <summary>
    /// GS V followed by 0x42 and 0x00, expected as a receipt's final four bytes.
    /// </summary>
    static readonly byte[] Cut = [0x1D, 0x56, 0x42, 0x00];

    /// <summary>Accepts <paramref name="count"/> connections on 127.0.0.1 and returns the bytes each sent.</summary>
    static (int Port, Task<List<byte[]>> Received) Listen(int count)
    {
        // Port 0 lets the OS choose a free port, which is read back from LocalEndpoint on return.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        async Task<List<byte[]>> Run()
        {
            var all = new List<byte[]>();
            try
            {
                for (var i = 0; i < count; i++)
                {
                    using var client = await listener.AcceptTcpClientAsync();
                    var ms = new MemoryStream();
                    // Reads until the sender closes, so every printer call must close its socket
                    // before the next connection is accepted.
                    await client.GetStream().CopyToAsync(ms);
                    all.Add(ms.ToArray());
                }
            }
            finally { listener.Stop(); }
            return all;
        }
        return (((IPEndPoint)listener.LocalEndpoint).Port, Run());
    }

    /// <summary>
    /// A fixed UTC instant; the assertion formats its local time, so the test passes in any time
    /// zone.
    /// </summary>
    static readonly DateTime IssuedUtc = new(2026, 1, 2, 3, 4, 0, DateTimeKind.Utc);

    static ReceiptDocument Doc(string? qr, decimal change) => new()
    {
        Header = "Welnovik", InvoiceNo = "INV-1", IssuedAt = IssuedUtc,
        Lines = [new ReceiptLine { Name = "كولا", Quantity = 2.5m, UnitPrice = 12m, LineTotal = 30m }],
        Subtotal = 26.32m, TaxTotal = 3.68m, GrandTotal = 30m, Paid = 30m + change, Change = change,
        PaymentMethod = "card", QrPayload = qr!,
    };

    [Fact]
    public async Task Receipt_and_drawer_pulse_reach_the_network_printer()
    {
        // Three connections: the availability probe, the receipt, then the drawer pulse, which
        // puts the receipt at index 1.
        var (port, received) = Listen(3);
        var printer = new EscPosTcpPrinter("127.0.0.1", port);
        Assert.True(await printer.IsAvailableAsync());
        await printer.PrintAsync(Doc("QR-DATA", 20m));
        await printer.OpenDrawerAsync();
        var sent = await received.WaitAsync(TimeSpan.FromSeconds(10));

        var receipt = sent[1];
        var text = Encoding.UTF8.GetString(receipt);
        // ESC @ resets the printer, then ESC t selects a code page.
        Assert.Equal([0x1B, 0x40, 0x1B, 0x74, 0x16], receipt[..5]);
        foreach (var part in new[] { "Welnovik", "فاتورة: INV-1", $"التاريخ: {IssuedUtc.ToLocalTime():yyyy-MM-dd HH:mm}", "كولا", "2.5", "30.00",
                                     "الإجمالي: 30.00 ج.م", "الضريبة: 3.68 ج.م", "الباقي: 20.00 ج.م", "طريقة الدفع: بطاقة", "QR-DATA" })
            Assert.Contains(part, text);
        Assert.Contains("\u001d(k\u000a\u0000" + "1P0QR-DATA", text); // GS ( k, store 7+3 bytes
        // The receipt ends with five line feeds and the cut, which are its last 9 bytes.
        Assert.Equal([.. Enumerable.Repeat((byte)0x0A, 5), .. Cut], receipt[^9..]);
        // ESC p on pin 0 with two timing bytes opens the drawer.
        Assert.Equal([0x1B, 0x70, 0x00, 0x32, 0xFA], sent[2]);

        // The null printer sends nothing and records each document in Printed, even one with a
        // null QR.
        var kept = new NullReceiptPrinter();
        await kept.PrintAsync(Doc(null, 0));
        Assert.Single(kept.Printed);
    }

    [Fact]
    public async Task Receipt_without_qr_or_change_leaves_those_blocks_out()
    {
        var (port, received) = Listen(1);
        await new EscPosTcpPrinter("127.0.0.1", port).PrintAsync(Doc("", 0m));
        var text = Encoding.UTF8.GetString((await received.WaitAsync(TimeSpan.FromSeconds(10)))[0]);
        // An empty QR payload and zero change leave out the QR store command and the change line.
        Assert.DoesNotContain("\u001d(k", text);
        Assert.DoesNotContain("الباقي", text);
    }

    [Fact]
    public async Task Absent_printer_is_unavailable_and_printing_throws()
    {
        // The 1000 ms connect timeout keeps the failing probe short.
        var printer = new EscPosTcpPrinter("127.0.0.1", LocalApi.FreePort(), connectTimeoutMs: 1000);
        Assert.False(await printer.IsAvailableAsync());
        await Assert.ThrowsAsync<SocketException>(() => printer.PrintAsync(Doc(null, 0)));
        await Assert.ThrowsAsync<SocketException>(() => printer.OpenDrawerAsync());
    }
}
