/*
 * Settings view that copies the shared settings config into its input controls, writes edits back
 * into that same config object and saves it, and offers buttons to connect to Appwrite and run a
 * sync. The constructor builds the controls, fills them, then subscribes to the Appwrite
 * connection event. The connection label always reads the sync manager's IsConnected flag, and is
 * refreshed after save, connect, sync and each connection change. Dispose removes the event
 * handler.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Core.Interfaces;
using Welnovik.Core.Models;
using Welnovik.Data.Services;

namespace Welnovik.App.Views
{
    /// <summary>
    /// Embeddable settings page — Appwrite configuration and connection management.
    /// </summary>
    public partial class SettingsPage : ContentView, IWindowContent
    {
        // ---- Services ---------------------------------------------------------
        private readonly SettingsService _settings;
        private readonly IAppwriteService _appwrite;
        private readonly ISyncManager _sync;
        /// <summary>
        /// May be null, because the injected constructor defaults it to null.
        /// </summary>
        private readonly WindowManagerService? _wm;

        // ---- IWindowContent ---------------------------------------------------
        public new string WindowTitle => "Settings";
        public new string Description => "Configure Appwrite connection and sync";
        public new string? IconGlyph => "\uE713"; // Settings gear

        // ---- Constructor ------------------------------------------------------
        public SettingsPage() : this(
            AppServices.Settings,
            AppServices.Appwrite,
            AppServices.Sync,
            AppServices.WindowManager)
        { }

        /// <summary>
        /// The parameterless constructor passes the shared AppServices instances into this
        /// overload, so both paths run the same setup.
        /// </summary>
        public SettingsPage(
            SettingsService settings,
            IAppwriteService appwrite,
            ISyncManager sync,
            WindowManagerService? wm = null)
        {
            _settings = settings;
            _appwrite = appwrite;
            _sync = sync;
            _wm = wm;

            // Must run before LoadSettingsToUi and UpdateConnectionStatus, because both write to
            // controls that are created from the XAML here.
            InitializeComponent();

            // Load current config into fields
            LoadSettingsToUi();

            // Subscribe to Appwrite connection changes
            _appwrite.OnConnectionChanged += OnAppwriteConnectionChanged;
            UpdateConnectionStatus();
        }

        // ---- Settings load/save -----------------------------------------------
        private void LoadSettingsToUi()
        {
            var config = _settings.Config;
            EndpointEntry.Text = config.Endpoint;
            ProjectIdEntry.Text = config.ProjectId;
            DatabaseIdEntry.Text = config.DatabaseId;
            // Nullable config values are shown as empty text, so the entries never receive null.
            CollectionIdEntry.Text = config.CollectionId ?? string.Empty;
            ApiKeyEntry.Text = config.ApiKey ?? string.Empty;

            AutoConnectCheck.IsChecked = config.AutoConnect;
            AutoSyncOnLaunchCheck.IsChecked = config.AutoSyncOnLaunch;
            ResolutionCombo.SelectedItem = config.DefaultResolution;
            ProjectionSizeCombo.SelectedItem = config.DefaultProjectionSize;
            TopProjectionIntervalEntry.Text = config.TopProjectionIntervalMs.ToString();
            ThumbnailIntervalEntry.Text = config.ThumbnailIntervalMs.ToString();
        }

        private void OnSaveClicked(object? sender, EventArgs e)
        {
            // This is the service's own config instance, edited in place, and Save persists it
            // afterwards.
            var config = _settings.Config;
            config.Endpoint = EndpointEntry.Text?.Trim() ?? string.Empty;
            config.ProjectId = ProjectIdEntry.Text?.Trim() ?? string.Empty;
            config.DatabaseId = DatabaseIdEntry.Text?.Trim() ?? string.Empty;
            // Unlike ApiKey, empty text stays an empty string here rather than becoming null.
            config.CollectionId = CollectionIdEntry.Text?.Trim();
            // Only null or "" becomes null, so whitespace-only text such as "  " passes the check
            // and is saved as "".
            config.ApiKey = string.IsNullOrEmpty(ApiKeyEntry.Text) ? null : ApiKeyEntry.Text.Trim();

            config.AutoConnect = AutoConnectCheck.IsChecked;
            config.AutoSyncOnLaunch = AutoSyncOnLaunchCheck.IsChecked;

            // A selection that is not a string, or no selection, keeps the previous value.
            if (ResolutionCombo.SelectedItem is string res)
                config.DefaultResolution = res;

            if (ProjectionSizeCombo.SelectedItem is string sz)
                config.DefaultProjectionSize = sz;

            // Text that does not parse, for example "abc" or "", keeps the old interval. Any int
            // is accepted, so "-5" is stored as -5.
            if (int.TryParse(TopProjectionIntervalEntry.Text, out var topInterval))
                config.TopProjectionIntervalMs = topInterval;

            if (int.TryParse(ThumbnailIntervalEntry.Text, out var thumbInterval))
                config.ThumbnailIntervalMs = thumbInterval;

            _settings.Save();

            ShowStatus("Settings saved", "#27AE60");
            UpdateConnectionStatus();
        }

        private async void OnConnectClicked(object? sender, EventArgs e)
        {
            // Disabling the button stops a second click from starting another connect while the
            // first one is still awaited.
            ConnectButton.IsEnabled = false;
            ConnectButton.Text = "Connecting…";
            // If ConnectAsync throws, the error is shown and the button is restored.
            try
            {
                await _appwrite.ConnectAsync();
            }
            catch (Exception ex)
            {
                ShowStatus($"Connection failed: {ex.Message}", "#E74C3C");
            }
            finally
            {
                ConnectButton.IsEnabled = true;
                ConnectButton.Text = "Connect";
            }
            // Runs after either outcome. A successful connect shows no message, only the refreshed
            // connection label.
            UpdateConnectionStatus();
        }

        private async void OnSyncNowClicked(object? sender, EventArgs e)
        {
            // Uses the same disable, try and restore pattern as OnConnectClicked, so a failed sync
            // cannot leave the button stuck.
            SyncButton.IsEnabled = false;
            SyncButton.Text = "Syncing…";
            try
            {
                await _sync.SyncAsync();
            }
            catch (Exception ex)
            {
                ShowStatus($"Sync failed: {ex.Message}", "#E74C3C");
            }
            finally
            {
                SyncButton.IsEnabled = true;
                SyncButton.Text = "Sync Now";
            }
            UpdateConnectionStatus();
        }

        // ---- Appwrite connection ----------------------------------------------
        private void OnAppwriteConnectionChanged(object? sender, bool connected)
        {
            // The event may arrive off the UI thread, so the update is marshalled through the
            // Dispatcher when one exists. The connected argument is ignored, and the state is
            // re-read instead.
            if (Dispatcher is not null)
                Dispatcher.Dispatch(UpdateConnectionStatus);
            else
                UpdateConnectionStatus();
        }

        private void UpdateConnectionStatus()
        {
            // The state comes from the sync manager, not from the Appwrite service whose event
            // triggered the refresh.
            var connected = _sync.IsConnected;
            ConnectionStatusLabel.Text = connected ? "Connected to Appwrite" : "Not connected";
            ConnectionStatusLabel.TextColor = Color.FromArgb(connected ? "#27AE60" : "#E74C3C");
        }

        private void ShowStatus(string message, string colorHex)
        {
            StatusLabel.Text = message;
            StatusLabel.TextColor = Color.FromArgb(colorHex);
            // The delay continuation runs off the UI thread, so hiding the label is dispatched
            // back. With no Dispatcher, the message stays visible.
            StatusLabel.IsVisible = true;

            // Auto-hide after 3 seconds
            _ = Task.Delay(3000).ContinueWith(_ =>
                Dispatcher?.Dispatch(() => StatusLabel.IsVisible = false));
        }

        // ---- Dispose ----------------------------------------------------------
        public void Dispose()
        {
            // Unsubscribing lets the Appwrite service drop its reference to this page, so no
            // further status updates reach a disposed view.
            _appwrite.OnConnectionChanged -= OnAppwriteConnectionChanged;
        }

        private sealed partial class PageState
        {
            public PageState()
            {
            }
        }
    }
}
