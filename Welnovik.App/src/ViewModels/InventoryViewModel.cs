using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.App.Services;
using Welnovik.App.Views;
using Welnovik.Data;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;

namespace Welnovik.App.ViewModels;

/// <summary>
/// المخزون: بطاقات KPI الأربع (إجمالي البنود/قيمة المخزون/مخزون منخفض/نفد)
/// + فلتر التصنيف + بحث + جدول الأصناف. KPI كلها محلية من الأصناف المحمّلة.
/// </summary>
public partial class InventoryViewModel : ObservableObject
{
    private readonly ProductRepository _products;
    private readonly CategoryRepository _categories;

    public ObservableCollection<Product> Products { get; } = new ObservableCollection<Product>();
    public ObservableCollection<Category> Categories { get; } = new ObservableCollection<Category>();

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string searchText = "";
    [ObservableProperty] private long? filterCategoryId;
    /// <summary>The category picked on the page; it sets FilterCategoryId and reloads.</summary>
    [ObservableProperty] private Category? filterCategory;
    partial void OnFilterCategoryChanged(Category? value)
    {
        FilterCategoryId = value?.ServerId;
        _ = LoadAsync();
    }
    /// <summary><c>all</c> | <c>low</c> | <c>out</c>.</summary>
    [ObservableProperty] private string? stockFilter;
    [ObservableProperty] private string totalItemsText = "0";
    [ObservableProperty] private string totalItemsSubText = "0 تصنيفات";
    [ObservableProperty] private string stockValueText = "0.00";
    [ObservableProperty] private string lowText = "0";
    [ObservableProperty] private string outText = "0";

    /// <summary>يعاد حسابها عند كل تغيير في قائمة الأصناف: الإجمالي والقيمة والمنخفض
    /// والنفد معاً؛ الخدمات لا تُحتسب في المنخفض والنفد.</summary>
    private void RecomputeTiles()
    {
        TotalItemsText = Products.Count.ToString();
        TotalItemsSubText = $"{Categories.Count} تصنيفات";
        // Value is cost times quantity, e.g. 2.50 × 4 = 10.00. A negative quantity lowers the
        // total.
        StockValueText = Products.Sum(p => p.CostPrice * p.StockQuantity).ToString("N2");
        // With MinStock 5, quantities 1 to 5 count as low and 0 or below counts as out. The bounds
        // must match the filters in LoadAsync.
        LowText = Products.Count(p => !p.IsService && p.StockQuantity > 0 && p.StockQuantity <= p.MinStock).ToString();
        OutText = Products.Count(p => !p.IsService && p.StockQuantity <= 0).ToString();
    }

    public InventoryViewModel(ProductRepository products, CategoryRepository categories)
    {
        _products = products;
        _categories = categories;
        // Every Add and the Clear trigger a recompute, so loading n products recomputes n+1 times.
        // The tiles describe the shown, filtered list, not all stock.
        Products.CollectionChanged += (_, __) => RecomputeTiles();
    }

    /// <summary>يحمّل التصنيفات مرة واحدة، ثم يبحث في الأصناف المحلية (حتى 200)
    /// بالنص والتصنيف، ويطبّق فلتر المخزون <c>low</c>/<c>out</c> محلياً.</summary>
    [RelayCommand]
    public async Task LoadAsync()
    {
        if (IsBusy) return;
        IsBusy = true;
        try
        {
            // Categories load only while the collection is empty. With no active categories, the
            // query runs again on every load.
            if (Categories.Count == 0)
                foreach (var c in await _categories.ActiveAsync())
                    Categories.Add(c);

            // The 200 limit applies before the low/out filter, so that filter only sees those 200
            // products.
            var list = await _products.SearchAsync(
                string.IsNullOrWhiteSpace(SearchText) ? null : SearchText,
                FilterCategoryId, 200);
            if (StockFilter == "low")
                list = list.Where(p => !p.IsService && p.StockQuantity > 0 && p.StockQuantity <= p.MinStock).ToList();
            if (StockFilter == "out")
                list = list.Where(p => !p.IsService && p.StockQuantity <= 0).ToList();
            Products.Clear();
            foreach (var p in list)
                Products.Add(p);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>يفتح نموذج تعديل رصيد الصنف كصفحة مودال، ويمرّر
    /// <c>productId</c> في وسائط الملاحة.</summary>
    [RelayCommand]
    public void AdjustStock(Product? product)
    {
        // Products without a ServerId open no dialog.
        if (product?.ServerId is not { } id) return;
        Nav.Open<StockAdjustModalPage>(new Dictionary<string, object?> { ["productId"] = id },
                                       "stock-adjust-" + id, "modal");
    }

    /// <summary>يفتح نموذج التحويل بين المخازن كصفحة مودال مستقلة (غير مربوطة
    /// بصنف معيّن، على خلاف <c>AdjustStock</c>).</summary>
    [RelayCommand]
    public void OpenTransfer()
        => Nav.Open<StockTransferModalPage>(null, "stock-transfer", "modal");
}
