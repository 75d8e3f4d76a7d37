/*
 * Defines the contracts for barcode scanning, receipt printing and biometric checks, plus
 * no-hardware implementations and the receipt data that printers consume. NoBiometricAuth and
 * ManualBarcodeScanner report themselves unavailable and return false or null. NullReceiptPrinter
 * reports itself available and keeps each printed document in memory.
 */
namespace Welnovik.Core.Hardware;

/// <summary>قارئ الباركود. يرجع `null` لو ما في جهاز أو المستخدم لغى.</summary>
public interface IBarcodeScanner
{
    Task<bool> IsAvailableAsync(CancellationToken ct = default);
    Task<string?> ScanOnceAsync(CancellationToken ct = default);
}

/// <summary>طابعة إيصال حرارية. ESC/POS عبر TCP/USB حسب التطبيق.</summary>
public interface IReceiptPrinter
{
    string Name { get; }
    Task<bool> IsAvailableAsync(CancellationToken ct = default);
    Task PrintAsync(ReceiptDocument doc, CancellationToken ct = default);
    Task OpenDrawerAsync(CancellationToken ct = default);
}

/// <summary>بصمة/Face ID/PIN للمبدلين.</summary>
public interface IBiometricAuth
{
    Task<bool> IsAvailableAsync(CancellationToken ct = default);
    Task<bool> AuthenticateAsync(string reason, CancellationToken ct = default);
}

// ---------------------------------------------------------------------------
// تنفيذ وهمي (لاختبارات وللأجهزة اللي ما عندها الأجهزة).
// ---------------------------------------------------------------------------
public sealed class NoBiometricAuth : IBiometricAuth
{
    /// <summary>
    /// Both members ignore their arguments and return false, so authentication never succeeds
    /// through this type.
    /// </summary>
    public Task<bool> IsAvailableAsync(CancellationToken ct = default) => Task.FromResult(false);
    public Task<bool> AuthenticateAsync(string reason, CancellationToken ct = default) => Task.FromResult(false);
}

public sealed class ManualBarcodeScanner : IBarcodeScanner
{
    public Task<bool> IsAvailableAsync(CancellationToken ct = default) => Task.FromResult(false);
    /// <summary>
    /// Returns null, the same result the interface gives for a missing device or a cancelled scan.
    /// </summary>
    public Task<string?> ScanOnceAsync(CancellationToken ct = default) => Task.FromResult<string?>(null);
}

public sealed class NullReceiptPrinter : IReceiptPrinter
{
    public string Name => "محاكي طابعة (للاختبار)";
    /// <summary>
    /// Collects documents in call order; nothing in this class clears it.
    /// </summary>
    public List<ReceiptDocument> Printed { get; } = new();
    /// <summary>
    /// Always reports available, so print paths run against this printer.
    /// </summary>
    public Task<bool> IsAvailableAsync(CancellationToken ct = default) => Task.FromResult(true);
    public Task PrintAsync(ReceiptDocument doc, CancellationToken ct = default) { Printed.Add(doc); return Task.CompletedTask; }
    /// <summary>
    /// Does nothing and records nothing, unlike PrintAsync.
    /// </summary>
    public Task OpenDrawerAsync(CancellationToken ct = default) => Task.CompletedTask;
}

/// <summary>
/// وصف منطقي للإيصال مستقل عن ESC/POS أو PDF.
/// كل طابعة خدمة تحوله لما يناسبه.
/// </summary>
public sealed class ReceiptDocument
{
    public string Header { get; init; } = "";
    /// <summary>
    /// Properties without an initializer, like this one, stay null unless set, unlike Header and
    /// InvoiceNo, which default to "".
    /// </summary>
    public string CompanyAddress { get; init; }
    public string CompanyPhone { get; init; }
    public string CompanyTaxNo { get; init; }
    public string InvoiceNo { get; init; } = "";
    /// <summary>
    /// Defaults to the UTC time at which the object is created.
    /// </summary>
    public DateTime IssuedAt { get; init; } = DateTime.UtcNow;
    public string CashierName { get; init; }
    public string CustomerName { get; init; }
    public List<ReceiptLine> Lines { get; init; } = new();
    /// <summary>
    /// The totals are set independently; nothing here derives or checks GrandTotal against Subtotal
    /// plus TaxTotal.
    /// </summary>
    public decimal Subtotal { get; init; }
    public decimal TaxTotal { get; init; }
    public decimal GrandTotal { get; init; }
    public string PaymentMethod { get; init; } = "cash";
    /// <summary>Currency code every amount is printed in (the company's currency).</summary>
    public string Currency { get; init; } = "EGP";
    public decimal Paid { get; init; }
    /// <summary>
    /// Change is not computed from Paid and GrandTotal.
    /// </summary>
    public decimal Change { get; init; }
    public string Footer { get; init; }
    public string QrPayload { get; init; }
}

public sealed class ReceiptLine
{
    public string Name { get; init; } = "";
    public decimal Quantity { get; init; }
    public decimal UnitPrice { get; init; }
    /// <summary>
    /// Not derived from Quantity times UnitPrice. Quantity is a decimal, so fractional amounts such
    /// as 1.5 fit.
    /// </summary>
    public decimal LineTotal { get; init; }
}
