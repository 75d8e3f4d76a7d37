using Microsoft.Extensions.Logging;
#if WINDOWS
using Microsoft.UI.Xaml.Controls;
#endif
using Refit;
using Welnovik.App.Services;
using Welnovik.Api;
using Welnovik.Core.Hardware;
using Welnovik.Core.Serialization;
using Welnovik.Data;
using Welnovik.Data.Repos;
using Welnovik.Sync;

namespace Welnovik.App;

public static class MauiProgram
{
	/// <summary>
	/// Composes the whole app: fonts, shell chrome, local storage, repositories, services, hardware
	/// adapters, API clients, sync and pages. All registrations must come before Build below, since
	/// the container is fixed once built.
	/// </summary>
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.ConfigureFonts(fonts =>
			{
				// The second argument is the alias that XAML FontFamily values refer to, so
				// renaming an alias breaks every style that uses it.
				fonts.AddFont("IBMPlexSansArabic-Regular.ttf", "IBMPlexSansArabic");
				fonts.AddFont("JetBrainsMono-Regular.ttf", "JetBrainsMono");
				// Latin sans.
				fonts.AddFont("Inter-Regular.ttf", "Inter");
			});

#if WINDOWS
		// Desktop polish — hide the pane-toggle button (the hamburger) and the back button
		// since we already have the sidebar visible.
		Microsoft.Maui.Controls.Handlers.ShellHandler.Mapper.AppendToMapping("FlyoutBehavior", (h, _) =>
		{
			// The pattern check leaves non-NavigationView shell hosts untouched instead of
			// throwing.
			if (h.PlatformView is NavigationView nv)
			{
				nv.IsPaneToggleButtonVisible = false;
				nv.IsBackButtonVisible = NavigationViewBackButtonVisible.Collapsed;
			}
		});
#endif

		// Local + Api
		builder.Services.AddSingleton<SqliteLocalDb>();
		// Per-tenant isolation: the offline cache is keyed by the API host.
		SqliteLocalDb.TenantKeyProvider = () => ApiBaseResolver.Current().Host;
		// Repositories, seeder, sync workers and settings are singletons, so they hold one shared
		// state for the life of the process.
		builder.Services.AddSingleton<OfflineSeeder>();

		// Repositories
		builder.Services.AddSingleton<OutboxRepository>();
		builder.Services.AddSingleton<InvoiceRepository>();
		builder.Services.AddSingleton<ProductRepository>();
		builder.Services.AddSingleton<CustomerRepository>();
		builder.Services.AddSingleton<SupplierRepository>();
		builder.Services.AddSingleton<BranchRepository>();
		builder.Services.AddSingleton<CategoryRepository>();
		builder.Services.AddSingleton<UnitRepository>();
		builder.Services.AddSingleton<AccountRepository>();
		builder.Services.AddSingleton<JournalRepository>();
		builder.Services.AddSingleton<StockRepository>();
		builder.Services.AddSingleton<PurchaseRepository>();
		builder.Services.AddSingleton<DrawerRepository>();
		builder.Services.AddSingleton<CompanySettingsRepository>();
		builder.Services.AddSingleton<MemberRepository>();
		builder.Services.AddSingleton<TrainerRepository>();
		builder.Services.AddSingleton<GroupRepository>();
		builder.Services.AddSingleton<AttendanceRepository>();

		// Services
		builder.Services.AddSingleton<IAuthService, AuthService>();
		// Handlers added with AddHttpMessageHandler must be transient, because the HTTP client
		// factory builds a fresh handler pipeline for each client it creates.
		builder.Services.AddTransient<BearerHandler>();
		builder.Services.AddSingleton<Welnovik.App.Services.LocalizationManager>();
		builder.Services.AddSingleton<IDialogService, DialogService>();
		builder.Services.AddSingleton<WindowManager>();
		builder.Services.AddSingleton<RuntimeSettings>();

		// Hardware adapters — the receipt printer is built from the runtime settings.
		builder.Services.AddTransient<IReceiptPrinter>(sp => sp.GetRequiredService<RuntimeSettings>().BuildPrinter());
		// Scanner and biometric adapters are fixed here, unlike the printer, which is rebuilt from
		// RuntimeSettings on every resolution.
		builder.Services.AddSingleton<IBarcodeScanner, ManualBarcodeScanner>();
		builder.Services.AddSingleton<IBiometricAuth, NoBiometricAuth>();

