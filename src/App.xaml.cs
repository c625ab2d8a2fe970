/*
 * Loads saved settings, applies the auto-start choices, then shows the overlay window with the
 * saved theme.
 */
using System.Windows;
using PRSDesktop.Services;

namespace PRSDesktop;

public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        var settings = SettingsService.Load();
        AutoStartService.Apply(settings.AutoStartEnabled, settings.StartMinimizedToTray);

        // The callback saves this same settings object, writing whatever it holds at the moment it
        // is invoked.
        var overlay = new OverlayWindow(settings, () => SettingsService.Save(settings));
        overlay.ApplyTheme(settings.Theme);
        overlay.Show();
    }
}
