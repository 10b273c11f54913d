/// <summary>
/// Parses a text expression into a tree of nodes and evaluates it. Names in the expression are
/// resolved against registered functions, variables, and the fields of a data source or item
/// context. Setting Expression or DataSource reparses through GetParsedExpression, which asks the
/// resolver for a node or calls Parse directly. Parse drives a recursive-descent chain: four binary
/// precedence levels, then ParseUnary and ParsePrimary, all pulling tokens from ReadNextToken over
/// the shared source, position and token fields. Errors from every stage collect in one list that
/// Evaluate, TryEvaluate, IsValid and GetErrors read. Names are bound while the tree is built, so
/// tokens, functions and variables must be registered before an expression is parsed.
/// </summary>
internal class ExpressionEngine : C1.ExpressionEditor.Engine.IEngine
{
    /// <summary>
    /// Raw expression text as assigned; Parse works on a trimmed copy held in source.
    /// </summary>
    private string expression;
    /// <summary>
    /// Trimmed text currently being tokenized; set at the start of each Parse call.
    /// </summary>
    private string source;
    private int length;
    /// <summary>
    /// Index of the next unread character in source, moved forward by every token reader and
    /// restored by the lookahead helpers.
    /// </summary>
    private int position;
    private string extraIdentifierChars;
    /// <summary>
    /// Current lookahead token. Each parse level inspects it, and ParsePrimary leaves it on the
    /// token after the operand it consumed. It is still null if the very first read fails, because
    /// error paths return without assigning it.
    /// </summary>
    private ParsedToken token;
    /// <summary>
    /// Operator and keyword table. Single-character operators are keyed by char, two-character
    /// comparisons by string, and keywords by upper-case string. The dictionary uses the default
    /// comparer, so a char key and a one-character string key are different entries.
    /// </summary>
    private System.Collections.Generic.Dictionary<object, ParsedToken> tokens;
    /// <summary>
    /// Case-insensitive by name; ParsePrimary checks this table before delegateFunctions, so a name
    /// registered in both resolves here.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, FunctionDefinition> definedFunctions;
    private System.Collections.Generic.Dictionary<string, DelegateFunction> delegateFunctions;
    private System.Collections.Generic.List<string> columnNames;
    /// <summary>
    /// Maps a real field name to the other names that may refer to it: registered aliases plus
    /// attribute display names. It is rebuilt from scratch by LoadDisplayNames.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> displayNames;
    /// <summary>
    /// Maps a real name to its aliases; uses the default, case-sensitive comparer, unlike the
    /// function and variable tables.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> aliases;
    private System.Collections.Generic.IDictionary<string, object> variables;
    /// <summary>
    /// Set to true in the constructor, so Parse runs constant folding on every successful tree.
    /// </summary>
    private bool optimize;
    private Resolver resolver;
    private System.Globalization.CultureInfo culture;
    /// <summary>
    /// First character of the culture's number decimal separator; ReadNextToken uses it both to
    /// start and to continue numeric literals.
    /// </summary>
    private char decimalSeparator;
    /// <summary>
    /// First character of the culture's list separator; it splits function arguments.
    /// </summary>
    private char listSeparator;
    /// <summary>
    /// Errors from parsing and evaluation. Only Parse and ClearErrors empty it.
    /// </summary>
    private System.Collections.Generic.List<C1.ExpressionEditor.Engine.ErrorInfo> errors;
    private object dataSource;
    private object itemContext;
    public ExpressionEngine()
    {
        this.errors = new System.Collections.Generic.List<C1.ExpressionEditor.Engine.ErrorInfo>();
        // Assigning through the property also sets the separators, so the invariant culture gives
        // '.' for decimals and ',' for argument lists until CultureInfo is changed.
        this.CultureInfo = System.Globalization.CultureInfo.InvariantCulture;
        this.tokens = new System.Collections.Generic.Dictionary<object, ParsedToken>();
        this.definedFunctions = new System.Collections.Generic.Dictionary<string, FunctionDefinition>((System.Collections.Generic.IEqualityComparer<string>)System.StringComparer.InvariantCultureIgnoreCase);
        this.delegateFunctions = new System.Collections.Generic.Dictionary<string, DelegateFunction>((System.Collections.Generic.IEqualityComparer<string>)System.StringComparer.InvariantCultureIgnoreCase);
        // Variables use an ordinal ignore-case comparer, while both function tables use
        // invariant-culture ignore-case.
        this.variables = new System.Collections.Generic.Dictionary<string, object>((System.Collections.Generic.IEqualityComparer<string>)System.StringComparer.OrdinalIgnoreCase);
        this.resolver = new Resolver(this);
        this.optimize = true;
        this.columnNames = new System.Collections.Generic.List<string>();
        this.displayNames = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
        this.aliases = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
        this.expression = string.Empty;
    }
    public object DataSource
    {
        get
        {
            return this.dataSource;
        }
        set
        {
            // Comparison is by reference, so assigning the same object again does not reload
            // columns or reparse.
            if (this.dataSource != value)
            {
                this.dataSource = value;
                // Columns and display names must be loaded before reparsing, because ParsePrimary
                // binds identifiers against them while building the tree.
                this.LoadColumnNames();
                if (!string.IsNullOrEmpty(this.Expression))
                {
                    this.GetParsedExpression();
                }
            }
        }
    }
    public object ItemContext
    {
        get
        {
            return this.itemContext;
        }
        set
        {
            // ParsePrimary chooses member-chain references only when ItemContext is non-null.
            // Because of that, the resolver entry for the expression is dropped only when the
            // context switches between null and non-null. Swapping one non-null context for
            // another keeps the same tree.
            if (value != this.itemContext)
            {
                bool wasNull = this.itemContext == null;
                bool isNull = value == null;
                this.itemContext = value;
                if ((wasNull || isNull) && this.resolver != null && !string.IsNullOrEmpty(this.Expression))
                {
                    this.resolver.Remove(this.Expression);
                }
            }
        }
    }
    public string Expression
    {
        get
        {
            return this.expression;
        }
        set
        {
            // String comparison here is by value, so reassigning identical text does not reparse
            // or clear errors.
            if (this.expression != value)
            {
                this.expression = value;
                // Parsing happens on assignment, so IsValid and GetErrors reflect the new text
                // right away.
                this.GetParsedExpression();
            }
        }
    }
    public object Evaluate()
    {
        Node node = this.GetParsedExpression();
        // A null node means parsing failed and its errors are already in the list.
        if (node != null)
        {
            object value = node.Evaluate();
            // Because the list is only emptied by Parse and ClearErrors, this count includes
            // errors recorded during parsing as well as any added while evaluating.
            if (this.errors.Count == 0)
            {
                return value;
            }
            // After a failed evaluation the resolver entry for the expression text is removed
            // before the exception is raised.
            this.resolver.Remove(this.Expression);
        }
        if (this.errors.Count > 0)
        {
            // Only the first recorded error's message is reported; the full list stays available
            // through GetErrors.
            throw new System.Exception(System.Linq.Enumerable.FirstOrDefault<C1.ExpressionEditor.Engine.ErrorInfo>((System.Collections.Generic.IEnumerable<C1.ExpressionEditor.Engine.ErrorInfo>)this.errors).Message);
        }
        // Reached when no node was produced and no error was recorded.
        throw new System.Exception(C1.ExpressionEditor.Localization.RuntimeStrings.Errors.GetErrorByName("UnexpectedError"));
    }
    public bool TryEvaluate(out object result)
    {
        result = null;
        // Same steps as Evaluate, but every failure, including exceptions from parsing or node
        // evaluation, becomes a false return with result null; recorded errors remain in the list.
        try
        {
            Node node = this.GetParsedExpression();
            if (node != null)
            {
                result = node.Evaluate();
                if (this.errors.Count == 0)
                {
                    return true;
                }
                this.resolver.Remove(this.Expression);
            }
            result = null;
            return false;
        }
        catch
        {
            result = null;
            return false;
        }
    }
    public System.Collections.Generic.List<C1.ExpressionEditor.Engine.ErrorInfo> GetErrors()
    {
        // Returns a new list, so callers can modify it without affecting the engine's list; the
        // ErrorInfo objects themselves are shared.
        return System.Linq.Enumerable.ToList<C1.ExpressionEditor.Engine.ErrorInfo>((System.Collections.Generic.IEnumerable<C1.ExpressionEditor.Engine.ErrorInfo>)this.errors);
    }
    public bool IsValid
    {
        get
        {
            return this.errors.Count == 0;
        }
    }
    public System.Globalization.CultureInfo CultureInfo
    {
        get
        {
            return this.culture;
        }
        // Only the first character of each separator string is kept. Setting a culture does not
        // reparse the current expression; separators apply from the next parse. A null value
        // throws when its NumberFormat is read.
        set
        {
            this.culture = value;
            System.Globalization.NumberFormatInfo numberFormat = this.culture.NumberFormat;
            this.decimalSeparator = numberFormat.NumberDecimalSeparator[0];
            this.listSeparator = this.culture.TextInfo.ListSeparator[0];
        }
    }
    public void AddAlias(string name, string alias)
    {
        // IsAliasDefined throws if the alias equals a name that already has aliases, and returns
        // true if the alias is already attached to any name. For example, after
        // AddAlias("Price","Cost"), AddAlias("Amount","Cost") throws DuplicateAliasError, and
        // AddAlias("X","Price") throws IncorrectAliasError.
        if (this.IsAliasDefined(alias))
        {
            throw new System.Exception(C1.ExpressionEditor.Localization.RuntimeStrings.Errors.GetErrorByName("DuplicateAliasError"));
        }
        if (this.aliases.ContainsKey(name))
        {
            this.aliases[name].Add(alias);
        }
        else
        {
            this.aliases.Add(name, new System.Collections.Generic.List<string>()
            {
                alias
            });
        }
        // Display names include aliases, so they are rebuilt after each change for ParsePrimary to
        // recognise the new alias.
        this.LoadDisplayNames();
    }
    internal void ClearErrors()
    {
        this.errors.Clear();
    }
    internal System.Collections.Generic.List<string> GetColumnNames()
    {
        return this.columnNames;
    }
    internal System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> GetDisplayNames()
    {
        return this.displayNames;
    }
    internal System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> GetAliases()
    {
        return this.aliases;
    }
    public string ExtraIdentifierChars
    {
        get
        {
            return this.extraIdentifierChars;
        }
        set
        {
            this.extraIdentifierChars = value;
        }
    }
    /// <summary>
    /// Records an error spanning length characters from start; some callers pass -1 for both when
    /// no position is known.
    /// </summary>
    internal void AddError(int start, int length, C1.ExpressionEditor.Engine.ErrorType type)
    {
        this.errors.Add((C1.ExpressionEditor.Engine.ErrorInfo)new C1.ExpressionEditor.Engine.ScriptErrorInfo(start, length, type));
    }
    private bool IsAliasDefined(string alias)
    {
        // Only names that already carry aliases are checked; aliases are compared with ordinal,
        // case-sensitive equality.
        foreach (string key in this.aliases.Keys)
        {
            if (key == alias)
            {
                throw new System.Exception(C1.ExpressionEditor.Localization.RuntimeStrings.Errors.GetErrorByName("IncorrectAliasError"));
            }
            if (this.aliases[key].Contains(alias))
            {
                return true;
            }
        }
        return false;
    }
    internal void AddDelegateFunction(string name, int minParameters, int maxParameters, System.Func<System.Collections.Generic.List<object>, object> function, C1.ExpressionEditor.Engine.ItemType itemType)
    {
        // Dictionary.Add throws on a duplicate name, compared ignoring case.
        this.delegateFunctions.Add(name, new DelegateFunction(minParameters, maxParameters, function, itemType));
    }
    internal void AddDefinedFunction(string name, int minParameters, int maxParameters, MathFunctionDelegate function, C1.ExpressionEditor.Engine.ItemType itemType)
    {
        this.definedFunctions.Add(name, new FunctionDefinition(minParameters, maxParameters, function, itemType));
    }
    internal void AddFixedFunction(string name, int parameterCount, MathFunctionDelegate function, C1.ExpressionEditor.Engine.ItemType itemType)
    {
        // A fixed-arity function has equal minimum and maximum argument counts, so
        // CheckParameterCount rejects any other number of arguments.
        this.AddDefinedFunction(name, parameterCount, parameterCount, function, itemType);
    }
    internal void AddToken(object key, OperatorKind kind, OperatorGroup group)
    {
        // The key type matters: ReadNextToken looks up a char for single-character operators, a
        // two-character string after '<' or '>', and an upper-case string for keywords.
        ParsedToken parsedToken = new ParsedToken(key, kind, group);
        this.tokens.Add(key, parsedToken);
    }
    internal void AddVariable(string name, object value)
    {
        // Duplicate names, compared ignoring case, make Add throw.
        this.variables.Add(name, value);
    }
    private void LoadColumnNames()
    {
        // Column names come from the first matching shape of the data source. A BindingSource
        // yields columns only when its list is a DataView. A DataView is replaced by its table. A
        // DataTable yields its columns, an ITypedList its item properties, and anything else
        // yields public properties by reflection.
        this.columnNames.Clear();
        object data = this.DataSource;
        System.Type itemType;
        if (data is System.Windows.Forms.BindingSource)
        {
            System.Windows.Forms.BindingSource bindingSource = (System.Windows.Forms.BindingSource)data;
            if (bindingSource.List != null && (object)bindingSource.List is System.Data.DataView)
            {
                foreach (System.Data.DataColumn column in ((System.Data.DataView)(object)bindingSource.List).Table.Columns)
                {
                    this.columnNames.Add(column.ColumnName);
                }
            }
            // Every branch ends by rebuilding display names, since they depend on the same data
            // source.
            this.LoadDisplayNames();
            return;
        }
        if (data is System.Data.DataView)
        {
            data = ((System.Data.DataView)this.DataSource).Table;
        }
        if (data is System.Data.DataTable)
        {
            foreach (System.Data.DataColumn column in ((System.Data.DataTable)data).Columns)
            {
                this.columnNames.Add(column.ColumnName);
            }
            this.LoadDisplayNames();
            return;
        }
        if (data is System.ComponentModel.ITypedList)
        {
            foreach (System.ComponentModel.PropertyDescriptor descriptor in ((System.ComponentModel.ITypedList)data).GetItemProperties((System.ComponentModel.PropertyDescriptor[])null))
            {
                this.columnNames.Add(descriptor.Name);
            }
            this.LoadDisplayNames();
            return;
        }
        // A null data source leaves itemType null, so the column list stays empty.
        itemType = data?.GetType();
        if (data is System.Collections.IList)
        {
            // For a list, the element type is inspected rather than the list type itself; for any
            // other object, that object's own type is used.
            itemType = ExpressionEngine.GetItemType((System.Collections.IList)data);
        }
        if (itemType != (System.Type)null)
        {
            this.columnNames.AddRange(System.Linq.Enumerable.Select<System.Reflection.PropertyInfo, string>(System.Linq.Enumerable.Where<System.Reflection.PropertyInfo>((System.Collections.Generic.IEnumerable<System.Reflection.PropertyInfo>)itemType.GetProperties(System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public), new System.Func<System.Reflection.PropertyInfo, bool>((System.Reflection.PropertyInfo x) =>
            {
                // A property is kept when it has no BrowsableAttribute, or when its first
                // BrowsableAttribute, including inherited ones, says browsable. Both instance and
                // static public properties are considered.
                return System.Linq.Enumerable.Count<object>((System.Collections.Generic.IEnumerable<object>)x.GetCustomAttributes(typeof(System.ComponentModel.BrowsableAttribute), true)) == 0 || ((System.ComponentModel.BrowsableAttribute)System.Linq.Enumerable.First<object>((System.Collections.Generic.IEnumerable<object>)x.GetCustomAttributes(typeof(System.ComponentModel.BrowsableAttribute), true))).Browsable;
            })), new System.Func<System.Reflection.PropertyInfo, string>((System.Reflection.PropertyInfo x) =>
            {
                return x.Name;
            })));
        }
        this.LoadDisplayNames();
    }
    private void LoadDisplayNames()
    {
        // Aliases are copied first, so a real name's list holds its aliases ahead of any attribute
        // display names added below.
        this.displayNames.Clear();
        object data;
        System.Type itemType;
        foreach (string key in this.aliases.Keys)
        {
            if (this.displayNames.ContainsKey(key))
            {
                this.displayNames[key].AddRange((System.Collections.Generic.IEnumerable<string>)System.Linq.Enumerable.ToList<string>((System.Collections.Generic.IEnumerable<string>)this.aliases[key]));
            }
            else
            {
                this.displayNames.Add(key, System.Linq.Enumerable.ToList<string>((System.Collections.Generic.IEnumerable<string>)this.aliases[key]));
            }
        }
        data = this.DataSource;
        // For an ITypedList source, the display name comes from a DisplayNameAttribute on each
        // descriptor. If several are present, the last one wins. A name that is empty or equal to
        // the property name is skipped. This branch returns early, so reflection is not used.
        if (data is System.ComponentModel.ITypedList)
        {
            foreach (System.ComponentModel.PropertyDescriptor descriptor in ((System.ComponentModel.ITypedList)data).GetItemProperties((System.ComponentModel.PropertyDescriptor[])null))
            {
                string displayName = string.Empty;
                foreach (object attribute in descriptor.Attributes)
                {
                    if (attribute is System.ComponentModel.DisplayNameAttribute)
                    {
                        displayName = ((System.ComponentModel.DisplayNameAttribute)attribute).DisplayName;
                    }
                }
                if (!string.IsNullOrEmpty(displayName) && !displayName.Equals(descriptor.Name))
                {
                    if (this.displayNames.ContainsKey(descriptor.Name))
                    {
                        this.displayNames[descriptor.Name].Add(displayName);
                    }
                    else
                    {
                        this.displayNames.Add(descriptor.Name, new System.Collections.Generic.List<string>()
                        {
                            displayName
                        });
                    }
                }
            }
            return;
        }
        // For other sources the element type of a list, or else the object's own type, is
        // reflected, as in LoadColumnNames.
        itemType = data?.GetType();
        if (data is System.Collections.IList)
        {
            itemType = ExpressionEngine.GetItemType((System.Collections.IList)data);
        }
        if (itemType != (System.Type)null)
        {
            foreach (System.Reflection.PropertyInfo property in itemType.GetProperties(System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public))
            {
                foreach (object attribute in property.GetCustomAttributes(true))
                {
                    string displayName = "";
                    // Attributes are matched by simple type name and read through
                    // GetAttributeValue, so any attribute class with these names is recognised
                    // whatever its namespace. Each matching attribute adds its own entry.
                    switch (attribute.GetType().Name)
                    {
                        case "DisplayAttribute":
                        {
                            // ShortName is preferred; when it yields an empty or null string, Name
                            // is used instead.
                            displayName = ExpressionEngine.GetAttributeValue(attribute, "ShortName") as string;
                            if (!string.IsNullOrEmpty(displayName))
                            {
                                break;
                            }
                            displayName = ExpressionEngine.GetAttributeValue(attribute, "Name") as string;
                            break;
                        }
                        
                        case "DisplayNameAttribute":
                        {
                            displayName = ExpressionEngine.GetAttributeValue(attribute, "DisplayName") as string;
                            break;
                        }
                        
                    }
                    if (!string.IsNullOrEmpty(displayName) && !displayName.Equals(property.Name))
                    {
                        if (this.displayNames.ContainsKey(property.Name))
                        {
                            this.displayNames[property.Name].Add(displayName);
                        }
                        else
                        {
                            this.displayNames.Add(property.Name, new System.Collections.Generic.List<string>()
                            {
                                displayName
                            });
                        }
                    }
                }
            }
        }
    }
    private static object GetAttributeValue(object target, string name)
    {
        System.Type type = target.GetType();
        // A getter method is tried first. For example, name "ShortName" looks for "GetShortName",
        // and only if no such method exists is the property of that name read.
        System.Reflection.MethodInfo method = type.GetMethod("Get" + name);
        if (method != (System.Reflection.MethodInfo)null)
        {
            // Exceptions from this invoke are not caught here, unlike the property read below.
            return method.Invoke(target, (object[])null);
        }
        System.Reflection.PropertyInfo property = type.GetProperty(name);
        if (property != (System.Reflection.PropertyInfo)null)
        {
            try
            {
                // A throwing property getter is treated as no value, and the method returns null.
                return property.GetValue(target, (object[])null);
            }
            catch
            {
            }
        }
        return null;
    }
    internal Node Parse(string text)
    {
        // Errors are cleared at the start of each parse, so the list describes only this text. A
        // null text would throw at Trim; GetParsedExpression passes an empty string instead.
        this.errors.Clear();
        this.source = text.Trim();
        this.length = this.source.Length;
        this.position = 0;
        if (string.IsNullOrEmpty(this.source))
        {
            // Blank input is valid and produces a constant node holding an empty string.
            return new Node(this, (object)string.Empty);
        }
        // A single leading '=' is skipped, so "=1+2" parses like "1+2".
        if (this.length > 0 && this.source[0] == '=')
        {
            this.position++;
        }
        Node node = this.ParseExpression();
        if (this.errors.Count > 0)
        {
            return null;
        }
        // The whole input must be consumed. If ParseExpression stops on any other token, a syntax
        // error is reported one character before the current position.
        if (this.token.Kind != OperatorKind.EndOfInput)
        {
            // The error length is the text length of the leftover token, or 1 when that text is
            // empty; a token with no value gives -1.
            int errorLength = this.token.Value == null ? -1 : this.token.Value.ToString().Length;
            errorLength = errorLength == 0 ? 1 : errorLength;
            this.AddError(this.position - 1, errorLength, C1.ExpressionEditor.Engine.ErrorType.SyntaxError);
            return null;
        }
        // When optimizing is on, the tree is passed through node.FoldConstants() before it is returned, and
        // that result is what comes back.
        if (this.optimize)
        {
            node = node.FoldConstants();
        }
        return node;
    }
    protected virtual void ReadBracketName(ref char current)
    {
        // Scans from the character after '[' up to the first ']', so a bracketed name may contain
        // spaces or operator characters but not ']'. For "[Unit Price]*2" at position 0, the scan
        // stops at count 11, the name is "Unit Price", and position moves to 12.
        int count = 1;
        for (; count + this.position < this.length; count++)
        {
            current = this.source[this.position + count];
            if (current == ']')
            {
                break;
            }
        }
        // If the source ends right after '[', the loop never runs and current still holds '[', so
        // this check still reports the missing ']'.
        if (current != ']')
        {
            this.AddError(this.position, 1, C1.ExpressionEditor.Engine.ErrorType.CanNotFindFinalSquareBracket);
            return;
        }
        string name = this.source.Substring(this.position + 1, count - 1);
        this.position += count + 1;
        this.token = new ParsedToken(name, OperatorKind.Operand, OperatorGroup.Field);
    }
    protected virtual bool IsBracketStart(char c)
    {
        return c == '[';
    }
    protected virtual void ReadQuotedString(ref char current)
    {
        // A doubled quote inside the string is an escaped quote. On a '"', the next character is
        // checked; if it is another '"', both are skipped. The end of input counts as a space
        // (code 32), so a final quote closes the string.
        int count = 1;
        for (; count + this.position < this.length; count++)
        {
            current = this.source[this.position + count];
            if (current == '"')
            {
                int next;
                if (count + this.position >= this.length - 1)
                {
                    next = 32;
                }
                else
                {
                    next = this.source[this.position + count + 1];
                }
                if (next != 34)
                {
                    break;
                }
                count++;
            }
        }
        // The second condition catches a string that ends in an escaped pair with no closing
        // quote. For "a"" the loop steps past both quotes, leaving current as '"' but count at the
        // end of input.
        if (current != '"' || count + this.position >= this.length)
        {
            this.AddError(this.position, 1, C1.ExpressionEditor.Engine.ErrorType.CanNotFindFinalQuote);
            return;
        }
        // Trace for "a""b" at position 0: the closing quote is found at count 5, the raw text is
        // a""b, it becomes a"b, and position moves to 6.
        string text = this.source.Substring(this.position + 1, count - 1);
        this.position += count + 1;
        this.token = new ParsedToken(text.Replace("\"\"", "\""), OperatorKind.Operand, OperatorGroup.Constant);
    }
    protected virtual bool IsQuoteStart(char c)
    {
        return c == '"';
    }
    protected virtual void ReadDateLiteral(ref char current)
    {
        int count = 1;
        for (; count + this.position < this.length; count++)
        {
            current = this.source[this.position + count];
            if (current == '#')
            {
                break;
            }
        }
        // When the source is only "#", the scan loop does not run and current still holds the
        // opening '#', so the length test reports the missing closing delimiter.
        if (current != '#' || this.length == 1)
        {
            this.AddError(this.position, count, C1.ExpressionEditor.Engine.ErrorType.CanNotFindFinalDateDelimiter);
            return;
        }
        System.DateTime date;
        // The text between the delimiters is parsed with the engine's culture. An empty or
        // unparsable date records IncorrectDateFormat, and position is not advanced.
        if (!System.DateTime.TryParse(this.source.Substring(this.position + 1, count - 1), (System.IFormatProvider)this.culture, System.Globalization.DateTimeStyles.None, out date))
        {
            this.AddError(this.position, count, C1.ExpressionEditor.Engine.ErrorType.IncorrectDateFormat);
            return;
        }
        this.position += count + 1;
        this.token = new ParsedToken((object)date, OperatorKind.Operand, OperatorGroup.Constant);
    }
    protected virtual bool IsDateDelimiter(char c)
    {
        return c == '#';
    }
    protected bool IsLetter(char c)
    {
        // ASCII letters only; other letters can start or continue identifiers only through
        // ExtraIdentifierChars.
        return c >= 97 && c <= 122 || c >= 65 && c <= 90;
    }
    /// <summary>
    /// Protected access to the scanner state lets derived classes that override the bracket, quote
    /// or date readers move the position and set the token.
    /// </summary>
    protected int Position
    {
        get
        {
            return this.position;
        }
        set
        {
            this.position = value;
        }
    }
    protected int Length
    {
        get
        {
            return this.length;
        }
    }
    protected string Source
    {
        get
        {
            return this.source;
        }
    }
    protected ParsedToken Token
    {
        get
        {
            return this.token;
        }
        set
        {
            this.token = value;
        }
    }
    private static System.Type GetItemType(System.Collections.IList list)
    {
        // For a generic list, the element type comes from its IEnumerable<T> interface; for
        // example, a List<Customer> gives Customer even when the list is empty.
        System.Type enumerableType = System.Linq.Enumerable.FirstOrDefault<System.Type>(System.Linq.Enumerable.Where<System.Type>((System.Collections.Generic.IEnumerable<System.Type>)list.GetType().GetInterfaces(), (System.Func<System.Type, bool>)((System.Type i) =>
        {
            return i.IsGenericType;
        })), (System.Func<System.Type, bool>)((System.Type i) =>
        {
            return i.GetGenericTypeDefinition() == typeof (System.Collections.Generic.IEnumerable<>);
        }));
        if (enumerableType != (System.Type)null)
        {
            return enumerableType.GetGenericArguments()[0];
        }
        // A non-generic list falls back to the runtime type of its first element, and an empty one
        // gives no type.
        if (list.Count == 0)
        {
            return null;
        }
        return list[0].GetType();
    }
    private Node GetParsedExpression()
    {
        if (this.Expression == null)
        {
            // A null expression is parsed as empty text, which gives the empty-string constant
            // node.
            return this.Parse(string.Empty);
        }
        if (this.resolver == null)
        {
            return this.Parse(this.Expression);
        }
        // The resolver is queried by the expression text; Evaluate and the ItemContext setter
        // remove that entry when the tree must not be reused.
        return this.resolver[this.Expression];
    }
    private void ReadNextToken()
    {
        // Every character at or below a space, including control characters, is skipped as
        // whitespace.
        while (this.position < this.length && this.source[this.position] <= ' ')
        {
            this.position++;
        }
        if (this.position >= this.length)
        {
            // End of input is returned as a Group token; ParsePrimary therefore reports
            // ExpressionExpected for input such as "1+".
            this.token = new ParsedToken(null, OperatorKind.EndOfInput, OperatorGroup.Group);
            return;
        }
        int count;
        char current = this.source[this.position];
        bool isLetter = this.IsLetter(current);
        bool isDigit = current >= '0' && current <= '9';
        if (!isLetter && !isDigit)
        {
            int num;
            if (this.position + 1 >= this.length)
            {
                num = 0;
            }
            else
            {
                num = (int)this.source[this.position + 1];
            }
            int next = num;
            // A decimal separator followed by a digit starts a number such as ".5", so it falls
            // through to the numeric branch instead of being looked up as an operator.
            if (current != this.decimalSeparator || next < 48 || next > 57)
            {
                if (current == this.listSeparator)
                {
                    this.token = new ParsedToken((object)current, OperatorKind.ListSeparator, OperatorGroup.Group);
                    this.position++;
                    return;
                }
                ParsedToken found;
                // A character that is not in the table falls through to the bracket, quote, date
                // and identifier checks below.
                if (this.tokens.TryGetValue((object)current, out found))
                {
                    this.token = found;
                    this.position++;
                    if (this.position < this.length)
                    {
                        // After '<' or '>', the two-character string is tried, so registered
                        // tokens such as "<=" or "<>" replace the single-character one and consume
                        // both characters.
                        if (current == '>' || current == '<')
                        {
                            if (this.tokens.TryGetValue((object)this.source.Substring(this.position - 1, 2), out found))
                            {
                                this.token = found;
                                this.position++;
                            }
                        }
                    }
                    return;
                }
            }
        }
        if (isDigit || current == this.decimalSeparator)
        {
            bool hasExponent = false;
            // divisor is -1 until a decimal separator is seen, then 1, and it is multiplied by 10
            // for each digit after it. For "12.5", number becomes 125 and divisor 10, giving 12.5.
            // For "3." the divisor stays 1 and the value is 3.
            double divisor = -1;
            double number = 0;
            count = 0;
            for (; count + this.position < this.length; count++)
            {
                current = this.source[this.position + count];
                if (current >= '0' && current <= '9')
                {
                    number = number * 10 + (double)(current - '0');
                    if (divisor > -1)
                    {
                        divisor *= 10.0;
                    }
                    continue;
                }
                else if (current == this.decimalSeparator && divisor < 0)
                {
                    divisor = 1;
                    continue;
                }
                else if (current == 'E' || current == 'e')
                {
                    if (hasExponent)
                    {
                        break;
                    }
                    hasExponent = true;
                    // An optional sign right after 'E' or 'e' belongs to the exponent and is
                    // skipped here; a second exponent letter ends the literal.
                    current = this.position + count + 1 < this.length ? this.source[this.position + count + 1] : ' ';
                    if (current == '+' || current == '-')
                    {
                        count++;
                    }
                    continue;
                }
                break;
            }
            if (!hasExponent)
            {
                if (divisor > (double)1)
                {
                    number /= divisor;
                }
            }
            else
            {
                try
                {
                    // With an exponent, the digit-by-digit value is discarded and the whole text
                    // is reparsed with the culture; "1.5e3" gives 1500. Text such as "2e" fails
                    // and records a syntax error.
                    number = ExpressionEngine.ParseNumber(this.source.Substring(this.position, count), this.culture);
                }
                catch (System.FormatException)
                {
                    this.AddError(this.position, count, C1.ExpressionEditor.Engine.ErrorType.SyntaxError);
                    return;
                }
            }
            this.token = new ParsedToken((object)number, OperatorKind.Operand, OperatorGroup.Constant);
            this.position += count;
            return;
        }
        if (this.IsBracketStart(current))
        {
            this.ReadBracketName(ref current);
            return;
        }
        if (this.IsQuoteStart(current))
        {
            this.ReadQuotedString(ref current);
            return;
        }
        if (this.IsDateDelimiter(current))
        {
            this.ReadDateLiteral(ref current);
            return;
        }
        // An identifier must start with an ASCII letter, '_' or one of ExtraIdentifierChars; any
        // other unmatched character records IdentifierExpected.
        if (!isLetter && current != '_')
        {
            if (this.extraIdentifierChars == null || this.extraIdentifierChars.IndexOf(current) < 0)
            {
                this.AddError(this.position, 1, C1.ExpressionEditor.Engine.ErrorType.IdentifierExpected);
                return;
            }
        }
        count = 1;
        for (; count + this.position < this.length; count++)
        {
            current = this.source[this.position + count];
            isLetter = this.IsLetter(current);
            isDigit = current >= '0' && current <= '9';
            if (!isLetter && !isDigit && current != '_' && (this.extraIdentifierChars == null || this.extraIdentifierChars.IndexOf(current) < 0))
            {
                break;
            }
        }
        string name = this.source.Substring(this.position, count);
        this.position += count;
        // Keywords are matched on the upper-cased name, so they must be registered in upper case.
        // Other names become field operands with their original casing.
        if (this.tokens.TryGetValue((object)name.ToUpper(), out ParsedToken keyword))
        {
            this.token = keyword;
            return;
        }
        this.token = new ParsedToken(name, OperatorKind.Operand, OperatorGroup.Field);
    }
    private static double ParseNumber(string text, System.Globalization.CultureInfo culture)
    {
        // A trailing percent symbol of the culture is stripped and the value is divided by 100, so
        // "50%" gives 0.5. A FormatException from Double.Parse reaches the caller.
        if (text.Length > 0 && (int)text[text.Length - 1] == (int)culture.NumberFormat.PercentSymbol[0])
        {
            text = text.Substring(0, text.Length - 1);
            return (double)System.Double.Parse(text, System.Globalization.NumberStyles.Any, (System.IFormatProvider)culture) / 100.0;
        }
        return (double)System.Double.Parse(text, System.Globalization.NumberStyles.Any, (System.IFormatProvider)culture);
    }
    private System.Collections.Generic.List<Node> ReadArguments()
    {
        // Lookahead: if the next token is not '(', position and token are restored, so the name
        // stands without arguments.
        int savedPosition = this.position;
        ParsedToken savedToken = this.token;
        this.ReadNextToken();
        if (this.token.Kind != OperatorKind.OpenParen)
        {
            this.position = savedPosition;
            this.token = savedToken;
            return null;
        }
        savedPosition = this.position;
        this.ReadNextToken();
        // Empty parentheses also return null, which CheckParameterCount counts as zero arguments.
        // The token is left on ')', so ParsePrimary's final read moves past it.
        if (this.token.Kind == OperatorKind.CloseParen || this.errors.Count > 0)
        {
            return null;
        }
        // Position is rewound to just after '(' because ParseExpression reads its own first token.
        this.position = savedPosition;
        System.Collections.Generic.List<Node> arguments = new System.Collections.Generic.List<Node>();
        Node argument = this.ParseExpression();
        arguments.Add(argument);
        // Each ParseExpression call stops on the token after its argument, so a list separator
        // there means another argument follows.
        while (this.token.Kind == OperatorKind.ListSeparator && this.errors.Count == 0)
        {
            argument = this.ParseExpression();
            arguments.Add(argument);
        }
        if (this.token.Kind != OperatorKind.CloseParen)
        {
            this.AddError(this.position - 1, 1, C1.ExpressionEditor.Engine.ErrorType.CanNotFindFinalBracket);
            return null;
        }
        return arguments;
    }
    private ParsedToken ReadMemberAccess()
    {
        // Lookahead for a member-access token. Without one, the scanner state is restored and null
        // ends the member chain in ParsePrimary.
        int savedPosition = this.position;
        ParsedToken savedToken = this.token;
        this.ReadNextToken();
        if (this.token.Kind != OperatorKind.MemberAccess)
        {
            this.position = savedPosition;
            this.token = savedToken;
            return null;
        }
        this.ReadNextToken();
        // A member-access token must be followed by a name; anything else records
        // IdentifierExpected with no position.
        if (this.token.Group != OperatorGroup.Field)
        {
            this.AddError(-1, -1, C1.ExpressionEditor.Engine.ErrorType.IdentifierExpected);
            return null;
        }
        return this.token;
    }
    private Node ParseExpression()
    {
        this.ReadNextToken();
        // Only a failed first token read leaves token null here, and the error for it is already
        // recorded.
        if (this.token == null)
        {
            return null;
        }
        if (this.errors.Count > 0)
        {
            return null;
        }
        return this.ParseOperatorLevel1();
    }
    /// <summary>
    /// Lowest precedence: logical operators combine comparison results left to right.
    /// </summary>
    private Node ParseOperatorLevel1()
    {
        Node left = this.ParseOperatorLevel2();
        while (this.token.Group == OperatorGroup.Logical && this.errors.Count == 0)
        {
            ParsedToken op = this.token;
            // A logical-group token of kind CallResult reads an argument list and wraps the
            // expression so far in a CallNode. It then stops the loop, so no further logical
            // operator is combined at this level.
            if (op.Kind == OperatorKind.CallResult)
            {
                System.Collections.Generic.List<Node> arguments = this.ReadArguments();
                left = new CallNode(this, arguments, left);
                this.ReadNextToken();
                break;
            }
            this.ReadNextToken();
            Node right = this.ParseOperatorLevel2();
            left = new BinaryNode(this, op, left, right);
        }
        return left;
    }
    /// <summary>
    /// Comparison operators bind tighter than logical ones and looser than additive ones, and they
    /// group left to right.
    /// </summary>
    private Node ParseOperatorLevel2()
    {
        Node left = this.ParseOperatorLevel3();
        while (this.token.Group == OperatorGroup.Comparison && this.errors.Count == 0)
        {
            ParsedToken op = this.token;
            this.ReadNextToken();
            Node right = this.ParseOperatorLevel3();
            left = new BinaryNode(this, op, left, right);
        }
        return left;
    }
    private Node ParseOperatorLevel3()
    {
        // Additive operators group left to right, so "8-3-2" becomes (8-3)-2 = 3.
        Node left = this.ParseOperatorLevel4();
        while (this.token.Group == OperatorGroup.Additive && this.errors.Count == 0)
        {
            ParsedToken op = this.token;
            this.ReadNextToken();
            Node right = this.ParseOperatorLevel4();
            left = new BinaryNode(this, op, left, right);
        }
        return left;
    }
    private Node ParseOperatorLevel4()
    {
        // Multiplicative operators bind tighter than additive ones; in "1+2*3" this level builds
        // 2*3 before level 3 adds 1.
        Node left = this.ParseUnary();
        while (this.token.Group == OperatorGroup.Multiplicative && this.errors.Count == 0)
        {
            ParsedToken op = this.token;
            this.ReadNextToken();
            Node right = this.ParseUnary();
            left = new BinaryNode(this, op, left, right);
        }
        return left;
    }
    private Node ParseUnary()
    {
        // A sign or Not applies only to the following primary, so "-a*b" is (-a)*b and unary
        // operators bind tighter than any binary operator.
        if (this.token.Kind == OperatorKind.Subtract || this.token.Kind == OperatorKind.Add || this.token.Kind == OperatorKind.Not)
        {
            ParsedToken op = this.token;
            this.ReadNextToken();
            Node operand = this.ParsePrimary();
            return new UnaryNode(this, op, operand);
        }
        return this.ParsePrimary();
    }
    private Node ParsePrimary()
    {
        string name;
        Node node = null;
        FunctionDefinition function = null;
        DelegateFunction delegateFunction = null;
        switch (this.token.Group)
        {
            case OperatorGroup.Constant:
                {
                    node = new Node(this, this.token);
                    break;
                }
            
            // Names are tried in a fixed order: defined functions, delegate functions, variables,
            // the item-context member chain, data source columns, then display names and aliases.
            // A name found in none of these is an error.
            case OperatorGroup.Field:
                {
                    name = (string)this.token.Value;
                    if (this.definedFunctions.TryGetValue(name, out function))
                    {
                        System.Collections.Generic.List<Node> arguments = this.ReadArguments();
                        // A name without parentheses, or with empty ones, yields zero arguments;
                        // when the count is outside the function's range, node stays null.
                        int count = arguments == null ? 0 : arguments.Count;
                        if (this.CheckParameterCount(function.MinArgs, function.MaxArgs, count))
                        {
                            node = new FunctionCall(this, function, arguments);
                        }
                    }
                    else if (this.delegateFunctions.TryGetValue(name, out delegateFunction))
                    {
                        System.Collections.Generic.List<Node> arguments = this.ReadArguments();
                        int count = arguments == null ? 0 : arguments.Count;
                        if (this.CheckParameterCount(delegateFunction.MinArgs, delegateFunction.MaxArgs, count))
                        {
                            node = new DelegateCall(this, delegateFunction, arguments);
                        }
                    }
                    else if (this.variables.ContainsKey(name))
                    {
                        node = new VariableReference(this, this.variables, name);
                    }
                    else if (this.ItemContext != null)
                    {
                        System.Collections.Generic.List<MemberChainStep> parts = new System.Collections.Generic.List<MemberChainStep>();
                        for (ParsedToken part = this.token; part != null; part = this.ReadMemberAccess())
                        {
                            parts.Add(new MemberChainStep((string)part.Value, this.ReadArguments()));
                        }
                        node = new ColumnReference(this, parts, this.culture, false);
                    }
                    else if (this.DataSource != null && this.columnNames.Contains(name))
                    {
                        System.Collections.Generic.List<MemberChainStep> parts = new System.Collections.Generic.List<MemberChainStep>();
                        parts.Add(new MemberChainStep(name, null));
                        node = new ColumnReference(this, parts, this.culture, true);
                    }
                    else
                    {
                        bool isDisplayName = false;
                        // A name matching an alias or attribute display name of any field is bound
                        // by that name as given.
                        foreach (string key in this.displayNames.Keys)
                        {
                            if (this.displayNames[key].Contains(name))
                            {
                                isDisplayName = true;
                                break;
                            }
                        }
                        if (isDisplayName)
                        {
                            System.Collections.Generic.List<MemberChainStep> parts = new System.Collections.Generic.List<MemberChainStep>();
                            parts.Add(new MemberChainStep(name, null));
                            node = new ColumnReference(this, parts, this.culture, true);
                        }
                        else
                        {
                            // The error span starts at the name. For a bracketed name, position is
                            // past ']', so an extra step back is needed. For "[Ab]", position is
                            // 4, start becomes 2, source[0] is '[', and start moves to 1, covering
                            // "Ab".
                            int start = this.position - name.Length;
                            if (start - 2 >= 0 && this.source[start - 2] == '[')
                            {
                                start--;
                            }
                            this.AddError(start, name.Length, C1.ExpressionEditor.Engine.ErrorType.UnexpectedIdentifier);
                            return null;
                        }
                    }
                    break;
                }
            
            case OperatorGroup.Group:
                {
                    // Position is just past '(', so start points at the parenthesis itself for the
                    // unbalanced-parenthesis error.
                    int start = this.position - 1;
                    if (this.token.Kind != OperatorKind.OpenParen)
                    {
                        this.AddError(this.position, 1, C1.ExpressionEditor.Engine.ErrorType.ExpressionExpected);
                        return null;
                    }
                    this.ReadNextToken();
                    if (this.errors.Count == 0)
                    {
                        // The inner expression restarts at the lowest precedence level, so
                        // parentheses override operator binding.
                        node = this.ParseOperatorLevel1();
                    }
                    if (this.token.Kind != OperatorKind.CloseParen)
                    {
                        this.AddError(start, 1, C1.ExpressionEditor.Engine.ErrorType.UnbalancedParenthesis);
                        return null;
                    }
                    break;
                }
            
        }
        // Any branch that produced no node, including unmatched groups such as a list separator
        // where an operand was expected, records an UnexpectedError at the current position.
        if (node == null)
        {
            this.AddError(this.position, 1, C1.ExpressionEditor.Engine.ErrorType.UnexpectedError);
            return null;
        }
        // Every successful primary consumes one more token, so the operator loops above see the
        // token that follows the operand.
        this.ReadNextToken();
        return node;
    }
    private bool CheckParameterCount(int minCount, int maxCount, int count)
    {
        // A bound of -1 means no limit. The error span runs from the function's opening
        // parenthesis up to the current position. If no parenthesis is found, the span is empty
        // and starts at the current position.
        if (minCount != -1 && count < minCount)
        {
            string text = this.position >= this.source.Length ? this.source : this.source.Substring(0, this.position);
            int start = this.FindOpeningParenthesis(text);
            start = start == -1 ? this.position : start;
            this.AddError(start, this.position - start, C1.ExpressionEditor.Engine.ErrorType.TooFewParameters);
            return false;
        }
        if (maxCount != -1 && count > maxCount)
        {
            string text = this.position >= this.source.Length ? this.source : this.source.Substring(0, this.position);
            int start = this.FindOpeningParenthesis(text);
            start = start == -1 ? this.position : start;
            this.AddError(start, this.position - start, C1.ExpressionEditor.Engine.ErrorType.TooManyParameters);
            return false;
        }
        return true;
    }
    private int FindOpeningParenthesis(string text)
    {
        // Starts one character before the end to skip the closing ')' and walks back with a depth
        // count. For "x(a,(b))", depth rises at the inner ')', falls at the inner '(' and reaches
        // zero at index 1, which is returned.
        int index = text.Length - 2;
        int depth = 1;
        // Index 0 is never examined inside the loop, so a parenthesis at the very start of the
        // text is found only by the check after the loop.
        while (depth > 0 && index > 0)
        {
            if (text[index] == ')')
            {
                depth++;
            }
            if (text[index] == '(')
            {
                depth--;
            }
            index--;
        }
        index++;
        if (text[index] == '(')
        {
            return index;
        }
        return -1;
    }
}