		// API clients — shared JSON serializer options.
		var refitSettings = new RefitSettings
		{
			ContentSerializer = new SystemTextJsonContentSerializer(WelnovikJson.Options)
		};

		// Every API client shares one RefitSettings instance, so all of them serialize with
		// WelnovikJson.Options and send requests through BearerHandler.
		void AddApi<T>() where T : class
		{
			// ConfigureHttpClient runs whenever the factory creates an HttpClient, so each new
			// client reads the base address at that moment rather than once at startup.
			builder.Services.AddRefitClient<T>(refitSettings)
				.ConfigureHttpClient(c => c.BaseAddress = ResolveApiBase())
				.AddHttpMessageHandler<BearerHandler>();
		}

		// The auth API goes through the same BearerHandler pipeline as the other clients.
		AddApi<IAuthApi>();
		AddApi<ISyncApi>();
		AddApi<IProductsApi>();
		AddApi<ICustomersApi>();
		AddApi<ISuppliersApi>();
		AddApi<IInvoicesApi>();
		AddApi<IDashboardApi>();
		AddApi<IReportsApi>();
		AddApi<ISettingsApi>();
		AddApi<IPurchasesApi>();
		AddApi<IDrawerApi>();
		AddApi<IEmployeesApi>();
		AddApi<IAccountsApi>();
		AddApi<IMembersApi>();
		AddApi<ITrainersApi>();
		AddApi<IGroupsApi>();
		AddApi<IAttendanceApi>();
		AddApi<IMembershipPlansApi>();
		AddApi<IEInvoiceApi>();
		AddApi<IInstallmentsApi>();
		AddApi<IChecksApi>();
		AddApi<IExpensesApi>();
		AddApi<IEscalationApi>();

		// Sync
		builder.Services.AddSingleton<SyncService>();
		// Registered against their interfaces as singletons, so every consumer gets the same
		// worker instance.
		builder.Services.AddSingleton<IOutboxProcessor, OutboxProcessor>();
		builder.Services.AddSingleton<IDeltaPullWorker, DeltaPullWorker>();
		builder.Services.AddSingleton<SyncOrchestrator>();

