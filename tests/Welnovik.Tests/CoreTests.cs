/*
 * Unit tests for pure helpers of the core library, with no server or app host. They cover JSON
 * reading and writing under WelnovikJson.Options, tenant routing and slug rules, tax and
 * installment arithmetic, status rules and Arabic labels for cheques, expenses and members,
 * typed-number parsing and money formatting, drawer and permission gates, and the window stack's
 * ordering and close veto. Two tests change process-wide state, the GymLabels catalog and
 * CultureInfo.CurrentCulture, and restore it in finally blocks so other tests are not affected.
 */
using System.Globalization;
using System.Text.Json;
using Welnovik.Core.Helpers;
using Welnovik.Core.Models;
using Welnovik.Core.Serialization;

namespace Welnovik.Tests;

public class JsonRulesTests
{
    /// <summary>
    /// Deserializes with the app's shared options; the null-forgiving operator means a JSON null
    /// would only fail at the first member access.
    /// </summary>
    static T Read<T>(string json) => JsonSerializer.Deserialize<T>(json, WelnovikJson.Options)!;

    [Fact]
    public void Api_json_uses_wire_names_case_insensitive_numbers_from_strings_and_drops_nulls()
    {
        // Keys in other letter case, such as "ID" and "Name_Ar", still bind, and string values
        // convert: "7" to 7, "12.5" to 12.5 and "yes" to true.
        var plan = Read<MembershipPlan>("""{"ID":"7","Name_Ar":"شهري","price":"12.5","is_active":"yes"}""");
        Assert.Equal((7L, "شهري", 12.5m, true), (plan.Id, plan.NameAr, plan.Price, plan.IsActive));

        // Output uses lower snake_case names and omits null members, so only the set values
        // appear; false is not null, so drawer_enabled stays.
        Assert.Equal("""{"username":"u","password":"p"}""",
            JsonSerializer.Serialize(new LoginRequest { Username = "u", Password = "p" }, WelnovikJson.Options));
        Assert.Equal("""{"name_ar":"x","drawer_enabled":false}""",
            JsonSerializer.Serialize(new CompanySettings { NameAr = "x", DrawerEnabled = false }, WelnovikJson.Options));

        // client_ts is written as "yyyy-MM-dd HH:mm:ss", so the 600 ms are dropped and reading the
        // same text back gives a time with zero milliseconds.
        var op = JsonSerializer.Serialize(new SyncOp { ClientTs = new DateTime(2026, 1, 2, 3, 4, 5, 600), Payload = JsonDocument.Parse("{}").RootElement }, WelnovikJson.Options);
        Assert.Contains("\"client_ts\":\"2026-01-02 03:04:05\"", op);
        Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), Read<SyncOp>("""{"client_ts":"2026-01-02 03:04:05"}""").ClientTs);
    }

    [Theory]
    [InlineData("true", true)] [InlineData("false", false)] [InlineData("null", false)]
    [InlineData("1", true)] [InlineData("2", true)] [InlineData("0", false)] [InlineData("0.5", true)]
    [InlineData("\"\"", false)] [InlineData("\"0\"", false)] [InlineData("\"false\"", false)] [InlineData("\"no\"", false)] [InlineData("\"off\"", false)]
    [InlineData("\"1\"", true)] [InlineData("\" Yes \"", true)] [InlineData("\"on\"", true)] [InlineData("\"TRUE\"", true)] [InlineData("\"maybe\"", false)]
    public void Lenient_bool_reads_every_server_shape(string raw, bool expected) =>
        Assert.Equal(expected, Read<MembershipPlan>($$"""{"is_active":{{raw}}}""").IsActive);

    [Theory]
    [InlineData("null", null)] [InlineData("0", false)] [InlineData("\"1\"", true)]
    public void Nullable_bool_keeps_null(string raw, bool? expected) =>
        Assert.Equal(expected, Read<CompanySettings>($$"""{"drawer_enabled":{{raw}}}""").DrawerEnabled);

    [Theory]
    [InlineData("null")] [InlineData("\"  \"")]
    public void Blank_dates_are_null_when_nullable_and_throw_when_required(string raw)
    {
        Assert.Null(Read<TenantBlock>($$"""{"trial_ends_at":{{raw}}}""").TrialEndsAt);
        Assert.Throws<JsonException>(() => Read<SyncOp>($$"""{"client_ts":{{raw}}}"""));
    }

    [Fact]
    public void Unparseable_date_text_throws_in_both_converters()
    {
        Assert.Throws<JsonException>(() => Read<TenantBlock>("""{"trial_ends_at":"soon"}"""));
        Assert.Throws<JsonException>(() => Read<SyncOp>("""{"client_ts":"soon"}"""));
    }
}

