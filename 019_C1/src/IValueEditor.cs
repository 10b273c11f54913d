using System;

/// <summary>
/// Typed editor whose Value change is reported through ValueChanged.
/// </summary>
internal interface IValueEditor<T> : IStyledControl {
    T Value { get; set; }
    event EventHandler ValueChanged;
}

/// <summary>
/// Container that is itself a value editor and hosts child controls.
/// </summary>
internal interface IEditorContainer<T> : IValueEditor<T>, IStyledControl, IDisposable {
    IValueEditor<T> ValueEditor { get; set; }
    int SelectedIndex { get; set; }
    void Add(IStyledControl item);
    void AddRange(System.Collections.Generic.IEnumerable<IStyledControl> items);
    void Clear();
}
