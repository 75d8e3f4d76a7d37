using System;
using System.Collections.Generic;

namespace Welnovik.Core.Helpers;

// جدول الأقساط: كل قسط = الإجمالي ÷ عدد الأقساط مقرّباً لمنزلتين،
// والقسط الأخير يحمل باقي التقريب.
public readonly record struct InstallmentScheduleRow(int PeriodIndex, DateOnly DueDate, decimal Amount);

/// <summary>
/// Amounts are rounded to cents and dates step by whole months from the first due date.
/// </summary>
public static class InstallmentScheduler
{
    public static IReadOnlyList<InstallmentScheduleRow> BuildSchedule(
        decimal totalInstallmentAmount,
        int periods,
        DateOnly initialDate,
        int periodLengthMonths = 1)
    {
        // Zero or negative periods give an empty schedule, which also avoids dividing by zero.
        if (periods <= 0)
            return Array.Empty<InstallmentScheduleRow>();

        // Example: 100 over 3 periods gives 33.33, 33.33 and 33.34, so the rows always add back to
        // the total.
        decimal baseAmount = decimal.Round(totalInstallmentAmount / periods, 2, MidpointRounding.AwayFromZero);
        var rows = new List<InstallmentScheduleRow>(periods);
        for (int i = 0; i < periods; i++)
        {
            // القسط الأخير يحمل أي باقي تقريب.
            decimal amount = i == periods - 1
                ? decimal.Round(totalInstallmentAmount - baseAmount * (periods - 1), 2, MidpointRounding.AwayFromZero)
                : baseAmount;

            // AddMonths clamps to the end of the month, so a plan starting on the 31st falls due
            // on the 28th, 29th or 30th in shorter months.
            rows.Add(new InstallmentScheduleRow(i, initialDate.AddMonths(periodLengthMonths * i), amount));
        }
        return rows;
    }

    // الزيادة = max(0, الإجمالي − المقدّم) × النسبة/100 — مقدم أكبر من الإجمالي = زيادة صفرية.
    public static decimal CalculateMarkup(decimal grandTotal, decimal downPayment, decimal extraPct) =>
        decimal.Round(Math.Max(0, grandTotal - downPayment) * (extraPct / 100m), 2, MidpointRounding.AwayFromZero);
}
