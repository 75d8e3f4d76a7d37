using System.Collections.ObjectModel;
using System.Diagnostics;
using Welnovik.App.Services;
using Welnovik.Core.Models;
using Welnovik.Core.Services;
using Welnovik.Data.Repositories;
// Disambiguate: READ-ONLY ringkasan penjualan harian untuk halaman Laporan.
using DailySalesRow = Welnovik.Core.Models.DailySalesRow;

namespace Welnovik.App.Views;

/// <summary>
/// Widget Laporan: ringkasan penjualan harian + filter rentang tanggal.
/// READ-ONLY murni — tidak ada tombol Setor, tidak ada buka/tutup kasir.
/// Membaca <see cref="ISaleRepository.GetDailySalesBreakdownAsync"/>.
/// </summary>
public partial class ReportsPage : ContentView, IWindowContent
{
	public ReportsPage()
	{
		InitializeComponent();
		History = [];
		Resources["HistoryRowTemplate"] = CreateDailySalesRowTemplate();
	}

	public ObservableCollection<DailySalesRow> History { get; }

	private async void OnLoaded(object? sender, EventArgs e)
	{
		// Semua DatePicker dimatikan native-nya. QuickDate disinkron
		// dari default picker.
		SyncQuickDateSelection();
		await LoadHistoryAsync();
	}

	#region Filter

	/// <summary>
	/// QuickDate dipilih (Today/7D/30D/All). Sengaja menutup menu, mengosongkan
	/// picker manual supaya filter mode tanggal konsisten, lalu muat ulang.
	/// </summary>
	private async void OnQuickDateSelectionChanged(object? sender, SelectionChangedEventArgs e)
	{
		if (TopStrip?.SelectedItem is not string mode)
			return;

		if (string.Equals(mode, "All", StringComparison.OrdinalIgnoreCase))
		{
			// Clearing the picker makes later reads of it fall back to today.
			if (DefaultDatePicker is not null) DefaultDatePicker.Date = null;
		}

		await LoadHistoryAsync();
		// The dropdown closes only after the reload has finished.
		TopStrip.IsDropDownOpen = false;
	}

	/// <summary>Kembalikan pilihan cepat ke default + muat ulang.</summary>
	private async void OnResetDates(object? sender, EventArgs e)
	{
		SyncQuickDateSelection();
		await LoadHistoryAsync();
	}

	/// <summary>
	/// Sinkron tombol QuickDate terpilih dari nilai picker manual/hari-ini.
	/// </summary>
	private void SyncQuickDateSelection()
	{
		// A null picker value counts as today, which selects "Today".
		var value = DefaultDatePicker?.Date ?? DateTime.Today;
		var day = value.Date;
		if (TopStrip is not null)
		{
			if (day == DateTime.Today)
				TopStrip.SelectedItem = "Today";
			else
				TopStrip.SelectedItem = (DateTime.Today - day).Days switch { >= 0 and <= 7 => "7", > 7 and <= 30 => "30", _ => "365" };
		}
	}

	/// <summary>
	/// Muat ulang <see cref="History"/> sesuai rentang Dari/Sampai.
	/// Tanggal di-snap ke awal hari → akhir hari.
	/// </summary>
	private async Task LoadHistoryAsync()
	{
		try
		{
			var now = DateTime.Now;
			// Default range is today only. It applies when no mode string is selected or the mode
			// is not recognised.
			DateTime? from = now.Date;
			DateTime? to = now.Date;

			if (TopStrip?.SelectedItem is string pickedMode)
			{
				if (string.Equals(pickedMode, "All", StringComparison.OrdinalIgnoreCase)) from = to = null;
				else if (string.Equals(pickedMode, "Today", StringComparison.OrdinalIgnoreCase)) from = to = now.Date;
				else if (string.Equals(pickedMode, "7", StringComparison.OrdinalIgnoreCase)) from = now.AddDays(-7).Date;
				else if (string.Equals(pickedMode, "30", StringComparison.OrdinalIgnoreCase)) from = now.AddDays(-30).Date;
				else if (string.Equals(pickedMode, "365"))
				{
					from = now.AddDays(-365).Date;
					to = now.AddDays(366).Date;
				}
			}
			// Stretch the end date to the last tick of its day so rows stamped at any time on that
			// day pass the <= test. For example, to = 5 Mar 00:00 becomes 5 Mar 23:59:59.9999999.
			var inclusiveTo = to?.Date.AddDays(1).AddTicks(-1);

			var startDate = DefaultDatePicker?.Date ?? now.Date;
			var raws = await _SaleRepo.GetDailySalesBreakdownAsync(startDate, CancellationToken.None);
			// With no lower bound ("All"), every row is kept, including rows whose SaleDate is
			// null. Otherwise rows without a date are dropped.
			var filtered = from is null
				? raws
				: [.. raws.Where(r => r.SaleDate is not null
					&& r.SaleDate.Value >= from.Value
					&& r.SaleDate.Value <= inclusiveTo)];

			// History is the bound collection, so it is emptied and refilled in place rather than
			// replaced.
			History.Clear();
			// Newest first. Null dates compare as smallest, so they sort to the end.
			foreach (var row in filtered.OrderByDescending(r => r.SaleDate))
				History.Add(row);

			RefreshChartBars(filtered);
		}
		catch (Exception ex)
		{
			Debug.WriteLine($"[ReportsPage] History load failed: {ex}");
		}
	}
	#endregion

	#region IWindowContent lifecycle

	public string Key => PageKeys.Reports;
	public string DisplayTitle => "Laporan";
	public string Subtitle => "Ringkasan Harian";
	public string? Glyph => "\uE81E"; // Chart icon
	public bool IsDestructive => false;
	public bool IsPane => true;
	public void OnEnter() { }
	public void OnLeave() { }
	#endregion
}
