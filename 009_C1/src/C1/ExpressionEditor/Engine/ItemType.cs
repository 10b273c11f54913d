namespace C1.ExpressionEditor.Engine
{
    /// <summary>
    /// Kinds of expression items. Flags: the function kinds together form the mask 1008, and every
    /// kind above <see cref="Field"/> is shown as a call with an argument list. The members from
    /// <see cref="Unknown"/> to <see cref="TableName"/> name the items of engines plugged in through
    /// IEngine/IExpressionLexer (the rules manager's calculation engine).
    /// </summary>
    [System.Flags]
    public enum ItemType
    {
        None = 0,
        Unknown = 1,
        Constant = 2,
        Operator = 4,
        Field = 8,
        AggregateFuncs = 16,
        TextFuncs = 32,
        DateTimeFuncs = 64,
        LogicalFuncs = 128,
        MathFuncs = 256,
        ConvertFuncs = 512,
        BuiltInFunction = 1024,
        DataType = 2048,
        DataValue = 4096,
        Delimiter = 8192,
        Parameter = 16384,
        PrimitiveType = 32768,
        TableName = 65536,
    }
}
