/*
 * Implements a scroll bar that the host lays out and paints. Value, Maximum and LargeChange drive
 * both the thumb geometry in Thumb and the clamping in the Value setter. AccumulateOffset turns
 * mouse presses and drags into calls to Change, which alone raises ScrollChanged. DrawOverlay
 * paints the track and thumb from a style stored once in the host under one key.
 */
using System;
using System.Drawing;
using C1.Util.DX;

/// <summary>
/// A scroll bar drawn by the host: a track and a thumb sized by LargeChange over Maximum. A press
/// on the track pages, a drag moves the thumb; user changes raise ScrollChanged.
/// </summary>
internal class ScrollBarControl : LayoutItem
{
    private readonly bool vertical;
    /// <summary>
    /// dragStart is NaN while no drag is under way; dragValue is Value at the moment the thumb was
    /// pressed.
    /// </summary>
    private float dragStart = float.NaN, dragValue;

    public ScrollBarControl(bool vertical)
    {
        this.vertical = vertical;
    }

    internal event EventHandler<ScrollChangeArgs> ScrollChanged;

    /// <summary>The item the bar scrolls.</summary>
    internal LayoutItem ScrollTarget { get; set; }
    internal float Maximum { get; set; }
    internal float LargeChange { get; set; }
    internal float SmallChange { get; set; }

    internal float Value
    {
        get => value;
        set
        {
            // Clamped to 0..Maximum-LargeChange, with the lower bound applied last: Maximum 100
            // and LargeChange 30 turn 90 into 70, and when LargeChange exceeds Maximum every value
            // becomes 0.
            this.value = Math.Max(0f, Math.Min(value, Maximum - LargeChange));
            InvalidateLayout();
        }
    }

    private float value;

    internal override bool IsHitTestable => IsOpen;
    internal override bool IsDraggable => true;

    private float Length => vertical ? RectHeight : RectWidth;

    /// <summary>Thumb start and length along the track.</summary>
    private void Thumb(out float start, out float length)
    {
        float track = Length;
        // The thumb takes LargeChange/Maximum of the track, at most the whole track but never
        // under 12, even on a shorter track; with no Maximum it fills the track. Track 200,
        // Maximum 100, LargeChange 25 give length 50.
        length = Maximum > 0f ? Math.Max(12f, Math.Min(track, track * LargeChange / Maximum)) : track;
        float range = Maximum - LargeChange;
        // Continuing that example: range 75 and value 30 put the thumb at 150 * 30 / 75 = 60.
        start = range > 0f ? (track - length) * value / range : 0f;
    }

    private void Change(float v)
    {
        float old = value;
        Value = v;
        // Only a real change after clamping is reported, so paging past an end raises nothing.
        if (value != old)
            ScrollChanged?.Invoke(this, new ScrollChangeArgs(value));
    }

    internal override void AccumulateOffset(MouseArgs e)
    {
        float at = vertical ? e.LayoutY : e.LayoutX;
        switch (e.EventType)
        {
            case MouseActions.MouseDown:
                if (e.IsLeftButton)
                {
                    Thumb(out float start, out float length);
                    // A press before or after the thumb pages by LargeChange; a press on the thumb
                    // starts a drag.
                    if (at < start)
                        Change(value - LargeChange);
                    else if (at > start + length)
                        Change(value + LargeChange);
                    else
                    {
                        dragStart = at;
                        dragValue = value;
                    }
                    e.Handled = true;
                }
                break;
            case MouseActions.MouseMove:
                if (!float.IsNaN(dragStart) && e.IsButtonDown)
                {
                    Thumb(out float start, out float length);
                    float room = Length - length;
                    // Pixels map to value as range over free track: with room 150 and range 75,
                    // moving 30 pixels adds 15 to the value at the press. With no room the thumb
                    // fills the track and dragging changes nothing.
                    if (room > 0f)
                        Change(dragValue + (at - dragStart) * (Maximum - LargeChange) / room);
                    e.Handled = true;
                }
                break;
            case MouseActions.MouseUp:
                // Any mouse up ends the drag, whichever button.
                dragStart = float.NaN;
                break;
        }
        base.AccumulateOffset(e);
    }

    internal override void DrawOverlay(float x, float y, RectF dirty)
    {
        var host = Host;
        if (!IsOpen || host == null)
            return;
        var style = host.ItemStyles.GetOrCreate("DxScrollBar", () => new ScrollBarStyle());
        var b = Bounds;
        b.Offset(x, y);
        var brush = host.SolidBrush;
        brush.SetColor(new ColorF(style.TrackColor));
        host.DeviceContext.FillRectangle(b, brush);
        Thumb(out float start, out float length);
        var t = vertical ? new RectF(b.Left + 2, b.Top + start, b.Width - 4, length) : new RectF(b.Left + start, b.Top + 2, length, b.Height - 4);
        // The host's shared brush is recoloured before each fill; the thumb uses the hot colour
        // while IsActive or while a drag is under way.
        brush.SetColor(new ColorF(IsActive || !float.IsNaN(dragStart) ? style.ThumbHotColor : style.ThumbColor));
        host.DeviceContext.FillRectangle(t, brush);
    }

    /// <summary>The bars' colours, shared by the host's bars, taken from a theme.</summary>
    internal class ScrollBarStyle
    {
        internal ScrollBarStyle()
        {
            ReloadDefaults();
        }

        internal Color TrackColor { get; private set; }
        internal Color ThumbColor { get; private set; }
        internal Color ThumbHotColor { get; private set; }

        internal void ReloadDefaults()
        {
            TrackColor = SystemColors.ControlLight;
            ThumbColor = SystemColors.ControlDark;
            ThumbHotColor = SystemColors.ControlDarkDark;
        }

        /// <summary>Theme keys DxScrollBar\TrackColor, ThumbColor and ThumbHotColor; missing ones keep the defaults.</summary>
        internal void ApplyStyleSource(ThemeValueReader theme)
        {
            // Resetting first makes keys missing from this theme fall back to system colours
            // instead of a previous theme's.
            ReloadDefaults();
            TrackColor = theme.GetColor("DxScrollBar\\TrackColor", TrackColor);
            ThumbColor = theme.GetColor("DxScrollBar\\ThumbColor", ThumbColor);
            ThumbHotColor = theme.GetColor("DxScrollBar\\ThumbHotColor", ThumbHotColor);
        }
    }
}
