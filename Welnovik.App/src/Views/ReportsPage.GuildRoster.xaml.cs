/*
 * Fills four bindable realm properties for the reports view, one for each region-and-faction pair.
 * The constructor starts four roster loads without awaiting them. Each load asks the roster data
 * source for its pair, and UpdateRosterProperty routes the result to the matching property. If the
 * source returns null, returns a roster without Realms, or throws, a placeholder realm whose name
 * marks the missing connection is stored instead.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Core.Abstractions;
using Welnovik.Core.Models;
using Welnovik.Data.Repositories;

namespace Welnovik.App.Views;

public partial class ReportsPage : ContentView, IWindowContent
{
    /// <summary>
    /// Set once in the constructor; the data source is the only one of the three that
    /// LoadGuildRoster reads.
    /// </summary>
    private readonly IWoWGuildRosterDataSource _rosterDataSource;
    private readonly IWoWPlayerRepository _wowPlayerRepository;
    private readonly IGuildRepository _guildRepository;
    
    // Propiedades públicas para el binding
    private Realm? _naHordeRealms;
    /// <summary>
    /// These stay null until the matching load assigns them, so bindings first see null.
    /// </summary>
    private Realm? _naAllianceRealms;
    private Realm? _laHordeRealms;
    private Realm? _laAllianceRealms;

    /// <summary>
    /// Europe results land in the LA_ properties, following the mapping in UpdateRosterProperty.
    /// </summary>
    public Realm? NA_Horde_Realms { get => _naHordeRealms; set { _naHordeRealms = value; OnPropertyChanged(); } }
    /// <summary>
    /// These setters raise a change notification, so a value assigned after the page's bindings
    /// have read it reaches the view.
    /// </summary>
    public Realm? NA_Alliance_Realms { get => _naAllianceRealms; set { _naAllianceRealms = value; OnPropertyChanged(); } }
    public Realm? LA_Horde_Realms { get => _laHordeRealms; set { _laHordeRealms = value; OnPropertyChanged(); } }
    public Realm? LA_Alliance_Realms { get => _laAllianceRealms; set { _laAllianceRealms = value; OnPropertyChanged(); } }

    public ReportsPage(
        IWoWGuildRosterDataSource rosterDataSource,
        IWoWPlayerRepository wowPlayerRepository,
        IGuildRepository guildRepository)
    {
        Console.WriteLine($"[ROSTER] Creando main_page");
        InitializeComponent();

        _rosterDataSource = rosterDataSource;
        _wowPlayerRepository = wowPlayerRepository;
        _guildRepository = guildRepository;
        
        // Cargar Rosters por defecto (NA y EU)
        _ = LoadGuildRoster(RosterRegion.NorthAmerica, RosterType.Horde);
        // The returned tasks are discarded, so the constructor returns before any roster arrives
        // and the four loads may finish in any order; each load catches its own exceptions, so
        // none escape unobserved.
        _ = LoadGuildRoster(RosterRegion.NorthAmerica, RosterType.Alliance);
        _ = LoadGuildRoster(RosterRegion.Europe, RosterType.Horde);
        _ = LoadGuildRoster(RosterRegion.Europe, RosterType.Alliance);
        
        Console.WriteLine($"[ROSTER] Fin creación de main_page, debería shcarga");
    }

    /// <summary>
    /// Carga el roster para una región y tipo específicos.
    /// </summary>
    public async Task LoadGuildRoster(RosterRegion region, RosterType type)
    {
        try
        {
            Console.WriteLine($"[ROSTER] LoadGuildRoster, type {type}");

            var roster = await _rosterDataSource.GetRosterAsync(region, type);
            Console.WriteLine($"[ROSTER] roster loaded for {region} {type}");

            // A roster whose Realms is null is treated like a null roster and replaced by the
            // fallback, even though the source did answer.
            if (roster is not null && roster.Realms is not null)
            {
                // Asignar a la propiedad correspondiente para el binding
                UpdateRosterProperty(region, type, roster);
                
                // Characters may be null, in which case the count logs as 0.
                Console.WriteLine($"[ROSTER] Roster loaded for {region} {type}, characters: {roster.Characters?.Count ?? 0}");
            }
            else
            {
                Console.WriteLine($"[ROSTER] Checo, roster nulo en LoadGuildRoster");
                var realm = CreateFallbackRoster(region, type);
                UpdateRosterProperty(region, type, realm);
            }

        }
        catch (Exception ex)
        {
            // An exception from the source ends in the same fallback as a null result, so the pair
            // still gets a placeholder to display.
            Console.WriteLine($"[ROSTER] Error cargando roster {type}: {ex.Message}");
            var realm = CreateFallbackRoster(region, type);
            UpdateRosterProperty(region, type, realm);
        }
    }

    /// <summary>
    /// Actualiza la propiedad pública correspondiente según la región y tipo.
    /// </summary>
    private void UpdateRosterProperty(RosterRegion region, RosterType type, Realm realm)
    {
        // Matches on the region-and-type tuple; a pair that is not listed falls through with no
        // assignment and no log, leaving that property unchanged.
        switch ((region, type))
        {
            case (RosterRegion.NorthAmerica, RosterType.Horde):
                NA_Horde_Realms = realm;
                Console.WriteLine($"[ROSTER] Update NA_Horde_Realms");
                break;
            case (RosterRegion.NorthAmerica, RosterType.Alliance):
                NA_Alliance_Realms = realm;
                Console.WriteLine($"[ROSTER] Update NA_Alliance_Realms");
                break;
            case (RosterRegion.Europe, RosterType.Horde):
                LA_Horde_Realms = realm;
                Console.WriteLine($"[ROSTER] Update LA_Horde_Realms");
                break;
            case (RosterRegion.Europe, RosterType.Alliance):
                LA_Alliance_Realms = realm;
                Console.WriteLine($"[ROSTER] Update LA_Alliance_Realms");
                break;
        }
    }

    /// <summary>
    /// Recarga el roster (para pull-to-refresh).
    /// </summary>
    public void RefreshRoster()
    {
    }

    /// <summary>
    /// Busca un jugador en la API de Raider.IO.
    /// </summary>
    private async Task<Character?> SearchPlayerOnRaiderIO(string characterName, string region)
    {
        try
        {
            await Task.CompletedTask;
            
            return null;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"[ROSTER] Error buscando en Raider.IO: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Verifica la existencia de un jugador en Raider.IO.
    /// </summary>
    private async Task<bool> CheckPlayerExists(Character character)
    {
        try
        {
            Console.WriteLine($"[ROSTER] Verificando existencia jugador: {character.Name}");
            
            return true;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"[EXITENCIA EN BD] FALLO Checkearexistencia jugador: {character.Name}... exception: {ex.Message}");
            return false;
        }
    }

    /// <summary>
    /// Builds a placeholder for one pair; example: NorthAmerica with Horde gives the name "Sin
    /// Conexion Horde", and a region other than the two listed gives "Guild". Only Name is set, so
    /// the placeholder carries no realms or characters.
    /// </summary>
    private static Realm CreateFallbackRoster(RosterRegion region, RosterType type)
    {
        // Crear un roster mínimo para mostrar que no hay conexión
        var fallbackRoster = new Realm();

        fallbackRoster.Name = region switch
        {
            RosterRegion.NorthAmerica => "Sin Conexion " + type,
            RosterRegion.Europe => "Sin Conexion " + type,
            _ => "Guild"
        };

        return fallbackRoster;
    }
}
