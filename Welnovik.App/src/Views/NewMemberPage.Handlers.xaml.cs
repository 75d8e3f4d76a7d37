using System.ComponentModel;
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Core.Models;
using Welnovik.Data.Entities;

namespace Welnovik.App.Views;

/// <summary>
/// Full-page member form: fields for name / phone / email / gender chips,
/// plan and training group selection, an optional charge with payment
/// method, notes, and a save action.
/// </summary>
public partial class NewMemberPage : ContentView, IWindowContent
{
    /// <summary>
    /// Closing is left to whoever subscribed to RequestClose; with no subscriber this does nothing.
    /// </summary>
    private void Close_Click() => RequestClose?.Invoke();

    private void OnVmPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(NewMemberViewModel.PageTitle))
        {
            // Title is a view property computed from the view model's PageTitle, so this page
            // re-raises the change itself; without it a bound window caption keeps the old title.
            OnPropertyChanged(nameof(Title));
        }
    }
}
