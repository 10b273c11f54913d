using System.Drawing;
using C1.Framework;
using C1.Win.FlexGrid;
using System.ComponentModel;
using System;

/// <summary>
/// Holds a cached basic theme and the active theme. Active theme events are re-raised as
/// PropertyChanged with this container as the sender.
/// </summary>
internal abstract class ThemeContainer : IDisposable
{

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Fires PropertyChanged
    /// </summary>
    /// <param name="propertyName"></param>
    protected void RaisePropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Handles the active theme property changed event, and redirects them properly
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="e">Event arguments</param>
    protected void ForwardPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, e);
    }

    private BaseTheme _basicTheme;

    private BaseTheme _customTheme;

    private Font _font;

    /// <summary>
    /// The constructor, a basic theme is created, and we subscribe to its changed event.
    /// </summary>
    public ThemeContainer()
    {
        // DefaultTheme is abstract and called from this constructor, so a derived override runs
        // before the derived constructor body.
        _customTheme = DefaultTheme;
        _customTheme.PropertyChanged += new PropertyChangedEventHandler(ForwardPropertyChanged);
    }

    /// <summary>
    /// Gets basic theme
    /// </summary>
    public abstract C1.Win.FlexGrid.BaseTheme DefaultTheme
    {
        get;
    }

    /// <summary>
    /// Font to be applied to all components
    /// </summary>
    public virtual Font Font
    {
        get
        {
            return _font;
        }
        set
        {
            // Compared by reference, so an equal but different Font instance is applied again.
            if (_font != value)
            {
                _font = value;
                CachedTheme.ApplyFont(_font);
                // The active theme may be null after ApplySettings(null).
                ActiveTheme?.ApplyFont(_font);
            }
        }
    }

    /// <summary>
    /// Gets base theme
    /// </summary>
    public BaseTheme CachedTheme
    {
        get
        {
            // Created on first use.
            if (_basicTheme == null)
                _basicTheme = DefaultTheme;

            return _basicTheme;
        }
        protected set
        {
            _basicTheme = value;
        }
    }

    /// <summary>
    /// Gets or sets the <see cref="C1.Win.FlexGrid.BaseTheme" /> to be used.
    /// </summary>
    public virtual BaseTheme ActiveTheme
    {
        get
        {
            return _customTheme;
        }
        set
        {
            _customTheme = value;
        }
    }

    /// <summary>
    /// Attaches custom themer
    /// </summary>
    /// <param name="ts">Custom themer for using in theme</param>
    public void ApplySettings(ThemeReader ts)
    {
        // A null reader clears the active theme instead of loading settings.
        if (ts == null)
        {
            ActiveTheme = null;
            return;
        }
        CachedTheme.ApplyFont(Font);
        CachedTheme.LoadFromSettings(ts);
        // The active theme switches only after loading has finished.
        ActiveTheme = CachedTheme;
    }

    #region IDisposable implementation

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources
    /// </summary>
    /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing && _customTheme != null)
        {
            // Detached before disposing, so the theme no longer calls back into this container.
            _customTheme.PropertyChanged -= new PropertyChangedEventHandler(ForwardPropertyChanged);
            _customTheme.Dispose();
        }
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}
