/*
 * Builds the employees screen in code: a pull-to-refresh list with a centred add/edit form laid
 * over it, shown while IsFormOpen is true. It starts hidden and runs LoadCommand once loaded.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class EmployeesPage : ContentView, IWindowContent
{
	public EmployeesPage()
	{
		InitializeComponent();
		IsVisible = false;
		Loaded += async delegate
		{
			await Vm.LoadCommand.ExecuteAsync(null);
		};
	}

	private static EmployeesViewModel Vm => MauiProgram.Services.GetRequiredService<EmployeesViewModel>();

	private void InitializeComponent()
	{
		BindingContext = Vm;

		var headerLabel = new Label();
		headerLabel.SetBinding(Label.TextProperty, nameof(EmployeesViewModel.HeaderSubText));

		var newButton = new Button { Text = "New employee" };
		newButton.SetBinding(Button.CommandProperty, nameof(EmployeesViewModel.NewEmployeeCommand));

		var errorLabel = new Label();
		errorLabel.SetBinding(Label.TextProperty, nameof(EmployeesViewModel.ErrorMessage));
		errorLabel.Triggers.Add(HiddenWhenEmpty(nameof(EmployeesViewModel.ErrorMessage)));

		var employeeList = new CollectionView();
		employeeList.SetBinding(ItemsView.ItemsSourceProperty, nameof(EmployeesViewModel.Employees));

		var rolePicker = new Picker { Title = "Roles" };
		rolePicker.SetBinding(Picker.ItemsSourceProperty, nameof(EmployeesViewModel.Roles));

		var listContent = new VerticalStackLayout
		{
			Spacing = 8,
			Padding = new Thickness(12),
			Children = { headerLabel, newButton, errorLabel, employeeList, rolePicker }
		};

		var refreshView = new RefreshView { Content = listContent };
		refreshView.SetBinding(RefreshView.CommandProperty, nameof(EmployeesViewModel.LoadCommand));
		refreshView.SetBinding(RefreshView.IsRefreshingProperty, nameof(EmployeesViewModel.IsBusy));

		var formTitleLabel = new Label { FontAttributes = FontAttributes.Bold };
		formTitleLabel.SetBinding(Label.TextProperty, nameof(EmployeesViewModel.FormTitle));

		var fullNameEntry = new Entry { Placeholder = "Full name" };
		fullNameEntry.SetBinding(Entry.TextProperty, nameof(EmployeesViewModel.FormFullName));

		var usernameEntry = new Entry { Placeholder = "Username" };
		usernameEntry.SetBinding(Entry.TextProperty, nameof(EmployeesViewModel.FormUsername));

		var passwordEntry = new Entry { Placeholder = "Password", IsPassword = true };
		passwordEntry.SetBinding(Entry.TextProperty, nameof(EmployeesViewModel.FormPassword));

		var emailEntry = new Entry { Placeholder = "E-mail", Keyboard = Keyboard.Email };
		emailEntry.SetBinding(Entry.TextProperty, nameof(EmployeesViewModel.FormEmail));

		var phoneEntry = new Entry { Placeholder = "Phone", Keyboard = Keyboard.Telephone };
		phoneEntry.SetBinding(Entry.TextProperty, nameof(EmployeesViewModel.FormPhone));

		var formRolePicker = new Picker { Title = "Role" };
		formRolePicker.SetBinding(Picker.ItemsSourceProperty, nameof(EmployeesViewModel.Roles));
		formRolePicker.SetBinding(Picker.SelectedItemProperty, nameof(EmployeesViewModel.FormRole));

		var formBranchPicker = new Picker { Title = "Branch" };
		formBranchPicker.SetBinding(Picker.ItemsSourceProperty, nameof(EmployeesViewModel.Branches));
		formBranchPicker.SetBinding(Picker.SelectedItemProperty, nameof(EmployeesViewModel.FormBranch));

		var activeSwitch = new Switch();
		activeSwitch.SetBinding(Switch.IsToggledProperty, nameof(EmployeesViewModel.FormIsActive));

		var activeRow = new HorizontalStackLayout
		{
			Spacing = 8,
			Children = { new Label { Text = "Active", VerticalOptions = LayoutOptions.Center }, activeSwitch }
		};

		var formErrorLabel = new Label();
		formErrorLabel.SetBinding(Label.TextProperty, nameof(EmployeesViewModel.FormError));
		formErrorLabel.Triggers.Add(HiddenWhenEmpty(nameof(EmployeesViewModel.FormError)));

		var cancelButton = new Button { Text = "Cancel" };
		cancelButton.SetBinding(Button.CommandProperty, nameof(EmployeesViewModel.CloseFormCommand));

		var saveButton = new Button { Text = "Save" };
		saveButton.SetBinding(Button.CommandProperty, nameof(EmployeesViewModel.SaveCommand));

		var buttonRow = new HorizontalStackLayout
		{
			Spacing = 8,
			HorizontalOptions = LayoutOptions.End,
			Children = { cancelButton, saveButton }
		};

		var form = new VerticalStackLayout
		{
			Spacing = 8,
			Padding = new Thickness(16),
			Children =
			{
				formTitleLabel, fullNameEntry, usernameEntry, passwordEntry, emailEntry, phoneEntry,
				formRolePicker, formBranchPicker, activeRow, formErrorLabel, buttonRow
			}
		};

		var formPanel = new Border
		{
			Content = form,
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center,
			WidthRequest = 420
		};
		formPanel.SetBinding(VisualElement.IsVisibleProperty, nameof(EmployeesViewModel.IsFormOpen));

		Content = new Grid
		{
			Children = { refreshView, formPanel }
		};
	}

	private static DataTrigger HiddenWhenEmpty(string path)
	{
		var trigger = new DataTrigger(typeof(Label))
		{
			Binding = new Binding(path),
			Value = string.Empty
		};
		// Hides the label only while its text equals the empty string.
		trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
		return trigger;
	}
}
