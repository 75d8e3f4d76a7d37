/*
 * Drives a cash-drawer screen for the signed-in cashier: commands open a session, record cash-in
 * and cash-out movements, and close it, each through the drawer repository. After every change a
 * command calls LoadAsync, which refetches the current session and its expected cash so bound
 * properties match stored state.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.App.Services;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;

namespace Welnovik.App.ViewModels;

public partial class DrawerViewModel : ObservableObject
{
    private readonly DrawerRepository _drawer;
    private readonly IAuthService _auth;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? statusMessage;
    [ObservableProperty] private DrawerSession? currentSession;

    [ObservableProperty] private decimal openingAmount;
    [ObservableProperty] private decimal closingAmount;
    [ObservableProperty] private string movementNotes = "";
    [ObservableProperty] private decimal movementAmount;

    [ObservableProperty] private decimal expectedCash;

    /// <summary>
    /// A loaded session with ClosedAt set counts as not open, so both flags depend on ClosedAt as
    /// well as null.
    /// </summary>
    public bool HasOpenSession => CurrentSession != null && !CurrentSession.ClosedAt.HasValue;
    public bool NoOpenSession => !HasOpenSession;

    public DrawerViewModel(DrawerRepository drawer, IAuthService auth)
    {
        _drawer = drawer;
        _auth = auth;
    }

    /// <summary>
    /// The two flags are computed, so they need explicit change notifications whenever the
    /// generated setter replaces CurrentSession.
    /// </summary>
    partial void OnCurrentSessionChanged(DrawerSession? value)
    {
        OnPropertyChanged(nameof(HasOpenSession));
        OnPropertyChanged(nameof(NoOpenSession));
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // With no signed-in user nothing is refreshed, and CurrentSession and ExpectedCash keep
        // their previous values.
        if (_auth.CurrentUser == null) return;
        var user = _auth.CurrentUser;
        // A user without a branch is looked up with branch 0, from GetValueOrDefault.
        CurrentSession = await _drawer.CurrentForCashierAsync(user.Id, user.BranchId.GetValueOrDefault());
        // ExpectedCash is refreshed only when a session exists; otherwise it keeps its last value.
        if (CurrentSession != null)
            ExpectedCash = await _drawer.ExpectedAmountAsync(CurrentSession.LocalId);
    }

    [RelayCommand]
    public async Task OpenAsync()
    {
        if (_auth.CurrentUser == null) return;
        // Zero is accepted as an opening amount; only negatives are rejected.
        if (OpeningAmount < 0) { StatusMessage = "المبلغ غير صحيح"; return; }
        IsBusy = true;
        try
        {
            var user = _auth.CurrentUser;
            await _drawer.OpenAsync(user.Id, user.BranchId.GetValueOrDefault(), OpeningAmount);
            await LoadAsync();
            StatusMessage = "تم فتح الدرج";
        }
        catch (Exception ex) { StatusMessage = ex.Message; }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public async Task CloseAsync()
    {
        if (CurrentSession == null) return;
        IsBusy = true;
        try
        {
            // MovementNotes serves as the closing note here and is not cleared afterwards.
            var closed = await _drawer.CloseAsync(CurrentSession.LocalId, ClosingAmount, MovementNotes);
            await LoadAsync();
            // The variance is the one the repository stored at close (counted minus expected at
            // that moment); for example, 145 counted against 150 expected shows -5.00.
            StatusMessage = $"تم إقفال الدرج — الفارق: {closed?.Variance:N2}";
        }
        catch (Exception ex) { StatusMessage = ex.Message; }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public async Task CashInAsync()
    {
        // Unlike open and close, movements neither set IsBusy nor catch exceptions, so a
        // repository failure propagates out of the command.
        if (CurrentSession == null || MovementAmount <= 0) return;
        await _drawer.RecordMovementAsync(new DrawerMovement
        {
            SessionLocalId = CurrentSession.LocalId,
            Kind = "cash_in",
            Amount = MovementAmount,
            Notes = MovementNotes
        });
        await LoadAsync();
        // The message is built before MovementAmount is reset, so it shows the amount just
        // recorded.
        StatusMessage = $"تم تسجيل دخول نقدية: {MovementAmount:N2}";
        MovementAmount = 0;
        MovementNotes = "";
    }

    [RelayCommand]
    public async Task CashOutAsync()
    {
        // Amounts must be positive for both kinds; the Kind string separates cash-out from
        // cash-in.
        if (CurrentSession == null || MovementAmount <= 0) return;
        await _drawer.RecordMovementAsync(new DrawerMovement
        {
            SessionLocalId = CurrentSession.LocalId,
            Kind = "cash_out",
            Amount = MovementAmount,
            Notes = MovementNotes
        });
        await LoadAsync();
        StatusMessage = $"تم تسجيل سحب نقدية: {MovementAmount:N2}";
        MovementAmount = 0;
        MovementNotes = "";
    }
}