public class RoutingAndMathTests
{
    [Theory]
    [InlineData("acme", "https://acme.welnovik.com/api")]
    [InlineData(" ACME.welnovik.com ", "https://acme.welnovik.com/api")]
    [InlineData("http://10.0.2.2:5100", "http://10.0.2.2:5100/api")]
    [InlineData("https://x.test/api/", "https://x.test/api")]
    [InlineData("ftp://x.test", null)]
    [InlineData("acme.example.com", null)]
    [InlineData("a", null)]
    [InlineData("-acme", null)]
    [InlineData("acme_1", null)]
    [InlineData("   ", null)]
    [InlineData(null, null)]
    public void Tenant_input_becomes_an_api_base_or_null(string? input, string? expected) =>
        Assert.Equal(expected, ApiBaseRouting.ForTenantInput(input));

    [Theory]
    [InlineData("ab", true)] [InlineData("a-1", true)] [InlineData("Ab", false)] [InlineData("ab-", false)]
    public void Slug_rule(string slug, bool ok) => Assert.Equal(ok, ApiBaseRouting.IsValidSlug(slug));

    [Fact]
    public void Slug_length_is_2_to_40() =>
        Assert.Equal((true, false), (ApiBaseRouting.IsValidSlug(new string('a', 40)), ApiBaseRouting.IsValidSlug(new string('a', 41))));

    [Theory]
    [InlineData("https://a.welnovik.com/api", "https://a.welnovik.com/api/sync/pull?x=1", "https://b.welnovik.com/api/sync/pull?x=1")]
    [InlineData("https://a.welnovik.com/api", "https://other.test/api/x", "https://other.test/api/x")]
    [InlineData("https://b.welnovik.com/api/", "https://b.welnovik.com/api/x", "https://b.welnovik.com/api/x")]
    public void Rebase_moves_only_requests_under_the_startup_base(string startup, string request, string expected) =>
        Assert.Equal(expected, ApiBaseRouting.Rebase(new Uri(startup), new Uri("https://b.welnovik.com/api"), new Uri(request)).AbsoluteUri);

    [Fact]
    public void Tax_splits_gross_adds_to_net_and_sums_per_line()
    {
        Assert.Equal((100m, 14m), TaxCalculator.ExtractFromGross(114m, 14m));
        Assert.Equal((8.77m, 1.23m), TaxCalculator.ExtractFromGross(10m, 14m));
        Assert.Equal((14m, 114m), TaxCalculator.AddToNet(100m, 14m));
        Assert.Equal(33.75m, TaxCalculator.LineGross(12.50m, 3m, 10m));
        Assert.Equal((108.77m, 15.23m, 124m), TaxCalculator.Totals([(114m, 14m), (10m, 14m)]));
        Assert.Equal((2.34m, 2.36m), (TaxCalculator.Round(2.345m), TaxCalculator.Round(2.355m)));
    }

    [Theory]
    [InlineData(0)] [InlineData(-5)]
    public void No_vat_keeps_everything_net(decimal pct)
    {
        Assert.Equal((10.02m, 0m), TaxCalculator.ExtractFromGross(10.015m, pct));
        Assert.Equal((0m, 10.02m), TaxCalculator.AddToNet(10.015m, pct));
    }

    [Fact]
    public void Installments_split_evenly_last_takes_remainder_dates_step_by_months()
    {
        var rows = InstallmentScheduler.BuildSchedule(100m, 3, new DateOnly(2026, 1, 31));
        Assert.Equal([0, 1, 2], rows.Select(r => r.PeriodIndex));
        Assert.Equal([33.33m, 33.33m, 33.34m], rows.Select(r => r.Amount));
        Assert.Equal([new DateOnly(2026, 1, 31), new DateOnly(2026, 2, 28), new DateOnly(2026, 3, 31)], rows.Select(r => r.DueDate));
        Assert.Equal(new DateOnly(2026, 4, 30), InstallmentScheduler.BuildSchedule(90m, 2, new DateOnly(2026, 1, 31), 3)[1].DueDate);
        Assert.Equal(80m, InstallmentScheduler.CalculateMarkup(1000m, 200m, 10m));
    }

