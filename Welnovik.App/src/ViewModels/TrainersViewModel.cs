/*
 * Lists trainers with the same online-first, cache-fallback load as the groups list, and lets
 * permitted users pay a trainer's outstanding commission in cash. LoadAsync fills Trainers from
 * the API or from TrainerRepository. On the online path it stamps each row with the current
 * CanPayCommissions result. PayCommissionsAsync checks the row, the permission and a confirmation
 * dialog, posts the payment, then reloads so the outstanding amounts refresh. IsBusy is shared by
 * loading and paying.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.App.Views;
using Welnovik.Core.Helpers;
using Welnovik.Core.Models;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;

namespace Welnovik.App.ViewModels;

/// <summary>Trainers list — online-first, offline-cached.</summary>
public partial class TrainersViewModel : ObservableObject
{
    private readonly ITrainersApi _api;
    private readonly TrainerRepository _repo;
    private readonly IDialogService _dialogs;
    private readonly IAuthService _auth;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private bool isOffline;

    /// <summary>True when nothing is loading and no trainers are shown.</summary>
    public bool IsEmpty => !IsBusy && Trainers.Count == 0;

    public ObservableCollection<TrainerRow> Trainers { get; } = new();

    public TrainersViewModel(
        ITrainersApi api,
        TrainerRepository repo,
        IDialogService dialogs,
        IAuthService auth)
    {
        _api = api;
        _repo = repo;
        _dialogs = dialogs;
        _auth = auth;
        // Keeps the computed IsEmpty in step with additions and clears.
        Trainers.CollectionChanged += (_, _) => OnPropertyChanged(nameof(IsEmpty));
    }

    /// <summary>
    /// Only hides the pay control for roles that shouldn't see it.
    /// </summary>
    public bool CanPayCommissions => PermissionRules.CanPayCommissions(_auth.CurrentUser);

    [RelayCommand]
    public async Task LoadAsync()
    {
        // A load requested while another load or a payment holds IsBusy is dropped.
        if (IsBusy) return;
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var envelope = await _api.ListAsync();
            if (!envelope.Ok)
            {
                ErrorMessage = envelope.Error?.Message ?? "تعذّر تحميل المدربين";
                return;
            }
            IsOffline = false;
            Trainers.Clear();
            // The permission is read once per load and copied onto each API row. Cached rows built
            // offline never get CanPay set.
            var canPay = CanPayCommissions;
            foreach (var entity in envelope.Data ?? [])
            {
                entity.CanPay = canPay;
                Trainers.Add(entity);
            }
        }
        catch (Exception e) when (ApiErrorReader.IsUnreachable(e))
        {
            // Offline rows come from the cache, and a missing ServerId becomes Id 0, which both
            // row commands ignore.
            IsOffline = true;
            Trainers.Clear();
            foreach (var t in await _repo.AllAsync())
                Trainers.Add(new TrainerRow
                {
                    Id = t.ServerId ?? 0, Name = t.Name, Specialty = t.Specialty, Phone = t.Phone,
                    IsActiveFlag = t.IsActive ? 1 : 0,
                    GroupsCount = t.GroupsCount, MembersCount = t.MembersCount,
                });
        }
        catch (Exception e) { ErrorMessage = ApiErrorReader.Message(e, "تعذّر تحميل المدربين"); }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public void NewTrainer() => Nav.Open<NewTrainerPage>();

    [RelayCommand]
    public async Task PayCommissionsAsync(TrainerRow? row)
    {
        // Nothing happens for rows without a server id or without an outstanding balance.
        if (row is null || row.Id <= 0 || !row.HasOutstanding) return;
        // The permission is checked again here, because the command can be invoked whatever a
        // row's CanPay says.
        if (!CanPayCommissions)
        {
            _dialogs.Toast("صرف العمولات يحتاج صلاحية الحسابات", ToastKind.Warning);
            return;
        }
        // N2 formats the amount with two decimals in the current culture, for example 1500 as
        // 1,500.00. Cancelling the dialog ends without a request.
        if (!await _dialogs.ConfirmAsync("صرف عمولة",
                $"صرف {row.CommissionOutstanding:N2} للمدرب {row.Name} نقدًا؟ (يُقيَّد محاسبيًا فورًا)",
                "صرف", "إلغاء"))
            return;
        IsBusy = true;
        try
        {
            // The body is an anonymous object naming the payment method.
            var envelope = await _api.PayCommissionsAsync(row.Id, new { method = "cash" });
            if (!envelope.Ok)
            {
                _dialogs.Toast(envelope.Error?.Message ?? "تعذّر الصرف", ToastKind.Error);
                return;
            }
            _dialogs.Toast("تم صرف العمولة", ToastKind.Success);
            // IsBusy is still true from the payment, and LoadAsync's guard would otherwise return
            // without reloading.
            IsBusy = false;   // let the reload's guard pass
            await LoadAsync();
        }
        catch (Exception e) { _dialogs.Toast(ApiErrorReader.Message(e, "تعذّر الصرف"), ToastKind.Error); }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public void OpenTrainer(TrainerRow? row)
    {
        if (row is null || row.Id <= 0) return;
        // This reuses NewTrainerPage for editing, passing the id and a key such as "trainer-7".
        Nav.Open<NewTrainerPage>(new Dictionary<string, object> { ["id"] = row.Id },
            $"trainer-{row.Id}");
    }

    partial void OnIsBusyChanged(bool value) => OnPropertyChanged(nameof(IsEmpty));
}
