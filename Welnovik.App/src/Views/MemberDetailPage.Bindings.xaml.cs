/*
 * Binds the member detail view's controls to view-model properties by path, so each value resolves
 * against whatever BindingContext the view holds. ApplyBindings connects buttons to commands,
 * panels and empty-state areas to visibility flags, lists and labels to data, and the renew
 * overlay's inputs in both directions. AddSelectedTrigger makes tab and payment-method buttons
 * bold while they match the view model's current choice.
 */
using CommunityToolkit.Mvvm.Input;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Core.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Graphics;
using System.Linq;
namespace Welnovik.App.Views;
public partial class MemberDetailPage : ContentView, IWindowContent
{
    /// <summary>
    /// Paths come from nameof on MemberDetailViewModel, so renaming a property there fails
    /// compilation here rather than leaving a binding that resolves to nothing.
    /// </summary>
    private new void ApplyBindings()
    {
        editButton.SetBinding(Button.CommandProperty, nameof(MemberDetailViewModel.EditCommand));
        deactivateButton.SetBinding(VisualElement.IsVisibleProperty, nameof(MemberDetailViewModel.CanDeactivate));
        deactivateButton.SetBinding(Button.CommandProperty, nameof(MemberDetailViewModel.DeactivateCommand));
        reactivateButton.SetBinding(VisualElement.IsVisibleProperty, nameof(MemberDetailViewModel.CanReactivate));
        reactivateButton.SetBinding(Button.CommandProperty, nameof(MemberDetailViewModel.ReactivateCommand));
        sendCardButton.SetBinding(VisualElement.IsVisibleProperty, nameof(MemberDetailViewModel.HasMember));

        // The three tab buttons share one command, and each trigger watches its own boolean flag,
        // so only the button whose flag is true turns bold.
        tabAttendance.SetBinding(Button.CommandProperty, nameof(MemberDetailViewModel.SelectTabCommand));
        AddSelectedTrigger(tabAttendance, nameof(MemberDetailViewModel.IsAttendanceTab), true);
        tabInvoices.SetBinding(Button.CommandProperty, nameof(MemberDetailViewModel.SelectTabCommand));
        AddSelectedTrigger(tabInvoices, nameof(MemberDetailViewModel.IsInvoicesTab), true);
        tabInfo.SetBinding(Button.CommandProperty, nameof(MemberDetailViewModel.SelectTabCommand));
        AddSelectedTrigger(tabInfo, nameof(MemberDetailViewModel.IsInfoTab), true);

        // Each panel's visibility uses the same flag as its tab button, which keeps the bold tab
        // and the visible panel in step.
        panelAttendance.SetBinding(VisualElement.IsVisibleProperty, nameof(MemberDetailViewModel.IsAttendanceTab));
        noVisitsArea.SetBinding(VisualElement.IsVisibleProperty, nameof(MemberDetailViewModel.NoVisits));
        visitsList.SetBinding(ItemsView.ItemsSourceProperty, nameof(MemberDetailViewModel.Visits));

        panelInvoices.SetBinding(VisualElement.IsVisibleProperty, nameof(MemberDetailViewModel.IsInvoicesTab));
        noInvoicesArea.SetBinding(VisualElement.IsVisibleProperty, nameof(MemberDetailViewModel.NoInvoices));
        invoicesList.SetBinding(ItemsView.ItemsSourceProperty, nameof(MemberDetailViewModel.Invoices));

        panelInfo.SetBinding(VisualElement.IsVisibleProperty, nameof(MemberDetailViewModel.IsInfoTab));
        fPhone.SetBinding(Label.TextProperty, nameof(MemberDetailViewModel.PhoneText));
        fEmail.SetBinding(Label.TextProperty, nameof(MemberDetailViewModel.EmailText));
        fGender.SetBinding(Label.TextProperty, nameof(MemberDetailViewModel.GenderText));
        fGroup.SetBinding(Label.TextProperty, nameof(MemberDetailViewModel.GroupText));
        fSince.SetBinding(Label.TextProperty, nameof(MemberDetailViewModel.SinceText));
        fNotes.SetBinding(Label.TextProperty, nameof(MemberDetailViewModel.NotesText));

        // TwoWay lets changes to the overlay's visibility flow back into IsRenewOpen as well as
        // follow it.
        renewOverlay.SetBinding(VisualElement.IsVisibleProperty, nameof(MemberDetailViewModel.IsRenewOpen), BindingMode.TwoWay);
        fName.SetBinding(Label.TextProperty, nameof(MemberDetailViewModel.Name));
        renewPlans.SetBinding(Picker.ItemsSourceProperty, nameof(MemberDetailViewModel.Plans));
        // TwoWay writes the plan picked in the picker back to SelectedRenewPlan.
        renewPlans.SetBinding(Picker.SelectedItemProperty, nameof(MemberDetailViewModel.SelectedRenewPlan), BindingMode.TwoWay);
        renewSessions.SetBinding(Label.TextProperty, nameof(MemberDetailViewModel.RenewSessionsText));
        renewSessions.SetBinding(VisualElement.IsVisibleProperty, nameof(MemberDetailViewModel.IsRenewSessions));
        renewDuration.SetBinding(VisualElement.IsVisibleProperty, nameof(MemberDetailViewModel.IsRenewDuration));
        fRenewMonths.SetBinding(Entry.TextProperty, nameof(MemberDetailViewModel.RenewMonthsText), BindingMode.TwoWay);
        fRenewMonths.SetBinding(VisualElement.IsVisibleProperty, nameof(MemberDetailViewModel.IsRenewDuration));

        // Only direct Button children of renewMethod are wired, and buttons nested in inner
        // layouts are skipped.
        foreach (var methodButton in renewMethod.Children.OfType<Button>())
        {
            methodButton.SetBinding(Button.CommandProperty, nameof(MemberDetailViewModel.SetRenewMethodCommand));
            // The trigger value is read from CommandParameter once, here, so the parameter must
            // already be set before ApplyBindings runs. A method button is bold while RenewMethod
            // equals that captured value.
            AddSelectedTrigger(methodButton, nameof(MemberDetailViewModel.RenewMethod), methodButton.CommandParameter);
        }

        fRenewAmount.SetBinding(Entry.TextProperty, nameof(MemberDetailViewModel.RenewAmountText), BindingMode.TwoWay);
        cancelRenewButton.SetBinding(Button.CommandProperty, nameof(MemberDetailViewModel.CancelRenewCommand));
    }

    /// <summary>
    /// The setter applies while the bound value equals value and is withdrawn when it stops
    /// matching, because DataTrigger reverts its setters on mismatch.
    /// </summary>
    private static void AddSelectedTrigger(Button button, string path, object value)
    {
        // The Binding has no explicit source, so it resolves against the button's inherited
        // BindingContext, the same one the other bindings use.
        var trigger = new DataTrigger(typeof(Button))
        {
            Binding = new Binding(path),
            Value = value
        };
        trigger.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
        button.Triggers.Add(trigger);
    }
}
