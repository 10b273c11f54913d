/// <summary>Handles the mouse entering a word of the editor's text.</summary>
internal delegate void HoverItemHandler(object sender, WordHoverEventArgs e);
