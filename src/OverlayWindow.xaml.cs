/*
 * Shows a status card for the transmit channel and keeps its position on screen. Callers push
 * state through ApplyTheme, SetOnAir and UpdateTxStatus. Each of these stores fields and then
 * calls RefreshVisualState, which picks the colours and the two labels. An active selector call
 * outranks on-air, and on-air outranks the TX chip text and class. The position is restored once
 * on Loaded and kept inside the work area of the current monitor. After a drag it is written back
 * to the shared settings through the persistSettings callback.
 */
using System;
using System.Windows;
using System.Windows.Media;
using PRSDesktop.Models;

namespace PRSDesktop;

public partial class OverlayWindow : Window
{
    private readonly AppSettings _settings;
    private readonly Action _persistSettings;
    private bool _isOnAir;
    private bool _selectorActive;
    private string _theme = "dark";
    private string _txChipText = "TX: выкл";
    private string _txChipClass = "chip";


    /// <summary>
    /// Topmost is read from settings only here. The initial UpdateTxStatus must follow
    /// InitializeComponent because RefreshVisualState writes to the named card elements.
    /// </summary>
    public OverlayWindow(AppSettings settings, Action persistSettings)
    {
        _settings = settings;
        _persistSettings = persistSettings;

        InitializeComponent();

        Loaded += OverlayWindow_Loaded;

        Topmost = settings.OverlayTopmost;
        UpdateTxStatus(false, "TX: выкл", "chip", false);
    }

    private void OverlayWindow_Loaded(object sender, RoutedEventArgs e)
    {
        RestorePosition();
    }

    /// <summary>
    /// Any value other than "light" in any letter case, including null, selects the dark palette.
    /// </summary>
    public void ApplyTheme(string theme)
    {
        _theme = string.Equals(theme, "light", StringComparison.OrdinalIgnoreCase)
            ? "light"
            : "dark";

        RefreshVisualState();
    }

    /// <summary>
    /// Only the on-air flag changes; the selector flag and the chip text and class set earlier are
    /// kept.
    /// </summary>
    public void SetOnAir(bool isOnAir)
    {
        _isOnAir = isOnAir;
        RefreshVisualState();
    }

    /// <summary>
    /// All four fields are replaced, so a call that omits selectorActive clears an active selector
    /// state. A blank text falls back to the off label and a blank class falls back to "chip".
    /// </summary>
    public void UpdateTxStatus(
    bool isOnAir,
    string txChipText,
    string txChipClass,
    bool selectorActive = false)
    {
        _isOnAir = isOnAir;
        _selectorActive = selectorActive;
        _txChipText = string.IsNullOrWhiteSpace(txChipText)
            ? "TX: выкл"
            : txChipText.Trim();

        _txChipClass = string.IsNullOrWhiteSpace(txChipClass)
            ? "chip"
            : txChipClass.Trim();

        RefreshVisualState();
    }

    /// <summary>
    /// The stored coordinates are cleared first. SavePosition then writes the new bottom-right
    /// position back only when remembering is on, so with it off they stay null.
    /// </summary>
    public void ResetPosition()
    {
        _settings.OverlayLeft = null;
        _settings.OverlayTop = null;
        PositionBottomRight();
        SavePosition();
    }

