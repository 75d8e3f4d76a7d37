/*
 * Loads and filters the checks list for a view. LoadAsync queries the API with the current search
 * and filter values and refills the bound Checks collection. The filter commands set a value and
 * then reload. IsBusy is the guard that lets only one load run at a time, and ErrorMessage holds
 * the latest failure text. Opening a row or creating a check hands off to navigation.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.Core.Helpers;
using Welnovik.Core.Serialization;
using Welnovik.App.Services;
using Welnovik.App.Views;

namespace Welnovik.App.ViewModels;

public partial class ChecksListViewModel(IChecksApi api) : ObservableObject
{
    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private string searchText = "";
    [ObservableProperty] private string directionFilter = "";
    [ObservableProperty] private string statusFilter = "";

    public ObservableCollection<CheckRow> Checks { get; } = new();

    [RelayCommand]
    public async Task LoadAsync()
    {
        if (IsBusy) return;
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            // Empty filters and blank search text are sent as null rather than as empty strings.
            // Only page one, at most 100 rows, is fetched.
            var env = await api.ListAsync(
                direction: string.IsNullOrEmpty(DirectionFilter) ? null : DirectionFilter,
                status: string.IsNullOrEmpty(StatusFilter) ? null : StatusFilter,
                q: string.IsNullOrWhiteSpace(SearchText) ? null : SearchText,
                page: 1,
                per_page: 100);
            // Clear runs only after a successful response, so a failed load leaves the previous
            // rows in place.
            if (!env.Ok) { ErrorMessage = env.Error?.Message ?? "تعذّر تحميل الشيكات"; return; }
            Checks.Clear();
            foreach (var item in env.Data ?? Enumerable.Empty<object>())
            {
                // Each item is serialized and read back as a CheckRow so the JsonPropertyName
                // mappings and WelnovikJson.Options apply. Items that read as null are skipped.
                var row = JsonSerializer.Deserialize<CheckRow>(JsonSerializer.Serialize(item), WelnovikJson.Options);
                if (row is not null) Checks.Add(row);
            }
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public async Task SetDirectionFilterAsync(string value) { DirectionFilter = value; await LoadAsync(); }

    [RelayCommand]
    public async Task SetStatusFilterAsync(string value) { StatusFilter = value; await LoadAsync(); }

    [RelayCommand]
    public void OpenCheck(CheckRow? row)
    {
        if (row is null) return;
        // For row Id 42, this passes id 42 and the key "check-42".
        Nav.Open<CheckDetailPage>(new Dictionary<string, object?> { ["id"] = row.Id }, key: $"check-{row.Id}", variant: "screen");
    }

    [RelayCommand]
    public void NewCheck() => Nav.Open<NewCheckPage>();
}
