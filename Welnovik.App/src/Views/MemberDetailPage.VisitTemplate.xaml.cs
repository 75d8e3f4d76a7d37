/*
 * Defines a template shared by every page instance that shows a visit's entered text and lets its
 * recorder name be edited.
 */
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.Core.Models;
namespace Welnovik.App.Views;

public partial class MemberDetailPage : ContentView, IWindowContent
{
    private static readonly DataTemplate VisitTemplate = new(() =>
    {
        var enteredText = new Label();
        enteredText.SetBinding(Label.TextProperty, static (MemberVisit visit) => visit.EnteredText);

        var recordedBy = new Entry();
        // TwoWay writes typed edits back to the visit's RecordedByName, while the label above only
        // reads EnteredText.
        recordedBy.SetBinding(Entry.TextProperty, static (MemberVisit visit) => visit.RecordedByName, BindingMode.TwoWay);

        return new VerticalStackLayout { Children = { enteredText, recordedBy } };
    });
}
