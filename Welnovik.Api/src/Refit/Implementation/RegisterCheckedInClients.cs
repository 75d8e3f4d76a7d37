/*
 * Registers a Refit client factory for each of the listed API interfaces, so a request for a
 * client of one of them builds the matching checked-in implementation class. Registration runs in
 * a module initializer, so nothing in the app has to call it. An interface missing from this list
 * gets no factory from this method.
 */
namespace Refit.Implementation;

/// <summary>
/// Hands the checked-in client classes to Refit, so AddRefitClient finds a generated client for
/// each interface (the source generator is off for this project).
/// </summary>
internal static partial class Generated
{
    /// <summary>
    /// The runtime runs a module initializer once, before other code in this module is used, so the
    /// factories are in place before service setup can ask Refit for one of these clients. For the
    /// attribute to be allowed, the method has to stay static, parameterless, non-generic and void,
    /// and be reachable from the module.
    /// </summary>
    [global::System.Runtime.CompilerServices.ModuleInitializer]
    internal static void RegisterCheckedInClients()
    {
        // Each lambda takes the two arguments Refit passes when it builds a client and hands them
        // unchanged to the implementation's constructor. The registration is keyed by the generic
        // argument, so that argument and the constructed class have to refer to the same
        // interface.
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IAuthApi>((c, rb) => new WelnovikApiIAuthApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.ISyncApi>((c, rb) => new WelnovikApiISyncApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IProductsApi>((c, rb) => new WelnovikApiIProductsApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.ICustomersApi>((c, rb) => new WelnovikApiICustomersApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.ISuppliersApi>((c, rb) => new WelnovikApiISuppliersApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IInvoicesApi>((c, rb) => new WelnovikApiIInvoicesApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IDashboardApi>((c, rb) => new WelnovikApiIDashboardApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IReportsApi>((c, rb) => new WelnovikApiIReportsApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.ISettingsApi>((c, rb) => new WelnovikApiISettingsApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IPurchasesApi>((c, rb) => new WelnovikApiIPurchasesApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IDrawerApi>((c, rb) => new WelnovikApiIDrawerApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IEmployeesApi>((c, rb) => new WelnovikApiIEmployeesApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IAccountsApi>((c, rb) => new WelnovikApiIAccountsApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IMembersApi>((c, rb) => new WelnovikApiIMembersApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.ITrainersApi>((c, rb) => new WelnovikApiITrainersApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IGroupsApi>((c, rb) => new WelnovikApiIGroupsApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IAttendanceApi>((c, rb) => new WelnovikApiIAttendanceApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IMembershipPlansApi>((c, rb) => new WelnovikApiIMembershipPlansApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IEInvoiceApi>((c, rb) => new WelnovikApiIEInvoiceApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IInstallmentsApi>((c, rb) => new WelnovikApiIInstallmentsApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IChecksApi>((c, rb) => new WelnovikApiIChecksApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IExpensesApi>((c, rb) => new WelnovikApiIExpensesApi(c, rb));
        global::Refit.RestService.RegisterGeneratedFactory<global::Welnovik.Api.IEscalationApi>((c, rb) => new WelnovikApiIEscalationApi(c, rb));
    }
}
