/*
 * Builds the row template for membership groups: each templated item becomes a horizontal stack of
 * four labels showing a MembershipGroupRow's name, trainer, enrolled text and visits.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Core.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Graphics;

namespace Welnovik.App.Views;

public partial class ReportsPage : ContentView, IWindowContent
{
    private static DataTemplate CreateMembershipGroupRowTemplate()
    {
        // The factory lambda runs for each row the template creates, so every row gets its own
        // labels, which bind against that row's binding context.
        return new DataTemplate(() =>
        {
            var nameLabel = new Label();
            // The lambda selector gives a typed binding rather than a string property path.
            nameLabel.SetBinding(Label.TextProperty, static (MembershipGroupRow row) => row.Name, BindingMode.TwoWay);

            var trainerLabel = new Label();
            trainerLabel.SetBinding(Label.TextProperty, static (MembershipGroupRow row) => row.TrainerOrDash);

            var enrolledLabel = new Label();
            enrolledLabel.SetBinding(Label.TextProperty, static (MembershipGroupRow row) => row.EnrolledText);

            var visitsLabel = new Label();
            visitsLabel.SetBinding(Label.TextProperty, static (MembershipGroupRow row) => row.Visits, BindingMode.TwoWay);

            // The order of Children sets the left-to-right order of the columns.
            return new HorizontalStackLayout
            {
                Children = { nameLabel, trainerLabel, enrolledLabel, visitsLabel }
            };
        });
    }
}
