using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Reflection;
using C1.ExpressionEditor.Engine;

/// <summary>
/// A node of a parsed expression. The plain node holds a constant (a literal token or a value);
/// Evaluate() evaluates the node, FoldConstants() returns the node with constant parts folded.
/// </summary>
internal class Node
{
    protected readonly ExpressionEngine engine;
    private readonly object value;

    public Node(ExpressionEngine engine, object value)
    {
        this.engine = engine;
        this.value = value;
    }

    public Node(ExpressionEngine engine, ParsedToken token)
        : this(engine, token.Value)
    {
    }

    /// <summary>Evaluates the node.</summary>
    public virtual object Evaluate()
    {
        return this.value;
    }

    /// <summary>Returns this node with constant sub-expressions folded into constants.</summary>
    public virtual Node FoldConstants()
    {
        return this;
    }

    internal bool IsConstant
    {
        get { return this.GetType() == typeof(Node); }
    }

    /// <summary>
    /// Folds a node whose operands are all constants into one constant. A node whose evaluation
    /// fails stays as it is, so the failure shows when the expression is evaluated.
    /// </summary>
    protected Node Fold()
    {
        try
        {
            object result = this.Evaluate();
            if (this.engine.IsValid)
            {
                return new Node(this.engine, result);
            }
            this.engine.ClearErrors();
        }
        catch (Exception)
        {
        }
        return this;
    }

    protected CultureInfo Culture
    {
        get { return this.engine.CultureInfo ?? CultureInfo.InvariantCulture; }
    }

    protected static List<object> EvaluateAll(List<Node> nodes)
    {
        List<object> values = new List<object>();
        if (nodes != null)
        {
            foreach (Node node in nodes)
            {
                values.Add(node.Evaluate());
            }
        }
        return values;
    }

    protected static void FoldAll(List<Node> nodes)
    {
        if (nodes != null)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                nodes[i] = nodes[i].FoldConstants();
            }
        }
    }
}

/// <summary>
/// A binary operator: arithmetic, concatenation, comparison or logic. Null (or DBNull) in an
/// arithmetic operand gives null; And/Or evaluate the right operand only when needed.
/// </summary>
internal class BinaryNode : Node
{
    private readonly OperatorKind op;
    private Node left;
    private Node right;

    public BinaryNode(ExpressionEngine engine, ParsedToken op, Node left, Node right)
        : base(engine, (object)null)
    {
        this.op = op.Kind;
        this.left = left;
        this.right = right;
    }

    public override Node FoldConstants()
    {
        this.left = this.left.FoldConstants();
        this.right = this.right.FoldConstants();
        return this.left.IsConstant && this.right.IsConstant ? this.Fold() : this;
    }

    public override object Evaluate()
    {
        CultureInfo culture = this.Culture;
        switch (this.op)
        {
            case OperatorKind.And:
                return Values.ToBoolean(this.left.Evaluate(), culture) && Values.ToBoolean(this.right.Evaluate(), culture);
            case OperatorKind.Or:
                return Values.ToBoolean(this.left.Evaluate(), culture) || Values.ToBoolean(this.right.Evaluate(), culture);
        }
        object l = this.left.Evaluate();
        object r = this.right.Evaluate();
        switch (this.op)
        {
            case OperatorKind.Concat:
                return Values.ToText(l, culture) + Values.ToText(r, culture);
            case OperatorKind.Equal:
            case OperatorKind.NotEqual:
            case OperatorKind.GreaterThan:
            case OperatorKind.LessThan:
            case OperatorKind.GreaterOrEqual:
            case OperatorKind.LessOrEqual:
                return this.Compare(l, r, culture);
            default:
                return Values.Arithmetic(this.op, l, r, culture);
        }
    }

