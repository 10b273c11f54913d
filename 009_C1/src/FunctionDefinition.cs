using System;
using System.Collections.Generic;
using C1.ExpressionEditor.Engine;

/// <summary>A built-in function: takes the evaluated arguments and gives the result.</summary>
internal delegate object MathFunctionDelegate(List<object> arguments);

/// <summary>A built-in function of the engine: MinArgs is the least, MaxArgs the most number of arguments.</summary>
internal class FunctionDefinition
{
    internal int MinArgs;
    internal int MaxArgs;

    public FunctionDefinition(int minParameters, int maxParameters, MathFunctionDelegate function, ItemType itemType)
    {
        this.MinArgs = minParameters;
        this.MaxArgs = maxParameters;
        this.Function = function;
        this.ItemType = itemType;
    }

    public MathFunctionDelegate Function { get; private set; }

    public ItemType ItemType { get; private set; }
}

/// <summary>A function added by the caller: MinArgs is the least, MaxArgs the most number of arguments.</summary>
internal class DelegateFunction
{
    internal int MinArgs;
    internal int MaxArgs;

    public DelegateFunction(int minParameters, int maxParameters, Func<List<object>, object> function, ItemType itemType)
    {
        this.MinArgs = minParameters;
        this.MaxArgs = maxParameters;
        this.Function = function;
        this.ItemType = itemType;
    }

    public Func<List<object>, object> Function { get; private set; }

    public ItemType ItemType { get; private set; }
}
