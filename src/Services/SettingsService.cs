/*
 * Reads and writes AppSettings as JSON in a file inside a folder under the user's application data
 * directory.
 */
using System;
using System.IO;
using System.Text.Json;
using PRSDesktop.Models;

namespace PRSDesktop.Services;

public static class SettingsService
{
    private static readonly string SettingsFolder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "PRSDesktop");

    private static readonly string SettingsPath = Path.Combine(SettingsFolder, "settings.json");

    public static AppSettings Load()
    {
        if (!File.Exists(SettingsPath))
            return new AppSettings();

        // A JSON null and malformed JSON both fall back to defaults, but other read errors still
        // propagate.
        try
        {
            return JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(SettingsPath)) ?? new AppSettings();
        }
        catch (JsonException)
        {
            return new AppSettings();
        }
    }

    public static void Save(AppSettings settings)
    {
        // Creates the folder first, because WriteAllText throws when the directory is missing;
        // this does nothing if the folder already exists.
        Directory.CreateDirectory(SettingsFolder);
        File.WriteAllText(SettingsPath, JsonSerializer.Serialize(settings));
    }
}
