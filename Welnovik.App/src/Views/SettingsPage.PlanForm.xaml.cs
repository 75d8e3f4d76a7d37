/*
 * Builds the modal form for creating or editing a plan in code, with every input, label text and
 * button command bound to a SettingsViewModel taken from the inherited binding context. The
 * PlanIsSessions switch decides which duration fields appear: a months field for time-based plans,
 * or session count and validity days for session-based ones. The form sits centered on a dimmed
 * full-size grid whose visibility follows IsPlanFormOpen, and Cancel and Save hand control back to
 * the view model's commands.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using System.IO;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class SettingsPage : Microsoft.Maui.Controls.ContentView, IWindowContent
{
    // Overlay for creating or editing a plan; shown while the view model's plan form is open.
    private View CreatePlanFormOverlay()
    {
        // The heading text comes from PlanFormTitle, so the same overlay serves both the create
        // and the edit case.
        var title = new Label { FontSize = 18, FontAttributes = FontAttributes.Bold };
        title.SetBinding(Label.TextProperty, static (SettingsViewModel vm) => vm.PlanFormTitle);

        var nameEntry = new Entry { Placeholder = "Plan name (Arabic)" };
        nameEntry.SetBinding(Entry.TextProperty, static (SettingsViewModel vm) => vm.PlanNameAr, BindingMode.TwoWay);

        var codeEntry = new Entry { Placeholder = "Plan code" };
        codeEntry.SetBinding(Entry.TextProperty, static (SettingsViewModel vm) => vm.PlanCode, BindingMode.TwoWay);
        // The code field is editable only while IsCreatingPlan is true, so an existing plan's code
        // is shown but locked during editing.
        codeEntry.SetBinding(VisualElement.IsEnabledProperty, static (SettingsViewModel vm) => vm.IsCreatingPlan);

        var sessionsSwitch = new Switch();
        // Two-way, so toggling writes PlanIsSessions, which in turn flips the section visibility
        // set up below.
        sessionsSwitch.SetBinding(Switch.IsToggledProperty, static (SettingsViewModel vm) => vm.PlanIsSessions, BindingMode.TwoWay);

        var sessionsRow = new HorizontalStackLayout
        {
            Spacing = 8,
            Children =
            {
                new Label { Text = "Session based", VerticalOptions = LayoutOptions.Center },
                sessionsSwitch
            }
        };

        var monthsEntry = new Entry { Placeholder = "Duration (months)", Keyboard = Keyboard.Numeric };
        monthsEntry.SetBinding(Entry.TextProperty, static (SettingsViewModel vm) => vm.PlanDurationMonths, BindingMode.TwoWay);

        var monthsSection = new VerticalStackLayout
        {
            Children =
            {
                new Label { Text = "Duration (months)" },
                monthsEntry
            }
        };
        // When PlanIsSessions is true the trigger hides the months section; when it turns false
        // the trigger's setter is undone and IsVisible goes back to its default of true.
        monthsSection.Triggers.Add(new DataTrigger(typeof(VerticalStackLayout))
        {
            Binding = BindingBase.Create(static (SettingsViewModel vm) => vm.PlanIsSessions),
            Value = true,
            Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
        });

        var sessionCountEntry = new Entry { Placeholder = "Number of sessions", Keyboard = Keyboard.Numeric };
        sessionCountEntry.SetBinding(Entry.TextProperty, static (SettingsViewModel vm) => vm.PlanSessionCount, BindingMode.TwoWay);

        var sessionCountSection = new VerticalStackLayout
        {
            Children =
            {
                new Label { Text = "Number of sessions" },
                sessionCountEntry
            }
        };
        // Bound directly to PlanIsSessions, the opposite of the months trigger, so only one of the
        // months section and the session fields is visible at a time.
        sessionCountSection.SetBinding(VisualElement.IsVisibleProperty, static (SettingsViewModel vm) => vm.PlanIsSessions);

        var validityEntry = new Entry { Placeholder = "Validity (days)", Keyboard = Keyboard.Numeric };
        validityEntry.SetBinding(Entry.TextProperty, static (SettingsViewModel vm) => vm.PlanValidityDays, BindingMode.TwoWay);

        var validitySection = new VerticalStackLayout
        {
            Children =
            {
                new Label { Text = "Validity (days)" },
                validityEntry
            }
        };
        // Validity days belong to session plans only and share the session count's visibility
        // rule.
        validitySection.SetBinding(VisualElement.IsVisibleProperty, static (SettingsViewModel vm) => vm.PlanIsSessions);

        var priceEntry = new Entry { Placeholder = "Price", Keyboard = Keyboard.Numeric };
        priceEntry.SetBinding(Entry.TextProperty, static (SettingsViewModel vm) => vm.PlanPrice, BindingMode.TwoWay);

        var errorLabel = new Label { TextColor = Colors.Red };
        errorLabel.SetBinding(Label.TextProperty, static (SettingsViewModel vm) => vm.PlanFormError);
        // The label is hidden only while PlanFormError equals the empty string, so an empty error
        // takes no space in the form.
        errorLabel.Triggers.Add(new DataTrigger(typeof(Label))
        {
            Binding = BindingBase.Create(static (SettingsViewModel vm) => vm.PlanFormError),
            Value = string.Empty,
            Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
        });

        var cancelButton = new Button { Text = "Cancel" };
        // The cast gives the binding expression the ICommand type that CommandProperty expects.
        cancelButton.SetBinding(Button.CommandProperty, static (SettingsViewModel vm) => (System.Windows.Input.ICommand)vm.ClosePlanFormCommand);

        var saveButton = new Button { Text = "Save" };
        saveButton.SetBinding(Button.CommandProperty, static (SettingsViewModel vm) => (System.Windows.Input.ICommand)vm.SavePlanCommand);

        // Centered in the overlay and capped at 480 units wide, so the form keeps a dialog size in
        // large windows.
        var form = new Border
        {
            Padding = 16,
            MaximumWidthRequest = 480,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            BackgroundColor = Colors.White,
            Content = new VerticalStackLayout
            {
                Spacing = 10,
                Children =
                {
                    title,
                    new Label { Text = "Name" },
                    nameEntry,
                    new Label { Text = "Code" },
                    codeEntry,
                    sessionsRow,
                    monthsSection,
                    sessionCountSection,
                    validitySection,
                    new Label { Text = "Price" },
                    priceEntry,
                    errorLabel,
                    new HorizontalStackLayout
                    {
                        Spacing = 8,
                        HorizontalOptions = LayoutOptions.End,
                        Children = { cancelButton, saveButton }
                    }
                }
            }
        };

        var overlay = new Grid
        {
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.5),
            Children = { form }
        };
        // Two-way, so any change to the overlay's IsVisible is written back to IsPlanFormOpen and
        // the view model stays in step with what is shown.
        overlay.SetBinding(VisualElement.IsVisibleProperty, static (SettingsViewModel vm) => vm.IsPlanFormOpen, BindingMode.TwoWay);

        return overlay;
    }
}
