/*
 * Base for controllers that attach handlers to an EditorControl: Enabled switches between
 * OnActivate and OnDeactivate, and Dispose calls OnDeactivate. Enabled starts true without
 * OnActivate being called, so a subclass hooks itself up in its own constructor.
 */
using System;

internal abstract class HostedController : IDisposable
{
    private bool enabled;

    private EditorControl host;

    protected abstract void OnActivate();

    protected abstract void OnDeactivate();

    public HostedController(EditorControl host)
    {
        this.Host = host;
        this.enabled = true;
    }

    public virtual void Dispose()
    {
        this.OnDeactivate();
    }

    protected EditorControl Host
    {
        get
        {
            return this.host;
        }

        private set
        {
            this.host = value;
        }
    }

    public bool Enabled
    {
        get
        {
            return this.enabled;
        }

        set
        {
            // Setting the current value does nothing, so this setter never runs OnActivate twice
            // in a row.
            if (this.enabled == value)
            {
                return;
            }

            this.enabled = value;
            this.ApplyState();
        }
    }

    protected virtual void ApplyState()
    {
        if (this.Enabled)
        {
            this.OnActivate();
            return;
        }

        this.OnDeactivate();
    }
}
