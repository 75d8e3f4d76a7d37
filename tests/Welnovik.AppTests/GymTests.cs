/*
 * Exercises the gym screens end to end. Test data is created directly through the API services,
 * then the screens are driven with text commands and their tree text is matched, and results are
 * often checked again through the same APIs. Every instance adds a short random suffix to the
 * names it creates, so searches and list assertions only see its own rows on a server shared by
 * the whole collection. The constructor signs in as the gym admin and closes every window before
 * each test. Offline points the API base at an unreachable address so screens fall back to local
 * data and queued writes, then flushes sync once the address is put back.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.App.Views;
using Welnovik.Core.Models;
using Welnovik.Data.Repos;
using Welnovik.Sync;

namespace Welnovik.AppTests;

/// <summary>Gym jobs (members, trainers, groups, attendance) through the host and server stand-ins.</summary>
[Collection("app")]
public sealed class GymTests
{
    private readonly AppFixture app;
    /// <summary>
    /// Five hex characters from a new GUID; xUnit builds a new instance per test, so each test gets
    /// its own suffix for the names it creates.
    /// </summary>
    private readonly string _tag = Guid.NewGuid().ToString("N")[..5];

    /// <summary>Each test starts signed in as the gym admin with no window open.</summary>
    public GymTests(AppFixture fixture)
    {
        app = fixture;
        app.Login("gymadmin", "Qimma-Gym-2025");
        // Windows left open by an earlier test would change the tree dumps, so they are closed on
        // the UI thread before the test starts.
        app.Host.Ui.Run(() => app.Service<WindowManager>().CloseAll());
    }

    // ---------------------------------------------------------------- helpers

    private IMembersApi Members => app.Service<IMembersApi>();
    private ITrainersApi Trainers => app.Service<ITrainersApi>();
    private IAttendanceApi Attendance => app.Service<IAttendanceApi>();
    private static string Today => DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    /// <summary>
    /// Builds the "ends in N days" text for a plan of the given length by adding one month and then
    /// months - 1 more, instead of adding all months at once. On a late day of the month the first
    /// addition can clamp the day, and the later additions start from the clamped day, so the count
    /// can differ from a single AddMonths.
    /// </summary>
    private static string Days(int months) => $"ينتهي بعد {(DateTime.Today.AddMonths(1).AddMonths(months - 1) - DateTime.Today).Days} يوماً";

    /// <summary>
    /// Creates a member on a monthly plan through the API and blocks for the result. An initial
    /// cash payment is sent only when paid is given, which creates the member's first invoice.
    /// Data! assumes the call succeeded.
    /// </summary>
    private MemberDetail Member(string name, string? phone = null, long? group = null, string gender = "m", decimal? paid = null) =>
        Members.CreateAsync(new { name = $"{name} {_tag}", phone, gender, plan = "monthly", group_id = group,
            initial_payment = paid is null ? null : new { method = "cash", amount = paid } }).Result.Data!;

    private TrainerRow Trainer(string name, decimal pct = 10) =>
        Trainers.CreateAsync(new { name = $"{name} {_tag}", commission_pct = pct }).Result.Data!;

    private GroupRow Group(string name, long? trainer, int capacity = 10, string? schedule = null) =>
        app.Service<IGroupsApi>().CreateAsync(new { name = $"{name} {_tag}", trainer_id = trainer, capacity, schedule }).Result.Data!;

    private string Open(string screen)
    {
        app.Do($"open {screen}");
        // Waiting until no "(busy)" marker remains keeps assertions from reading a list that is
        // still loading.
        return app.WaitFor(t => t.Contains($"@window-{screen}") && !t.Contains("(busy)"));
    }

    private string OpenFile(MemberDetail m)
    {
        // Opens the member file directly, keyed by "member-" plus the id so it behaves like one
        // window per member, and waits until the member's code appears after the window marker.
        app.Host.Ui.Run(() => Nav.Open<MemberDetailPage>(new Dictionary<string, object?> { ["id"] = m.Id }, "member-" + m.Id));
        return app.WaitFor(t => After(t, "@window-member-").Contains(m.Code));
    }

    /// <summary>The tree from the first occurrence of the marker on ("" when absent).</summary>
    private static string After(string tree, string marker) => tree.IndexOf(marker, StringComparison.Ordinal) is >= 0 and var i ? tree[i..] : "";

    /// <summary>The [number] of the first element matching the marker after (or before) the anchor text.</summary>
    private static string Ref(string tree, string anchor, string marker, bool before = false)
    {
        // Returns the bracketed element number that the tree prints before the marker. With before
        // set, it takes the last match before the anchor; otherwise it takes the first match after
        // it. If the anchor is missing (index -1), a before search finds nothing, while an after
        // search matches from the start. No match makes First or Last throw, which fails the test.
        var at = tree.IndexOf(anchor, StringComparison.Ordinal);
        var hits = Regex.Matches(tree, $@"\[(\d+)\] {Regex.Escape(marker)}").Where(m => before ? m.Index < at : m.Index > at);
        return (before ? hits.Last() : hits.First()).Groups[1].Value;
    }

    /// <summary>Runs the steps with the server unreachable (after a pull has filled the local store), then syncs.</summary>
    private void Offline(Action steps)
    {
        var sync = app.Service<SyncOrchestrator>();
        // A flush while the server is still reachable fills the local store, so the screens have
        // something to show once calls start failing.
        sync.FlushNowAsync().Wait();
        Environment.SetEnvironmentVariable("WELNOVIK_API_BASE", "http://127.0.0.1:9/api");
        try { steps(); }
        finally { Environment.SetEnvironmentVariable("WELNOVIK_API_BASE", app.ApiBase); }
        // This second flush sends the writes queued while offline, such as check-ins kept in the
        // outbox.
        sync.FlushNowAsync().Wait();
    }

    private string Scan(string code)
    {
        app.Do($"type AttendanceScanCodeEntry {code}");
        app.Do("tap AttendanceScanCodeEntry");
        // Finishes only when the result panel shows and the code box has been cleared to "", which
        // marks the end of the scan, not just its start.
        return app.WaitFor(t => t.Contains("@AttendanceResultPanel") && t.Contains("= \"\" @AttendanceScanCodeEntry"));
    }

    // ---------------------------------------------------------------- members

    [Fact]
    public void SearchFindsMembersByNameOrPhone()
    {
        Member("سارة", "0111" + _tag); Member("عمر");
        Open("members");
        app.Do($"type MembersSearchEntry {_tag}");
        app.Do("tap MembersSearchEntry");
        var list = app.WaitFor(t => t.Contains($"سارة {_tag}") && t.Contains($"عمر {_tag}"));
        // Both tagged members match, so the KPI tile shows 2.
        Assert.Matches("\"المشتركين\"\\s+\"2\"", list); // the KPI tile counts the matches
        app.Do($"type MembersSearchEntry 0111{_tag}");
        app.Do("tap تحديث");
        // The phone filter is more specific than the tag, so only the member with that phone
        // number stays in the list.
        app.WaitFor(t => t.Contains($"سارة {_tag}") && !t.Contains($"عمر {_tag}"));
        Offline(() =>
        {
            app.Do($"type MembersSearchEntry {_tag}");
            app.Do("tap تحديث");
            // Offline, the screen shows the offline notice and still lists the earlier local copy,
            // including the member the phone search had hidden.
            app.WaitFor(t => t.Contains("بدون اتصال — تعرض النسخة المحلية الأخيرة") && t.Contains($"عمر {_tag}"));
        });
    }

    [Fact]
    public void StatusPickerAndInactiveToggleReloadTheList()
    {
        var (frozen, off) = (Member("مجمد"), Member("معطل"));
        Member("نشط");
        // One member is frozen and one deactivated through the API so the filters have rows to
        // separate from the plain active member.
        Members.FreezeAsync(frozen.Id, new { }).Wait();
        Members.UpdateAsync(off.Id, new { is_active = 0 }).Wait();
        Open("members");
        app.Do($"type MembersSearchEntry {_tag}");
        app.Do("tap MembersSearchEntry");
        app.Do("pick MembersStatusPicker frozen");
        app.WaitFor(t => t.Contains($"مجمد {_tag}") && !t.Contains($"\"نشط {_tag}\""));
        // An empty status pick clears the filter; the deactivated member must still be hidden
        // until the inactive toggle is turned on.
        app.Do("pick MembersStatusPicker ");
        Assert.DoesNotContain($"معطل {_tag}", app.WaitFor(t => t.Contains($"\"نشط {_tag}\"")));
        app.Do("toggle MembersShowInactiveCheck");
        app.WaitFor(t => t.Contains($"معطل {_tag}"));
    }

    [Fact]
    public void PagerMovesThroughPagesOf25()
    {
        // Per-page 1 keeps the count request small; Total falls back to 0 when the server sends
        // none.
        var total = Members.ListAsync(per_page: 1).Result.Meta!.Total ?? 0;
        // Tops up to at least 27 members so there is always a second page of 25.
        for (; total < 27; total++) Member("صفحات");
        // Derives the expected page count. For example, 27 members give ceil(27 / 25.0) = 2 pages,
        // and 51 give 3.
        var pages = (int)Math.Ceiling(total / 25.0);
        Assert.Contains($"صفحة 1 من {pages}", Open("members"));
        app.Do("tap MembersNextPage");
        // The trailing newline checks that the previous-page button is present as an element of
        // its own once the pager leaves page 1.
        Assert.Contains("@MembersPrevPage\n", app.WaitFor(t => t.Contains($"صفحة 2 من {pages}")));
        app.Do("tap MembersPrevPage");
        app.WaitFor(t => t.Contains($"صفحة 1 من {pages}"));
    }

    [Fact]
    public void RegisterAMemberWithPlanGroupAndFirstPayment()
    {
        var group = Group("لياقة", null);
        Open("members");
        app.Do("tap NewMemberButton");
        app.WaitFor(t => t.Contains(group.Name));
        // Submitting with an empty name must show the required-name message without closing the
        // form.
        Assert.Contains("اسم العضو مطلوب", app.Do("tap NewMemberSubmitButton"));
        app.Do($"type NewMemberNameEntry هدى {_tag}");
        app.Do("tap NewMemberGenderFemale");
        app.Do("pick NewMemberPlanPicker ربع سنوي");
        app.Do($"pick NewMemberGroupPicker {group.Name}");
        app.Do("type NewMemberAmountEntry 750");
        app.Do("tap NewMemberSubmitButton");
        Assert.DoesNotContain("@NewMemberPage", app.WaitFor(t => t.Contains("تم تسجيل العضو") && t.Contains($"هدى {_tag}")));
        var file = Members.ShowAsync(Members.ListAsync(q: $"هدى {_tag}").Result.Data!.Single().Id).Result.Data!;
        // Read back from the server: female gender, quarterly plan, the chosen group, and a single
        // invoice for the 750 entered as the first payment.
        Assert.Equal(("f", "quarterly", (long?)group.Id, 750m), (file.Gender, file.Plan, file.GroupId, file.Invoices.Single().GrandTotal));
    }

    [Fact]
    public void SelectingARowOpensTheMemberFile()
    {
        // The 300 payment gives the member an invoice for the invoices tab checked below.
        var m = Member("ليلى", "0122" + _tag, gender: "f", paid: 300);
        Open("members");
        app.Do($"type MembersSearchEntry {m.Code}");
        app.Do("tap MembersSearchEntry");
        app.WaitFor(t => t.Contains(m.Code));
        app.Do("select MembersList 0");
        Assert.Contains("لا توجد زيارات مسجلة", app.WaitFor(t => After(t, $"@window-member-{m.Id}").Contains("نشط")));
        Assert.Contains("GYM-", app.Do("tap MemberTabInvoices"));
        // On the info tab the member's phone must come before the female gender label, with no
        // other element marker in between.
        Assert.Matches($"\"0122{_tag}\"[^@]+\"أنثى\"", After(app.Do("tap MemberTabInfo"), $"@window-member-{m.Id}"));
    }

    [Fact]
    public void RenewExtendsThePeriodAndAddsTheInvoice()
    {
        OpenFile(Member("رامي"));
        app.Do("tap MemberRenew");
        // Picking the quarterly plan pre-fills 3 months, which the test then overrides with 2.
        Assert.Contains("= \"3\" @MemberRenewMonthsEntry", app.Do("pick MemberRenewPlanPicker ربع سنوي"));
        app.Do("type MemberRenewMonthsEntry 2");
        app.Do("tap MemberRenewWallet");
        app.Do("type MemberRenewAmountEntry 640");
        app.Do("tap MemberRenewConfirm");
        var file = app.WaitFor(t => t.Contains("تم تجديد الاشتراك"));
        Assert.DoesNotContain("@MemberRenewOverlay", file);
        // The member starts on a one-month plan and is renewed for 2 more months, so the file must
        // show the end date 3 months from today.
        Assert.Contains(Days(3), file);
        Assert.Contains("\"640\"", app.Do("tap MemberTabInvoices"));
    }

    [Fact]
    public void FreezeAndUnfreeze()
    {
        OpenFile(Member("نادر"));
        app.Do("tap MemberFreeze");
        app.Do("answer yes");
        var frozen = app.WaitFor(t => t.Contains("تم تجميد الاشتراك"));
        Assert.Contains("مجمّد منذ " + Today, frozen);
        // The newline makes the check match the renew button itself and not longer markers that
        // share its prefix, so this proves renew is hidden while frozen.
        Assert.DoesNotContain("@MemberRenew\n", frozen);
        app.Do("tap MemberUnfreeze");
        // Freezing and unfreezing on the same day loses no time, so the full first month still
        // remains.
        Assert.Contains(Days(1), app.WaitFor(t => t.Contains("تم فك التجميد") && t.Contains("@MemberFreeze")));
    }

    [Fact]
    public void EditLoadsOnceAndSavesTheProfileAndPlan()
    {
        var (g1, g2) = (Group("أ", null), Group("ب", null));
        var m = Member("وليد", group: g1.Id);
        OpenFile(m);
        app.Do("tap MemberEdit");
        var form = After(app.WaitFor(t => t.Contains($"= \"{m.Name}\" @NewMemberNameEntry")), "@NewMemberPage");
        // Each group name appears exactly once, so the edit form did not load its pickers twice.
        Assert.Single(Regex.Matches(form, Regex.Escape(g2.Name)));    // groups listed once
        Assert.Single(Regex.Matches(form, "ربع سنوي"));                // plans listed once
        app.Do($"type NewMemberNameEntry وليد شاكر {_tag}");
        app.Do("type NewMemberEmailEntry walid@example.com");
        app.Do($"pick NewMemberGroupPicker {g2.Name}");
        app.Do("pick NewMemberPlanPicker ربع سنوي");
        app.Do("tap NewMemberSubmitButton");
        app.WaitFor(t => !t.Contains("@NewMemberPage") && t.Contains($"وليد شاكر {_tag}"));
        Assert.Matches($"walid@example.com[^@]+{g2.Name}", app.Do("tap MemberTabInfo"));
        // The plan change is confirmed on the server, not only on screen.
        Assert.Equal("quarterly", Members.ShowAsync(m.Id).Result.Data!.Plan);
    }

    [Fact]
    public void DeactivateAndReactivate()
    {
        OpenFile(Member("حازم"));
        app.Do("tap MemberDeactivate");
        app.Do("answer yes");
        Assert.DoesNotContain("@MemberDeactivate", app.WaitFor(t => t.Contains("تم تعطيل العضو") && t.Contains("@MemberReactivate")));
        app.Do("tap MemberReactivate");
        app.Do("answer yes");
        Assert.Contains("@MemberDeactivate", app.WaitFor(t => t.Contains("تمت إعادة تفعيل العضو")));
    }

    [Fact]
    public void ChangeAndRemoveThePhoto()
    {
        var png = Path.Combine(Path.GetTempPath(), $"member-{_tag}.png");
        // Writes the embedded image bytes to a temporary file so the file picker prompt can be
        // answered with its path.
        File.WriteAllBytes(png, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
        var m = Member("صورة");
        OpenFile(m);
        app.Do("tap MemberChangePhoto");
        app.WaitFor(t => t.Contains("?? file: اختر صورة العضو"));
        app.Do($"answer {png}");
        app.WaitFor(t => t.Contains("Image @MemberPhoto") && t.Contains("@MemberRemovePhoto"));
        // The stored photo must come back byte for byte from its URL with a plain client that
        // sends no app token.
        using (var http = new HttpClient()) // an image is fetched by its address, without the app's token
            Assert.Equal(File.ReadAllBytes(png), http.GetByteArrayAsync(Members.ShowAsync(m.Id).Result.Data!.PhotoUrl).Result);
        app.Do("tap MemberRemovePhoto");
        app.Do("answer yes");
        app.WaitFor(t => !t.Contains("Image @MemberPhoto") && !t.Contains("@MemberRemovePhoto"));
    }

    [Fact]
    public void SendCardOpensTheCardLink()
    {
        var m = Member("بطاقة");
        OpenFile(m);
        // Tapping the button only logs an open of the card address; the test then fetches that
        // address itself without a token and expects the member's code.
        Assert.Contains($">> open {app.ApiBase}/members/{m.Id}/card", app.Do("tap MemberSendCard"));
        using var browser = new HttpClient();
        Assert.Contains(m.Code, browser.GetStringAsync($"{app.ApiBase}/members/{m.Id}/card").Result);
    }

    // ---------------------------------------------------------------- trainers and groups

    [Fact]
    public void TrainerCardsShowCountsAndTheBalanceToPay()
    {
        var t = Trainer("كوتش سعاد", 10);
        Member("مشتركة", group: Group("زومبا", t.Id).Id, paid: 500);
        // The trainer's card must show 1 and 1 for its two counts, a 10% commission, and 50.00
        // owed (10% of the 500 paid), followed by a pay button.
        Assert.Matches("\"1\"\\s+\"1\"\\s+\"عمولة 10٪\"\\s+\"مستحق 50.00\"\\s+\\[\\d+\\] Button \"سداد\"", After(Open("trainers"), t.Name));
    }

    [Fact]
    public void AddATrainer()
    {
        Open("trainers");
        app.Do("tap NewTrainerButton");
        Assert.Contains("اسم المدرب مطلوب", app.Do("tap NewTrainerSubmitButton"));
        app.Do($"type NewTrainerNameEntry كوتش مازن {_tag}");
        app.Do("type NewTrainerSpecialtyEntry سباحة");
        app.Do("type NewTrainerCommissionEntry 12.5");
        app.Do("tap NewTrainerSubmitButton");
        Assert.Contains("\"سباحة\"", After(app.WaitFor(t => t.Contains("تمت إضافة المدرب") && t.Contains($"مازن {_tag}")), $"مازن {_tag}"));
        // The 12.5 entered in the form reaches the server as the decimal 12.5.
        Assert.Equal(12.5m, Trainers.ListAsync().Result.Data!.Single(x => x.Name == $"كوتش مازن {_tag}").CommissionPct);
    }

    [Fact]
    public void TapACardToEditTheTrainer()
    {
        var t = Trainers.CreateAsync(new { name = $"كوتش هاني {_tag}", specialty = "سباحة", commission_pct = 12.5 }).Result.Data!;
        // On trainer cards the tappable layout comes before the name in the tree, so the last
        // match before the name is the one to tap.
        app.Do("tap " + Ref(Open("trainers"), t.Name, "tappable VerticalStackLayout", before: true));
        app.WaitFor(x => x.Contains("= \"سباحة\" @NewTrainerSpecialtyEntry") && x.Contains("= \"12.5\""));
        app.Do("type NewTrainerSpecialtyEntry غطس");
        app.Do("tap NewTrainerSubmitButton");
        Assert.Contains("\"غطس\"", After(app.WaitFor(x => x.Contains("تم حفظ التعديلات") && !x.Contains("@NewTrainerPage")), t.Name));
    }

    [Fact]
    public void PayTheCommissionAndTheBalanceClears()
    {
        var t = Trainer("كوتش أيمن", 20);
        Member("لاعب", group: Group("ملاكمة", t.Id).Id, paid: 400);
        // The pay button follows the trainer's name, so the first one after the name belongs to
        // this card.
        app.Do("tap " + Ref(Open("trainers"), t.Name, "Button \"سداد\""));
        // The confirmation shows the amount owed: 20% of the 400 paid is 80.00.
        Assert.Contains("صرف 80.00 للمدرب", app.WaitFor(x => x.Contains("?? alert")));
        app.Do("answer yes");
        // The check stops at the text before the next "row" marker so it only covers this
        // trainer's card.
        Assert.DoesNotContain("مستحق", After(app.WaitFor(x => x.Contains("تم صرف العمولة")), t.Name).Split("row")[0]);
        Assert.Equal(0m, Trainers.ShowAsync(t.Id).Result.Data!.CommissionOutstanding);
    }

    [Fact]
    public void GroupCardsShowTrainerScheduleAndFill()
    {
        var t = Trainer("كوتش رنا");
        var g = Group("بيلاتس", t.Id, 2, "الثلاثاء 5 مساءً");
        Member("عضوة", group: g.Id, gender: "f");
        Member("عضوة ثانية", group: g.Id, gender: "f");
        // Capacity 2 with two members makes the group full, shown as the full label and "2 / 2".
        Assert.Matches($"\"{t.Name} · الثلاثاء 5 مساءً\"\\s+\"مكتملة\"\\s+\"2 / 2\"", After(Open("groups"), g.Name));
    }

    [Fact]
    public void AddAGroupWithATrainer()
    {
        var t = Trainer("كوتش 1");
        Open("groups");
        app.Do("tap NewGroupButton");
        app.WaitFor(x => x.Contains(t.Name));
        Assert.Contains("اسم المجموعة مطلوب", app.Do("tap NewGroupSubmitButton"));
        app.Do($"type NewGroupNameEntry كارديو {_tag}");
        app.Do($"pick NewGroupTrainerPicker {t.Name}");
        app.Do("type NewGroupScheduleEntry يومياً 8 صباحاً");
        app.Do("type NewGroupCapacityEntry 15");
        app.Do("tap NewGroupSubmitButton");
        // A new group has no members yet, so the fill reads "0 / 15".
        Assert.Matches($"\"{t.Name} · يومياً 8 صباحاً\"\\s+\"0 / 15\"", app.WaitFor(x => x.Contains("تمت إضافة المجموعة")));
    }

    [Fact]
    public void TapACardToEditTheGroupLoadedOnce()
    {
        var (t1, t2) = (Trainer("كوتش 1"), Trainer("كوتش 2"));
        var g = Group("كارديو", t1.Id, 15);
        app.Do("tap " + Ref(Open("groups"), g.Name, "tappable Border @GroupCard", before: true));
        var form = After(app.WaitFor(x => x.Contains($"= \"{g.Name}\" @NewGroupNameEntry") && x.Contains($"= \"{t1.Name}\"")), "@NewGroupPage");
        Assert.Single(Regex.Matches(form, Regex.Escape(t2.Name)));   // trainers listed once
        app.Do($"pick NewGroupTrainerPicker {t2.Name}");
        app.Do("type NewGroupCapacityEntry 12");
        app.Do("tap NewGroupSubmitButton");
        // No schedule was set, so the card shows "—" after the new trainer's name, and the fill
        // reflects the new capacity of 12.
        Assert.Matches($"\"{t2.Name} · —\"\\s+\"0 / 12\"", app.WaitFor(x => x.Contains("تم حفظ التعديلات") && !x.Contains("@NewGroupPage")));
    }

    // ---------------------------------------------------------------- attendance

    [Fact]
    public void TodaysListAndCountsComeFromTheServer()
    {
        var (a, b) = (Member("زائر"), Member("زائرة", gender: "f"));
        Attendance.CheckInAsync(new { member_id = a.Id }).Wait();
        Attendance.CheckInAsync(new { member_id = b.Id }).Wait();
        var s = Attendance.ListAsync(Today).Result.Data!.Summary!;
        var list = Open("attendance");
        // b checked in after a, and the newest visit is listed first.
        Assert.True(list.IndexOf(b.Name, StringComparison.Ordinal) < list.IndexOf(a.Name, StringComparison.Ordinal)); // newest on top
        // The KPI tiles must match the server's summary for today: total, then male, then female
        // counts.
        Assert.Matches($"\"حضور اليوم\"\\s+\"{s.Total}\"\\s+\"سجل دخول\"\\s+\"ذكور\"\\s+\"{s.Male}\"[^@]+\"إناث\"\\s+\"{s.Female}\"", list);
    }

    [Fact]
    public void CheckInByCodeAndByPhone()
    {
        var (a, b) = (Member("داخل"), Member("داخلة", "0155" + _tag, gender: "f"));
        // Reads the current total from the screen first, because other tests may already have
        // checked members in today.
        var total = int.Parse(Regex.Match(Open("attendance"), "\"حضور اليوم\"\\s+\"(\\d+)\"").Groups[1].Value);
        Assert.Contains($"{a.Name} — {a.Code} — {Days(1)}", Scan(a.Code));
        var list = Scan("0155" + _tag);
        Assert.Contains($"تم تسجيل دخول {b.Name}", list);
        // The undo button sits in the newest row, b's, which is listed above a's row.
        Assert.Matches($"{b.Name}[^@]+@AttendanceUndoButton[^@]+{a.Name}", After(list, "@AttendanceTodayList"));
        // Two scans raise today's total by exactly 2.
        Assert.Matches($"\"حضور اليوم\"\\s+\"{total + 2}\"", list);
        Assert.Equal(1, Members.ShowAsync(a.Id).Result.Data!.AttendanceCount);
    }

    [Fact]
    public void ASessionsMemberSeesTheSessionTheVisitUsedAndThePlanName()
    {
        var m = Members.CreateAsync(new { name = $"حصص {_tag}", gender = "m", plan = "sessions-8" }).Result.Data!;
        // Sets the plan catalog to the legacy list, as before the members screen is opened, so the
        // plan name must still resolve to its label.
        GymLabels.SetCatalog(MembershipPlan.Legacy()); // as before the members screen is first opened
        Open("attendance");
        var tree = Scan(m.Code);
        // One visit uses a session, so 7 of 8 remain.
        Assert.Contains($"{m.Name} — {m.Code} — متبقي 7 من 8 حصة", tree);
        Assert.Contains("\"٨ حصص\"", After(tree, "@AttendanceTodayList"));
    }

    [Fact]
    public void OfflineCheckInIsKeptLocallyAndSentLater()
    {
        var m = Member("بدون شبكة");
        Open("attendance");
        Offline(() =>
        {
            app.Do("tap AttendanceRefreshButton");
            app.WaitFor(t => t.Contains("\"بدون اتصال\""));
            var panel = Scan(m.Code);
            Assert.Contains($"تم تسجيل دخول {m.Name} — بدون اتصال", panel);
            Assert.Contains(m.Code, After(panel, "@AttendanceTodayList"));
            // The offline check-in is queued in the local outbox, so at least one write is
            // pending.
            Assert.True(app.Service<OutboxRepository>().CountPendingAsync().Result > 0);
            app.Do("tap " + Ref(panel, "@AttendanceTodayList", "Button \"تراجع\""));
            // A check-in that has not reached the server yet cannot be undone.
            Assert.Contains("لا يمكن التراجع عن تسجيل لم يُرسل للخادم بعد", app.Do("tree"));
        });
        // After Offline flushes sync, the server must hold exactly one entry for this member
        // today, so the queued check-in was sent once.
        Assert.Single(Attendance.ListAsync(member_id: m.Id, date: Today).Result.Data!.Entries);
    }

    [Fact]
    public void UndoRemovesTheRowAndGivesTheVisitBack()
    {
        var m = Member("تراجع");
        Open("attendance");
        // The anchor ends with a closing quote and newline so it matches the member's name label
        // exactly, and the first undo button after it belongs to that row.
        app.Do("tap " + Ref(Scan(m.Code), m.Name + "\"\n", "Button \"تراجع\""));
        app.Do("answer yes");
        Assert.DoesNotContain(m.Code + "\"", After(app.WaitFor(t => t.Contains("تم التراجع عن تسجيل الدخول")), "@AttendanceTodayList"));
        // Undo also gives the visit back on the server, so the count returns to 0.
        Assert.Equal(0, Members.ShowAsync(m.Id).Result.Data!.AttendanceCount);
    }

    [Fact]
    public void KioskShowsOnlyTheScanBoxAndRefocusesItOnce()
    {
        var m = Member("كشك");
        Open("attendance");
        var page = (AttendancePage)app.Host.Ui.Run(() => app.Service<WindowManager>().Snapshot.Single(w => w.Key == "attendance").Content);
        // Activates the page a second time before counting, so the check below proves that
        // repeated activation does not add focus requests.
        app.Host.Ui.Run(() => page.OnActivatedAsync()).Wait();   // activated again: still one refocus per check-in
        var focusRequests = 0;
        // The page holds a single Entry, the scan box, and every focus request on it is counted
        // from here on.
        app.Host.Ui.Run(() => page.GetVisualTreeDescendants().OfType<Entry>().Single().FocusChangeRequested += (_, _) => focusRequests++);
        var kiosk = app.Do("tap AttendanceKioskButton");
        Assert.Contains("Button \"خروج من وضع الكشك\"", kiosk);
        Assert.DoesNotContain("حضور اليوم", kiosk);
        Assert.DoesNotContain("@AttendanceTodayList", kiosk);
        Assert.Contains($"تم تسجيل دخول {m.Name}", Scan(m.Code));
        // One scan must lead to exactly one refocus of the scan box.
        Assert.Equal(1, focusRequests);
        Assert.Contains("@AttendanceTodayList", app.Do("tap AttendanceKioskButton"));
    }

    // ---------------------------------------------------------------- rules and error paths

    [Fact]
    public void CheckInGates_FrozenInactiveAndUnknownMembersStayOut()
    {
        var (frozen, off) = (Member("مجمّد"), Member("موقوف"));
        Members.FreezeAsync(frozen.Id, new { }).Wait();
        Members.UpdateAsync(off.Id, new { is_active = 0 }).Wait();
        Open("attendance");
        // Each gate shows its own message: a frozen member is told to unfreeze first, and an
        // inactive one is refused.
        Assert.Contains("الاشتراك مجمّد — فك التجميد أولاً", Scan(frozen.Code));
        Assert.Contains("العضو غير مفعّل", Scan(off.Code));
        var unknown = Scan("XX-" + _tag);
        Assert.Contains("لا يوجد عضو بهذا الكود أو الهاتف", unknown);
        // A refused scan adds no row, so the frozen member's code is absent from today's list.
        Assert.DoesNotContain(frozen.Code + "\"", After(unknown, "@AttendanceTodayList"));
    }

    [Fact]
    public void Registration_FullGroupIsRefusedWithTheServerMessage()
    {
        var g = Group("خاصة", null, capacity: 1);
        // Capacity 1 is filled by this first member, so registering a second one into the group
        // must fail.
        Member("أول", group: g.Id);
        Open("members");
        app.Do("tap NewMemberButton");
        app.WaitFor(t => t.Contains(g.Name));
        app.Do($"type NewMemberNameEntry ثاني {_tag}");
        app.Do($"pick NewMemberGroupPicker {g.Name}");
        app.Do("tap NewMemberSubmitButton");
        // The server's message names the full group, and the form stays open so the input is not
        // lost.
        app.WaitFor(t => t.Contains($"المجموعة «{g.Name}» مكتملة") && t.Contains("@NewMemberPage"));
        Assert.Empty(Members.ListAsync(q: $"ثاني {_tag}").Result.Data!);
    }

    [Fact]
    public void Renew_ZeroMonthsIsRefusedBeforeAnyCall()
    {
        var m = Member("شهور");
        OpenFile(m);
        app.Do("tap MemberRenew");
        app.Do("type MemberRenewMonthsEntry 0");
        // Zero months is rejected on screen before any request is sent, as the empty invoice list
        // below confirms.
        Assert.Contains("عدد الشهور غير صحيح", app.Do("tap MemberRenewConfirm"));
        Assert.DoesNotContain("@MemberRenewOverlay", app.Do("tap MemberRenewCancel"));
        Assert.Empty(Members.ShowAsync(m.Id).Result.Data!.Invoices);
    }

    [Fact]
    public void PayControl_NeedsTheAccountsWritePermission()
    {
        var t = Trainer("كوتش بلا صلاحية");
        Member("دافع", group: Group("تنس", t.Id).Id, paid: 100);
        // The cashier can see trainer balances but lacks the accounts write permission needed to
        // pay them.
        app.Login("cashier", "Waha-Cash-2025");
        var vm = app.Service<TrainersViewModel>();
        app.Host.Ui.Run(() => vm.LoadAsync());
        app.WaitFor(_ => vm.Trainers.Any(x => x.Id == t.Id));
        var row = vm.Trainers.Single(x => x.Id == t.Id);
        // The balance shows but the pay button does not.
        Assert.True(row.HasOutstanding && !row.ShowPay);
        // Runs the command directly to prove that the view model checks the permission itself, not
        // only the hidden button.
        app.Host.Ui.Run(() => vm.PayCommissionsCommand.ExecuteAsync(row));
        Assert.Contains("صرف العمولات يحتاج صلاحية الحسابات", app.Do("tree"));
        // Nothing was paid: the default 10% of the 100 payment is still owed.
        Assert.Equal(10m, Trainers.ShowAsync(t.Id).Result.Data!.CommissionOutstanding);
    }
}
