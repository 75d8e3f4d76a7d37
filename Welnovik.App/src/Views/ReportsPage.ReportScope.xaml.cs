/*
 * Gives the private nested ReportScope class an explicit public parameterless constructor that
 * does no work.
 */
namespace Welnovik.App.Views
{
    public partial class ReportsPage : Microsoft.Maui.Controls.ContentView, global::Welnovik.App.Services.IWindowContent
    {
        private sealed partial class ReportScope
        {
            public ReportScope()
            {
            }
        }
    }
}
