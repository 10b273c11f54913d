/// <summary>
/// Base for a step tied to a layout item and a priority; subclasses decide in TryAdvance whether to
/// proceed given a count, and run the step in Execute.
/// </summary>
internal abstract class TimedStep
{
    private LayoutItem _item;
    private long _lastHit;
    private int _zOrder;

    internal abstract bool TryAdvance(long hit);
    internal abstract void Execute();

    internal TimedStep(LayoutItem item, int zOrder)
    {
        _item = item;
        _zOrder = zOrder;
    }

    internal LayoutItem Owner
    {
        get { return _item; }
    }

    internal int Priority
    {
        get { return _zOrder; }
    }

    internal long Elapsed
    {
        get { return _lastHit; }
        set { _lastHit = value; }
    }
}
