using System;
using C1.Util.DX;

/// <summary>How a child sits in the space its panel gives it.</summary>
internal enum Alignment { Near, Far, Center, Stretch, TopLeft, TopCenter, TopRight }

internal enum FlowDirection { Horizontal, Vertical }

/// <summary>
/// Order in which a wrapping stack panel places its children. Vertical (scrolling) packs rows left
/// to right; Horizontal (scrolling) packs columns top to bottom.
/// </summary>
internal enum PackMode { LeftToRight, TopToBottom, RightToLeft, BottomToTop, Vertical = LeftToRight, Horizontal = TopToBottom }

/// <summary>The host's automatic-scroll modes; each has its own cursor.</summary>
internal enum CursorMode { None, Move2D, MoveHoriz, MoveVert, PanEast, PanNE, PanNorth, PanNW, PanSE, PanSouth, PanSW, PanWest }

/// <summary>Mouse event kinds; Kind also tells the button for presses and releases.</summary>
internal enum MouseActions
{
    None, MouseDown, MouseUp, MouseMove, Click, DoubleClick, LeftButtonDown, LeftButtonUp, Tap,
    Down = MouseDown, Up = MouseUp, Move = MouseMove
}

/// <summary>
/// Keyboard commands: the key with its modifiers (System.Windows.Forms.Keys values). The same key
/// has a name per handler (Up is the previous outline entry and the thumbnail above).
/// </summary>
internal enum CommandIds
{
    None = 0,
    KeyboardEvent = 0, KeyDownEvent = 0, ModifierMask = 0, NeedsPagesState = 0,
    Toggle = 0x20000,                 // Control
    AltModifier = 0x40000,            // Alt
    ArrowKey = 37, RightKey = 2,      // Left; Left | 2 is Right
    ButtonEnter = 13 | 0x20000, ButtonEnterShift = 13 | 0x30000,
    ButtonActivate = 13, OpenPage = 13,
    ButtonEscape = 27, RequestClose = 27,
    ButtonSpace = 32, ButtonSpaceShift = 32 | 0x10000,
    ListPrevPage = 33, GotoPageUp = 33,
    ListNextPage = 34, GotoPageDown = 34,
    ListLastItem = 35, GotoLastPage = 35,
    ListFirstItem = 36, GotoFirstPage = 36,
    GotoLeftPage = 37,
    ListPrevItem = 38, GotoAboveLeftPage = 38,
    GotoRightPage = 39,
    ListNextItem = 40, GotoBelowRightPage = 40,
    SelectAll = 65 | 0x20000,          // Ctrl+A
    Copy = 67 | 0x20000,               // Ctrl+C
    Outlines = 79, Thumbnails = 84,    // O, T
    ToggleOutlines = Outlines | Toggle, ToggleThumbnails = Thumbnails | Toggle,
    ApplicationKey = 93,
    ShowHideOutlines = 117, FocusOutlines = 117,       // F6
    CloseOutlines = 115 | 0x20000, ButtonClose = 115 | 0x20000,   // Ctrl+F4
    ContextMenu = 121 | 0x10000,       // Shift+F10
    NavigateBack = 166, NavigateForward = 167
}

/// <summary>A keyboard command routed from the focused item up: Handled stops it.</summary>
internal class CommandArgs
{
    internal CommandArgs(CommandIds id)
    {
        CommandId = id;
    }

    internal CommandIds CommandId { get; }
    internal bool Handled { get; set; }
}

/// <summary>A key routed through the items.</summary>
internal class KeyEventArgs
{
    internal bool Handled;
}

/// <summary>
/// A mouse event routed from the item under the pointer (or holding the capture) up to the root.
/// X and Y are control coordinates; LayoutX and LayoutY are in the receiving item's content space,
/// the offsets layoutOffsetX and layoutOffsetY growing by each item's origin as the event goes up.
/// </summary>
internal class MouseArgs
{
    internal float layoutOffsetX, layoutOffsetY;
    private readonly float x, y;

    internal MouseArgs(MouseActions action, int controlX, int controlY, float localX, float localY, bool left, bool right, bool buttonDown, int modifiers)
    {
        EventType = action;
        X = controlX;
        Y = controlY;
        x = localX;
        y = localY;
        IsLeftButton = left;
        IsRightButton = right;
        IsButtonDown = buttonDown;
        ModifierKeys = modifiers;
        Timestamp = C1.Win.Touch.TouchProcessor.GetTimestamp();
    }

