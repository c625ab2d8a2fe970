/*
 * Holds the user preferences that SettingsService stores as JSON; the property initializers supply
 * defaults for any key missing from the file.
 */
namespace PRSDesktop.Models;

public class AppSettings
{
    public bool OverlayTopmost { get; set; } = true;
    public bool RememberOverlayPosition { get; set; } = true;
    public double? OverlayLeft { get; set; }
    public double? OverlayTop { get; set; }
    public bool AutoStartEnabled { get; set; }
    public bool StartMinimizedToTray { get; set; }
    public string Theme { get; set; } = "dark";
}
