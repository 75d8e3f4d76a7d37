namespace Welnovik.Core.Helpers;

/// <summary>
/// Centralized VAT/tax math. Two conventions matter:
///   1. <b>Line gross</b> — what the buyer pays for the line including VAT
///      ("price-includes-tax" / Egyptian B2C convention). Most POS UIs
///      display unit price + quantity and expect the subtotal to be the
///      gross.
///   2. <b>Line net</b> — the deductible subtotal under
///      <c>vat_base = 'net'</c>; used for customers who charge VAT on top
///      (e.g., B2B).
///
/// All methods are pure — no DB, no I/O. Cache the result on the dto and
/// don't recompute on every UI refresh.
/// </summary>
public static class TaxCalculator
{
    /// <summary>Compute net + tax breakdown from a gross (price-includes-tax) amount.</summary>
    public static (decimal net, decimal tax) ExtractFromGross(decimal gross, decimal vatPct)
    {
        // Zero or negative VAT puts the whole rounded gross into net.
        if (vatPct <= 0) return (Round(gross), 0m);
        // Example: 114.00 at 14% gives net 100.00 and tax 14.00; 10.00 at 14% gives net 8.77 and
        // tax 1.23.
        var net = Round(gross / (1m + vatPct / 100m));
        // The tax is not rounded again; gross arrives rounded from LineGross, so the residual
        // stays at two places.
        var tax = gross - net; // residual to keep net+tax == gross exactly
        return (net, tax);
    }

    /// <summary>Compute gross + tax breakdown from a net amount.</summary>
    public static (decimal tax, decimal gross) AddToNet(decimal net, decimal vatPct)
    {
        if (vatPct <= 0) return (0m, Round(net));
        // Rounds only the gross; tax is the difference, so a net with more than two decimals gives
        // an unrounded tax.
        var gross = Round(net + net * vatPct / 100m);
        return (gross - net, gross);
    }

    /// <summary>
    /// Line-level gross amount when the line's unit price is the gross
    /// (price-includes-tax convention). <c>discountPct = 0..100</c>.
    /// </summary>
    public static decimal LineGross(decimal unitPrice, decimal quantity, decimal discountPct)
    {
        var raw = unitPrice * quantity;
        // A discount of 0 or below is ignored; a value above 100 makes the line negative.
        if (discountPct > 0) raw *= (1m - discountPct / 100m);
        // Example: 3 x 12.50 with 10% off gives 33.75.
        return Round(raw);
    }

    /// <summary>
    /// Sum a set of (gross, vatPct) lines into net, tax and gross totals
    /// with banker's rounding.
    /// </summary>
    public static (decimal net, decimal tax, decimal gross) Totals(IEnumerable<(decimal gross, decimal vatPct)> lines)
    {
        decimal n = 0, t = 0, g = 0;
        foreach (var (gross, vatPct) in lines)
        {
            // Each line is split and rounded by itself before summing, which is why the totals can
            // differ by a cent from splitting the summed gross.
            var (net, tax) = ExtractFromGross(gross, vatPct);
            n += net;
            t += tax;
            g += gross;
        }
        return (Round(n), Round(t), Round(g));
    }

    /// <summary>
    /// Banker's rounding: 2.345 becomes 2.34 and 2.355 becomes 2.36.
    /// </summary>
    public static decimal Round(decimal v) => Math.Round(v, 2, MidpointRounding.ToEven);
}
