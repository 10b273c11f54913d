/// <summary>
/// Handles a tag request (autocomplete) that the handler can complete, cancel or mark handled.
/// </summary>
internal delegate void TagActionHandler(object sender, TagCancelArgs e);
