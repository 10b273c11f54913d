/*
 * Builds and serves the catalog of things an expression can contain: data-source fields, their
 * display-name aliases, constants, operators and built-in functions. The constructor fills a
 * private list with catalog entries and, in the same pass, registers the matching variable, token
 * or function with the shared ExpressionEngine, so each entry the editor lists has an engine
 * counterpart. GetExpressionItems assembles a new list on every call: current fields first, then
 * aliases of existing fields, then the built-in and added entries. AddFunction extends both sides
 * at runtime, appending catalog entries and registering one engine function under the upper-cased
 * name of the first entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.ExpressionEditor.Engine;

/// <summary>
/// Keeps two parallel registries in step: _lstKnownItems holds what the editor can show, and
/// _ceContext holds what the engine can parse and evaluate. Any entry added to one should get its
/// counterpart in the other, as Initialize and AddFunction both do.
/// </summary>
internal class ExpressionLexer : IExpressionLexer
{
    /// <summary>
    /// Holds the built-in constants, operators and functions plus any entries added through
    /// AddFunction. Data-source fields are never stored here; GetExpressionItems reads them fresh
    /// from the engine on each call. Names are not unique in this list: overloads such as Log, Mid
    /// or InStr appear once per argument count, and "Concat" appears both as an operator and as a
    /// text function, told apart only by ItemType.
    /// </summary>
    private readonly List<ExpressionItem> _lstKnownItems;
    /// <summary>
    /// The engine shared with the rest of the editor. The constructor writes variables, tokens and
    /// functions into it, and GetExpressionItems reads the column and display names back out of it.
    /// </summary>
    private readonly ExpressionEngine _ceContext;

    /// <summary>
    /// Creates the list before calling Initialize, because Initialize adds to _lstKnownItems right
    /// away and would otherwise hit a null field. Building the lexer also changes the engine that
    /// is passed in, since every built-in registration lands in that engine.
    /// </summary>
    public ExpressionLexer(ExpressionEngine ceContext)
    {
        _ceContext = ceContext;
        _lstKnownItems = new List<ExpressionItem>();
        // Runs the full built-in registration once, so the catalog and the engine are both ready
        // before the caller gets the lexer.
        Initialize();
    }

    /// <summary>
    /// Returns a new list built on every call, so the result tracks the engine's current column and
    /// display names and callers can change it without touching _lstKnownItems. Order is fields,
    /// then aliases, then known items. Example: columns ["Price","Qty"] and display names {"Price":
    /// ["Unit Price"], "Cost": ["Expense"]} give Price, Qty, then "Unit Price" carrying "Price" as
    /// its third value, and after that every built-in entry. "Expense" is dropped because "Cost" is
    /// not a column. Duplicates are not removed.
    /// </summary>
    public List<ExpressionItem> GetExpressionItems()
    {
        // Read at call time, not cached, so a changed data source shows up on the next call.
        var lstFields = _ceContext.GetColumnNames();
        // Each entry maps a column name (the key) to a collection of display names, which the
        // alias loop below expands to one item per display name.
        var dictAliases = _ceContext.GetDisplayNames();

        // The output is a new list, so no caller can grow or clear the stored catalog through it.
        var lstTotalItems = new List<ExpressionItem>();

        // add all fields in data source
        lstTotalItems.AddRange(lstFields.Select(field => new ExpressionItem(field, field, field, ItemType.Field)));

        // add all fields in alias, and the field in alias must exist in data source
        foreach (var alias in dictAliases)
        {
            // Skips alias groups whose key is not a current column, so no alias can point at a
            // field that is not there.
            if (lstFields.Contains(alias.Key))
            {
                // The first two constructor arguments are the alias text, while the third is
                // alias.Key, the real column name, so a picked alias still leads back to its
                // data-source field. A key with three display names adds three items.
                lstTotalItems.AddRange(alias.Value.Select(a => new ExpressionItem(a, a, alias.Key, ItemType.Field)));
            }
        }

        // Known items come last, after fields and aliases, in the order Initialize and later
        // AddFunction calls added them.
        lstTotalItems.AddRange(_lstKnownItems);

        return lstTotalItems;
    }

    /// <summary>
    /// Registers a caller-supplied function. Every item in expressions goes into the catalog, but
    /// only the first one's Name and ItemType reach the engine. That lets callers pass several
    /// display forms for one engine function, the same way Initialize lists Log twice for one LOG
    /// entry. nArgsMin and nArgsMax bound the argument count the engine will take, and evaluator
    /// gets the arguments as a List&lt;object&gt;.
    /// </summary>
    public void AddFunction(List<ExpressionItem> expressions, Func<List<object>, object> evaluator, int nArgsMin, int nArgsMax)
    {
        //the first item is name
        if (expressions.Count == 0)
        {
            // An empty list has no first item to supply the engine name, so the call fails before
            // touching either registry.
            throw new Exception();
        }

        // All items are appended, including the first, so each display form shows up in
        // GetExpressionItems.
        foreach (var item in expressions)
        {
            _lstKnownItems.Add(item);
        }

        // Upper-casing the name matches how Initialize registers every built-in, such as "ABS" or
        // "LOG". For example, a first item named "Discount" is registered as "DISCOUNT".
        _ceContext.AddDelegateFunction(expressions.First().Name.ToUpper(), nArgsMin, nArgsMax, evaluator, expressions.First().ItemType);
    }

    /// <summary>
    /// Fills both registries with the built-in vocabulary. Each catalog Add is followed at once by
    /// its engine registration, so the two stay paired entry by entry. Engine keys are always upper
    /// case, while catalog names and display text keep their mixed case.
    /// </summary>
    private void Initialize()
    {
        // Clearing first means the catalog holds only what this method adds, even if the list
        // already had entries.
        _lstKnownItems.Clear();

        #region ExpressionItem

        // Constants are registered as engine variables under upper-case names with fixed values:
        // TRUE and FALSE map to the booleans, and NOTHING maps to null.
        _lstKnownItems.Add(new ExpressionItem("True", "True", ItemType.Constant));
        _ceContext.AddVariable("TRUE", true);
        _lstKnownItems.Add(new ExpressionItem("False", "False", ItemType.Constant));
        _ceContext.AddVariable("FALSE", false);
        _lstKnownItems.Add(new ExpressionItem("Nothing", "Nothing", ItemType.Constant));
        // NOTHING is stored with a null value, so expressions that use it get null from the
        // engine.
        _ceContext.AddVariable("NOTHING", null);

        // Each operator has a catalog entry whose second argument is the text inserted into the
        // expression (here "+"), and an engine token that ties that symbol to an OperatorKind and
        // an OperatorGroup.
        _lstKnownItems.Add(new ExpressionItem("Plus", "+", ItemType.Operator));
        // Single-character operators use the char overload of AddToken; multi-character and
        // keyword operators further down use the string overload.
        _ceContext.AddToken('+', OperatorKind.Add, OperatorGroup.Additive);
        _lstKnownItems.Add(new ExpressionItem("Concat", "&", ItemType.Operator));
        // '&' is a concatenation operator but is placed in the Additive group with '+' and '-',
        // not in a group of its own.
        _ceContext.AddToken('&', OperatorKind.Concat, OperatorGroup.Additive);
        _lstKnownItems.Add(new ExpressionItem("Minus", "-", ItemType.Operator));
        _ceContext.AddToken('-', OperatorKind.Subtract, OperatorGroup.Additive);
        _lstKnownItems.Add(new ExpressionItem("Multiply", "*", ItemType.Operator));
        _ceContext.AddToken('*', OperatorKind.Multiply, OperatorGroup.Multiplicative);
        _lstKnownItems.Add(new ExpressionItem("Divide", "/", ItemType.Operator));
        _ceContext.AddToken('/', OperatorKind.Divide, OperatorGroup.Multiplicative);
        // The catalog shows "Mod" for insertion, while the engine token is the upper-case keyword
        // "MOD", in the Multiplicative group with '*' and '/'.
        _lstKnownItems.Add(new ExpressionItem("Modulus", "Mod", ItemType.Operator));
        _ceContext.AddToken("MOD", OperatorKind.Modulus, OperatorGroup.Multiplicative);
        // The comparison operators share the Comparison group: '=', '>' and '<' as single chars,
        // and "<>", ">=" and "<=" as two-character strings.
        _lstKnownItems.Add(new ExpressionItem("Equal", "=", ItemType.Operator));
        _ceContext.AddToken('=', OperatorKind.Equal, OperatorGroup.Comparison);
        _lstKnownItems.Add(new ExpressionItem("GreaterThan", ">", ItemType.Operator));
        _ceContext.AddToken('>', OperatorKind.GreaterThan, OperatorGroup.Comparison);
        _lstKnownItems.Add(new ExpressionItem("LessThan", "<", ItemType.Operator));
        _ceContext.AddToken('<', OperatorKind.LessThan, OperatorGroup.Comparison);
        _lstKnownItems.Add(new ExpressionItem("NotEqual", "<>", ItemType.Operator));
        // Two-character symbols have to go through the string overload, because each one is a
        // single token, not two separate chars.
        _ceContext.AddToken("<>", OperatorKind.NotEqual, OperatorGroup.Comparison);
        _lstKnownItems.Add(new ExpressionItem("GreaterOrEqual", ">=", ItemType.Operator));
        _ceContext.AddToken(">=", OperatorKind.GreaterOrEqual, OperatorGroup.Comparison);
        _lstKnownItems.Add(new ExpressionItem("LessOrEqual", "<=", ItemType.Operator));
        _ceContext.AddToken("<=", OperatorKind.LessOrEqual, OperatorGroup.Comparison);
        // And, Or and Not are word operators: the catalog shows mixed case ("And"), and the engine
        // token is the upper-case keyword.
        _lstKnownItems.Add(new ExpressionItem("And", "And", ItemType.Operator));
        _ceContext.AddToken("AND", OperatorKind.And, OperatorGroup.Logical);
        _lstKnownItems.Add(new ExpressionItem("Or", "Or", ItemType.Operator));
        _ceContext.AddToken("OR", OperatorKind.Or, OperatorGroup.Logical);
        // Not is registered with the same Logical group as And and Or.
        _lstKnownItems.Add(new ExpressionItem("Not", "Not", ItemType.Operator));
        _ceContext.AddToken("NOT", OperatorKind.Not, OperatorGroup.Logical);
        // The parentheses are engine tokens only, with no catalog item, so they are parsed for
        // grouping but never listed among the items.
        _ceContext.AddToken('(', OperatorKind.OpenParen, OperatorGroup.Group);
        _ceContext.AddToken(')', OperatorKind.CloseParen, OperatorGroup.Group);

        #region MathFuncs

        // The seven numeric types accepted by Abs, Sign, Average, Max, Min and Sum. The same array
        // instance is passed to each of those Argument constructors.
        var numTypes = new[] {
            typeof(decimal), typeof(double), typeof(float),
            typeof(int), typeof(short), typeof(sbyte), typeof(long)};

        // Math functions follow one pattern: a catalog entry whose display text is the name plus
        // parentheses with one comma per extra argument, such as "Abs()" for one argument or
        // "Iif(,,)" for three. Its Arguments list gives one Argument per parameter with a name
        // string and the accepted type or types.
        _lstKnownItems.Add(new ExpressionItem("Abs", "Abs()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.number", numTypes) {IsShowDescription=false}
            }
        });
        // AddFixedFunction registers a function that takes exactly the given number of arguments,
        // here 1.
        _ceContext.AddFixedFunction("ABS", 1, MathFunction.Abs, ItemType.MathFuncs);

        // Round declares a double value and an int digit count, and the engine registration
        // requires exactly two arguments.
        _lstKnownItems.Add(new ExpressionItem("Round", "Round(,)", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Round.value", typeof(double)),
                new Argument("Round.digits", typeof(int)),
            }
        });
        // Registered as a fixed two-argument function, so the one- and two-argument forms seen
        // later for Log are not available for Round.
        _ceContext.AddFixedFunction("ROUND", 2, MathFunction.Round, ItemType.MathFuncs);

        _lstKnownItems.Add(new ExpressionItem("Acos", "Acos()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Acos.number", typeof(double)),
            }
        });
        _ceContext.AddFixedFunction("ACOS", 1, MathFunction.Acos, ItemType.MathFuncs);

        _lstKnownItems.Add(new ExpressionItem("Asin", "Asin()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Asin.number", typeof(double)),
            }
        });
        _ceContext.AddFixedFunction("ASIN", 1, MathFunction.Asin, ItemType.MathFuncs);

        _lstKnownItems.Add(new ExpressionItem("Atan", "Atan()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Atan.number", typeof(double)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("ATAN", 1, MathFunction.Atan, ItemType.MathFuncs);

        // Atan2 declares its arguments in the order x then y, and the engine entry fixes the count
        // at two.
        _lstKnownItems.Add(new ExpressionItem("Atan2", "Atan2(,)", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Atan2.x", typeof(double)),
                new Argument("Atan2.y", typeof(double)),
            }
        });
        _ceContext.AddFixedFunction("ATAN2", 2, MathFunction.Atan2, ItemType.MathFuncs);

        // Ceiling and Floor list both double and decimal as accepted types in one Argument, unlike
        // Cos or Sqrt, which list only double.
        _lstKnownItems.Add(new ExpressionItem("Ceiling", "Ceiling()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Ceiling.number", new[] { typeof(double), typeof(decimal) }) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("CEILING", 1, MathFunction.Ceiling, ItemType.MathFuncs);

        _lstKnownItems.Add(new ExpressionItem("Cos", "Cos()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.number", typeof(double)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("COS", 1, MathFunction.Cos, ItemType.MathFuncs);

        _lstKnownItems.Add(new ExpressionItem("Cosh", "Cosh()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.angle", typeof(double)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("COSH", 1, MathFunction.Cosh, ItemType.MathFuncs);

        _lstKnownItems.Add(new ExpressionItem("Exp", "Exp()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Exp.power", typeof(double)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("EXP", 1, MathFunction.Exp, ItemType.MathFuncs);

        _lstKnownItems.Add(new ExpressionItem("Floor", "Floor()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Floor.number", new[] { typeof(double), typeof(decimal) }) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("FLOOR", 1, MathFunction.Floor, ItemType.MathFuncs);

        // Log10 uses the same argument name string as Log, so both describe their single parameter
        // the same way.
        _lstKnownItems.Add(new ExpressionItem("Log10", "Log10()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Log.number", typeof(double)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("LOG10", 1, MathFunction.Log10, ItemType.MathFuncs);

        // Log has two catalog entries, "Log()" and "Log(,)", for the one- and two-argument forms.
        // Both map to the single engine entry below.
        _lstKnownItems.Add(new ExpressionItem("Log", "Log()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Log.number", typeof(double)) {IsShowDescription=false}
            }
        });
        _lstKnownItems.Add(new ExpressionItem("Log", "Log(,)", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Log.number", typeof(double)),
                new Argument("Log.base", typeof(double)),
            }
        });
        // AddDefinedFunction takes a minimum and a maximum argument count, here 1 and 2, so one
        // LOG function serves both catalog forms.
        _ceContext.AddDefinedFunction("LOG", 1, 2, MathFunction.Log, ItemType.MathFuncs);

        _lstKnownItems.Add(new ExpressionItem("Pow", "Pow(,)", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Pow.number", typeof(double)),
                new Argument("Pow.power", typeof(double)),
            }
        });
        _ceContext.AddFixedFunction("POW", 2, MathFunction.Pow, ItemType.MathFuncs);

        // Rand has no Arguments list because it takes no parameters.
        _lstKnownItems.Add(new ExpressionItem("Rand", "Rand()", ItemType.MathFuncs));
        // A count of 0 means the engine takes Rand only with empty parentheses.
        _ceContext.AddFixedFunction("RAND", 0, MathFunction.Rand, ItemType.MathFuncs);

        // RandBetween declares int bounds named min and max, and the engine registration below
        // requires exactly two arguments.
        _lstKnownItems.Add(new ExpressionItem("RandBetween", "RandBetween()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("RandBetween.min", typeof(int)),
                new Argument("RandBetween.max", typeof(int)),
            }
        });
        _ceContext.AddFixedFunction("RANDBETWEEN", 2, MathFunction.RandBetween, ItemType.MathFuncs);

        _lstKnownItems.Add(new ExpressionItem("Sign", "Sign()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Sign.number", numTypes) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("SIGN", 1, MathFunction.Sign, ItemType.MathFuncs);

        _lstKnownItems.Add(new ExpressionItem("Sin", "Sin()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.angle", typeof(double)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("SIN", 1, MathFunction.Sin, ItemType.MathFuncs);

        _lstKnownItems.Add(new ExpressionItem("Sinh", "Sinh()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.angle", typeof(double)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("SINH", 1, MathFunction.Sinh, ItemType.MathFuncs);

        _lstKnownItems.Add(new ExpressionItem("Sqrt", "Sqrt()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.number", typeof(double)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("SQRT", 1, MathFunction.Sqrt, ItemType.MathFuncs);

        _lstKnownItems.Add(new ExpressionItem("Tan", "Tan()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.angle", typeof(double)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("TAN", 1, MathFunction.Tan, ItemType.MathFuncs);

        _lstKnownItems.Add(new ExpressionItem("Tanh", "Tanh()", ItemType.MathFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.angle", typeof(double)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("TANH", 1, MathFunction.Tanh, ItemType.MathFuncs);

        #endregion MathFuncs

        #region LogicalFuncs

        // Logical functions declare object arguments where any value is allowed, as with IsNull's
        // single parameter.
        _lstKnownItems.Add(new ExpressionItem("IsNull", "IsNull()", ItemType.LogicalFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.value", typeof(object)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("ISNULL", 1, LogicalFunction.IsNull, ItemType.LogicalFuncs);

        // Iif declares a bool condition followed by two object results, one for the true case and
        // one for the false case.
        _lstKnownItems.Add(new ExpressionItem("Iif", "Iif(,,)", ItemType.LogicalFuncs)
        {
            Arguments = new List<Argument>(3)
            {
                new Argument("Iif.condition", typeof(bool)),
                new Argument("Iif.resultTrue", typeof(object)),
                new Argument("Iif.resultFalse", typeof(object)),
            }
        });
        // Fixed at three arguments, so every Iif call must give the condition and both results.
        _ceContext.AddFixedFunction("IIF", 3, LogicalFunction.Iif, ItemType.LogicalFuncs);

        #endregion

        #region TextFuncs

        // Text functions mostly take the source string first, then the operation-specific
        // arguments; Replace takes the source, the old value and the new value.
        _lstKnownItems.Add(new ExpressionItem("Replace", "Replace(,,)", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(3)
            {
                new Argument("Specified.string", typeof(string)),
                new Argument("Replace.oldValue", typeof(string)),
                new Argument("Replace.newValue", typeof(string)),
            }
        });
        _ceContext.AddFixedFunction("REPLACE", 3, TextFunction.Replace, ItemType.TextFuncs);

        // RSet lists a two-argument form here and a three-argument form with a fill character
        // next, each with its own length argument name.
        _lstKnownItems.Add(new ExpressionItem("RSet", "RSet(,)", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.string", typeof(string)),
                new Argument("RSet.length", typeof(int)),
            }
        });
        _lstKnownItems.Add(new ExpressionItem("RSet", "RSet(,,)", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(3)
            {
                new Argument("Specified.string", typeof(string)),
                new Argument("RSet.3.length", typeof(int)),
                new Argument("RSet.char", typeof(string)),
            }
        });
        // A single engine entry taking 2 to 3 arguments covers both RSet catalog forms.
        _ceContext.AddDefinedFunction("RSET", 2, 3, TextFunction.RSet, ItemType.TextFuncs);

        // Remove follows the same two-entry pattern: a start index alone, or a start index plus a
        // count.
        _lstKnownItems.Add(new ExpressionItem("Remove", "Remove(,)", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.string", typeof(string)),
                new Argument("Remove.start", typeof(int)),
            }
        });
        _lstKnownItems.Add(new ExpressionItem("Remove", "Remove(,,)", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(3)
            {
                new Argument("Specified.string", typeof(string)),
                new Argument("Remove.start", typeof(int)),
                new Argument("Remove.count", typeof(int)),
            }
        });
        // Accepts 2 or 3 arguments, matching the two Remove catalog forms.
        _ceContext.AddDefinedFunction("REMOVE", 2, 3, TextFunction.Remove, ItemType.TextFuncs);

        _lstKnownItems.Add(new ExpressionItem("LSet", "LSet(,)", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.string", typeof(string)),
                new Argument("LSet.length", typeof(int)),
            }
        });
        _lstKnownItems.Add(new ExpressionItem("LSet", "LSet(,,)", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(3)
            {
                new Argument("Specified.string", typeof(string)),
                new Argument("LSet.3.length", typeof(int)),
                new Argument("LSet.char", typeof(string)),
            }
        });
        // LSet mirrors RSet: one engine entry accepting 2 or 3 arguments for the two catalog
        // forms.
        _ceContext.AddDefinedFunction("LSET", 2, 3, TextFunction.LSet, ItemType.TextFuncs);

        // UCase uses its own argument name string, while LCase and most other single-string
        // functions use "Specified.string".
        _lstKnownItems.Add(new ExpressionItem("UCase", "UCase()", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("UCase.string", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("UCASE", 1, TextFunction.UCase, ItemType.TextFuncs);

        _lstKnownItems.Add(new ExpressionItem("LCase", "LCase()", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.string", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("LCASE", 1, TextFunction.LCase, ItemType.TextFuncs);

        // Insert takes the source string, an int index and the string to insert, and is fixed at
        // three arguments.
        _lstKnownItems.Add(new ExpressionItem("Insert", "Insert(,,)", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(3)
            {
                new Argument("Specified.string", typeof(string)),
                new Argument("Insert.index", typeof(int)),
                new Argument("Insert.value", typeof(string)),
            }
        });
        _ceContext.AddFixedFunction("INSERT", 3, TextFunction.Insert, ItemType.TextFuncs);

        _lstKnownItems.Add(new ExpressionItem("Len", "Len()", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.string", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("LEN", 1, TextFunction.Len, ItemType.TextFuncs);

        _lstKnownItems.Add(new ExpressionItem("Trim", "Trim()", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.string", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("TRIM", 1, TextFunction.Trim, ItemType.TextFuncs);

        _lstKnownItems.Add(new ExpressionItem("StartsWith", "StartsWith(,)", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.string", typeof(string)),
                new Argument("StartsWith.value", typeof(string)),
            }
        });
        _ceContext.AddFixedFunction("STARTSWITH", 2, TextFunction.StartsWith, ItemType.TextFuncs);

        _lstKnownItems.Add(new ExpressionItem("StrReverse", "StrReverse()", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.string", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("STRREVERSE", 1, TextFunction.StrReverse, ItemType.TextFuncs);

        _lstKnownItems.Add(new ExpressionItem("EndsWith", "EndsWith(,)", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.string", typeof(string)),
                new Argument("EndsWith.value", typeof(string)),
            }
        });
        _ceContext.AddFixedFunction("ENDSWITH", 2, TextFunction.EndsWith, ItemType.TextFuncs);

        _lstKnownItems.Add(new ExpressionItem("Contains", "Contains(,)", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.string", typeof(string)),
                new Argument("Seek.value", typeof(string)),
            }
        });
        _ceContext.AddFixedFunction("CONTAINS", 2, TextFunction.Contains, ItemType.TextFuncs);

        // InStr has a two-argument form and a three-argument form, the second adding an int start
        // position after the search value.
        _lstKnownItems.Add(new ExpressionItem("InStr", "InStr(,)", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.string", typeof(string)),
                new Argument("Seek.value", typeof(string)),
            }
        });
        _lstKnownItems.Add(new ExpressionItem("InStr", "InStr(,,)", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(3)
            {
                new Argument("Specified.string", typeof(string)),
                new Argument("Seek.value", typeof(string)),
                new Argument("InStr.start", typeof(int)),
            }
        });
        // One engine entry taking 2 to 3 arguments, matching both InStr forms.
        _ceContext.AddDefinedFunction("INSTR", 2, 3, TextFunction.InStr, ItemType.TextFuncs);

        // Mid has a form with a start only and a form with a start and a length, both with the
        // source string first.
        _lstKnownItems.Add(new ExpressionItem("Mid", "Mid(,)", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.string", typeof(string)),
                new Argument("Mid.start", typeof(int)),
            }
        });
        _lstKnownItems.Add(new ExpressionItem("Mid", "Mid(,,)", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(3)
            {
                new Argument("Specified.string", typeof(string)),
                new Argument("Mid.start", typeof(int)),
                new Argument("Mid.length", typeof(int)),
            }
        });
        // Registered with 2 to 3 arguments, matching the two Mid catalog forms.
        _ceContext.AddDefinedFunction("MID", 2, 3, TextFunction.Mid, ItemType.TextFuncs);

        // Chr and Asc each declare one string argument and are fixed at one argument.
        _lstKnownItems.Add(new ExpressionItem("Chr", "Chr()", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.string", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("CHR", 1, TextFunction.Chr, ItemType.TextFuncs);

        _lstKnownItems.Add(new ExpressionItem("Asc", "Asc()", ItemType.TextFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.string", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("ASC", 1, TextFunction.Asc, ItemType.TextFuncs);

        // IsMultiArguments marks this entry as taking a variable number of arguments. The two
        // declared Arguments describe the leading parameters, while the engine entry below accepts
        // any count from 1 up.
        _lstKnownItems.Add(new ExpressionItem("Concat", "Concat(,)", ItemType.TextFuncs)
        {
            IsMultiArguments = true,
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.string", typeof(string)),
                new Argument("Concat.value", typeof(string)),
            }
        });
        // int.MaxValue as the maximum lets CONCAT take one or more arguments with no practical
        // upper bound. The same pattern is used for the aggregates.
        _ceContext.AddDefinedFunction("CONCAT", 1, int.MaxValue, TextFunction.Concat, ItemType.TextFuncs);

        #endregion

        #region DateTimeFuncs

        // Now and Today have no Arguments list and are fixed at zero arguments.
        _lstKnownItems.Add(new ExpressionItem("Now", "Now()", ItemType.DateTimeFuncs));
        _ceContext.AddFixedFunction("NOW", 0, DateTimeFunction.Now, ItemType.DateTimeFuncs);
        _lstKnownItems.Add(new ExpressionItem("Today", "Today()", ItemType.DateTimeFuncs));
        _ceContext.AddFixedFunction("TODAY", 0, DateTimeFunction.Today, ItemType.DateTimeFuncs);

        // The Add* date functions take a DateTime first and an amount declared as double second,
        // and each is fixed at exactly two arguments.
        _lstKnownItems.Add(new ExpressionItem("AddDays", "AddDays(,)", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.date", typeof(DateTime)),
                new Argument("AddDays.days", typeof(double)),
            }
        });
        _ceContext.AddFixedFunction("ADDDAYS", 2, DateTimeFunction.AddDays, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("AddHours", "AddHours(,)", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.date", typeof(DateTime)),
                new Argument("AddHours.hours", typeof(double)),
            }
        });
        _ceContext.AddFixedFunction("ADDHOURS", 2, DateTimeFunction.AddHours, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("AddMilliSeconds", "AddMilliSeconds(,)", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.date", typeof(DateTime)),
                new Argument("AddMilliSeconds.milliseconds", typeof(double)),
            }
        });
        _ceContext.AddFixedFunction("ADDMILLISECONDS", 2, DateTimeFunction.AddMilliSeconds, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("AddMinutes", "AddMinutes(,)", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.date", typeof(DateTime)),
                new Argument("AddMinutes.minutes", typeof(double)),
            },
        });
        _ceContext.AddFixedFunction("ADDMINUTES", 2, DateTimeFunction.AddMinutes, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("AddMonths", "AddMonths(,)", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.date", typeof(DateTime)),
                new Argument("AddMonths.months", typeof(double)),
            },
        });
        _ceContext.AddFixedFunction("ADDMONTHS", 2, DateTimeFunction.AddMonths, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("AddSeconds", "AddSeconds(,)", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.date", typeof(DateTime)),
                new Argument("AddSeconds.seconds", typeof(double)),
            }
        });
        _ceContext.AddFixedFunction("ADDSECONDS", 2, DateTimeFunction.AddSeconds, ItemType.DateTimeFuncs);

        // AddTicks declares its amount as double like the other Add* functions, even though the
        // unit is ticks.
        _lstKnownItems.Add(new ExpressionItem("AddTicks", "AddTicks(,)", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.date", typeof(DateTime)),
                new Argument("AddTicks.ticks", typeof(double)),
            }
        });
        _ceContext.AddFixedFunction("ADDTICKS", 2, DateTimeFunction.AddTicks, ItemType.DateTimeFuncs);

        // AddTimeSpan also declares its second argument as double in the catalog. Whatever
        // conversion DateTimeFunction.AddTimeSpan applies to that value happens there, not here.
        _lstKnownItems.Add(new ExpressionItem("AddTimeSpan", "AddTimeSpan(,)", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.date", typeof(DateTime)),
                new Argument("AddTimeSpan.timespan", typeof(double)),
            }
        });
        _ceContext.AddFixedFunction("ADDTIMESPAN", 2, DateTimeFunction.AddTimeSpan, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("AddYears", "AddYears(,)", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.date", typeof(DateTime)),
                new Argument("AddYears.years", typeof(double)),
            }
        });
        _ceContext.AddFixedFunction("ADDYEARS", 2, DateTimeFunction.AddYears, ItemType.DateTimeFuncs);

        // The DateDiff* functions each take two DateTime values. DateDiffDay uses its own argument
        // name strings, and the other DateDiff variants share "Specified.date1" and
        // "Specified.date2".
        _lstKnownItems.Add(new ExpressionItem("DateDiffDay", "DateDiffDay(,)", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("DateDiffDay.date1", typeof(DateTime)) {IsShowDescription=false},
                new Argument("DateDiffDay.date2", typeof(DateTime)) {IsShowDescription=false},
            }
        });
        // Fixed at two arguments, as are all the other DateDiff* registrations below.
        _ceContext.AddFixedFunction("DATEDIFFDAY", 2, DateTimeFunction.DateDiffDay, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("DateDiffHour", "DateDiffHour(,)", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.date1", typeof(DateTime)) {IsShowDescription=false},
                new Argument("Specified.date2", typeof(DateTime)) {IsShowDescription=false},
            }
        });
        _ceContext.AddFixedFunction("DATEDIFFHOUR", 2, DateTimeFunction.DateDiffHour, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("DateDiffMilliSecond", "DateDiffMilliSecond(,)", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.date1", typeof(DateTime)) {IsShowDescription=false},
                new Argument("Specified.date2", typeof(DateTime)) {IsShowDescription=false},
            }
        });
        _ceContext.AddFixedFunction("DATEDIFFMILLISECOND", 2, DateTimeFunction.DateDiffMilliSecond, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("DateDiffMinute", "DateDiffMinute(,)", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.date1", typeof(DateTime)) {IsShowDescription=false},
                new Argument("Specified.date2", typeof(DateTime)) {IsShowDescription=false},
            }
        });
        _ceContext.AddFixedFunction("DATEDIFFMINUTE", 2, DateTimeFunction.DateDiffMinute, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("DateDiffSecond", "DateDiffSecond(,)", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.date1", typeof(DateTime)) {IsShowDescription=false},
                new Argument("Specified.date2", typeof(DateTime)) {IsShowDescription=false},
            }
        });
        _ceContext.AddFixedFunction("DATEDIFFSECOND", 2, DateTimeFunction.DateDiffSecond, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("DateDiffTick", "DateDiffTick(,)", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("Specified.date1", typeof(DateTime)) {IsShowDescription=false},
                new Argument("Specified.date2", typeof(DateTime)) {IsShowDescription=false},
            }
        });
        _ceContext.AddFixedFunction("DATEDIFFTICK", 2, DateTimeFunction.DateDiffTick, ItemType.DateTimeFuncs);

        // The Get* functions each take a single DateTime and are fixed at one argument.
        _lstKnownItems.Add(new ExpressionItem("GetDate", "GetDate()", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.date", typeof(DateTime)) {IsShowDescription=false},
            }
        });
        _ceContext.AddFixedFunction("GETDATE", 1, DateTimeFunction.GetDate, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("GetDay", "GetDay()", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.date", typeof(DateTime)) {IsShowDescription=false},
            }
        });
        _ceContext.AddFixedFunction("GETDAY", 1, DateTimeFunction.GetDay, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("GetDayOfWeek", "GetDayOfWeek()", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.date", typeof(DateTime)) {IsShowDescription=false},
            }
        });
        _ceContext.AddFixedFunction("GETDAYOFWEEK", 1, DateTimeFunction.GetDayOfWeek, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("GetDayOfYear", "GetDayOfYear()", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.date", typeof(DateTime)) {IsShowDescription=false},
            }
        });
        _ceContext.AddFixedFunction("GETDAYOFYEAR", 1, DateTimeFunction.GetDayOfYear, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("GetHour", "GetHour()", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.date", typeof(DateTime)) {IsShowDescription=false},
            }
        });
        _ceContext.AddFixedFunction("GETHOUR", 1, DateTimeFunction.GetHour, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("GetMilliSecond", "GetMilliSecond()", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.date", typeof(DateTime)) {IsShowDescription=false},
            }
        });
        _ceContext.AddFixedFunction("GETMILLISECOND", 1, DateTimeFunction.GetMilliSecond, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("GetMinute", "GetMinute()", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.date", typeof(DateTime)) {IsShowDescription=false},
            }
        });
        _ceContext.AddFixedFunction("GETMINUTE", 1, DateTimeFunction.GetMinute, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("GetMonth", "GetMonth()", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.date", typeof(DateTime)) {IsShowDescription=false},
            }
        });
        _ceContext.AddFixedFunction("GETMONTH", 1, DateTimeFunction.GetMonth, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("GetSecond", "GetSecond()", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.date", typeof(DateTime)) {IsShowDescription=false},
            }
        });
        _ceContext.AddFixedFunction("GETSECOND", 1, DateTimeFunction.GetSecond, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("GetTimeOfDay", "GetTimeOfDay()", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.date", typeof(DateTime)) {IsShowDescription=false},
            }
        });
        _ceContext.AddFixedFunction("GETTIMEOFDAY", 1, DateTimeFunction.GetTimeOfDay, ItemType.DateTimeFuncs);

        _lstKnownItems.Add(new ExpressionItem("GetYear", "GetYear()", ItemType.DateTimeFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.date", typeof(DateTime)) {IsShowDescription=false},
            }
        });
        _ceContext.AddFixedFunction("GETYEAR", 1, DateTimeFunction.GetYear, ItemType.DateTimeFuncs);

        // UtcNow, like Now and Today, takes no arguments and has no Arguments list.
        _lstKnownItems.Add(new ExpressionItem("UtcNow", "UtcNow()", ItemType.DateTimeFuncs));
        _ceContext.AddFixedFunction("UTCNOW", 0, DateTimeFunction.UtcNow, ItemType.DateTimeFuncs);

        #endregion

        #region AggregateFuncs

        // Aggregate entries are all multi-argument: one declared Argument describes the repeated
        // parameter, and the engine entry accepts 1 to int.MaxValue values.
        _lstKnownItems.Add(new ExpressionItem("Average", "Average()", ItemType.AggregateFuncs)
        {
            IsMultiArguments = true,
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.value", numTypes) {IsShowDescription=false}
            }
        });
        // Registered with at least one argument, so an empty Average() call is outside the
        // engine's accepted range.
        _ceContext.AddDefinedFunction("AVERAGE", 1, int.MaxValue, AggregateFunction.Average, ItemType.AggregateFuncs);

        // Count, First and Last take object arguments, while Average, Max, Min and Sum are limited
        // to the numTypes list.
        _lstKnownItems.Add(new ExpressionItem("Count", "Count()", ItemType.AggregateFuncs)
        {
            IsMultiArguments = true,
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.value", typeof(object)) {IsShowDescription=false}
            }
        });
        _ceContext.AddDefinedFunction("COUNT", 1, int.MaxValue, AggregateFunction.Count, ItemType.AggregateFuncs);

        // First and Last follow the same shape as Count: multi-argument and typed as object.
        _lstKnownItems.Add(new ExpressionItem("First", "First()", ItemType.AggregateFuncs)
        {
            IsMultiArguments = true,
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.value", typeof(object)) {IsShowDescription=false}
            }
        });
        _ceContext.AddDefinedFunction("FIRST", 1, int.MaxValue, AggregateFunction.First, ItemType.AggregateFuncs);

        _lstKnownItems.Add(new ExpressionItem("Last", "Last()", ItemType.AggregateFuncs)
        {
            IsMultiArguments = true,
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.value", typeof(object)) {IsShowDescription=false}
            }
        });
        _ceContext.AddDefinedFunction("LAST", 1, int.MaxValue, AggregateFunction.Last, ItemType.AggregateFuncs);

        // Max and Min use numTypes for their argument, like Sum and Average.
        _lstKnownItems.Add(new ExpressionItem("Max", "Max()", ItemType.AggregateFuncs)
        {
            IsMultiArguments = true,
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.value", numTypes) {IsShowDescription=false}
            }
        });
        _ceContext.AddDefinedFunction("MAX", 1, int.MaxValue, AggregateFunction.Max, ItemType.AggregateFuncs);

        _lstKnownItems.Add(new ExpressionItem("Min", "Min()", ItemType.AggregateFuncs)
        {
            IsMultiArguments = true,
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.value", numTypes) {IsShowDescription=false}
            }
        });
        _ceContext.AddDefinedFunction("MIN", 1, int.MaxValue, AggregateFunction.Min, ItemType.AggregateFuncs);

        // Sum is the last aggregate and uses the same 1 to int.MaxValue range as the others.
        _lstKnownItems.Add(new ExpressionItem("Sum", "Sum()", ItemType.AggregateFuncs)
        {
            IsMultiArguments = true,
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.value", numTypes) {IsShowDescription=false}
            }
        });
        _ceContext.AddDefinedFunction("SUM", 1, int.MaxValue, AggregateFunction.Sum, ItemType.AggregateFuncs);

        #endregion

        #region ConvertFuncs

        // Conversion functions each take one value and are fixed at one argument. CBool declares
        // bool as its argument type, while most of the others here declare string.
        _lstKnownItems.Add(new ExpressionItem("CBool", "CBool()", ItemType.ConvertFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Convert.string", typeof(bool)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("CBOOL", 1, ConvertFunction.CBool, ItemType.ConvertFuncs);

        // CByte, CChar, CDate, CDbl, CDec, CInt, CLng, CShort and CSng all declare a single string
        // argument.
        _lstKnownItems.Add(new ExpressionItem("CByte", "CByte()", ItemType.ConvertFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Convert.string", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("CBYTE", 1, ConvertFunction.CByte, ItemType.ConvertFuncs);

        _lstKnownItems.Add(new ExpressionItem("CChar", "CChar()", ItemType.ConvertFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Convert.string", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("CCHAR", 1, ConvertFunction.CChar, ItemType.ConvertFuncs);

        _lstKnownItems.Add(new ExpressionItem("CDate", "CDate()", ItemType.ConvertFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Convert.string", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("CDATE", 1, ConvertFunction.CDate, ItemType.ConvertFuncs);

        _lstKnownItems.Add(new ExpressionItem("CDbl", "CDbl()", ItemType.ConvertFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Convert.string", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("CDBL", 1, ConvertFunction.CDbl, ItemType.ConvertFuncs);

        _lstKnownItems.Add(new ExpressionItem("CDec", "CDec()", ItemType.ConvertFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Convert.string", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("CDEC", 1, ConvertFunction.CDec, ItemType.ConvertFuncs);

        _lstKnownItems.Add(new ExpressionItem("CInt", "CInt()", ItemType.ConvertFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Convert.string", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("CINT", 1, ConvertFunction.CInt, ItemType.ConvertFuncs);

        _lstKnownItems.Add(new ExpressionItem("CLng", "CLng()", ItemType.ConvertFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Convert.string", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("CLNG", 1, ConvertFunction.CLng, ItemType.ConvertFuncs);

        // CObj and CStr declare object, so they accept a value of any type.
        _lstKnownItems.Add(new ExpressionItem("CObj", "CObj()", ItemType.ConvertFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.value", typeof(object)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("COBJ", 1, ConvertFunction.CObj, ItemType.ConvertFuncs);

        // CSByte declares object for its argument, unlike the neighboring numeric conversions,
        // which declare string.
        _lstKnownItems.Add(new ExpressionItem("CSByte", "CSByte()", ItemType.ConvertFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Convert.string", typeof(object)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("CSBYTE", 1, ConvertFunction.CSByte, ItemType.ConvertFuncs);

        _lstKnownItems.Add(new ExpressionItem("CShort", "CShort()", ItemType.ConvertFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Convert.string", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("CSHORT", 1, ConvertFunction.CShort, ItemType.ConvertFuncs);

        _lstKnownItems.Add(new ExpressionItem("CSng", "CSng()", ItemType.ConvertFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Convert.string", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("CSNG", 1, ConvertFunction.CSng, ItemType.ConvertFuncs);

        _lstKnownItems.Add(new ExpressionItem("CStr", "CStr()", ItemType.ConvertFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("Specified.value", typeof(object)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("CSTR", 1, ConvertFunction.CStr, ItemType.ConvertFuncs);

        // CType is the only conversion with two arguments: the value as object and the target type
        // given as a string.
        _lstKnownItems.Add(new ExpressionItem("CType", "CType(,)", ItemType.ConvertFuncs)
        {
            Arguments = new List<Argument>(2)
            {
                new Argument("CType.value", typeof(object)),
                new Argument("CType.type", typeof(string)),
            }
        });
        // Fixed at two arguments, so both the value and the type must always be given.
        _ceContext.AddFixedFunction("CTYPE", 2, ConvertFunction.CType, ItemType.ConvertFuncs);

        // The unsigned conversions CUint, CULong and CUShort use their own argument name strings.
        // The catalog keeps the name "CUint" while the engine key is "CUINT", bound to
        // ConvertFunction.CUInt.
        _lstKnownItems.Add(new ExpressionItem("CUint", "CUint()", ItemType.ConvertFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("CUint.value", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("CUINT", 1, ConvertFunction.CUInt, ItemType.ConvertFuncs);

        _lstKnownItems.Add(new ExpressionItem("CULong", "CULong()", ItemType.ConvertFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("CULong.value", typeof(string)) {IsShowDescription=false}
            }
        });
        _ceContext.AddFixedFunction("CULONG", 1, ConvertFunction.CULong, ItemType.ConvertFuncs);

        _lstKnownItems.Add(new ExpressionItem("CUShort", "CUShort()", ItemType.ConvertFuncs)
        {
            Arguments = new List<Argument>(1)
            {
                new Argument("CUShort.value", typeof(string)) {IsShowDescription=false}
            }
        });
        // Last built-in registration. Anything added later through AddFunction is appended after
        // this entry in _lstKnownItems.
        _ceContext.AddFixedFunction("CUSHORT", 1, ConvertFunction.CUShort, ItemType.ConvertFuncs);

        #endregion

        #endregion
    }
}
