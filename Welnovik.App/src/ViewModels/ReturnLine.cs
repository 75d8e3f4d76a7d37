/*
 * Holds one purchase-order item offered for return, with an observable quantity the user edits
 * against its Receivable amount.
 */
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Serialization;
using Welnovik.Sync;

namespace Welnovik.App.ViewModels;

public partial class ReturnLine : ObservableObject
{
    [ObservableProperty] private decimal qtyToReturn;

    public long PoItemServerId { get; init; }
    public string Sku { get; init; } = "";
    public string Name { get; init; } = "";
    public decimal Receivable { get; init; }
}
