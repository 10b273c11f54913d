// Stand-in for C1.CalcEngine.ExpressionEngine (the expression engine base 019's DataSourceEngine builds
// on) and C1.CalcEngine.VBAEngine (its VBA-style language). Parsing and evaluation are handed on to part
// 009's expression engine (C1.Win.ExpressionEditor.8), whose language (operators, IIF, ISNULL, CONTAINS,
// STARTSWITH, ...) is the one the rules are written in; it is created through 009's public
// IEngine/IExpressionLexer contracts. The fields registered here reach 009's engine as the columns of
// one row, read back through ParseIdentifier at the engine's CurrentIndex. Compiled into 019 (see
// CalcEngine.cs).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Editor = C1.ExpressionEditor.Engine;

namespace C1.CalcEngine.ExpressionEngine
{
    public interface IExpressionEngine { }

    /// <summary>A parsed expression that can be evaluated.</summary>
    public interface IExpression
    {
        object Evaluate();
    }

    public enum TKID { FIELD }

    public enum TKTYPE { VARIABLE }

    /// <summary>A token of a parsed expression: its value, id and type.</summary>
    public class Token
    {
        public Token(object value, TKID id, TKTYPE type)
        {
            Value = value;
            ID = id;
            Type = type;
        }

        public object Value { get; }
        public TKID ID { get; }
        public TKTYPE Type { get; }
    }

    /// <summary>The names an engine knows: the language (loaded by a semantic dictionary) and the
    /// fields of its data source.</summary>
    public class Syntax
    {
        readonly ExpressionEngine _engine;
        List<string> _fields = new List<string>();

        internal Syntax(ExpressionEngine engine)
        {
            _engine = engine;
        }

        /// <summary>The evaluator of 009 the language is loaded into.</summary>
        internal Editor.IEngine Evaluator { get; set; }
        internal Editor.IExpressionLexer Lexer { get; set; }
        internal IList<string> Fields => _fields;

        /// <summary>Takes the engine's field names as the fields identifiers may name.</summary>
        public void RegisterFields()
        {
            _fields = _engine.GetFieldNames()?.Where(n => !string.IsNullOrEmpty(n)).Distinct().ToList() ?? new List<string>();
            _engine.OnFieldsRegistered();
        }