    [Theory]
    [InlineData(0)] [InlineData(-1)]
    public void No_periods_no_schedule(int periods) =>
        Assert.Empty(InstallmentScheduler.BuildSchedule(100m, periods, new DateOnly(2026, 1, 1)));

    [Theory]
    [InlineData(100, 150, 10, 0)]      // down payment above the total
    [InlineData(0.25, 0, 10, 0.03)]    // 0.025 rounds away from zero
    public void Markup_edges(decimal total, decimal down, decimal pct, decimal expected) =>
        Assert.Equal(expected, InstallmentScheduler.CalculateMarkup(total, down, pct));
}

public class LifecycleTests
{
    [Theory] // in/deposited as the server stand-in's cheque endpoints allow it
    [InlineData("in", "pending", "bounce,cancel,deposit,endorse")]
    [InlineData("in", "deposited", "bounce,cancel,clear")]
    [InlineData("out", "pending", "bounce,cancel,clear")]
    [InlineData("in", "cleared", "")]
    [InlineData("out", "deposited", "")]
    [InlineData("sideways", "pending", "")]
    public void Cheque_actions_follow_direction_and_status(string direction, string status, string expected)
    {
        // The actions are sorted before joining, so their order does not matter, and CanDeposit
        // must agree with whether "deposit" is allowed; cleared, outgoing deposited and unknown
        // directions allow nothing.
        Assert.Equal(expected, string.Join(",", ChecksLifecycle.AllowedActions(direction, status).Order()));
        Assert.Equal(expected.Contains("deposit"), ChecksLifecycle.CanDeposit(direction, status));
    }

    [Fact]
    public void Cheque_labels_are_arabic_unknown_raw() =>
        Assert.Equal(("معلّق", "مرتد", "weird", "وارد (من عميل)", "x"),
            (ChecksLifecycle.StatusLabel("pending"), ChecksLifecycle.StatusLabel("bounced"), ChecksLifecycle.StatusLabel("weird"),
             ChecksLifecycle.DirectionLabel("in"), ChecksLifecycle.DirectionLabel("x")));

    [Fact]
    public void Expense_rules_methods_cheque_number_amount_and_labels()
    {
        Assert.All(["cash", "card", "bank_transfer", "wallet", "cheque"], m => Assert.True(ExpensesLifecycle.IsValidMethod(m)));
        Assert.False(ExpensesLifecycle.IsValidMethod("bitcoin"));
        Assert.Equal((true, false), (ExpensesLifecycle.RequiresCheckNumber("cheque"), ExpensesLifecycle.RequiresCheckNumber("cash")));
        Assert.Equal((true, false, false), (ExpensesLifecycle.IsValidAmount(0.01m), ExpensesLifecycle.IsValidAmount(0m), ExpensesLifecycle.IsValidAmount(-1m)));
        Assert.Equal(("تحويل بنكي", "bitcoin", "مرحّل", "draft"),
            (ExpensesLifecycle.MethodLabel("bank_transfer"), ExpensesLifecycle.MethodLabel("bitcoin"), ExpensesLifecycle.StatusLabel("posted"), ExpensesLifecycle.StatusLabel("draft")));
    }

    [Theory]
    [InlineData("posted", null, true)] [InlineData("posted", "pending", true)]
    [InlineData("posted", "cleared", false)] [InlineData("void", null, false)]
    public void Expense_void_needs_posted_and_an_unpaid_cheque(string status, string? cheque, bool ok) =>
        Assert.Equal(ok, ExpensesLifecycle.CanVoid(status, cheque!));

