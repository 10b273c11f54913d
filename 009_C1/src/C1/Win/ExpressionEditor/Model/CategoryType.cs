namespace C1.Win.ExpressionEditor.Model
{
    /// <summary>
    /// Category of the items listed by the panel. Values equal the matching ItemType values (the
    /// category tree casts one to the other); Functions is the union of the function kinds.
    /// </summary>
    public enum CategoryType
    {
        Constant = 2,
        Operator = 4,
        Field = 8,
        AggregateFuncs = 16,
        TextFuncs = 32,
        DateTimeFuncs = 64,
        LogicalFuncs = 128,
        MathFuncs = 256,
        ConvertFuncs = 512,
        Functions = 1008,
    }
}
