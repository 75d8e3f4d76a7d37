/*
 * Builds the settings view, restores the saved default sound, attaches the preference change
 * handlers, then draws the greeting preview once.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Welnovik.App.Services;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

#nullable enable

[XamlFilePath("Views\\SettingsPage.xaml")]
public partial class SettingsPage : ContentView, IWindowContent
{
    public SettingsPage()
    {
        InitializeComponent();
        // Uses index 2 when nothing is saved, and is set before the handlers are subscribed, so
        // restoring it doesn't fire OnDefaultSoundChanged.
        DefaultSoundCombo.SelectedIndex = Preferences.Default.Get("default_sound_index", 2);

        PaperThemeCombo.SelectionChanged += OnPaperThemeChanged;
        LanguageCombo.SelectionChanged += OnLanguageChanged;
        DefaultSoundCombo.SelectionChanged += OnDefaultSoundChanged;
        BackupFolderEntry.TextChanged += OnBackupFolderChanged;

        UpdateGreetingPreview(null, EventArgs.Empty);
    }
}
