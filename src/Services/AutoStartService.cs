/*
 * Adds or removes a per-user Run registry value so that the current executable starts at sign-in,
 * optionally with a tray flag.
 */
using System;
using Microsoft.Win32;

namespace PRSDesktop.Services;

public static class AutoStartService
{
    private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
    private const string AppName = "PRSDesktop";

    public static void Apply(bool enabled, bool startMinimizedToTray)
    {
        // The key is opened writable and is created if it is absent.
        using var key = Registry.CurrentUser.OpenSubKey(RunKeyPath, true)
                        ?? Registry.CurrentUser.CreateSubKey(RunKeyPath, true);

        if (key is null)
            return;

        if (!enabled)
        {
            // Removing a value that does not exist is not an error.
            key.DeleteValue(AppName, throwOnMissingValue: false);
            return;
        }

        var exePath = Environment.ProcessPath;
        if (string.IsNullOrWhiteSpace(exePath))
            return;

        var trayFlag = startMinimizedToTray ? " --tray" : string.Empty;
        // The path is quoted so that spaces in it survive, and the flag is placed after the
        // closing quote.
        key.SetValue(AppName, $"\"{exePath}\"{trayFlag}");
    }
}
