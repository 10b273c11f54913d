using System;
using System.Globalization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Data.Common;
using System.Text;
using C1.ExpressionEditor.Engine;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Text;
using System.Drawing.Design;
using C1.ExpressionEditor.Localization;
internal class EditorModel
{
public event PropertyChangedEventHandler PropertyChangedEvent;
protected void RaisePropertyChanged(string propertyName)
{
PropertyChangedEvent?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
public event EventHandler AliasAddedEvent;
protected void RaiseAliasAdded()
{
AliasAddedEvent?.Invoke(this, EventArgs.Empty);
}
public event EventHandler EngineChangedEvent;
protected void RaiseEngineChanged(EventArgs e)
{
EngineChangedEvent?.Invoke(this, e);
}
public event EventHandler FunctionAddedEvent;
protected void RaiseFunctionAdded()
{
FunctionAddedEvent?.Invoke(this, EventArgs.Empty);
}
EngineAdapter adapter;
public EditorModel()
{
ExpressionEngine engine = new ExpressionEngine();
// The lexer is built over the same engine instance, so the function items it reports match what
// that engine evaluates.
ExpressionLexer lexer = new ExpressionLexer(engine);
adapter = new EngineAdapter(engine, lexer);
}
public bool IsValid
{
get
{
return adapter.IsValid;
}
}
public string Expression
{
get
{
return adapter.Expression;
}
set
{
// The change event fires only when the value really differs. For the object properties this is a
// reference comparison.
if (adapter.Expression != value)
{
adapter.Expression = value;
this.RaisePropertyChanged("Expression");
}
}
}
public object ItemContext
{
get
{
return adapter.ItemContext;
}
set
{
// Reference comparison: an equal but distinct object still counts as a change.
if (adapter.ItemContext != value)
{
adapter.ItemContext = value;
this.RaisePropertyChanged("ItemContext");
}
}
}
public object DataSource
{
get
{
return adapter.DataSource;
}
set
{
if (adapter.DataSource != value)
{
adapter.DataSource = value;
this.RaisePropertyChanged("DataSource");
}
}
}
public List<ExpressionItem> GetExpressionItems()
{
return adapter.GetExpressionItems();
}
public List<ErrorInfo> GetErrors()
{
return adapter.GetErrors();
}
public object Evaluate()
{
return adapter.Evaluate();
}
public bool TryEvaluate(out object result)
{
return adapter.TryEvaluate(out result);
}
public void AddAlias(string alias, string name)
{
adapter.AddAlias(alias, name);
// Raised after the engine accepts the alias, so an exception from AddAlias suppresses the event.
this.RaiseAliasAdded();
}
public void AddFunction(ExpressionItem item, Func<List<object>, object> function, int minArgs, int maxArgs)
{
// A single item is wrapped in a one-element list so that both entry points share one registration
// path and raise one event.
this.AddFunctions(new List<ExpressionItem>(1)
{
item
}
, function, minArgs, maxArgs);
}
public void AddFunctions(List<ExpressionItem> items, Func<List<object>, object> function, int minArgs, int maxArgs)
{
adapter.AddFunction(items, function, minArgs, maxArgs);
this.RaiseFunctionAdded();
}
public void SetEngine(IEngine engine, IExpressionLexer lexer)
{
// The initializer reads Expression, ItemContext and DataSource from the old adapter, so it has to
// run before the field is reassigned. Otherwise those values would be lost on the engine switch.
EngineAdapter newAdapter = new EngineAdapter(engine, lexer)
{Expression = this.Expression, ItemContext = this.ItemContext, DataSource = this.DataSource};
adapter = newAdapter;
// Raised only after the new adapter is in place, so handlers already see the new engine.
this.RaiseEngineChanged(EventArgs.Empty);
}
public void SetEngineFrom(EditorModel other)
{
// The new adapter takes the other model's engine and lexer objects themselves, so both models then
// share them and a change made through one shows through the other. The initializer reads this
// model's values before the field is replaced, so it overwrites the copied expression, context and
// data source with this model's own.
EngineAdapter newAdapter = new EngineAdapter(other.Adapter)
{Expression = this.Expression, ItemContext = this.ItemContext, DataSource = this.DataSource};
adapter = newAdapter;
this.RaiseEngineChanged(EventArgs.Empty);
}
public void ResetEngine()
{
ExpressionEngine engine = new ExpressionEngine();
ExpressionLexer lexer = new ExpressionLexer(engine);
this.SetEngine(engine, lexer);
}
internal EngineAdapter Adapter
{
get
{
return adapter;
}
}
}
namespace C1.ExpressionEditor.Localization
{
/// <summary>
/// Provides access to localized runtime strings.
/// </summary>
public class RuntimeStrings
{
private static string GetAssemblyName()
{
string assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
// Design client assemblies load resources from themselves instead of the runtime assembly name.
if (assemblyName.EndsWith("Design.Client"))
{
return assemblyName;
}
// The last dotted numeric run in the assembly name is taken as the version suffix. For example,
// "C1.Win.ExpressionEditor.8" yields ".8". A name with no such run gets no suffix.
Regex versionRegex = new Regex("\\.[0-9][0-9\\.]*");
MatchCollection matches = versionRegex.Matches(assemblyName);
string version = matches.Count > 0 ? matches[matches.Count - 1].Value : string.Empty;
return "C1.Win.ExpressionEditor" + version;
}

/// <summary>
/// Runs in the static initializer, so a failed assembly load or a bad name surfaces as a
/// TypeInitializationException on first use of any string.
/// </summary>
private static System.Resources.ResourceManager resources = new System.Resources.ResourceManager("C1.Win.ExpressionEditor.Shared.Localization.RuntimeLocalizationStrings", System.Reflection.Assembly.Load(GetAssemblyName()));

/// <summary>
/// Localized descriptions of localizable objects.
/// </summary>
public static class Description
{
	/// <summary>
	/// Looks up a localized descriptions of localizable objects.
	/// </summary>
    public static string GetConstant(string name)
    {
        return resources.GetString("Constants." + name);
    }
    
