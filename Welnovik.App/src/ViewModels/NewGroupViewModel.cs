using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Models;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;

namespace Welnovik.App.ViewModels;

/// <summary>Create a group or edit an existing one (the group is created synchronously).</summary>
public partial class NewGroupViewModel : ObservableObject, IQueryAttributable
{
	private readonly IGroupsApi _api;
	private readonly ITrainersApi _trainersApi;
	private readonly TrainerRepository _trainers;
	private readonly IDialogService _dialogs;

	[ObservableProperty] bool isBusy;
	[ObservableProperty] string? errorMessage;

	// Non-null → editing the group with this server id; null → creating a new group.
	[ObservableProperty, NotifyPropertyChangedFor(nameof(IsNew))]
	[NotifyPropertyChangedFor(nameof(PageTitle))]
	[NotifyPropertyChangedFor(nameof(PageHeading))]
	[NotifyPropertyChangedFor(nameof(SubmitLabel))]
	long? editId;

	public bool IsNew => EditId is null;
	public string PageTitle => IsNew ? "مجموعة جديدة" : "تعديل مجموعة";
	public string PageHeading => IsNew ? "إضافة مجموعة تدريبية" : "تعديل المجموعة";
	public string SubmitLabel => IsNew ? "إضافة المجموعة" : "حفظ التعديلات";

	// When set, called to dismiss the modal instead of navigating back.
	public Action? RequestClose { get; set; }

	private async Task GoBackAsync()
	{
		if (RequestClose is not null)
		{
			RequestClose();
			return;
		}
		await Shell.Current.GoToAsync("..");
	}

	[ObservableProperty] string name = "";
	[ObservableProperty] Trainer? selectedTrainer;
	[ObservableProperty] string schedule = "";
	[ObservableProperty] int capacity = 20;
	// The trainer the edited group already has — matched once the trainers list loads.
	long? _pendingTrainerId;

	public ObservableCollection<Trainer> Trainers { get; } = new();

	public NewGroupViewModel(IGroupsApi api, ITrainersApi trainersApi, TrainerRepository trainers, IDialogService dialogs)
	{ _api = api; _trainersApi = trainersApi; _trainers = trainers; _dialogs = dialogs; }

	// Receives ?id=<groupId> when the page is opened for editing.
	public void ApplyQueryAttributes(IDictionary<string, object> query)
	{
		// Only a positive integer id switches to edit mode. Anything else, or no id at all, leaves
		// the form creating a new group. The window's activation loads right after.
		if (query.TryGetValue("id", out var raw) && long.TryParse(raw?.ToString(), out var id) && id > 0)
			EditId = id;
	}

	[RelayCommand]
	public async Task LoadAsync()
	{
		// Trainers list first — offline / on error fall back to the local cache.
		if (Trainers.Count == 0)
		{
			try
			{
				var response = await _trainersApi.ListAsync();
				// Only a thrown exception falls back to the local cache. A response with no data
				// leaves the list empty.
				foreach (var t in response.Data ?? new List<TrainerRow>())
					Trainers.Add(new Trainer { ServerId = t.Id, Name = t.Name, Specialty = t.Specialty, Phone = t.Phone });
			}
			catch
			{
				foreach (var t in await _trainers.AllAsync()) Trainers.Add(t);
			}
		}

		// In edit mode, populate the form with the existing group.
		if (EditId is long id && string.IsNullOrEmpty(Name))
		{
			// Runs only while Name is empty, so a later load never overwrites what the user typed.
			// A failed load leaves Name empty, so the next load tries again.
			IsBusy = true; ErrorMessage = null;
			try
			{
				var response = await _api.ShowAsync(id);
				if (!response.Ok || response.Data is null)
				{
					ErrorMessage = response.Error?.Message ?? "تعذّر تحميل المجموعة";
					return;
				}
				Name = response.Data.Name;
				Schedule = response.Data.Schedule ?? "";
				Capacity = response.Data.Capacity;
				_pendingTrainerId = response.Data.TrainerId;
			}
			catch (Exception ex) { ErrorMessage = ApiErrorReader.Message(ex, "تعذّر تحميل المجموعة"); }
			finally { IsBusy = false; }
		}

		// Resolve the group's trainer — here or after the trainers list loads.
		if (_pendingTrainerId is long tid)
		{
			SelectedTrainer = Trainers.FirstOrDefault(t => t.ServerId == tid);
			// If no trainer matches, the id stays pending and the next load tries again.
			if (SelectedTrainer is not null) _pendingTrainerId = null;
		}
	}

	private bool CanSubmit() => !string.IsNullOrWhiteSpace(Name);

	// Synchronous (no outbox): the group is created/updated on the server right away.
	[RelayCommand]
	public async Task SubmitAsync()
	{
		// A blank or whitespace-only name is rejected before any request is sent.
		if (!CanSubmit()) { _dialogs.Toast("اسم المجموعة مطلوب", ToastKind.Warning); return; }

		IsBusy = true; ErrorMessage = null;
		try
		{
			// A blank schedule is sent as null rather than an empty string. No selected trainer
			// sends trainer_id as null.
			var body = new { name = Name.Trim(), trainer_id = SelectedTrainer?.ServerId, schedule = string.IsNullOrWhiteSpace(Schedule) ? null : Schedule.Trim(), capacity = Capacity };
			var response = EditId is long id
				? await _api.UpdateAsync(id, body)
				: await _api.CreateAsync(body);
			if (!response.Ok) { ErrorMessage = response.Error?.Message ?? (IsNew ? "فشل إضافة المجموعة" : "فشل حفظ التعديلات"); return; }
			_dialogs.Toast(IsNew ? "تمت إضافة المجموعة" : "تم حفظ التعديلات", ToastKind.Success);
			await GoBackAsync();
		}
		catch (Exception ex) { ErrorMessage = ApiErrorReader.Message(ex, "فشل الحفظ"); }
		finally { IsBusy = false; }
	}
}