        /// <summary>The field an identifier names ("Qty", "[Qty]" or "qty"), or null.</summary>
        public string GetFieldName(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            string name = id.Length > 1 && id[0] == '[' && id[id.Length - 1] == ']' ? id.Substring(1, id.Length - 2) : id;
            return _fields.FirstOrDefault(f => f == name) ?? _fields.FirstOrDefault(f => string.Equals(f, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>Parses and evaluates an expression over the current item of a data source.</summary>
    public class ExpressionEngine : IExpressionEngine
    {
        string _expression;
        readonly List<ErrorInfo> _errors = new List<ErrorInfo>();
        readonly Dictionary<string, IExpression> _fieldExpressions = new Dictionary<string, IExpression>();
        FieldRow _row;

        public ExpressionEngine()
        {
            Syntax = new Syntax(this);
        }

        public Syntax Syntax { get; }

        public virtual object DataSource { get; set; }

        public virtual int CurrentIndex { get; set; }

        public virtual IEnumerable<string> GetFieldNames() => Enumerable.Empty<string>();

        /// <summary>Number of items an aggregate runs over.</summary>
        public virtual int GetItemsCount(IExpression boundToExpression) => 0;

        /// <summary>Value of a field (the first argument) of the current item.</summary>
        public virtual object GetValue(IEnumerable<object> args) => null;

        /// <summary>The expression an identifier stands for; the language's own names are resolved by the
        /// evaluator, so none here.</summary>
        protected virtual IExpression ParseIdentifier(string id) => null;

        public string Expression
        {
            get => _expression;
            set
            {
                if (_expression == value) return;
                _expression = value;
                Parse();
            }
        }

        public CultureInfo CultureInfo
        {
            get => Evaluator.CultureInfo;
            set => Evaluator.CultureInfo = value;
        }

        public bool IsValid => GetErrors().Count == 0;

        Editor.IEngine Evaluator
        {
            get
            {
                if (Syntax.Evaluator == null) throw new InvalidOperationException("No language is loaded into the engine's syntax.");
                return Syntax.Evaluator;
            }
        }

        /// <summary>Parses the expression: the registered fields become the columns the evaluator
        /// resolves.</summary>
        public void Parse()
        {
            _errors.Clear();
            var evaluator = Evaluator;
            if (_row == null) OnFieldsRegistered();
            if (evaluator.DataSource != _row) evaluator.DataSource = _row;
            evaluator.Expression = _expression ?? string.Empty;
        }

        internal void OnFieldsRegistered()
        {
            _fieldExpressions.Clear();
            _row = new FieldRow(this, Syntax.Fields.ToArray());
            if (Syntax.Evaluator != null) Syntax.Evaluator.DataSource = _row;
        }

        object ReadField(string name)
        {
            if (!_fieldExpressions.TryGetValue(name, out IExpression e))
                _fieldExpressions[name] = e = ParseIdentifier(name);
            return e?.Evaluate();
        }

        public object Evaluate()
        {
            _errors.Clear();
            object value = Evaluator.Evaluate();
            if (_errors.Count > 0) throw new InvalidOperationException("The expression has errors.");
            return value;
        }

        public bool TryEvaluate(out object result)
        {
            _errors.Clear();
            if (Evaluator.TryEvaluate(out result) && _errors.Count == 0) return true;
            result = null;
            return false;
        }

        public void AddAlias(string name, string alias) => Evaluator.AddAlias(name, alias);

        public void AddError(int position, int length, ErrorType type) => _errors.Add(new ErrorInfo(position, length, type));

        /// <summary>The errors of the last parse or evaluation.</summary>
        public List<ErrorInfo> GetErrors()
        {
            var list = Evaluator.GetErrors().Select(e => new ErrorInfo(e.Position, e.Length, ErrorType.Syntax)).ToList();
            list.AddRange(_errors);
            return list;
        }

        /// <summary>The functions, operators and constants of the language (fields are not listed).</summary>
        public List<ExpressionItem> GetExpressionItems()
        {
            var items = new List<ExpressionItem>();
            if (Syntax.Lexer == null) return items;
            foreach (var item in Syntax.Lexer.GetExpressionItems())
            {
                if (item.ItemType == Editor.ItemType.Field) continue;
                items.Add(new ExpressionItem(item.Name, item.Syntax, item.Description, ToItemType(item.ItemType)));
            }
            return items;
        }

        /// <summary>Adds a function: the first item names it, the others describe its signatures.</summary>
        public void AddFunction(List<ExpressionItem> items, Func<List<object>, object> function, int minArgs, int maxArgs)
        {
            var editorItems = items.Select(i => new Editor.ExpressionItem(i.Name, i.Syntax, i.Description, ToEditorItemType(i.ItemType))).ToList();
            Syntax.Lexer.AddFunction(editorItems, function, minArgs, maxArgs);
        }

        static ItemType ToItemType(Editor.ItemType type)
        {
            switch (type)
            {
                case Editor.ItemType.Constant: return ItemType.DataValue;
                case Editor.ItemType.Operator: return ItemType.Operator;
                case Editor.ItemType.Field: return ItemType.Field;
                case Editor.ItemType.DataType: return ItemType.DataType;
                case Editor.ItemType.DataValue: return ItemType.DataValue;
                case Editor.ItemType.Delimiter: return ItemType.Delimiter;
                case Editor.ItemType.Parameter: return ItemType.Parameter;
                case Editor.ItemType.PrimitiveType: return ItemType.PrimitiveType;
                case Editor.ItemType.TableName: return ItemType.TableName;
                case Editor.ItemType.None:
                case Editor.ItemType.Unknown: return ItemType.Unknown;
                default: return ItemType.BuiltInFunction;
            }
        }

        static Editor.ItemType ToEditorItemType(ItemType type)
        {
            switch (type)
            {
                case ItemType.BuiltInFunction: return Editor.ItemType.BuiltInFunction;
                case ItemType.DataType: return Editor.ItemType.DataType;
                case ItemType.DataValue: return Editor.ItemType.DataValue;
                case ItemType.Delimiter: return Editor.ItemType.Delimiter;
                case ItemType.Field: return Editor.ItemType.Field;
                case ItemType.Operator: return Editor.ItemType.Operator;
                case ItemType.Parameter: return Editor.ItemType.Parameter;
                case ItemType.PrimitiveType: return Editor.ItemType.PrimitiveType;
                case ItemType.TableName: return Editor.ItemType.TableName;
                default: return Editor.ItemType.Unknown;
            }
        }

        /// <summary>The current item as the evaluator sees it: a typed list of the registered fields that
        /// is also the one row whose properties are those fields.</summary>
        sealed class FieldRow : CustomTypeDescriptor, ITypedList
        {
            readonly PropertyDescriptorCollection _properties;

            public FieldRow(ExpressionEngine engine, string[] fields)
            {
                _properties = new PropertyDescriptorCollection(fields.Select(f => (PropertyDescriptor)new FieldProperty(engine, f)).ToArray(), true);
            }

            public override PropertyDescriptorCollection GetProperties() => _properties;
            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) => _properties;
            public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors) => _properties;
            public string GetListName(PropertyDescriptor[] listAccessors) => string.Empty;
        }

        sealed class FieldProperty : PropertyDescriptor
        {
            readonly ExpressionEngine _engine;

            public FieldProperty(ExpressionEngine engine, string name) : base(name, null)
            {
                _engine = engine;
            }

            public override object GetValue(object component) => _engine.ReadField(Name);
            public override Type ComponentType => typeof(FieldRow);
            public override bool IsReadOnly => true;
            public override Type PropertyType => typeof(object);
            public override bool CanResetValue(object component) => false;
            public override void ResetValue(object component) { }
            public override void SetValue(object component, object value) => throw new NotSupportedException();
            public override bool ShouldSerializeValue(object component) => false;
        }
    }
}

namespace C1.CalcEngine.VBAEngine
{
    using C1.CalcEngine.ExpressionEngine;

    /// <summary>The VBA-style language: loading it gives a syntax 009's evaluator with its built-in
    /// functions, operators and constants.</summary>
    public class VBASemanticDictionary
    {
        public void Load(Syntax syntax)
        {
            var assembly = typeof(Editor.IEngine).Assembly;
            // 009's engine and its lexer are internal; they are reached through its public contracts.
            var evaluator = (Editor.IEngine)Activator.CreateInstance(assembly.GetType("ExpressionEngine", true), true);
            syntax.Lexer = (Editor.IExpressionLexer)Activator.CreateInstance(assembly.GetType("ExpressionLexer", true), evaluator);
            syntax.Evaluator = evaluator;
        }
    }
}
