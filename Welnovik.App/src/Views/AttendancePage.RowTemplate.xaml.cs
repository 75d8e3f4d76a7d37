/*
 * Builds the item template for the attendance list. Each time the factory runs it creates a new
 * six-column grid whose labels bind to a row item's time, member code, name, group, plan and
 * recorder. A button on the same grid raises the page view model's UndoCommand for that row.
 * Colours and the button style are looked up through FindResource when each row is built, so those
 * resource keys must resolve by then.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

public partial class AttendancePage : ContentView, IWindowContent
{
    /// <summary>
    /// The lambda runs once for each realized item, so every row gets its own controls, and their
    /// bindings resolve against that item's binding context.
    /// </summary>
    private DataTemplate CreateAttendanceRowTemplate() => new(() =>
    {
        // Columns are 0 time, 1 code, 2 name and group stack, 3 plan, 4 recorder and 5 undo. Only
        // the star column takes the remaining width; the Auto columns size to their content.
        var row = new Grid
        {
            Padding = new Thickness(0, 8),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)),
            ColumnSpacing = 14
        };

        var timeLabel = new Label
        {
            FontFamily = "JetBrainsMono",
            FontSize = 13,
            TextColor = (Color)FindResource("Success"),
            VerticalOptions = LayoutOptions.Center
        };
        timeLabel.SetBinding(Label.TextProperty, new Binding(nameof(AttendanceRow.TimeText)));
        Grid.SetColumn(timeLabel, 0);
        row.Children.Add(timeLabel);

        var codeLabel = new Label
        {
            FontFamily = "JetBrainsMono",
            FontSize = 11,
            TextColor = (Color)FindResource("TextTertiary"),
            VerticalOptions = LayoutOptions.Center
        };
        codeLabel.SetBinding(Label.TextProperty, new Binding(nameof(AttendanceRow.MemberCode)));
        Grid.SetColumn(codeLabel, 1);
        row.Children.Add(codeLabel);

        var memberStack = new VerticalStackLayout
        {
            Spacing = 2,
            VerticalOptions = LayoutOptions.Center
        };
        // The stack is placed in column 2 before its two labels are added, and it is added to the
        // row after them.
        Grid.SetColumn(memberStack, 2);

        var nameLabel = new Label
        {
            FontSize = 13,
            FontAttributes = FontAttributes.Bold
        };
        nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(AttendanceRow.MemberName)));
        memberStack.Children.Add(nameLabel);

        var groupLabel = new Label
        {
            FontSize = 11,
            TextColor = (Color)FindResource("TextTertiary")
        };
        groupLabel.SetBinding(Label.TextProperty, new Binding(nameof(AttendanceRow.GroupOrDash)));
        memberStack.Children.Add(groupLabel);
        row.Children.Add(memberStack);

        var planLabel = new Label
        {
            FontSize = 11,
            TextColor = (Color)FindResource("TextSecondary"),
            VerticalOptions = LayoutOptions.Center
        };
        planLabel.SetBinding(Label.TextProperty, new Binding(nameof(AttendanceRow.PlanLabel)));
        Grid.SetColumn(planLabel, 3);
        row.Children.Add(planLabel);

        var recordedByLabel = new Label
        {
            FontSize = 11,
            TextColor = (Color)FindResource("TextTertiary"),
            VerticalOptions = LayoutOptions.Center
        };
        // A null recorder (TargetNullValue) or a binding that cannot resolve (FallbackValue) both
        // leave column 4 blank.
        recordedByLabel.SetBinding(Label.TextProperty, new Binding(nameof(AttendanceRow.RecordedByName))
        {
            TargetNullValue = "",
            FallbackValue = ""
        });
        Grid.SetColumn(recordedByLabel, 4);
        row.Children.Add(recordedByLabel);

        var undoButton = new Button
        {
            AutomationId = "AttendanceUndoButton",
            Text = "تراجع",
            Style = (Style)FindResource("GhostButton"),
            HeightRequest = 30,
            FontSize = 11
        };
        // The row's binding context is the row item, so the command is looked up on the nearest
        // ancestor whose BindingContext is an AttendanceViewModel. A plain path would search the
        // row item instead.
        undoButton.SetBinding(Button.CommandProperty, new Binding(
            "UndoCommand",
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AttendanceViewModel))));
        // The "." path passes the bound row item itself, so UndoCommand receives the row to undo.
        undoButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
        Grid.SetColumn(undoButton, 5);
        row.Children.Add(undoButton);

        return row;
    });
}
