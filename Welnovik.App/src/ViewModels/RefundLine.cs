using CommunityToolkit.Mvvm.ComponentModel;

namespace Welnovik.App.ViewModels;

/// <summary>One line in the refund calculator: how much qty the cashier wants to refund.</summary>
public partial class RefundLine : ObservableObject
{
    public long ProductId { get; init; }
    public string Sku { get; init; } = "";
    public string Name { get; init; } = "";
    public decimal UnitPrice { get; init; }
    public decimal OriginalQty { get; init; }

    /// <summary>Tax % of this invoice line.</summary>
    public decimal TaxRate { get; init; } = 14m;

    [ObservableProperty] private bool isSelected;

    [ObservableProperty]
    private decimal quantity;

    /// <summary>
    /// An unselected line contributes 0 whatever quantity it holds.
    /// </summary>
    public decimal Refund => IsSelected ? Math.Round(UnitPrice * Quantity, 2) : 0;

    /// <summary>
    /// Refund is computed, so a change to either input must raise its notification for bindings to
    /// update.
    /// </summary>
    partial void OnIsSelectedChanged(bool value) => OnPropertyChanged(nameof(Refund));
    partial void OnQuantityChanged(decimal value) => OnPropertyChanged(nameof(Refund));
}
