/*
 * Loads one server-side page of members matching the search text, status filter and inactive
 * toggle, and fills the bindable list, pager and summary cards from that response. Every command
 * that changes the query or the page calls LoadAsync, which does all the fetching. When the API is
 * unreachable, LoadAsync fills the list from the local repository instead, treats it as a single
 * page and works out the summary counts from those rows. Choosing a row, either by selection or by
 * command, opens that member's detail page in its own window.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.App.Views;
using Welnovik.Core.Models;
using Welnovik.Data.Repos;

namespace Welnovik.App.ViewModels;

/// Members list — queries the members API WITH the search/filter, paginated server-side
/// (never downloads the whole catalogue). Tapping a row opens the member file.
public partial class MembersViewModel : ObservableObject
{
    /// <summary>
    /// Sent as per_page and used to turn the server's total into a page count.
    /// </summary>
    private const int PerPage = 25;

    private readonly IMembersApi _api;
    private readonly MemberRepository _repo;             // offline cache
    private readonly IMembershipPlansApi _plansApi;       // dynamic labels — no hardcoded tiers

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private bool isOffline;

    [ObservableProperty] private string searchText = "";
    [ObservableProperty] private string? filterStatus;     // null = all
    [ObservableProperty] private bool showInactive;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(CanPrev), nameof(CanNext), nameof(PageText))]
    private int page = 1;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(CanNext), nameof(PageText), nameof(HasPages))]
    private int totalPages = 1;
    [ObservableProperty] private int total;

    /// summary-cards bar
    [ObservableProperty] private string totalMembersText = "0";
    [ObservableProperty] private string activeMembersText = "0";
    [ObservableProperty] private string activePctText = "0٪";
    [ObservableProperty] private string expiringSoonText = "0";
    [ObservableProperty] private string expiredMembersText = "0";

    public bool CanPrev => Page > 1;
    public bool CanNext => Page < TotalPages;
    public bool HasPages => TotalPages > 1;
    public string PageText => $"صفحة {Page} من {TotalPages}";
    /// <summary>
    /// Raised from both Members.CollectionChanged and OnIsBusyChanged, so the empty state hides
    /// while a load is running and updates whenever the list changes.
    /// </summary>
    public bool IsEmpty => !IsBusy && Members.Count == 0;

    public ObservableCollection<MemberRow> Members { get; } = new();

    public MembersViewModel(IMembersApi api, MemberRepository repo, IMembershipPlansApi plansApi)
    {
        _api = api;
        _repo = repo;
        _plansApi = plansApi;
        Members.CollectionChanged += (_, _) => OnPropertyChanged(nameof(IsEmpty));
    }

    partial void OnIsBusyChanged(bool value) => OnPropertyChanged(nameof(IsEmpty));

    [RelayCommand]
    public async Task LoadAsync()
    {
        // A call that arrives while a load is running is dropped rather than queued.
        if (IsBusy) return;
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            // Blank or whitespace-only search and status values are sent as null, so the server
            // applies no filter for them.
            var q = string.IsNullOrWhiteSpace(SearchText) ? null : SearchText.Trim();
            var status = string.IsNullOrWhiteSpace(FilterStatus) ? null : FilterStatus;

            try
            {
                // one light call for the gym's plan labels (name/duration/color per
                // id) so chips render dynamically, never hardcoded (GymLabels)
                try { GymLabels.SetCatalog((await _plansApi.ListAsync(1)).Data); } catch { /* non-fatal */ }

                var res = await _api.ListAsync(q, status,
                    page: Page, per_page: PerPage, include_inactive: ShowInactive ? 1 : null);
                if (!res.Ok)
                {
                    ErrorMessage = res.Error?.Message ?? "تعذّر تحميل المشتركين";
                    // On an API error the previous rows, page and summary are kept, and the
                    // finally block still clears IsBusy.
                    return;
                }
                IsOffline = false;
                Members.Clear();
                foreach (var m in res.Data ?? new List<MemberRow>()) Members.Add(m);
                // If the response has no meta, the total falls back to the number of rows on this
                // page.
                Total = res.Meta?.Total ?? Members.Count;
                // For example, 51 members gives ceil(51 / 25) = 3 pages, and 0 members still gives
                // 1 page, so the pager never shows 0.
                TotalPages = Math.Max(1, (int)Math.Ceiling(Total / (double)PerPage));
                ApplySummary(res.Meta?.Summary);
            }
            catch (Exception ex) when (ApiErrorReader.IsUnreachable(ex))
            {
                // offline → show last-known data from the cache, no error wall
                IsOffline = true;
                // Only connection failures that ApiErrorReader.IsUnreachable recognises reach this
                // branch; any other exception falls through to the outer catch.
                var cached = await _repo.SearchAsync(q, status: status);
                Members.Clear();
                foreach (var m in cached) Members.Add(ToRow(m));
                Total = Members.Count;
                // The cache search has no paging, so the pager is collapsed to a single page.
                TotalPages = 1; Page = 1;
                ApplySummary(new MembersSummary // derive from the cached page
                {
                    Total = Members.Count,
                    Active = Members.Count(m => m.Status == "active"),
                    Expired = Members.Count(m => m.Status == "expired"),
                    Frozen = Members.Count(m => m.Status == "frozen"),
                    ExpiringSoon = Members.Count(m => m.Status == "active" && m.DaysLeft is >= 0 and <= 7),
                });
            }
        }
        catch (Exception ex)
        {
            // Handles non-connection failures, including any failure while reading the cache in
            // the offline branch.
            ErrorMessage = ApiErrorReader.Message(ex, "تعذّر تحميل المشتركين");
        }
        finally { IsBusy = false; }
    }

    /// Apply the backend summary (live totals across ALL matching members, not just this page).
    private void ApplySummary(MembersSummary? s)
    {
        // A missing summary resets every card to zero instead of leaving stale values.
        s ??= new MembersSummary();
        TotalMembersText = s.Total.ToString();
        ActiveMembersText = s.Active.ToString();
        // The percentage is rounded; for example, 7 active out of 9 gives 77.8, shown as 78. A
        // total of 0 divides by 1, which gives 0.
        ActivePctText = $"{(int)Math.Round(s.Active * 100.0 / Math.Max(1, s.Total))}٪";
        ExpiringSoonText = s.ExpiringSoon.ToString();
        ExpiredMembersText = s.Expired.ToString();
    }

    /// Map a cached entity to the same row shape the API returns (offline path).
    internal static MemberRow ToRow(Welnovik.Data.Entities.Member m) => new()
    {
        Id = m.ServerId ?? 0, Code = m.Code, Name = m.Name, Phone = m.Phone, Email = m.Email,
        Gender = m.Gender, Plan = m.Plan, ExpiresAt = m.ExpiresAt, Status = m.Status,
        IsActiveFlag = m.IsActive ? 1 : 0, AttendanceCount = m.AttendanceCount, LastVisitAt = m.LastVisitAt,
        GroupId = m.GroupId, GroupName = m.GroupName, PlanId = m.PlanId,
        SessionsTotal = m.SessionsTotal, SessionsRemaining = m.SessionsRemaining,
        DaysLeft = m.ExpiresAt is null ? m.DaysLeft : (m.ExpiresAt.Value.Date - DateTime.Today).Days,
    };

    /// <summary>
    /// Resets to the first page because the new filter may have fewer pages than the current page
    /// number.
    /// </summary>
    [RelayCommand] public async Task SearchAsync() { Page = 1; await LoadAsync(); }

    [RelayCommand] public async Task SetStatusAsync(string? status)
    {
        FilterStatus = status;
        Page = 1;
        await LoadAsync();
    }

    [RelayCommand] public async Task NextPageAsync()
    { if (CanNext) { Page++; await LoadAsync(); } }

    [RelayCommand] public async Task PrevPageAsync()
    { if (CanPrev) { Page--; await LoadAsync(); } }

    /// <summary>
    /// Does not change ShowInactive itself; it reloads using whatever value the binding has already
    /// set.
    /// </summary>
    [RelayCommand] public async Task ToggleInactiveAsync()
    { Page = 1; await LoadAsync(); }   // refetch with trashed flag

    [RelayCommand] public void NewMember() => Nav.Open<NewMemberPage>(null, null, "screen");

    [ObservableProperty] private MemberRow? selectedMember;

    partial void OnSelectedMemberChanged(MemberRow? value)
    {
        if (value is null) return;
        // Clearing the selection calls this handler again with null, which returns at once, and
        // lets the same row be chosen again later.
        SelectedMember = null; // reset selection
        OpenMember(value);
    }

    [RelayCommand]
    public void OpenMember(MemberRow row)
    {
        // Cached rows that have no ServerId are mapped with Id 0 by ToRow, so they cannot be
        // opened.
        if (row is null || row.Id <= 0) return;
        // "screen" window → its own OS window
        Nav.Open<MemberDetailPage>(new Dictionary<string, object?> { ["id"] = row.Id }, "member-" + row.Id, "screen");
    }
}
