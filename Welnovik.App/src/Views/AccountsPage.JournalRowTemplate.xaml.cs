/*
 * Builds one journal entry row in code: a single-row grid with five columns holding the entry
 * number, date, description, total debit and a status pill, each bound by property name to the
 * row's binding context. Colors and the pill style come from FindResource, which looks in the root
 * page's resources first and then in the application's. The pill and its label start with success
 * styling, and data triggers switch their background and text color while StatusTone equals
 * "warn". Each call to LoadDataTemplate creates a new grid, so rows never share controls or
 * triggers.
 */
namespace Welnovik.App.Views {
    public partial class AccountsPage : global::Microsoft.Maui.Controls.ContentView, global::Welnovik.App.Services.IWindowContent {
        private sealed partial class JournalEntryRowTemplate {
            /// <summary>The page whose own resources are searched before the application's.</summary>
            internal object root;

            /// <summary>
            /// If neither dictionary holds a key, FindResource returns null, and that null is
            /// passed unchanged to SetValue or to the setter.
            /// </summary>
            internal object LoadDataTemplate() {
                global::Microsoft.Maui.Controls.Grid row = new global::Microsoft.Maui.Controls.Grid();
                row.Padding = new global::Microsoft.Maui.Thickness(0D, 8D);
                // Only the description column is Star, so it takes the width left over; the other
                // four size to their content. Five columns give four gaps, so the spacing uses 4 ×
                // 12 = 48 units of every row's width.
                row.ColumnDefinitions = new global::Microsoft.Maui.Controls.ColumnDefinitionCollection(
                        new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto),
                        new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto),
                        new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star),
                        new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto),
                        new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto));
                row.ColumnSpacing = 12D;

                global::Microsoft.Maui.Controls.Label entryNoLabel = new global::Microsoft.Maui.Controls.Label();
                // No row is set, so every child stays in grid row 0, and only the column index
                // places it.
                global::Microsoft.Maui.Controls.Grid.SetColumn(entryNoLabel, 0);
                entryNoLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
                        new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.JournalEntryRow.EntryNo)));
                entryNoLabel.FontFamily = "JetBrainsMono";
                entryNoLabel.FontSize = 11D;
                entryNoLabel.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, FindResource("Success"));
                // Every row is a separate grid, so this fixed width keeps the Auto column equally
                // wide from row to row whatever the entry number's length; the date label below
                // does the same.
                entryNoLabel.WidthRequest = 80D;
                row.Add(entryNoLabel);

                global::Microsoft.Maui.Controls.Label dateLabel = new global::Microsoft.Maui.Controls.Label();
                global::Microsoft.Maui.Controls.Grid.SetColumn(dateLabel, 1);
                dateLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
                        new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.JournalEntryRow.DateText)));
                dateLabel.FontFamily = "JetBrainsMono";
                dateLabel.FontSize = 11D;
                dateLabel.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, FindResource("TextTertiary"));
                dateLabel.WidthRequest = 80D;
                row.Add(dateLabel);

                global::Microsoft.Maui.Controls.Label descriptionLabel = new global::Microsoft.Maui.Controls.Label();
                global::Microsoft.Maui.Controls.Grid.SetColumn(descriptionLabel, 2);
                descriptionLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
                        new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.JournalEntryRow.Description)));
                descriptionLabel.FontSize = 12D;
                // Long descriptions are cut with an ellipsis instead of wrapping, so the row keeps
                // one line of height and the Star column never pushes out the columns after it.
                descriptionLabel.LineBreakMode = global::Microsoft.Maui.LineBreakMode.TailTruncation;
                row.Add(descriptionLabel);

                global::Microsoft.Maui.Controls.Label debitLabel = new global::Microsoft.Maui.Controls.Label();
                global::Microsoft.Maui.Controls.Grid.SetColumn(debitLabel, 3);
                debitLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
                        new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.JournalEntryRow.TotalDebit), stringFormat: "{0:N2}"));
                debitLabel.FontFamily = "JetBrainsMono";
                debitLabel.FontSize = 12D;
                row.Add(debitLabel);

                global::Microsoft.Maui.Controls.Border statusPill = new global::Microsoft.Maui.Controls.Border();
                global::Microsoft.Maui.Controls.Grid.SetColumn(statusPill, 4);
                // The trigger below overrides only BackgroundColor. When StatusTone stops
                // matching, its setter is undone and the style's value shows again.
                statusPill.SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, FindResource("ZwPillSuccess"));
                global::Microsoft.Maui.Controls.DataTrigger pillWarnTrigger = new global::Microsoft.Maui.Controls.DataTrigger(typeof (global::Microsoft.Maui.Controls.Border));
                pillWarnTrigger.Binding = new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.JournalEntryRow.StatusTone));
                // The match is against the string "warn"; any other tone, including null, keeps
                // the success styling.
                pillWarnTrigger.Value = "warn";
                global::Microsoft.Maui.Controls.Setter pillWarnSetter = new global::Microsoft.Maui.Controls.Setter();
                pillWarnSetter.Property = global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty;
                pillWarnSetter.Value = FindResource("WarningBg");
                pillWarnTrigger.Setters.Add(pillWarnSetter);
                statusPill.Triggers.Add(pillWarnTrigger);

                global::Microsoft.Maui.Controls.Label statusLabel = new global::Microsoft.Maui.Controls.Label();
                statusLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
                        new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.JournalEntryRow.StatusDisplay)));
                statusLabel.FontSize = 10.5D;
                // This is the default color; the trigger below swaps it for the Warning resource,
                // so pill and text change together.
                statusLabel.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, FindResource("Success"));
                global::Microsoft.Maui.Controls.DataTrigger labelWarnTrigger = new global::Microsoft.Maui.Controls.DataTrigger(typeof (global::Microsoft.Maui.Controls.Label));
                labelWarnTrigger.Binding = new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.JournalEntryRow.StatusTone));
                labelWarnTrigger.Value = "warn";
                global::Microsoft.Maui.Controls.Setter labelWarnSetter = new global::Microsoft.Maui.Controls.Setter();
                labelWarnSetter.Property = global::Microsoft.Maui.Controls.Label.TextColorProperty;
                labelWarnSetter.Value = FindResource("Warning");
                labelWarnTrigger.Setters.Add(labelWarnSetter);
                statusLabel.Triggers.Add(labelWarnTrigger);

                // The label is the pill's only content, and the pill goes into the last column.
                statusPill.Content = statusLabel;
                row.Add(statusPill);
                return row;
            }

            /// <summary>
            /// Lookup order: the root's own Resources when root is a VisualElement, then
            /// Application.Current's Resources, then null. A key defined in both places resolves to
            /// the page's value.
            /// </summary>
            private object FindResource(string key) {
                if (root is global::Microsoft.Maui.Controls.VisualElement element && element.Resources.TryGetValue(key, out object local))
                    return local;
                // With no current application, the null-conditional gives null, which is not equal
                // to true, so the method falls through and returns null instead of throwing.
                if (global::Microsoft.Maui.Controls.Application.Current?.Resources.TryGetValue(key, out object shared) == true)
                    return shared;
                return null;
            }
        }
    }
}