    /// <summary>
    /// Each call repaints every brush and both labels from the stored fields. The checks run in
    /// priority order and return early, so the chip state is consulted only when neither the
    /// selector flag nor the on-air flag is set.
    /// </summary>
    private void RefreshVisualState()
    {
        if (_selectorActive)
        {
            ApplyPalette(
                background: _theme == "light" ? "#ECFFFFFF" : "#DD0F172A",
                border: _theme == "light" ? "#86EFAC" : "#16A34A",
                fg: _theme == "light" ? "#14532D" : "#FFFFFF",
                subFg: _theme == "light" ? "#166534" : "#BBF7D0",
                glow: _theme == "light" ? "#BBF7D0" : "#166534",
                dot: _theme == "light" ? "#16A34A" : "#4ADE80");

            StatusText.Text = "СЕЛЕКТОРНЫЙ ВЫЗОВ";
            SubText.Text = "Воспроизводится сигнал селекторного вызова";
            return;
        }

        if (_isOnAir)
        {
            ApplyPalette(
                background: _theme == "light" ? "#ECFFFFFF" : "#DD0F172A",
                border: _theme == "light" ? "#99DC2626" : "#88EF4444",
                fg: _theme == "light" ? "#0F172A" : "#FFFFFF",
                subFg: _theme == "light" ? "#7F1D1D" : "#FCA5A5",
                glow: _theme == "light" ? "#55EF4444" : "#66EF4444",
                dot: _theme == "light" ? "#DC2626" : "#FFEF4444");

            StatusText.Text = "В ЭФИРЕ";
            SubText.Text = "Идёт передача голоса";
            return;
        }

        // For example, text "TX: Connecting" with class "chip warn" normalizes to "Connecting",
        // resolves to Warning, and shows "CONNECTING".
        var normalized = NormalizeTxText(_txChipText);
        var state = ResolveState(normalized, _txChipClass);

        switch (state)
        {
            case OverlayTxState.Enabled:
                ApplyPalette(
                    background: _theme == "light" ? "#ECFFFFFF" : "#DD0F172A",
                    border: _theme == "light" ? "#884A6CF7" : "#5538BDF8",
                    fg: _theme == "light" ? "#0F172A" : "#FFFFFF",
                    subFg: _theme == "light" ? "#334155" : "#C7D2FE",
                    glow: _theme == "light" ? "#554A6CF7" : "#5538BDF8",
                    dot: _theme == "light" ? "#4A6CF7" : "#60A5FA");

                StatusText.Text = "ПЕРЕДАЧА ВКЛЮЧЕНА";
                SubText.Text = "Канал TX подключен и готов к передаче";
                break;

            case OverlayTxState.Warning:
                ApplyPalette(
                    background: _theme == "light" ? "#ECFFFFFF" : "#DD0F172A",
                    border: _theme == "light" ? "#F59E0B" : "#F59E0B",
                    fg: _theme == "light" ? "#92400E" : "#FFFFFF",
                    subFg: _theme == "light" ? "#A16207" : "#FDE68A",
                    glow: _theme == "light" ? "#FDE68A" : "#92400E",
                    dot: _theme == "light" ? "#D97706" : "#FBBF24");

                StatusText.Text = ToTitle(normalized);
                SubText.Text = "Канал TX сейчас подключается или проверяет соединение";
                break;

            case OverlayTxState.Error:
                ApplyPalette(
                    background: _theme == "light" ? "#ECFFFFFF" : "#DD0F172A",
                    border: _theme == "light" ? "#FB7185" : "#FB7185",
                    fg: _theme == "light" ? "#881337" : "#FFFFFF",
                    subFg: _theme == "light" ? "#9F1239" : "#FBCFE8",
                    glow: _theme == "light" ? "#FDA4AF" : "#9F1239",
                    dot: _theme == "light" ? "#E11D48" : "#FB7185");

                StatusText.Text = ToTitle(normalized);
                SubText.Text = "Канал TX требует внимания или потерял соединение";
                break;

            case OverlayTxState.Disabled:
            default:
                ApplyPalette(
                    background: _theme == "light" ? "#ECFFFFFF" : "#DD0F172A",
                    border: _theme == "light" ? "#CBD5E1" : "#334155",
                    fg: _theme == "light" ? "#0F172A" : "#FFFFFF",
                    subFg: _theme == "light" ? "#64748B" : "#94A3B8",
                    glow: _theme == "light" ? "#E2E8F0" : "#334155",
                    dot: _theme == "light" ? "#94A3B8" : "#94A3B8");

                StatusText.Text = "ПЕРЕДАЧА ВЫКЛЮЧЕНА";
                SubText.Text = "Канал TX сейчас выключен";
                break;
        }
    }

    private void ApplyPalette(string background, string border, string fg, string subFg, string glow, string dot)
    {
        RootCard.Background = CreateBrush(background);
        RootCard.BorderBrush = CreateBrush(border);
        StatusText.Foreground = CreateBrush(fg);
        SubText.Foreground = CreateBrush(subFg);
        IndicatorGlow.Fill = CreateBrush(glow);
        IndicatorDot.Fill = CreateBrush(dot);
    }