		// ViewModels & Pages
		builder.Services.AddTransient<ViewModels.LoginViewModel>();
		// Pages and view models are transient, so each navigation gets a fresh instance with no
		// state left over from an earlier visit.
		builder.Services.AddTransient<Views.LoginPage>();
		builder.Services.AddTransient<ViewModels.DashboardViewModel>();
		builder.Services.AddTransient<Views.DashboardPage>();
		builder.Services.AddTransient<Views.HomePage>();
		builder.Services.AddTransient<ViewModels.PosViewModel>();
		builder.Services.AddTransient<Views.PosPage>();
		builder.Services.AddTransient<ViewModels.SalesViewModel>();
		builder.Services.AddTransient<Views.SalesPage>();
		builder.Services.AddTransient<ViewModels.InstallmentsListViewModel>();
		builder.Services.AddTransient<Views.InstallmentsListPage>();
		builder.Services.AddTransient<ViewModels.InstallmentDetailViewModel>();
		builder.Services.AddTransient<Views.InstallmentDetailPage>();
		builder.Services.AddTransient<ViewModels.InstallmentSaleViewModel>();
		builder.Services.AddTransient<Views.InstallmentSalePage>();
		builder.Services.AddTransient<ViewModels.ChecksListViewModel>();
		builder.Services.AddTransient<Views.ChecksListPage>();
		builder.Services.AddTransient<ViewModels.CheckDetailViewModel>();
		builder.Services.AddTransient<Views.CheckDetailPage>();
		builder.Services.AddTransient<ViewModels.NewCheckViewModel>();
		builder.Services.AddTransient<Views.NewCheckPage>();
		builder.Services.AddTransient<ViewModels.EmployeesViewModel>();
		builder.Services.AddTransient<Views.EmployeesPage>();
		builder.Services.AddTransient<ViewModels.ExpensesListViewModel>();
		builder.Services.AddTransient<Views.ExpensesListPage>();
		builder.Services.AddTransient<ViewModels.EscalationTasksViewModel>();
		builder.Services.AddTransient<Views.EscalationTasksPage>();
		builder.Services.AddTransient<ViewModels.ExpenseDetailViewModel>();
		builder.Services.AddTransient<Views.ExpenseDetailPage>();
		builder.Services.AddTransient<ViewModels.NewExpenseViewModel>();
		builder.Services.AddTransient<Views.NewExpensePage>();
		builder.Services.AddTransient<ViewModels.MemberDetailViewModel>();
		builder.Services.AddTransient<Views.MemberDetailPage>();
		builder.Services.AddTransient<ViewModels.NewMemberViewModel>();
		builder.Services.AddTransient<Views.NewMemberPage>();
		builder.Services.AddTransient<ViewModels.NewTrainerViewModel>();
		builder.Services.AddTransient<Views.NewTrainerPage>();
		builder.Services.AddTransient<ViewModels.NewGroupViewModel>();
		builder.Services.AddTransient<Views.NewGroupPage>();
		builder.Services.AddTransient<ViewModels.PurchaseReturnModalViewModel>();
		builder.Services.AddTransient<Views.PurchaseReturnModalPage>();
		builder.Services.AddTransient<ViewModels.InventoryViewModel>();
		builder.Services.AddTransient<Views.InventoryPage>();
		builder.Services.AddTransient<ViewModels.CustomersViewModel>();
		builder.Services.AddTransient<Views.CustomersPage>();
		builder.Services.AddTransient<ViewModels.PurchasesViewModel>();
		builder.Services.AddTransient<Views.PurchasesPage>();
		builder.Services.AddTransient<ViewModels.AccountsViewModel>();
		builder.Services.AddTransient<Views.AccountsPage>();
		builder.Services.AddTransient<ViewModels.ReportsViewModel>();
		builder.Services.AddTransient<Views.ReportsPage>();
		builder.Services.AddTransient<ViewModels.SettingsViewModel>();
		builder.Services.AddTransient<Views.SettingsPage>();
		builder.Services.AddTransient<ViewModels.MembersViewModel>();
		builder.Services.AddTransient<Views.MembersPage>();
		builder.Services.AddTransient<ViewModels.TrainersViewModel>();
		builder.Services.AddTransient<Views.TrainersPage>();
		builder.Services.AddTransient<ViewModels.GroupsViewModel>();
		builder.Services.AddTransient<Views.GroupsPage>();
		builder.Services.AddTransient<ViewModels.AttendanceViewModel>();
		builder.Services.AddTransient<Views.AttendancePage>();
		builder.Services.AddTransient<ViewModels.ReceiptViewModel>();
		builder.Services.AddTransient<Views.ReceiptPage>();
		builder.Services.AddTransient<ViewModels.InvoiceDetailViewModel>();
		builder.Services.AddTransient<Views.InvoiceDetailPage>();
		builder.Services.AddTransient<ViewModels.CustomerDetailViewModel>();
		builder.Services.AddTransient<Views.CustomerDetailPage>();
		builder.Services.AddTransient<ViewModels.DrawerViewModel>();
		builder.Services.AddTransient<Views.DrawerPage>();
		builder.Services.AddTransient<ViewModels.RefundModalViewModel>();
		builder.Services.AddTransient<Views.RefundModalPage>();
		builder.Services.AddTransient<ViewModels.PaymentModalViewModel>();
		builder.Services.AddTransient<Views.PaymentModalPage>();
		builder.Services.AddTransient<ViewModels.StockAdjustModalViewModel>();
		builder.Services.AddTransient<Views.StockAdjustModalPage>();
		builder.Services.AddTransient<ViewModels.NewPurchaseModalViewModel>();
		builder.Services.AddTransient<Views.NewPurchaseModalPage>();
		builder.Services.AddTransient<ViewModels.PurchaseReceiveModalViewModel>();
		builder.Services.AddTransient<Views.PurchaseReceiveModalPage>();
		builder.Services.AddTransient<ViewModels.StockTransferModalViewModel>();
		builder.Services.AddTransient<Views.StockTransferModalPage>();

		return builder.Build();
	}

	/// <summary>
	/// Returns the current API base address from <see cref="ApiBaseResolver"/> and records it
	/// as the startup address the first time it is resolved.
	/// </summary>
	internal static Uri ResolveApiBase()
	{
		// The address is read on every call, so a changed API base takes effect for clients
		// created after the change.
		var uri = ApiBaseResolver.Current();
		// The null-coalescing assignment records only the first resolved address. Later calls
		// never overwrite it, even if Current() has changed since.
		ApiBaseResolver.Startup ??= uri;
		return uri;
	}
}
