/*
 * Clickable editor surface that reports its EditorMode and whether editing is active.
 */
using System;

internal interface IRuleEditorSurface : IStyledControl {
    EditorMode CurrentMode { get; }
    bool IsEditing { get; set; }
    event EventHandler Clicked;
}