    /// <summary>
	/// Looks up a localized descriptions of localizable objects.
    /// </summary>
    public static string GetOperator(string name)
    {
        return resources.GetString("Operators." + name);
    }
    
    /// <summary>
    /// Looks up a localized descriptions of localizable objects.
    /// </summary>
    public static string GetArgument(string name)
    {
        return resources.GetString("Arguments." + name);
    }
    
    /// <summary>
    /// Looks up a localized descriptions of localizable objects.
    /// </summary>
    public static string GetFunction(string name)
    {
        return resources.GetString("Functions." + name);
    }
}

/// <summary>
/// Localized categories.
/// </summary>
public static class Categories
{
	private static string GetString(System.Reflection.MethodBase mi) 
	{ 
        // Drops the first four characters of the accessor name, which is the "get_" prefix of a
        // property getter. For example, get_Functions becomes Functions.
        StringBuilder key = new StringBuilder(mi.Name.Substring(4));
        // Prefixes each enclosing type name but stops before the outermost type, so the key for
        // Categories.Functions is "Categories.Functions", without RuntimeStrings.
        for (Type type = mi.DeclaringType; type.DeclaringType != null; type = type.DeclaringType)
        {
            key.Insert(0, ".");
            key.Insert(0, type.Name);
        }
        return resources.GetString(key.ToString());
	}

	/// <summary>
	///  Looks up the localized name of the functions category.
	/// </summary>
    public static string Functions
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to AggregateFuncs.
    /// </summary>
    public static string Aggregate
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to TextFuncs.
    /// </summary>
    public static string Text
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to DateTimeFuncs.
    /// </summary>
    public static string DateTime
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to LogicalFuncs.
    /// </summary>
    public static string Logical
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up the localized name of the math functions category.
    /// </summary>
    public static string Math
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to ConvertFuncs.
    /// </summary>
    public static string Convert
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }

