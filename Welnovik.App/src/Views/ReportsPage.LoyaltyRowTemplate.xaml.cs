/*
 * Builds a shared row template that shows one loyalty row as name, tier and points labels side by
 * side in a single grid row.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Welnovik.App.Services;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

public partial class ReportsPage : ContentView, IWindowContent
{
    /// <summary>
    /// The factory lambda runs for each row the template creates, so each row gets its own labels
    /// and grid.
    /// </summary>
    private static readonly DataTemplate LoyaltyRowTemplate = new(() =>
    {
        var nameLabel = new Label();
        // Typed bindings read from a LoyaltyRow binding context.
        nameLabel.SetBinding(Label.TextProperty, static (LoyaltyRow row) => row.Name);

        var tierLabel = new Label();
        tierLabel.SetBinding(Label.TextProperty, static (LoyaltyRow row) => row.Tier);

        var pointsLabel = new Label();
        pointsLabel.SetBinding(Label.TextProperty, static (LoyaltyRow row) => row.LoyaltyPoints);

        // The two star columns split leftover width evenly after the auto column fits the points
        // text.
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        grid.Add(nameLabel, 0, 0);
        grid.Add(tierLabel, 1, 0);
        grid.Add(pointsLabel, 2, 0);
        return grid;
    });
}
