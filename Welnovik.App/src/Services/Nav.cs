using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Welnovik.App.Views;

namespace Welnovik.App.Services;

/// <summary>
/// Unified navigation — known screens open as views through the window manager;
/// other identifiers fall back to Shell routes. Query parameters are applied
/// through IQueryAttributable when the view's binding context implements it.
/// </summary>
public static class Nav
{
    /// <summary>Opens a view in a window managed by the window manager.</summary>
    public static string Open<TView>(IDictionary<string, object?>? query = null, string? key = null, string variant = "screen")
        where TView : View
    {
        // The view is resolved before its query is applied, so its binding context must already be
        // set when it is resolved.
        var view = ServiceLocator.Get<TView>();
        if (query is not null)
        {
            // Views whose binding context does not implement IQueryAttributable silently drop the
            // query.
            var target = view.BindingContext as IQueryAttributable;
            target?.ApplyQueryAttributes(query);
        }
        return ServiceLocator.Get<WindowManager>().Open(view, key, variant: variant);
    }

    /// <summary>Opens a known screen, otherwise tries the Shell route of the same name.</summary>
    public static async Task OpenScreenAsync(string screenId)
    {
        if (TryOpenScreen(screenId)) return;
        // A "//" route is absolute, so it replaces the Shell navigation stack instead of pushing
        // onto it.
        try { await Shell.Current.GoToAsync($"//{screenId}"); }
        catch { /* unmapped route stays inert */ }
    }

    private static bool TryOpenScreen(string screenId)
    {
        switch (screenId)
        {
            // Each key is the same as its screen id, so the window manager can use it to find a
            // screen that is already open.
            case "dashboard": Open<DashboardPage>(key: "dashboard"); return true;
            case "reports": Open<ReportsPage>(key: "reports"); return true;
            case "escalation-tasks": Open<EscalationTasksPage>(key: "escalation-tasks"); return true;
            case "installments-list": Open<InstallmentsListPage>(key: "installments-list"); return true;
            case "checks-list": Open<ChecksListPage>(key: "checks-list"); return true;
            case "expenses-list": Open<ExpensesListPage>(key: "expenses-list"); return true;
            case "inventory": Open<InventoryPage>(key: "inventory"); return true;
            case "customers": Open<CustomersPage>(key: "customers"); return true;
            case "purchases": Open<PurchasesPage>(key: "purchases"); return true;
            case "accounts": Open<AccountsPage>(key: "accounts"); return true;
            case "employees": Open<EmployeesPage>(key: "employees"); return true;
            case "settings": Open<SettingsPage>(key: "settings"); return true;
            case "sales": Open<SalesPage>(key: "sales"); return true;
            case "members": Open<MembersPage>(key: "members"); return true;
            case "trainers": Open<TrainersPage>(key: "trainers"); return true;
            case "groups": Open<GroupsPage>(key: "groups"); return true;
            case "pos": Open<PosPage>(key: "pos"); return true;
            case "attendance": Open<AttendancePage>(key: "attendance"); return true;
            default: return false;
        }
    }
}
