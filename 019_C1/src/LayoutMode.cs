/// <summary>
/// Layout modes with explicit values: Auto 0, Manual 1, Fixed 2.
/// </summary>
internal enum LayoutMode {
    Auto = 0,
    Manual = 1,
    Fixed = 2
}
