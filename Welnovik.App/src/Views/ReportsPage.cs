/*
 * Builds the row template for a trainer commission table. Each row is a grid of five equal-width
 * columns holding labels bound to a commission row's name, percent text, accrued, paid and
 * outstanding values.
 */
namespace Welnovik.App.Views;

using global::System;
using global::System.Runtime;
using global::Microsoft.Maui.Controls;

public partial class ReportsPage : global::Microsoft.Maui.Controls.ContentView,
	global::Welnovik.App.Services.IWindowContent
{
	/// <summary>
	/// Returns a new template on each call. MAUI runs the factory lambda once per realized item, so
	/// every row gets its own grid and labels.
	/// </summary>
	static global::Microsoft.Maui.Controls.DataTemplate CreateCommissionRowTemplate()
	{
		return new global::Microsoft.Maui.Controls.DataTemplate(() =>
		{
			var grid = new global::Microsoft.Maui.Controls.Grid();
			// Star columns split the width equally: a 500-unit-wide row gives each column 100. The
			// count must match the five cells added below.
			for (var i = 0; i < 5; i++)
				grid.ColumnDefinitions.Add(new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star));

			var name = new global::Microsoft.Maui.Controls.Label();
			// The typed lambda binds against the row item, which each label inherits from the
			// templated grid as its binding context.
			name.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
				static (global::Welnovik.Core.Models.TrainerCommissionRow row) => row.Name);
			AddCell(grid, name, 0);

			var pct = new global::Microsoft.Maui.Controls.Label();
			pct.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
				static (global::Welnovik.Core.Models.TrainerCommissionRow row) => row.PctText);
			AddCell(grid, pct, 1);

			var accrued = new global::Microsoft.Maui.Controls.Label();
			accrued.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
				static (global::Welnovik.Core.Models.TrainerCommissionRow row) => row.Accrued);
			AddCell(grid, accrued, 2);

			var paid = new global::Microsoft.Maui.Controls.Label();
			paid.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
				static (global::Welnovik.Core.Models.TrainerCommissionRow row) => row.Paid);
			AddCell(grid, paid, 3);

			var outstanding = new global::Microsoft.Maui.Controls.Label();
			outstanding.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
				static (global::Welnovik.Core.Models.TrainerCommissionRow row) => row.Outstanding);
			AddCell(grid, outstanding, 4);

			return grid;
		});

		// Without the column being set, every cell would default to column 0 and overlap.
		static void AddCell(global::Microsoft.Maui.Controls.Grid grid, global::Microsoft.Maui.Controls.View cell, int column)
		{
			global::Microsoft.Maui.Controls.Grid.SetColumn(cell, column);
			grid.Children.Add(cell);
		}
	}
}
