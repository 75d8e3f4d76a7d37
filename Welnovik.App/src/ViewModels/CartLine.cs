using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging.Messages;
using Welnovik.Data.Entities;

namespace Welnovik.App.ViewModels;

/// <summary>Observable line item.</summary>
public partial class CartLine : ObservableObject
{
    public string Sku   { get; init; } = "";
    public string Name  { get; init; } = "";
    public long   ProductId { get; init; }
    public decimal UnitPrice { get; init; }
    public decimal CostPrice { get; init; }
    public decimal TaxRate   { get; init; } = 14;

    /// <summary>
    /// Example: price 9.99, quantity 3, 10% discount gives 26.973, shown as 26.97; midpoints round
    /// to even.
    /// </summary>
    [ObservableProperty] private decimal quantity    = 1;
    [ObservableProperty] private decimal discountPct = 0;

    // Auto-recompute total when quantity or discount changes
    public decimal LineTotalGross => Math.Round(
        UnitPrice * Quantity * (1 - DiscountPct / 100), 2);

    /// <summary>
    /// LineTotalGross has no backing field, so these hooks raise its change notice; without them
    /// the screen keeps the old total.
    /// </summary>
    partial void OnQuantityChanged(decimal value) => OnPropertyChanged(nameof(LineTotalGross));
    partial void OnDiscountPctChanged(decimal value) => OnPropertyChanged(nameof(LineTotalGross));

    /// <summary>
    /// One more unit of the product: its line's quantity goes up, or a new line takes the product's
    /// own price and tax rate. Returns true when an existing line changed, which the cart raises no
    /// event for. A product without a ServerId never matches an existing line, so each add appends
    /// a separate line with ProductId 0.
    /// </summary>
    public static bool AddOne(ICollection<CartLine> cart, Product product)
    {
        var existing = cart.FirstOrDefault(l => l.ProductId == product.ServerId);
        if (existing is not null)
        {
            existing.Quantity += 1m;
            return true;
        }
        cart.Add(new CartLine
        {
            ProductId = product.ServerId ?? 0,
            Sku = product.Sku,
            Name = product.NameAr,
            UnitPrice = product.SalePrice,
            CostPrice = product.CostPrice,
            TaxRate = product.TaxRate,
        });
        return false;
    }
}