    /// <summary>
    ///  Looks up a localized string similar to Operators.
    /// </summary>
    public static string Operators
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Fields.
    /// </summary>
    public static string Fields
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Constants.
    /// </summary>
    public static string Constants
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
}

/// <summary>
/// Localized error messages.
/// </summary>
public static class Errors
{
	private static string GetString(System.Reflection.MethodBase mi) 
	{ 
        // Same key scheme as in Categories: the "get_" prefix is removed and the nested type names
        // are prepended. For example, Errors.SyntaxError gives the key "Errors.SyntaxError".
        StringBuilder key = new StringBuilder(mi.Name.Substring(4));
        for (Type type = mi.DeclaringType; type.DeclaringType != null; type = type.DeclaringType)
        {
            key.Insert(0, ".");
            key.Insert(0, type.Name);
        }
        return resources.GetString(key.ToString());
	}

	/// <summary>
	/// Looks up a localized error message by type.
	/// </summary>
    public static string GetErrorByName(string type)
    {
        // Error types are mapped to the property of the same name through reflection, so each
        // error type name must match a property of Errors exactly. An unknown name returns an
        // empty string.
        System.Reflection.PropertyInfo pi = typeof(Errors).GetProperty(type);
        if (pi != null)
            return pi.GetValue(null, null).ToString();
        return string.Empty;
    }
	
	/// <summary>
	///  Looks up a localized string similar to {0}:{1}.
	/// </summary>
    public static string Message
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
	
