namespace Welnovik.Core.Helpers;

/// <summary>
/// Stock/balance consistency checker: recomputes expected stock and balance
/// positions from source-of-truth movements and compares them with the
/// current state. Pure in-memory — callers fetch whatever they need.
///
/// Typical use: after cloud sync pulls, verify that local stock/balance
/// deltas line up with what the cloud replay produced.
/// </summary>
public sealed record DriftLine(
    string Kind,          // "stock" | "customer_balance" | "supplier_balance"
    string EntityKey,     // "product=… branch=…" | "customer_id" | "supplier_id"
    decimal Expected,
    decimal Actual)
{
    /// <summary>
    /// Positive means the live value is above what opening plus recorded deltas predicts; negative
    /// means it is below.
    /// </summary>
    public decimal Delta => Actual - Expected;
}

public sealed record DriftReport(IReadOnlyList<DriftLine> Lines)
{
    /// <summary>
    /// Compare returns the shared Empty instance when nothing drifts, so an empty line list is the
    /// only sign of a clean report.
    /// </summary>
    public bool IsClean => Lines.Count == 0;
    public static DriftReport Empty { get; } = new([]);
}

public sealed class StockConsistencyChecker
{
    /// <summary>
    /// Deltas accumulate per key, so several movements for the same product and branch sum into one
    /// entry and a repeated call adds again rather than replacing.
    /// </summary>
    private readonly Dictionary<(long productId, long branchId), decimal> _stockDelta = [];
    private readonly Dictionary<long, decimal> _customerBalanceDelta = [];
    private readonly Dictionary<long, decimal> _supplierBalanceDelta = [];

    public void RecordStockDelta(long productId, long branchId, decimal delta)
    {
        var key = (productId, branchId);
        _stockDelta[key] = _stockDelta.GetValueOrDefault(key) + delta;
    }

    public void RecordCustomerBalanceDelta(long customerId, decimal delta)
        => _customerBalanceDelta[customerId] = _customerBalanceDelta.GetValueOrDefault(customerId) + delta;

    public void RecordSupplierBalanceDelta(long supplierId, decimal delta)
        => _supplierBalanceDelta[supplierId] = _supplierBalanceDelta.GetValueOrDefault(supplierId) + delta;

    /// <summary>
    /// Aggregate another checker's recorded deltas into this one. Useful
    /// when each per-branch sync worker tracks its own slice and a parent
    /// orchestrator wants one final drift report.
    /// </summary>
    public void MergeFrom(StockConsistencyChecker other)
    {
        // Goes through the Record methods so keys present in both checkers add together instead of
        // overwriting each other.
        foreach (var (k, d) in other._stockDelta) RecordStockDelta(k.productId, k.branchId, d);
        foreach (var (k, d) in other._customerBalanceDelta) RecordCustomerBalanceDelta(k, d);
        foreach (var (k, d) in other._supplierBalanceDelta) RecordSupplierBalanceDelta(k, d);
    }

    /// <summary>
    /// Combine per-branch checkers into a single tenant-wide consistency
    /// report. Equivalent to calling <see cref="MergeFrom"/> on a fresh
    /// checker. Returned checker carries no opening/actual snapshots — call
    /// <see cref="Compare"/> to produce a report.
    /// </summary>
    public static StockConsistencyChecker Merge(IEnumerable<StockConsistencyChecker> checkers)
    {
        var combined = new StockConsistencyChecker();
        // An empty sequence yields a checker with no deltas, whose Compare always returns Empty.
        foreach (var c in checkers) combined.MergeFrom(c);
        return combined;
    }

    /// <summary>
    /// Compare <paramref name="openingStock"/> + deltas against
    /// <paramref name="actualStock"/>. <paramref name="tolerance"/> absorbs
    /// rounding noise from per-line vs per-row rounding;
    /// default 0.01. Balances use the same tolerance.
    /// </summary>
    public DriftReport Compare(
        IReadOnlyDictionary<(long productId, long branchId), decimal> openingStock,
        IReadOnlyDictionary<(long productId, long branchId), decimal> actualStock,
        IReadOnlyDictionary<long, decimal>? openingCustomerBalances = null,
        IReadOnlyDictionary<long, decimal>? actualCustomerBalances = null,
        IReadOnlyDictionary<long, decimal>? openingSupplierBalances = null,
        IReadOnlyDictionary<long, decimal>? actualSupplierBalances = null,
        decimal tolerance = 0.01m)
    {
        var lines = new List<DriftLine>();

        // Only keys with a recorded delta are checked; an item that changed with no recorded
        // movement never shows up here.
        foreach (var (k, δ) in _stockDelta)
        {
            // A key missing from either snapshot counts as zero, so a new product with no opening
            // row is expected to equal its delta.
            var expected = openingStock.GetValueOrDefault(k) + δ;
            var actual = actualStock.GetValueOrDefault(k);
            // Strictly greater than, so a gap of exactly 0.01 at the default tolerance is not
            // reported.
            if (Math.Abs(expected - actual) > tolerance)
                lines.Add(new DriftLine("stock", $"product={k.productId} branch={k.branchId}", expected, actual));
        }

        AppendBalanceDrift(lines, "customer_balance",
            _customerBalanceDelta, openingCustomerBalances, actualCustomerBalances, tolerance);
        AppendBalanceDrift(lines, "supplier_balance",
            _supplierBalanceDelta, openingSupplierBalances, actualSupplierBalances, tolerance);

        return lines.Count == 0 ? DriftReport.Empty : new DriftReport(lines);
    }

    private static void AppendBalanceDrift(
        List<DriftLine> lines, string kind,
        Dictionary<long, decimal> deltas,
        IReadOnlyDictionary<long, decimal>? opening,
        IReadOnlyDictionary<long, decimal>? actual,
        decimal tolerance)
    {
        // With no deltas of this kind the snapshots are never read, so passing null for them is
        // fine.
        if (deltas.Count == 0) return;
        // Null snapshots turn into empty maps, so every balance is taken as zero opening or zero
        // actual.
        opening ??= new Dictionary<long, decimal>();
        actual ??= new Dictionary<long, decimal>();
        foreach (var (k, δ) in deltas)
        {
            var expected = opening.GetValueOrDefault(k) + δ;
            var act = actual.GetValueOrDefault(k);
            if (Math.Abs(expected - act) > tolerance)
                lines.Add(new DriftLine(kind, k.ToString(), expected, act));
        }
    }
}