    /// <summary>
    /// The class is tested before the text, using case-insensitive substring matches in this order.
    /// A class containing both "warn" and "danger" therefore resolves to Warning. The "вкл" text
    /// counts only when the class matches none of the three words, and anything unmatched becomes
    /// Disabled.
    /// </summary>
    private static OverlayTxState ResolveState(string normalizedText, string chipClass)
    {
        if (chipClass.Contains("warn", StringComparison.OrdinalIgnoreCase))
            return OverlayTxState.Warning;

        if (chipClass.Contains("danger", StringComparison.OrdinalIgnoreCase))
            return OverlayTxState.Error;

        if (chipClass.Contains("ok", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(normalizedText, "вкл", StringComparison.OrdinalIgnoreCase))
            return OverlayTxState.Enabled;

        if (string.Equals(normalizedText, "выкл", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(normalizedText, "выключено", StringComparison.OrdinalIgnoreCase))
            return OverlayTxState.Disabled;

        return OverlayTxState.Disabled;
    }

    /// <summary>
    /// A leading "TX:" is removed in any letter case, so " tx:  вкл " becomes "вкл". Text that is
    /// blank, or only the prefix, yields the off label, so the result is never blank.
    /// </summary>
    private static string NormalizeTxText(string txChipText)
    {
        if (string.IsNullOrWhiteSpace(txChipText))
            return "выкл";

        var value = txChipText.Trim();

        if (value.StartsWith("TX:", StringComparison.OrdinalIgnoreCase))
            value = value[3..].Trim();

        return string.IsNullOrWhiteSpace(value) ? "выкл" : value;
    }

    /// <summary>
    /// The invariant culture keeps the uppercasing independent of the user's current culture.
    /// </summary>
    private static string ToTitle(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return "ПЕРЕДАЧА ВЫКЛЮЧЕНА";

        return text.ToUpperInvariant();
    }

    private enum OverlayTxState
    {
        Disabled,
        Enabled,
        Warning,
        Error
    }

    /// <summary>
    /// DragMove returns only when the button is released, so the clamp and save see the final
    /// position. Any exception from dragging, clamping or saving is ignored and leaves the window
    /// where it is.
    /// </summary>
    private void RootCard_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        try
        {
            DragMove();
            ClampToWorkArea();
            SavePosition();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Saved coordinates are used only when remembering is on and both values are present.
    /// Otherwise the card goes to the default corner.
    /// </summary>
    private void RestorePosition()
    {
        if (_settings.RememberOverlayPosition &&
            _settings.OverlayLeft.HasValue &&
            _settings.OverlayTop.HasValue)
        {
            Left = _settings.OverlayLeft.Value;
            Top = _settings.OverlayTop.Value;
            ClampToWorkArea();
            return;
        }

        PositionBottomRight();
    }

    /// <summary>
    /// This uses the primary monitor's work area with a 24-unit margin. With a 1920×1040 work area
    /// and a 300×100 window, Left is 1596 and Top is 916.
    /// </summary>
    private void PositionBottomRight()
    {
        var area = SystemParameters.WorkArea;
        Left = area.Right - Width - 24;
        Top = area.Bottom - Height - 24;
    }

    private void SavePosition()
    {
        if (!_settings.RememberOverlayPosition)
            return;

        _settings.OverlayLeft = Left;
        _settings.OverlayTop = Top;
        _persistSettings();
    }

    private void ClampToWorkArea()
    {
        // The window centre is converted from device-independent units to physical pixels for the
        // Screen lookup, and the screen's working area is converted back. At scale 1.5, Left 100
        // and Width 300 give a centre of 250 units, which is 375 pixels.
        var dpi = VisualTreeHelper.GetDpi(this);
        var centerPoint = new System.Drawing.Point((int)((Left + Width / 2) * dpi.DpiScaleX), (int)((Top + Height / 2) * dpi.DpiScaleY));
        var pixelArea = System.Windows.Forms.Screen.FromPoint(centerPoint).WorkingArea;
        var area = new Rect(pixelArea.Left / dpi.DpiScaleX, pixelArea.Top / dpi.DpiScaleY, pixelArea.Width / dpi.DpiScaleX, pixelArea.Height / dpi.DpiScaleY);

        // Left and top are corrected before right and bottom, so a window larger than the area
        // ends up aligned to the right and bottom edges.
        if (Left < area.Left) Left = area.Left;
        if (Top < area.Top) Top = area.Top;
        if (Left + Width > area.Right) Left = area.Right - Width;
        if (Top + Height > area.Bottom) Top = area.Bottom - Height;
    }

    private static SolidColorBrush CreateBrush(string hex)
    {
        // ConvertFromString throws on an invalid colour string. Freezing makes each brush
        // unmodifiable.
        var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
        brush.Freeze();
        return brush;
    }
}
