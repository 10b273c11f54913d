/// <summary>
/// The smallest and largest numeric values found in the items a rule covers. Used to place gradient
/// points.
/// </summary>
internal struct ValueRange
{
    private float _min;
    private float _max;

    public ValueRange(float min, float max)
    {
        Min = min;
        Max = max;
    }

    /// <summary>
    /// The minimum.
    /// </summary>
    public float Min
    {
        readonly get { return _min; }
        set { _min = value; }
    }

    /// <summary>
    /// The maximum.
    /// </summary>
    public float Max
    {
        readonly get { return _max; }
        set { _max = value; }
    }

    /// <summary>
    /// Gets default value.
    /// </summary>
    public static ValueRange Empty
    {
        // Both ends zero; also the result when no number was found.
        get { return new ValueRange(0.0f, 0.0f); }
    }
}
