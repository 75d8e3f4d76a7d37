/*
 * Holds the point-of-sale page's repository and report dependencies, plus a pending product id and
 * quantity. Its PrepareWindow does nothing when the window opens.
 */
using WinRT.Welnovik_AppVtableClasses;
using Welnovik.App.Services;
using Welnovik.Core.Abstractions;
using Welnovik.Core.Enums;
using Welnovik.Data.Entities;

namespace Welnovik.App.Views;

public partial class PosPage : ContentView, IWindowContent
{
    private readonly IInvoiceRepository _invoices;
    private readonly IInvoiceItemRepository _items;
    private readonly IProductRepository _products;
    private readonly IReportService _reports;
    private int _pendingProductId;
    /// <summary>
    /// A pending quantity starts at one unit.
    /// </summary>
    private decimal _pendingQuantity = 1m;

    public string WindowTitle => "نقطة بيع متقدمة";

    public void PrepareWindow()
    {
    }
}
