/*
 * Runs the attendance screen for the current day. LoadAsync fills Today and the counters from the
 * server, or from locally stored check-ins when the server cannot be reached. CheckInAsync matches
 * a typed or scanned value against member code or phone, applies the block rules and posts the
 * check-in; when the server is unreachable it falls back to CheckInOfflineAsync, which queues the
 * check-in through the sync service. IsBusy is shared by loading and checking in, so each of them
 * is ignored while the other runs.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Helpers;
using Welnovik.Core.Models;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;
using Welnovik.Sync;

namespace Welnovik.App.ViewModels;

/// <summary>
/// Today's attendance: check members in by code or phone (online first, offline through the sync
/// outbox), the day's list with undo, and a kiosk mode that shows only the scan box.
/// </summary>
public partial class AttendanceViewModel : ObservableObject
{
    private readonly IAttendanceApi _api;
    private readonly IMembersApi _membersApi;
    private readonly IMembershipPlansApi _plansApi;
    private readonly MemberRepository _members;
    private readonly AttendanceRepository _attendance;
    private readonly SyncService _sync;
    private readonly IDialogService _dialogs;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private bool isOffline;
    /// <summary>
    /// Only the starting value: LoadAsync rewrites it on every load, so a screen left open past
    /// midnight shows the new day after its next load.
    /// </summary>
    [ObservableProperty] private string dateText = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    [ObservableProperty] private string todayTotalText = "0";
    [ObservableProperty] private string maleText = "0";
    [ObservableProperty] private string femaleText = "0";
    [ObservableProperty] private string distinctText = "0";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsNotKiosk))]
    private bool isKiosk;
    public bool IsNotKiosk => !IsKiosk;

    [ObservableProperty] private string scanCode = "";

    // ── result panel ──
    [ObservableProperty] private bool hasResult;
    /// <summary>
    /// ShowResult sets this together with HasResult and StatusMessage. Nothing here ever sets
    /// HasResult back to false.
    /// </summary>
    [ObservableProperty] private bool isLastCheckInSuccess;
    [ObservableProperty] private string? statusMessage;
    [ObservableProperty] private string? lastMemberSub;

    public ObservableCollection<AttendanceRow> Today { get; } = new();

    // The day's counters; the server's summary seeds them, each check-in / undo adjusts them.
    private int _total, _male, _female;

    public AttendanceViewModel(IAttendanceApi api, IMembersApi membersApi, MemberRepository members,
        AttendanceRepository attendance, SyncService sync, IDialogService dialogs, IMembershipPlansApi plansApi)
    {
        _api = api;
        _membersApi = membersApi;
        _plansApi = plansApi;
        _members = members;
        _attendance = attendance;
        _sync = sync;
        _dialogs = dialogs;
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        if (IsBusy) return;
        IsBusy = true;
        DateText = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        try
        {
            // the plan names the rows show, as the members screen loads them
            try { GymLabels.SetCatalog((await _plansApi.ListAsync(1)).Data); } catch { /* non-fatal */ }
            var env = await _api.ListAsync(date: DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            // A refused answer returns before Today is cleared, so the previous list and counters
            // stay as they were.
            if (!env.Ok)
            {
                _dialogs.Toast(env.Error?.Message ?? "تعذّر تحميل الحضور", ToastKind.Error);
                return;
            }
            IsOffline = false;
            var day = env.Data ?? new AttendanceDay();
            Today.Clear();
            foreach (var row in day.Entries ?? new List<AttendanceRow>()) Today.Add(row);
            // When a summary is present it wins, so the counters can differ from the list length.
            // Without one, the rows are counted: genders m, f, m and blank give total 4, male 2,
            // female 1.
            if (day.Summary is { } s) { _total = s.Total; _male = s.Male; _female = s.Female; }
            else CountFromRows();
            UpdateCounts();
        }
        catch (Exception ex) when (ApiErrorReader.IsUnreachable(ex))
        {
            // Offline: today's local check-ins (stored with local time).
            IsOffline = true;
            try
            {
                Today.Clear();
                foreach (var e in await _attendance.ForDateAsync(DateTime.Today)) Today.Add(ToRow(e));
                CountFromRows();
                UpdateCounts();
            }
            catch (Exception inner) { _dialogs.Toast(ApiErrorReader.Message(inner, "تعذّر تحميل الحضور"), ToastKind.Error); }
        }
        catch (Exception ex) { _dialogs.Toast(ApiErrorReader.Message(ex, "تعذّر تحميل الحضور"), ToastKind.Error); }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public void ToggleKiosk() => IsKiosk = !IsKiosk;

    [RelayCommand]
    public async Task CheckInAsync()
    {
        // The code is trimmed once here. Same trims only the stored side, so whitespace is ignored
        // on both sides of the comparison.
        var code = ScanCode?.Trim() ?? "";
        if (code.Length == 0 || IsBusy) return;
        IsBusy = true;
        try
        {
            MemberRow? member;
            try
            {
                // Inactive members are included so the gate can say why they cannot enter.
                var found = await _membersApi.ListAsync(q: code, include_inactive: 1);
                if (!found.Ok)
                {
                    ShowResult(false, found.Error?.Message ?? "تعذّر البحث عن العضو", null);
                    return;
                }
                // Match prefers a code hit anywhere in the results over a phone hit. If the value
                // is one member's code and another member's phone, the member owning the code is
                // chosen.
                member = Match(found.Data ?? new List<MemberRow>(), code);
                if (member is null) { ShowResult(false, "لا يوجد عضو بهذا الكود أو الهاتف", null); return; }
                if (BlockReason(member) is { } reason) { ShowResult(false, reason, member); return; }

                var body = new Dictionary<string, object> { ["member_id"] = member.Id };
                // group_id is sent only for a member in a group; otherwise the body holds
                // member_id alone.
                if (member.GroupId is { } groupId) body["group_id"] = groupId;
                var env = await _api.CheckInAsync(body);
                if (!env.Ok)
                {
                    ShowResult(false, env.Error?.Message ?? "تعذّر تسجيل الدخول", member);
                    return;
                }
                IsOffline = false;
                // If the server confirms without returning a row, a row is built from the member
                // as found, timed by the device clock.
                AddRow(env.Data ?? new AttendanceRow
                {
                    EnteredAt = DateTime.Now, MemberId = member.Id, MemberCode = member.Code,
                    MemberName = member.Name, Gender = member.Gender, Plan = member.Plan,
                    GroupName = member.GroupName, Status = member.Status, PhotoUrl = member.PhotoUrl,
                });
                // Only the in-memory MemberRow is decremented, and ShowResult runs after it. The
                // result line therefore shows the count after this visit: 5 sessions remaining
                // before the visit shows as 4.
                if (member.HasSessions) member.SessionsRemaining--; // the visit used one session
                ShowResult(true, $"تم تسجيل دخول {member.Name}", member);
            }
            catch (Exception ex) when (ApiErrorReader.IsUnreachable(ex))
            {
                // This filter covers both the search and the post, so a connection lost between
                // the two also ends in an offline check-in.
                await CheckInOfflineAsync(code);
            }
        }
        catch (Exception ex)
        {
            ShowResult(false, ApiErrorReader.Message(ex, "تعذّر تسجيل الدخول"), null);
        }
        finally
        {
            ScanCode = "";
            IsBusy = false;
        }
    }

    /// <summary>Server unreachable: look the member up in the cache and queue the check-in.</summary>
    private async Task CheckInOfflineAsync(string code)
    {
        IsOffline = true;
        var cached = await _members.SearchAsync(code);
        // Unlike Match, this takes the first cached member whose code or phone fits, in whatever
        // order SearchAsync returns them.
        var entity = cached.FirstOrDefault(m => Same(m.Code, code) || Same(m.Phone, code));
        if (entity is null) { ShowResult(false, "لا يوجد عضو بهذا الكود أو الهاتف (بدون اتصال)", null); return; }
        var member = MembersViewModel.ToRow(entity);
        if (BlockReason(member) is { } reason) { ShowResult(false, reason, member); return; }
        // The check-in needs member.Id, which is not positive until the member has been synced to
        // the server, so such a member is refused.
        if (member.Id <= 0) { ShowResult(false, "العضو لم يُزامَن مع الخادم بعد", member); return; }

        var entry = new AttendanceEntry
        {
            MemberId = member.Id,
            EnteredAt = DateTime.Now,
            MemberName = member.Name,
            MemberCode = member.Code,
            Gender = member.Gender,
            Plan = member.Plan,
            GroupName = member.GroupName,
        };
        // The row is added only after recording returns. If recording throws, the outer catch in
        // CheckInAsync reports the failure and the list stays unchanged.
        await _sync.RecordAttendanceCheckInAsync(entry, notes: null, force: false);
        AddRow(ToRow(entry));
        if (member.HasSessions) member.SessionsRemaining--;
        ShowResult(true, $"تم تسجيل دخول {member.Name} — بدون اتصال، يُرسل عند عودة الاتصال", member);
    }

    [RelayCommand]
    public async Task UndoAsync(AttendanceRow? row)
    {
        if (row is null) return;
        // Queued check-ins get Id 0 from ToRow, so they can't be deleted on the server and undo is
        // refused for them.
        if (row.Id <= 0)
        {
            _dialogs.Toast("لا يمكن التراجع عن تسجيل لم يُرسل للخادم بعد", ToastKind.Warning);
            return;
        }
        if (!await _dialogs.ConfirmAsync("تراجع عن الدخول",
                $"إلغاء تسجيل دخول {row.MemberName}؟ تُعاد الحصة للعضو.", "تراجع")) return;
        try
        {
            var env = await _api.DeleteAsync(row.Id);
            if (!env.Ok)
            {
                _dialogs.Toast(env.Error?.Message ?? "تعذّر التراجع", ToastKind.Error);
                return;
            }
            // The counters change only if the row was still in the list. Each one is floored at
            // zero, so a counter seeded from a smaller server summary never goes negative.
            if (Today.Remove(row))
            {
                _total = Math.Max(0, _total - 1);
                if (row.Gender == "m") _male = Math.Max(0, _male - 1);
                else if (row.Gender == "f") _female = Math.Max(0, _female - 1);
                UpdateCounts();
            }
            _dialogs.Toast("تم التراجع عن تسجيل الدخول", ToastKind.Success);
        }
        catch (Exception ex) { _dialogs.Toast(ApiErrorReader.Message(ex, "تعذّر التراجع"), ToastKind.Error); }
    }

    /// <summary>
    /// The status and active-flag rule is checked first, and the session rule only when the first
    /// rule allows entry; the first non-null message is the one returned.
    /// </summary>
    private static string? BlockReason(MemberRow m) =>
        MembersLifecycle.CheckInBlockReason(m.Status, m.IsActive)
        ?? MembersLifecycle.SessionBlockReason(m.SessionsTotal, m.SessionsRemaining);

    private static MemberRow? Match(IEnumerable<MemberRow> rows, string code) =>
        rows.FirstOrDefault(m => Same(m.Code, code)) ?? rows.FirstOrDefault(m => Same(m.Phone, code));

    /// <summary>
    /// Null or blank stored values never match. Other stored values are trimmed and compared
    /// ordinally, ignoring case, so " ab12 " matches "AB12".
    /// </summary>
    private static bool Same(string? value, string code) =>
        !string.IsNullOrWhiteSpace(value) && string.Equals(value.Trim(), code, StringComparison.OrdinalIgnoreCase);

    private void ShowResult(bool success, string message, MemberRow? member)
    {
        StatusMessage = message;
        LastMemberSub = member is null
            ? null
            : $"{member.Name} — {member.Code} — {(member.HasSessions ? member.SessionsText : member.DaysLeftText)}";
        IsLastCheckInSuccess = success;
        HasResult = true;
    }

    private void AddRow(AttendanceRow row)
    {
        // The newest check-in goes to the top. A gender other than m or f raises only the total.
        Today.Insert(0, row);
        _total++;
        if (row.Gender == "m") _male++;
        else if (row.Gender == "f") _female++;
        UpdateCounts();
    }

    private void CountFromRows()
    {
        _total = Today.Count;
        _male = Today.Count(r => r.Gender == "m");
        _female = Today.Count(r => r.Gender == "f");
    }

    private void UpdateCounts()
    {
        TodayTotalText = _total.ToString();
        MaleText = _male.ToString();
        FemaleText = _female.ToString();
        // Distinct members are always recounted from the list rather than tracked: rows for
        // members 5, 5 and 9 give 2.
        DistinctText = Today.Select(r => r.MemberId).Distinct().Count().ToString();
    }

    private static AttendanceRow ToRow(AttendanceEntry e) => new()
    {
        Id = e.ServerId ?? 0,
        EnteredAt = e.EnteredAt,
        MemberId = e.MemberId,
        MemberCode = e.MemberCode,
        MemberName = e.MemberName,
        Gender = e.Gender,
        Plan = e.Plan,
        GroupName = e.GroupName,
    };
}