	/// <summary>
	///  Looks up a localized string similar to Can not find final bracket.
	/// </summary>
    public static string CanNotFindFinalBracket
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Can not find final date delimiter (#).
    /// </summary>
    public static string CanNotFindFinalDateDelimiter
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Incorrect date format (mm/dd/yyyy).
    /// </summary>
    public static string IncorrectDateFormat
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Can not find final quote (").
    /// </summary>
    public static string CanNotFindFinalQuote
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Can not find final square bracket.
    /// </summary>
    public static string CanNotFindFinalSquareBracket
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Expression expected.
    /// </summary>
    public static string ExpressionExpected
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to A field or variable with the given name was not found.
    /// </summary>
    public static string FieldOrVariableDidNotFound
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Identifier expected.
    /// </summary>
    public static string IdentifierExpected
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Syntax error.
    /// </summary>
    public static string SyntaxError
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Too few parameters in function.
    /// </summary>
    public static string TooFewParameters
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Too many parameters in function.
    /// </summary>
    public static string TooManyParameters
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Unbalanced parenthesis.
    /// </summary>
    public static string UnbalancedParenthesis
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Unexpected error.
    /// </summary>
    public static string UnexpectedError
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Unexpected identifier.
    /// </summary>
    public static string UnexpectedIdentifier
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to An error occurred during data comparison.
    /// </summary>
    public static string ComparisonError
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Alias with the given name already exists.
    /// </summary>
    public static string DuplicateAliasError
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    /// Looks up a localized string similar to Incorrect alias name.
    /// </summary>
    public static string IncorrectAliasError
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
}}}
internal class EngineAdapter
{
public EngineAdapter(IEngine engine, IExpressionLexer lexer)
{
this.engine = engine;
this.lexer = lexer;
}
IEngine engine;
IExpressionLexer lexer;
internal EngineAdapter(EngineAdapter other)
{
engine = other.engine;
lexer = other.lexer;
this.Expression = other.Expression;
this.ItemContext = other.ItemContext;
this.DataSource = other.DataSource;
}
public string Expression
{
get
{
return engine.Expression;
}
set
{
engine.Expression = value;
}
}
public object ItemContext
{
get
{
return engine.ItemContext;
}
set
{
engine.ItemContext = value;
}
}
public bool IsValid
{
get
{
return engine.IsValid;
}
}
public object DataSource
{
get
{
return engine.DataSource;
}
set
{
engine.DataSource = value;
}
}
public CultureInfo Culture
{
get
{
return engine.CultureInfo;
}
set
{
engine.CultureInfo = value;
}
}
public List<ExpressionItem> GetExpressionItems()
{
return lexer.GetExpressionItems();
}
public List<ErrorInfo> GetErrors()
{
return engine.GetErrors();
}
public object Evaluate()
{
return engine.Evaluate();
}
public bool TryEvaluate(out object result)
{
return engine.TryEvaluate(out result);
}
public void AddAlias(string alias, string name)
{
engine.AddAlias(alias, name);
}
public void AddFunction(List<ExpressionItem> items, Func<List<object>, object> function, int minArgs, int maxArgs)
{
lexer.AddFunction(items, function, minArgs, maxArgs);
}
}
namespace C1.ExpressionEditor.Engine
{
/// <summary>
/// Represents an item of the expression syntax - a keyword, an operator, a constant or a function.
/// </summary>
public class ExpressionItem : IComparable
{
        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionItem"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of this item.
        /// </param>
        /// <param name="syntax">
        /// The syntax method of this item.
        /// </param>
        /// <param name="type">
        /// The type of the item.
        /// </param>
        public ExpressionItem(string name, string syntax, ItemType type)
        {
            Name = name;
            Syntax = syntax;
            ItemType = type;
            Arguments = new List<Argument>();

            // Constants and operators look up their description by Name, functions by Syntax. Any
            // other type keeps a null description.
            switch (ItemType)
            {
                case ItemType.Constant:    Description = RuntimeStrings.Description.GetConstant(Name);
                    break;
                case ItemType.Operator: Description = RuntimeStrings.Description.GetOperator(Name);
                    break;
                case ItemType.AggregateFuncs:
                case ItemType.TextFuncs:
                case ItemType.DateTimeFuncs:
                case ItemType.LogicalFuncs:
                case ItemType.MathFuncs:
                case ItemType.ConvertFuncs: Description = RuntimeStrings.Description.GetFunction(Syntax);
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionItem"/> class with the specified custom description.
        /// </summary>
        /// <param name="name">
        /// The name of this item.
        /// </param>
        /// <param name="syntax">
        /// The syntax method of this item.
        /// </param>
        /// <param name="description">
        /// The custom description of this item.
        /// </param>
        /// <param name="type">
        /// The type of the item.
        /// </param>
        public ExpressionItem(string name, string syntax, string description, ItemType type)
        {
            Name = name;
            Syntax = syntax;
            ItemType = type;
            Arguments = new List<Argument>();

            Description = description;
        }

        /// <summary>
        /// Gets or sets the name of this item.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the syntax method of this item.
        /// </summary>
        public string Syntax { get; set; }
        /// <summary>
        /// Gets or sets the description of this item.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets a list of function arguments.
        /// </summary>
        public List<Argument> Arguments { get; set; }

        /// <summary>
        /// Gets or sets a value indicating that this function supports unlimited number of arguments.
        /// </summary>
        public bool IsMultiArguments { get; set; }

        /// <summary>
        /// Gets the type of the item.
        /// </summary>
        public ItemType ItemType { get; set; }

        /// <summary>
        /// Gets a definition of this item. For example - name of function and its arguments.
        /// </summary>
        public string Definition
        {
            get
            {
                // Relies on enum order: every ItemType declared after Field is rendered as a call
                // with an argument list, and earlier ones as a bare name.
                if (ItemType > ItemType.Field)
                {
                    string strArguments = string.Empty;
                    int count;
                    for (int i = 0, count1 = Arguments.Count; i < count1; i++)
                    {
                        Argument arg = Arguments[i];
                        strArguments += arg.Name;
                        if (i != count1 - 1)
                            strArguments += ", ";
                    }
                    count = Arguments.Count;
                    if(IsMultiArguments)
                        strArguments += "..." + Arguments[count - 1].Name + "N";
                    return Name + "(" + strArguments + ")";
                }

                return Name;
            }
        }

        int IComparable.CompareTo(object obj)
        {
            // Throws InvalidCastException for an object that is not an ExpressionItem. Null is
            // ordered before every item.
            ExpressionItem item = (ExpressionItem)obj;

            if (item is null)
                return 1;

            int result = string.Compare(Name, item.Name, StringComparison.Ordinal);

            if (result != 0) 
                return result;

            // Items with equal names, such as overloads, are ordered by argument count.
            return Arguments.Count.CompareTo(item.Arguments.Count);
        }
}

/// <summary>
/// Represents an argument of formula function.
/// </summary>
public class Argument
{
        private string fullname;
        private string name;
        private Type[] availableTypes;
        private string description;

        /// <summary>
        /// Initializes a new instance of the <see cref="Argument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of argument.
        /// </param>
        /// <param name="availableTypes">
        /// Type(s) which can be used as argument.
        /// </param>
        public Argument(string name, Type[] availableTypes)
        {
            this.fullname = name;

            // Only the part after the last dot is shown as the name, while the full dotted name is
            // the resource key. For example, "Text.value" displays as "value".
            int lastDelimPos = fullname.LastIndexOf('.');
            this.name = lastDelimPos < 0 ? fullname : fullname.Substring(lastDelimPos + 1);

            this.availableTypes = availableTypes;
            description = RuntimeStrings.Description.GetArgument(fullname);
            
            IsShowDescription = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Argument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of argument.
        /// </param>
        /// <param name="availableType">
        /// Type which can be used as argument.
        /// </param>
        public Argument(string name, Type availableType)
            : this(name, new Type[] { availableType })
        {
        }

        /// <summary>
        /// Gets the name of argument.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Gets or sets the description of argument.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether to show the description of this argument as tooltip in expression editor dialog.
        /// </summary>
        public bool IsShowDescription { get; set; }

        /// <summary>
        /// Gets the type which can be used as argument.
        /// </summary>
        public Type[] Types
        {
            get
            {
                return availableTypes;
            }
        }
}

/// <summary>
/// Represents error information gathered while parsing or evaluating expression.
/// </summary>
public abstract class ErrorInfo
{
        /// <summary>
        /// Gets an error message with error position.
        /// </summary>
        public abstract string FullMessage
        {
            get;
        }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        public abstract string Message
        {
            get;
        }
        
        /// <summary>
        /// Gets a number of characters in the improper section being reported on.
        /// </summary>
        public int Length
        {
            get;
            protected set;
        }
        
        /// <summary>
        /// Gets a position in the expression where error occurs.
        /// </summary>
        public int Position
        {
            get;
            protected set;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">
        /// <para>Object to compare with current object.</para>
        /// </param>
        /// <returns>
        /// <para><see langword="true"/> if specified object is equal to the current object; otherwise, <see langword="false"/>.</para>
        /// </returns>
        /// <remarks>
        /// <para>ErrorInfo compared with other ErrorInfo, using Position and Length properties.</para>
        /// </remarks>
        public override bool Equals(object obj)
        {
            if (obj is ErrorInfo)
            {
                ErrorInfo obj2 = (ErrorInfo)obj;
                // Any two ErrorInfo objects with the same Position and Length compare equal,
                // whatever their concrete type or message.
                return obj2.Position == Position && obj2.Length == Length;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
}

public class ScriptErrorInfo : ErrorInfo
{
        /// <summary>
        /// Initializes a new instance of the ScriptErrorInfo class.
        /// </summary>
        /// <param name="position">Error position in expression</param>
        /// <param name="type">Error type</param>
        /// <param name="length">Number of characters in the improper section being reported on</param>
        public ScriptErrorInfo(int position, int length, ErrorType type)
        {
            Position = position;
            Type = type;
            Length = length;
        }

        /// <summary>
        /// Gets an error type
        /// </summary>
        public ErrorType Type { get; private set; }

        /// <summary>
        /// Gets an error message with error position
        /// </summary>
        public override string FullMessage
        {
            get
            {
                // Formats the Message template with the position first and the localized error
                // text second.
                return string.Format(RuntimeStrings.Errors.Message, Position, RuntimeStrings.Errors.GetErrorByName(Type.ToString()));
            }
        }

        /// <summary>
        /// Gets an error message
        /// </summary>
        public override string Message
        {
            get
            {
                return RuntimeStrings.Errors.GetErrorByName(Type.ToString());
            }
        }
        
        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">
        /// <para>Object to compare with current object.</para>
        /// </param>
        /// <returns>
        /// <para><see langword="true"/> if specified object is equal to the current object; otherwise, <see langword="false"/>.</para>
        /// </returns>
        /// <remarks>
        /// <para>ErrorInfo compared with other ScriptErrorInfo, using Type, Position and Length properties.</para>
        /// </remarks>
        public override bool Equals(object obj)
        {
            if (obj is ScriptErrorInfo)
            {
                // Two script errors are equal only when Type, Position and Length all match.
                return ((ScriptErrorInfo)obj).Type == Type && base.Equals(obj);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
}}
internal class BracketAwareEvaluator : ExpressionEngine
{
protected override bool IsDateDelimiter(char c)
{
// The apostrophe is accepted as a date delimiter, a bracket start and a quote start alike. The
// overrides below decide which reading applies.
return c == '#' || c == '\'';
}
protected override bool IsBracketStart(char c)
{
return c == '[' || c == '\'';
}
protected override bool IsQuoteStart(char c)
{
return c == '\'';
}
protected override void ReadDateLiteral(ref char current)
{
int offset = 1;
// Scans up to the closing '#'. A literal opened with an apostrophe must still be closed by '#'.
for (; offset + Position < Length; offset++)
{
current = Source[Position + offset];
if (current == '#')
{
break;
}
}
// A one-character source cannot contain both delimiters, so it is reported even when that
// character is '#'.
if (current != '#' || Length == 1)
{
this.AddError(Position, Position + offset, global::C1.ExpressionEditor.Engine.ErrorType.CanNotFindFinalDateDelimiter);
return;
}
DateTime date;
// Parsed with the engine's culture, so the accepted date order follows CultureInfo.
if (!DateTime.TryParse(Source.Substring(Position + 1, offset - 1), CultureInfo, DateTimeStyles.None, out date))
{
this.AddError(Position, Position + offset, global::C1.ExpressionEditor.Engine.ErrorType.IncorrectDateFormat);
return;
}
// Skips the text and both delimiters. For example, "#1/2/2020#" advances Position by 10.
Position += offset + 1;
Token = new ParsedToken(date, OperatorKind.Operand, OperatorGroup.Constant);
}
protected override void ReadBracketName(ref char current)
{
int offset;
char opening = current;
for (offset = 1; offset + Position < Length; offset++)
{
current = Source[Position + offset];
// Each opening character only matches its own closer, so ']' inside a quoted name and an
// apostrophe inside brackets are kept as text.
if (current == ']' && opening == '[' || current == '\'' && opening == '\'')
{
break;
}
}
if (current != ']' && opening == '[')
{
this.AddError(Position, 1, global::C1.ExpressionEditor.Engine.ErrorType.CanNotFindFinalSquareBracket);
return;
}
if (current != '\'' && opening == '\'')
{
this.AddError(Position, 1, global::C1.ExpressionEditor.Engine.ErrorType.CanNotFindFinalQuote);
return;
}
// The name excludes both delimiters. For "[Price]", offset is 6 and the name is "Price".
string name = Source.Substring(Position + 1, offset - 1);
Position += offset + 1;
// An apostrophe-quoted text becomes a field only when it matches a column of a non-null data
// source. Otherwise it stays a string constant. Square brackets always give a field.
if (this.IsQuoteStart(opening) && !this.IsColumnName(name))
{
Token = new ParsedToken(name, OperatorKind.Operand, OperatorGroup.Constant);
return;
}
Token = new ParsedToken(name, OperatorKind.Operand, OperatorGroup.Field);
}
protected override void ReadQuotedString(ref char current)
{
int offset = 1;
for (; offset + Position < Length; offset++)
{
current = Source[Position + offset];
if (current == '\'')
{
int next;
// At the end of input a space stands in for the next character, so a final apostrophe always
// closes the string.
if (offset + Position >= Length - 1)
{
next = 32;
}
else
{
next = Source[Position + offset + 1];
}
// An apostrophe followed by another apostrophe is an escaped quote. The second one is skipped and
// the scan goes on.
if (next != 39)
{
break;
}
offset++;
}
}
if (current != '\'')
{
this.AddError(Position, 1, global::C1.ExpressionEditor.Engine.ErrorType.CanNotFindFinalQuote);
return;
}
string text = Source.Substring(Position + 1, offset - 1);
Position += offset + 1;
// Doubled apostrophes are collapsed. For example, 'it''s' produces the constant it's.
Token = new ParsedToken(text.Replace("''", "'"), OperatorKind.Operand, OperatorGroup.Constant);
}
private bool IsColumnName(string name)
{
List<string> columns = this.GetColumnNames();
// Without a data source no name counts as a column, even if GetColumnNames returns entries.
if (DataSource != null && columns.Contains(name))
{
return true;
}
return false;
}
}
