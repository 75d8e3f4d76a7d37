/*
 * Lists training groups, taking them from the groups API and falling back to the local group
 * repository when the server can't be reached. LoadAsync rebuilds the shared Groups collection
 * from one source or the other, and IsOffline records which source filled it. Failures other than
 * an unreachable server only set ErrorMessage. IsEmpty is raised again whenever the collection
 * changes or IsBusy flips. The row commands open NewGroupPage, blank for a new group or with an id
 * for an existing one.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.App.Views;
using Welnovik.Core.Models;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;

namespace Welnovik.App.ViewModels;

/// <summary>
/// Groups list: training groups with their trainer, schedule, roster versus capacity, and color.
/// Online-first, offline-cached.
/// </summary>
public partial class GroupsViewModel : ObservableObject
{
    private readonly IGroupsApi _api;
    private readonly GroupRepository _repo;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private bool isOffline;

    /// <summary>True when nothing is loading and no groups are shown.</summary>
    public bool IsEmpty => !IsBusy && Groups.Count == 0;

    public ObservableCollection<GroupRow> Groups { get; } = new();

    public GroupsViewModel(IGroupsApi api, GroupRepository repo)
    {
        _api = api;
        _repo = repo;
        // IsEmpty is computed and has no backing field, so every add or clear must raise its
        // change notification here.
        Groups.CollectionChanged += (_, _) => OnPropertyChanged(nameof(IsEmpty));
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // A second load started while one is running returns at once without refreshing.
        if (IsBusy) return;
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var list = await _api.ListAsync();
            if (!list.Ok)
            {
                ErrorMessage = list.Error?.Message ?? "تعذّر تحميل المجموعات";
                // On an error envelope the rows and IsOffline stay as they were, so stale data
                // remains visible next to the message.
                return;
            }
            IsOffline = false;
            Groups.Clear();
            foreach (var g in list.Data ?? [])
                Groups.Add(g);
        }
        catch (Exception e) when (ApiErrorReader.IsUnreachable(e))
        {
            // Runs only when ApiErrorReader calls the exception unreachable. Cached entities are
            // mapped to rows, and a missing ServerId becomes Id 0.
            IsOffline = true;
            Groups.Clear();
            foreach (var g in await _repo.AllAsync())
                Groups.Add(new GroupRow
                {
                    Id = g.ServerId ?? 0, Name = g.Name, Schedule = g.Schedule, Capacity = g.Capacity,
                    ColorHex = g.Color, TrainerId = g.TrainerId, TrainerName = g.TrainerName,
                    Enrolled = g.Enrolled, IsActiveFlag = g.IsActive ? 1 : 0,
                });
        }
        catch (Exception e) { ErrorMessage = ApiErrorReader.Message(e, "تعذّر تحميل المجموعات"); }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public void NewGroup() => Nav.Open<NewGroupPage>();

    [RelayCommand]
    public void OpenGroup(GroupRow? row)
    {
        // Rows with Id 0, such as cached groups without a server id, can't be opened.
        if (row is null || row.Id <= 0) return;
        // The key is built from the id, for example "group-5" for id 5.
        Nav.Open<NewGroupPage>(new Dictionary<string, object> { ["id"] = row.Id },
            $"group-{row.Id}");
    }

    /// <summary>
    /// IsEmpty depends on IsBusy, so a finished load can turn the empty state on.
    /// </summary>
    partial void OnIsBusyChanged(bool value) => OnPropertyChanged(nameof(IsEmpty));
}
