/*
 * Shows branch inventory as a chart on the reports page. RenderInventoryChart clears the old
 * chart, then, if there are branch rows, places a new drawable in a transparent GraphicsView. The
 * drawable copies the first ten rows and their maxima.
 */
using Microsoft.Maui.Graphics;
using Welnovik.App.Services;
using Welnovik.Core.Models;
using DataRow = System.Data.DataRow;

namespace Welnovik.App.Views;

public partial class ReportsPage : ContentView, IWindowContent
{

    private void RenderInventoryChart()
    {
        // Clearing the host and fields before the empty check means an empty branch list leaves no
        // stale chart showing.
        InventoryChartHost.Content = null;
        _inventoryChartView = null;
        _inventoryChartDrawable = null;

        if (_viewModel.InventoryByBranch.Count == 0)
        {
            return;
        }

        _inventoryChartDrawable = new BranchInventoryChartDrawable(_viewModel.InventoryByBranch);
        _inventoryChartView = new GraphicsView
        {
            Drawable = _inventoryChartDrawable,
            BackgroundColor = Colors.Transparent
        };
        InventoryChartHost.Content = _inventoryChartView;
    }


    private sealed partial class BranchInventoryChartDrawable : IDrawable
    {
        public BranchInventoryChartDrawable(IReadOnlyList<InventoryBranchRow> rows)
        {
            // Only the first ten rows are kept, in the order given.
            var ordered = rows.Take(10).ToArray();
            _categories = ordered.Select(row => row.BranchName).ToArray();
            _unitValues = ordered.Select(row => (double)row.TotalUnits).ToArray();
            _costValues = ordered.Select(row => (double)row.CostValue).ToArray();
            _workingUnits = new double[_unitValues.Length];
            _workingCosts = new double[_costValues.Length];
            // The floor of 1 keeps the scale positive: with no rows or all-zero units, the maximum
            // becomes 1.
            _maxUnits = Math.Max(1d, _unitValues.DefaultIfEmpty(0d).Max());
            _maxCost = Math.Max(1d, _costValues.DefaultIfEmpty(0d).Max());
            _animationStartedAt = DateTime.UtcNow;
        }
    }
}