    [Fact]
    public void Member_rows_show_catalog_plan_status_and_countdown()
    {
        try
        {
            var row = new MemberRow { Plan = "quarterly", Status = "active", DaysLeft = 28 };
            Assert.Equal(("ربع سنوي", "نشط", "ينتهي بعد 28 يوماً"), (row.PlanLabel, row.StatusLabel, row.DaysLeftText));
            Assert.Equal("monthly", MembershipPlan.Legacy()[0].Code);

            GymLabels.SetCatalog([new MembershipPlan { Code = "gold", NameAr = "ذهبي" }]);
            GymLabels.SetCatalog(null);
            Assert.Equal(("ذهبي", "quarterly"), (new MemberRow { Plan = "gold" }.PlanLabel, row.PlanLabel));

            // A frozen member shows the freeze date instead of a countdown; −5 days reads as five
            // days since expiry, and HasSessions is true only when SessionsTotal is set.
            var frozen = new MemberRow { Status = "frozen", FrozenAt = new DateTime(2026, 3, 1) };
            Assert.Equal(("مجمّد", "مجمّد منذ 2026-03-01"), (frozen.StatusLabel, frozen.DaysLeftText));
            Assert.Equal("منتهي منذ 5 أيام", new MemberRow { Status = "expired", DaysLeft = -5 }.DaysLeftText);
            Assert.Equal((true, false), (new MemberRow { SessionsTotal = 10 }.HasSessions, new MemberRow().HasSessions));
        }
        finally { GymLabels.SetCatalog(MembershipPlan.Legacy()); }
    }

    [Theory]
    [InlineData("active", true, "1110")] [InlineData("expired", true, "0100")] [InlineData("frozen", true, "0001")]
    [InlineData("active", false, "0000")]
    public void Member_actions_by_status(string status, bool isActive, string checkInRenewFreezeUnfreeze) =>
        Assert.Equal(checkInRenewFreezeUnfreeze, string.Concat(new[]
        {
            MembersLifecycle.CanCheckIn(status, isActive), MembersLifecycle.CanRenew(status, isActive),
            MembersLifecycle.CanFreeze(status, isActive), MembersLifecycle.CanUnfreeze(status, isActive),
        }.Select(b => b ? "1" : "0")));

    [Theory]
    [InlineData("active", false, "العضو غير مفعّل")] [InlineData("frozen", true, "الاشتراك مجمّد — فك التجميد أولاً")]
    [InlineData("expired", true, "الاشتراك منتهي — يحتاج تجديد")] [InlineData("pending", true, "الاشتراك غير نشط")]
    [InlineData("active", true, null)]
    public void Check_in_block_reasons(string status, bool isActive, string? reason) =>
        Assert.Equal(reason, MembersLifecycle.CheckInBlockReason(status, isActive));

    [Fact]
    public void Session_plans_block_at_zero_time_plans_never() =>
        Assert.Equal((null, null, "انتهت حصص الاشتراك — جدّد الباقة قبل الدخول", "انتهت حصص الاشتراك — جدّد الباقة قبل الدخول"),
            (MembersLifecycle.SessionBlockReason(null, 0), MembersLifecycle.SessionBlockReason(10, 1),
             MembersLifecycle.SessionBlockReason(10, 0), MembersLifecycle.SessionBlockReason(10, null)));

    [Theory]
    [InlineData(7, "active", "danger")] [InlineData(-3, "expired", "danger")] [InlineData(14, "active", "warning")]
    [InlineData(15, "active", "success")] [InlineData(null, "active", "info")] [InlineData(3, "frozen", "info")]
    public void Days_left_tone(int? days, string status, string tone) => Assert.Equal(tone, MembersLifecycle.DaysLeftTone(days, status));
}

public class MoneyAndGateTests
{
    [Theory]
    [InlineData("١٢٣٫٥", 123.5)] [InlineData("۱۲", 12)] [InlineData("12,5", 12.5)] [InlineData("1,234", 1234)]
    [InlineData("١٬٢٣٤", 1234)] [InlineData(" 1 234.50 ", 1234.5)] [InlineData("-7", -7)]
    public void Typed_amounts_parse_arabic_persian_and_latin(string text, decimal expected)
    {
        Assert.True(NumberInput.TryParseDecimal(text, out var v));
        Assert.Equal(expected, v);
    }

    [Theory]
    [InlineData(null)] [InlineData("")] [InlineData("abc")] [InlineData("1e5")] [InlineData("12ج.م")]
    public void Non_numbers_are_refused(string? text) => Assert.False(NumberInput.TryParseDecimal(text, out _));