    private object Compare(object l, object r, CultureInfo culture)
    {
        bool lNull = Values.IsNull(l);
        bool rNull = Values.IsNull(r);
        if (lNull || rNull)
        {
            // Null equals only null and is neither greater nor less than anything.
            switch (this.op)
            {
                case OperatorKind.Equal:
                    return lNull && rNull;
                case OperatorKind.NotEqual:
                    return lNull != rNull;
                default:
                    return false;
            }
        }
        int? result = Values.Compare(l, r, culture);
        if (result == null)
        {
            this.engine.AddError(0, 0, ErrorType.ComparisonError);
            return null;
        }
        switch (this.op)
        {
            case OperatorKind.Equal:
                return result.Value == 0;
            case OperatorKind.NotEqual:
                return result.Value != 0;
            case OperatorKind.GreaterThan:
                return result.Value > 0;
            case OperatorKind.LessThan:
                return result.Value < 0;
            case OperatorKind.GreaterOrEqual:
                return result.Value >= 0;
            default:
                return result.Value <= 0;
        }
    }
}

/// <summary>A unary minus, plus or Not.</summary>
internal class UnaryNode : Node
{
    private readonly OperatorKind op;
    private Node operand;

    public UnaryNode(ExpressionEngine engine, ParsedToken op, Node operand)
        : base(engine, (object)null)
    {
        this.op = op.Kind;
        this.operand = operand;
    }

    public override Node FoldConstants()
    {
        this.operand = this.operand.FoldConstants();
        return this.operand.IsConstant ? this.Fold() : this;
    }

    public override object Evaluate()
    {
        object value = this.operand.Evaluate();
        if (Values.IsNull(value))
        {
            return null;
        }
        switch (this.op)
        {
            case OperatorKind.Not:
                return !Values.ToBoolean(value, this.Culture);
            case OperatorKind.Subtract:
                if (value is TimeSpan)
                {
                    return ((TimeSpan)value).Negate();
                }
                return Values.Arithmetic(OperatorKind.Subtract, 0, value, this.Culture);
            default:
                return Values.ToNumber(value, this.Culture);
        }
    }
}

/// <summary>A call of a built-in function with a fixed delegate.</summary>
internal class FunctionCall : Node
{
    private readonly FunctionDefinition function;
    private readonly List<Node> arguments;

    public FunctionCall(ExpressionEngine engine, FunctionDefinition function, List<Node> arguments)
        : base(engine, (object)null)
    {
        this.function = function;
        this.arguments = arguments;
    }

    public override Node FoldConstants()
    {
        // The call itself is not folded: functions such as Now or Rand give a new value each time.
        FoldAll(this.arguments);
        return this;
    }

    public override object Evaluate()
    {
        return this.function.Function(EvaluateAll(this.arguments));
    }
}

/// <summary>A call of a function added by the caller (AddFunction).</summary>
internal class DelegateCall : Node
{
    private readonly DelegateFunction function;
    private readonly List<Node> arguments;

    public DelegateCall(ExpressionEngine engine, DelegateFunction function, List<Node> arguments)
        : base(engine, (object)null)
    {
        this.function = function;
        this.arguments = arguments;
    }

    public override Node FoldConstants()
    {
        FoldAll(this.arguments);
        return this;
    }

    public override object Evaluate()
    {
        return this.function.Function(EvaluateAll(this.arguments));
    }
}

/// <summary>A call applied to the value of an expression, which must be a delegate.</summary>
internal class CallNode : Node
{
    private readonly List<Node> arguments;
    private Node target;

    public CallNode(ExpressionEngine engine, List<Node> arguments, Node target)
        : base(engine, (object)null)
    {
        this.arguments = arguments;
        this.target = target;
    }

    public override Node FoldConstants()
    {
        this.target = this.target.FoldConstants();
        FoldAll(this.arguments);
        return this;
    }

    public override object Evaluate()
    {
        object target = this.target.Evaluate();
        List<object> values = EvaluateAll(this.arguments);
        Func<List<object>, object> function = target as Func<List<object>, object>;
        if (function != null)
        {
            return function(values);
        }
        return ((Delegate)target).DynamicInvoke(values.ToArray());
    }
}

/// <summary>A named variable of the engine, such as the constants True, False and Nothing.</summary>
internal class VariableReference : Node
{
    private readonly IDictionary<string, object> variables;
    private readonly string name;

