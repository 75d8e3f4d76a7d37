namespace Welnovik.Sync;

/// <summary>
/// عامل سحب الدلتا — يسحب تحديثات الخادم إلى القاعدة المحلية.
/// </summary>
public interface IDeltaPullWorker
{
    bool IsRunning { get; }
    DateTime? LastPulledAt { get; }

    /// <summary>تشغيل عامل الخلفية.</summary>
    Task StartAsync(CancellationToken ct = default);
    Task StopAsync(CancellationToken ct = default);

    /// <summary>سحب تحديثات الخادم مرة واحدة. يعيد hasMore.</summary>
    Task<bool> PullOnceAsync(CancellationToken ct = default);

    /// <summary>استمر في السحب حتى لا يبقى محتوى (للإقلاع / العودة من offline).</summary>
    Task PullUntilCaughtUpAsync(CancellationToken ct = default);
}
