// Stand-in for C1.CalcEngine, the calculation engine 019 evaluates rule expressions with: C1CalcEngine
// over an IEngine, and the items, errors and item kinds it reports. The expression engine itself
// (ExpressionEngine.cs) hands parsing and evaluation on to part 009's engine, so this folder is compiled
// into 019's assembly (C1.Win.RulesManager), which references 009; Stubs leaves it out.
using System.Collections.Generic;

namespace C1.CalcEngine
{
    /// <summary>An engine that evaluates an expression against the current item of a data source.</summary>
    public interface IEngine
    {
        object DataSource { get; set; }
        int CurrentIndex { get; set; }
        string Expression { get; set; }
        bool TryEvaluate(out object result);
    }

    /// <summary>Evaluates expressions with the engine it is given.</summary>
    public class C1CalcEngine
    {
        readonly IEngine _engine;

        public C1CalcEngine(IEngine engine)
        {
            _engine = engine;
        }

        public object DataSource
        {
            get => _engine.DataSource;
            set => _engine.DataSource = value;
        }

        public int CurrentIndex
        {
            get => _engine.CurrentIndex;
            set => _engine.CurrentIndex = value;
        }

        public string Expression
        {
            get => _engine.Expression;
            set => _engine.Expression = value;
        }

        public bool TryEvaluate(out object result) => _engine.TryEvaluate(out result);
    }

    /// <summary>Kinds of the items an engine offers.</summary>
    public enum ItemType
    {
        Unknown,
        BuiltInFunction,
        DataType,
        DataValue,
        Delimiter,
        Field,
        Operator,
        Parameter,
        PrimitiveType,
        TableName,
    }

    /// <summary>An item of the expression language (function, operator, constant, field ...).</summary>
    public class ExpressionItem
    {
        public ExpressionItem(string name, string syntax, string description, ItemType itemType)
        {
            Name = name;
            Syntax = syntax;
            Description = description;
            ItemType = itemType;
        }

        public string Name { get; }
        public string Syntax { get; }
        public string Description { get; }
        public ItemType ItemType { get; }
    }

    /// <summary>Kinds of expression errors: an unknown name, a value of the wrong type, bad syntax.</summary>
    public enum ErrorType
    {
        Name,
        Type,
        Syntax,
    }

    /// <summary>An error found in an expression: where it is and what kind.</summary>
    public class ErrorInfo
    {
        public ErrorInfo(int position, int length, ErrorType type)
        {
            Position = position;
            Length = length;
            Type = type;
        }

        public int Position { get; }
        public int Length { get; }
        public ErrorType Type { get; }
    }
}