    public VariableReference(ExpressionEngine engine, IDictionary<string, object> variables, string name)
        : base(engine, (object)null)
    {
        this.variables = variables;
        this.name = name;
    }

    public override object Evaluate()
    {
        return this.variables[this.name];
    }
}

/// <summary>One step of a member chain: a name and, for a method call, its arguments.</summary>
internal class MemberChainStep
{
    public MemberChainStep(string name, List<Node> arguments)
    {
        this.Name = name;
        this.Arguments = arguments;
    }

    public string Name { get; private set; }

    public List<Node> Arguments { get; private set; }
}

/// <summary>
/// A field read: from the item context (DataRow, DataRowView, any object; each further step of
/// the chain reads a property or calls a method of the value before), or, in data source mode,
/// from the data source's current item. A name may also be a display name or an alias of a field.
/// </summary>
internal class ColumnReference : Node
{
    private readonly List<MemberChainStep> parts;
    private readonly CultureInfo culture;
    private readonly bool dataSourceMode;

    public ColumnReference(ExpressionEngine engine, List<MemberChainStep> parts, CultureInfo culture, bool dataSourceMode)
        : base(engine, (object)null)
    {
        this.parts = parts;
        this.culture = culture;
        this.dataSourceMode = dataSourceMode;
    }

    public override object Evaluate()
    {
        object value = this.dataSourceMode ? GetCurrentItem(this.engine.DataSource) : this.engine.ItemContext;
        foreach (MemberChainStep part in this.parts)
        {
            if (Values.IsNull(value))
            {
                return null;
            }
            if (!this.TryReadMember(value, part, out value))
            {
                this.engine.AddError(0, 0, ErrorType.FieldOrVariableDidNotFound);
                return null;
            }
        }
        return value is DBNull ? null : value;
    }

    private static object GetCurrentItem(object dataSource)
    {
        if (dataSource is System.Windows.Forms.BindingSource)
        {
            return ((System.Windows.Forms.BindingSource)dataSource).Current;
        }
        if (dataSource is DataTable)
        {
            DataTable table = (DataTable)dataSource;
            return table.Rows.Count > 0 ? table.Rows[0] : null;
        }
        if (dataSource is IList)
        {
            IList list = (IList)dataSource;
            return list.Count > 0 ? list[0] : null;
        }
        return dataSource;
    }

    private bool TryReadMember(object target, MemberChainStep part, out object value)
    {
        value = null;
        if (part.Arguments != null)
        {
            return this.TryCallMethod(target, part.Name, EvaluateAll(part.Arguments), out value);
        }
        string name = part.Name;
        for (int attempt = 0; attempt < 2 && name != null; attempt++)
        {
            DataRow row = target as DataRow;
            if (row != null)
            {
                if (row.Table.Columns.Contains(name))
                {
                    value = row[name];
                    return true;
                }
            }
            else
            {
                PropertyDescriptor property = TypeDescriptor.GetProperties(target).Find(name, true);
                if (property != null)
                {
                    value = property.GetValue(target);
                    return true;
                }
            }
            name = this.FindFieldOfDisplayName(name);
        }
        return false;
    }

    private string FindFieldOfDisplayName(string name)
    {
        foreach (KeyValuePair<string, List<string>> pair in this.engine.GetDisplayNames())
        {
            if (pair.Value.Contains(name))
            {
                return pair.Key;
            }
        }
        return null;
    }

    private bool TryCallMethod(object target, string name, List<object> arguments, out object value)
    {
        value = null;
        foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
        {
            ParameterInfo[] parameters = method.GetParameters();
            if (!string.Equals(method.Name, name, StringComparison.OrdinalIgnoreCase) || parameters.Length != arguments.Count)
            {
                continue;
            }
            object[] values = new object[parameters.Length];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = Values.ChangeType(arguments[i], parameters[i].ParameterType, this.culture);
            }
            value = method.Invoke(target, values);
            return true;
        }
        return false;
    }
}