    [Fact]
    public void Money_text_formats_with_symbol_and_short_form()
    {
        // Formatting follows the current culture, so it is fixed to invariant here and restored
        // afterwards.
        var saved = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            // Format drops trailing zeros at two decimals, so 7.001 gives "7". Format adds
            // grouping, two decimals and the currency symbol after the number. FormatShort gives
            // −1500 as "-1.5K" and 2,500,000 as "2.5M", puts no suffix under 1000, and shows an
            // unknown code such as XYZ as it is.
            Assert.Equal(("12.5", "7"), (NumberInput.Format(12.50m), NumberInput.Format(7.001m)));
            Assert.Equal("1,234.50 ج.م", MoneyFormatter.Format(1234.5m, "EGP"));
            Assert.Equal(("-1.5K $", "2.5M ر.س", "950 XYZ"),
                (MoneyFormatter.FormatShort(-1500m, "USD"), MoneyFormatter.FormatShort(2_500_000m, "SAR"), MoneyFormatter.FormatShort(950m, "XYZ")));
        }
        finally { CultureInfo.CurrentCulture = saved; }
    }

    [Theory]
    [InlineData(false, 50, false, true, true)]   // drawer disabled
    [InlineData(true, 50, false, false, true)]   // user does not hold the drawer
    [InlineData(true, 0.004, false, true, true)] // rounds to zero
    [InlineData(true, 50, true, true, true)]     // open session
    [InlineData(true, 0.005, false, true, false)]
    public void Cash_movement_gate(bool drawerEnabled, decimal amount, bool open, bool holds, bool ok) =>
        Assert.Equal(ok, ShiftLockHelper.CashMovementCanProceed(drawerEnabled, amount, open, holds));

    [Theory]
    [InlineData("cash", false)] [InlineData(" CASH ", false)] [InlineData("card", true)] [InlineData(null, true)]
    public void Method_gates_block_only_cash_when_no_session(string? method, bool ok) =>
        Assert.Equal([ok, ok, ok, ok], new[]
        {
            ShiftLockHelper.SaleCanProceed(true, method, false), ShiftLockHelper.RefundCanProceed(true, method, false),
            ShiftLockHelper.CollectionCanProceed(true, method, false), ShiftLockHelper.SupplierPaymentCanProceed(true, method, false),
        });

    [Theory]
    [InlineData("*", "anything", true)] [InlineData("pos.sell", "pos.sell", true)] [InlineData("sales.*", "sales.refund", true)]
    [InlineData("sales", "sales.refund", false)] [InlineData("sales.*", "salesman.x", false)]
    public void User_can_all_exact_or_prefix(string granted, string perm, bool ok)
    {
        var user = new User { RolePerms = [granted] };
        Assert.Equal(ok, user.Can(perm));
        Assert.Equal(user.Can("pos.sell"), ShiftLockHelper.HoldsDrawer(user));
        Assert.Equal(user.Can("accounts.write"), PermissionRules.CanPayCommissions(user));
    }

    [Fact]
    public void No_user_holds_no_drawer_and_pays_nothing() =>
        Assert.Equal((false, false), (ShiftLockHelper.HoldsDrawer(null), PermissionRules.CanPayCommissions(null)));
}

public class WindowStackTests
{
    [Fact]
    public void Screens_open_maximized_focus_raises_and_close_goes_through_the_veto()
    {
        var s = new WindowStack<string>();
        var events = new List<string>();
        s.Changed += () => events.Add("changed");
        s.Closed += w => events.Add("closed:" + w.Id);

        var a = s.Open("a", "A");
        var m = s.Open("m", "M", variant: "modal", onCloseRequested: () => events.Add("asked"));
        Assert.Equal((true, false), (a.Maximized, m.Maximized));
        Assert.Equal("m", s.TopEntry()!.Id);

        s.Minimize("a");
        s.Focus("a");
        Assert.Equal((false, "a"), (a.Minimized, s.TopEntry()!.Id));
        Assert.True(a.Depth > m.Depth);

        events.Clear();
        s.Close("m");
        Assert.Equal(["asked"], events);
        Assert.Equal(2, s.Count);

        events.Clear();
        s.ForceClose("m");
        Assert.Equal(["closed:m", "changed"], events);
        Assert.Null(s.FindById("m"));
    }

    [Fact]
    public void All_minimized_means_no_top_and_close_top_does_nothing()
    {
        var s = new WindowStack<int>();
        s.Open("a", 1);
        s.Minimize("a");
        s.CloseTop();
        Assert.Equal((null, 1), (s.TopEntry(), s.Count));
    }
}