    internal MouseActions EventType { get; }

    /// <summary>Press and release of the left button are told apart; others as EventType.</summary>
    internal MouseActions Kind => IsLeftButton && EventType == MouseActions.MouseDown ? MouseActions.LeftButtonDown
        : IsLeftButton && EventType == MouseActions.MouseUp ? MouseActions.LeftButtonUp
        : IsTouch && EventType == MouseActions.Click ? MouseActions.Tap : EventType;

    internal int X { get; }
    internal int Y { get; }
    internal float LayoutX => x + layoutOffsetX;
    internal float LayoutY => y + layoutOffsetY;
    internal float ControlX => LayoutX;
    internal float ControlY => LayoutY;
    internal bool IsLeftButton { get; }
    internal bool IsRightButton { get; }
    /// <summary>A button is held (during a move).</summary>
    internal bool IsButtonDown { get; }
    /// <summary>1: Control, 2: Shift, 4: Alt.</summary>
    internal int ModifierKeys { get; }
    internal long Timestamp { get; }
    /// <summary>Touch input never reaches a window here (Windows pointer messages only).</summary>
    internal bool IsTouch => false;
    internal bool IsMouse => !IsTouch;
    /// <summary>Events are not auto-repeated here.</summary>
    internal bool IsFirstRepeat => true;
    /// <summary>A left drag may pan the view (the text tool and the touch handles decide).</summary>
    internal bool AllowsPanning => IsLeftButton && ModifierKeys == 0;
    /// <summary>The item got the event by hit test or capture, not by bubbling from a child.</summary>
    internal bool HitTest { get; set; }
    internal bool Handled { get; set; }
    /// <summary>A double click already did its work (a word was selected).</summary>
    internal bool Consumed { get; set; }
    internal bool UseHandCursor { get; set; }
}

internal class ScrollChangeArgs : EventArgs
{
    internal ScrollChangeArgs(float newValue)
    {
        NewValue = newValue;
    }

    internal float NewValue { get; }
}

internal static class LayoutMath
{
    /// <summary>Two ints in one long: a in the high half, b in the low half.</summary>
    internal static long PackPair(int a, int b) => ((long)a << 32) | (uint)b;
    internal static int FirstOf(long pair) => (int)(pair >> 32);
    internal static int SecondOf(long pair) => (int)pair;
    internal static float Round(float v) => (float)Math.Round(v);
    internal static int RoundToInt(float v) => (int)Math.Round(v);

    internal static void AtLeast(ref float v, float min)
    {
        if (v < min)
            v = min;
    }

    internal static void AtMost(ref float v, float max)
    {
        if (v > max)
            v = max;
    }

    /// <summary>Near and Far swap when mirrored.</summary>
    internal static Alignment MirrorAlignment(Alignment a, bool mirror) =>
        !mirror ? a : a == Alignment.Near ? Alignment.Far : a == Alignment.Far ? Alignment.Near : a;

    /// <summary>Offset of a child of the size in the room for the alignment.</summary>
    internal static float Place(Alignment a, float room, float size) =>
        a == Alignment.Far ? room - size : a == Alignment.Center ? (room - size) / 2f : 0f;
}

/// <summary>Four edge widths (unscaled) around a panel's content.</summary>
internal class Extents
{
    private readonly LayoutItem owner;
    private float left, top, right, bottom;

    internal Extents(LayoutItem owner)
    {
        this.owner = owner;
    }

    internal void SetAll(float l, float t, float r, float b)
    {
        left = l;
        top = t;
        right = r;
        bottom = b;
        owner.RequestLayout();
    }

    /// <summary>Scaled and rounded; left and right swap when mirrored.</summary>
    internal void GetExtents(out float l, out float t, out float r, out float b, float scale, bool mirror)
    {
        l = LayoutMath.Round((mirror ? right : left) * scale);
        r = LayoutMath.Round((mirror ? left : right) * scale);
        t = LayoutMath.Round(top * scale);
        b = LayoutMath.Round(bottom * scale);
    }
}
