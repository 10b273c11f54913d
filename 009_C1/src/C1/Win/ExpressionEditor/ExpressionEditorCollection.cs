namespace C1.Win.ExpressionEditor
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;
    using C1.ExpressionEditor.Engine;
    using C1.Win.ExpressionEditor.Localization;
    using System.Collections.Generic;
    using C1.Win.Themes.Shared;
    using System.Drawing;

    /// <summary>
    /// Represents a dictionary of <see cref="LanmeTia"/> objects.
    /// </summary>
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(ExpressionEditorCollection), "LanmeTia.png")]
    [ProvideProperty("ExpressionEditorCollection", typeof(Control))]
    [C1Description("ExpressionEditorCollection", "Represents a collection of LanmeTia object.")]
    [Designer("C1.Win.ExpressionEditor.Design.ExpressionEditorCollectionDesigner")]
    public class ExpressionEditorCollection : Component, IDisposable, IEnumerable, IExtenderProvider, INotifyPropertyChanged, IC1ThemeControl
    {

        /// <summary>
        /// Maps column name to its editor. Add gives each editor the shared settings, the recorded
        /// functions and aliases, and the change handler. The column name of a change event is
        /// found by searching this map for the sender.
        /// </summary>
        private readonly Dictionary<string, LanmeTia> dic = new();

        private ExpressionEditorForm theExpressionEditorForm;
        private string DataMemberValue;
        private object DataSourceValue;
        private object ItemContextValue;
        private bool UnderlineErrorsValue;
        private bool SyntaxHighlightingValue;
        private bool IntelliAutoCompletionEnabledValue;
        private bool IntelliErrorsEnabledValue;
        private bool IntelliDescriptionEnabledValue;
        private bool IntelliSyntaxHighlightingEnabledValue;
        private bool ShowErrorBoxValue;

        /// <summary>
        /// Created on first use and reused by every dialog opening. PrepareExpressionForm resets it
        /// each time, and Dispose releases it only if it was created.
        /// </summary>
        internal ExpressionEditorForm EditorForm
        {
            get
            {
                if (theExpressionEditorForm is null)
                {
                    theExpressionEditorForm = new ExpressionEditorForm();
                }
                return theExpressionEditorForm;
            }
        }

        /// <summary>
        /// SetCustomEngine hands these to every editor, and SetupExpressionEditor hands them to
        /// each new editor. AddFunction routes to the lexer alone and AddAlias to the engine alone.
        /// New editors get the pair only when both are non-null.
        /// </summary>
        IEngine ExceptionItemEngine;
        IExpressionLexer ExceptionItemParser;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionEditorCollection"/> class.
        /// </summary>
        public ExpressionEditorCollection()
        {
            // The backing fields start as false and null, so every setter sees a change and raises
            // PropertyChanged. There are no editors yet, so nothing is propagated.
            this.Reset();
        }

        /// <summary>
        /// LanmeTia indexer.
        /// </summary>
        /// <param name="name">ExpressionEditorCollection index.</param>
        /// <returns>The item at the specified index.</returns>
        public LanmeTia this[string name]
        {
            get
            {
                // Throws KeyNotFoundException for an unknown name; check with Contains first.
                return this.dic[name];
            }
            set
            {
                // Stores the editor as given, without the shared settings or the change handler
                // that Add applies.
                this.dic[name] = value;
            }
        }

        /// <summary>
        /// Occurs when expression string of any item changed.
        /// </summary>
        [C1Category("Data")]
        [C1Description("ExpressionEditorCollection.ExpressionChanged", "Occurs when expression string of any item changed.")]
        public event ExpressionColectionEventHandler ExpressionChanged;

        /// <summary>
        /// Triggers the <see cref="ExpressionChanged"/> event.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected void OnExpressionChanged(ExpressionCollectionEventArgs e)
        {
            ExpressionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        [C1Description("ExpressionEditorCollection.PropertyChanged", "Occurs when a property value changes.")]
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Triggers the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propName">Name of changed property.</param>
        protected void OnPropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// Gets or sets DataMember for data source of ExpressionEditor in the collection.
        /// </summary>
        [C1Category("Data")]
        [C1Description("ExpressionEditorCollection.DataMember", "Gets or sets DataMember for data source of ExpressionEditor in the collection.")]
        [DefaultValue("")]
        [Editor("System.Windows.Forms.Design.DataMemberListEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
        public string DataMember
        {
            get
            {
                return this.DataMemberValue;
            }
            set
            {
                // Every setting follows this pattern: store the value, push it to each editor,
                // then raise PropertyChanged. Setting an equal value does nothing and raises
                // nothing.
                if (this.DataMemberValue != value)
                {
                    this.DataMemberValue = value;
                    foreach (KeyValuePair<string, LanmeTia> setter in this.dic)
                    {
                        setter.Value.DataMember = this.DataMemberValue;
                    }

                    this.OnPropertyChanged("DataMember");
                }
            }
        }

        /// <summary>
        /// Gets or sets the data source with which ExpressionEditor will work.
        /// </summary>
        [C1Category("Data")]
        [C1Description("ExpressionEditorCollection.DataSource", "Gets or sets the data source with which ExpressionEditor will work.")]
        [AttributeProvider(typeof(IListSource))]
        [DefaultValue(null)]
        public object DataSource
        {
            get
            {
                return this.DataSourceValue;
            }
            set
            {
                // This is a reference comparison on object, so a different but equal data source
                // is still pushed to every editor.
                if (this.DataSourceValue != value)
                {
                    this.DataSourceValue = value;
                    foreach (KeyValuePair<string, LanmeTia> setter in this.dic)
                    {
                        setter.Value.DataSource = this.DataSourceValue;
                    }

                    this.OnPropertyChanged("DataSource");
                }
            }
        }

        /// <summary>
        /// Gets or sets the object used as the context for evaluating an expression.
        /// </summary>
        [C1Category("Data")]
        [C1Description("LanmeTia.ItemContext", "Gets or sets the object used as the context for evaluating an expression.")]
        [AttributeProvider(typeof(IListSource))]
        [DefaultValue(null)]
        public object ItemContext
        {
            get
            {
                return this.ItemContextValue;
            }
            set
            {
                // A DataRowView is unwrapped to its DataRow before the comparison. Editors
                // therefore always receive the row, and another view over the same row counts as
                // no change.
                object val = GetDataRow(value);
                if (this.ItemContextValue != val)
                {
                    this.ItemContextValue = val;
                    foreach (KeyValuePair<string, LanmeTia> setter in this.dic)
                    {
                        setter.Value.ItemContext = this.ItemContextValue;
                    }

                    this.OnPropertyChanged("ItemContext");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to underline errors.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("LanmeTia.UnderlineErrors", "Gets or sets a value indicating whether to underline errors.")]
        [DefaultValue(true)]
        public bool UnderlineErrors
        {
            get
            {
                return this.UnderlineErrorsValue;
            }
            set
            {
                if (this.UnderlineErrorsValue != value)
                {
                    this.UnderlineErrorsValue = value;
                    foreach (KeyValuePair<string, LanmeTia> setter in this.dic)
                    {
                        setter.Value.UnderlineErrors = value;
                    }

                    this.OnPropertyChanged("UnderlineErrors");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to highlight syntax.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("LanmeTia.SyntaxHighlighting", "Gets or sets a value indicating whether to highlight syntax.")]
        [DefaultValue(true)]
        public bool SyntaxHighlighting
        {
            get
            {
                return this.SyntaxHighlightingValue;
            }
            set
            {
                if (this.SyntaxHighlightingValue != value)
                {
                    this.SyntaxHighlightingValue = value;
                    foreach (KeyValuePair<string, LanmeTia> setter in this.dic)
                    {
                        setter.Value.SyntaxHighlighting = value;
                    }

                    this.OnPropertyChanged("SyntaxHighlighting");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the IntelliAutoCompletion is enabled.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("LanmeTia.IntelliAutoCompletionEnabled", "Gets or sets a value indicating if the IntelliAutoCompletion is enabled.")]
        [DefaultValue(true)]
        public bool IntelliAutoCompletionEnabled
        {
            get
            {
                return IntelliAutoCompletionEnabledValue;
            }

            set
            {
                if (this.IntelliAutoCompletionEnabledValue != value)
                {
                    this.IntelliAutoCompletionEnabledValue = value;
                    foreach (KeyValuePair<string, LanmeTia> setter in this.dic)
                    {
                        setter.Value.IntelliAutoCompletionEnabled = value;
                    }

                    this.OnPropertyChanged("IntelliAutoCompletionEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the IntelliErrors is enabled.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("LanmeTia.IntelliErrorsEnabled", "Gets or sets a value indicating if the IntelliErrors is enabled.")]
        [DefaultValue(true)]
        public bool IntelliErrorsEnabled
        {
            get
            {
                return IntelliErrorsEnabledValue;
            }

            set
            {
                if (this.IntelliErrorsEnabledValue != value)
                {
                    this.IntelliErrorsEnabledValue = value;
                    foreach (KeyValuePair<string, LanmeTia> setter in this.dic)
                    {
                        setter.Value.IntelliErrorsEnabled = value;
                    }

                    this.OnPropertyChanged("IntelliErrorsEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the IntelliDescription is enabled.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("LanmeTia.IntelliDescriptionEnabled", "Gets or sets a value indicating the IntelliDescription is enabled.")]
        [DefaultValue(true)]
        public bool IntelliDescriptionEnabled
        {
            get
            {
                return IntelliDescriptionEnabledValue;
            }

            set
            {
                if (this.IntelliDescriptionEnabledValue != value)
                {
                    this.IntelliDescriptionEnabledValue = value;
                    foreach (KeyValuePair<string, LanmeTia> setter in this.dic)
                    {
                        setter.Value.IntelliDescriptionEnabled = value;
                    }

                    this.OnPropertyChanged("IntelliDescriptionEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the IntelliSyntaxHighlighting is enabled.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("LanmeTia.IntelliSyntaxHighlightingEnabled", "Gets or sets a value indicating if the IntelliSyntaxHighlighting is enabled.")]
        [DefaultValue(true)]
        public bool IntelliSyntaxHighlightingEnabled
        {
            get
            {
                return IntelliSyntaxHighlightingEnabledValue;
            }

            set
            {
                if (this.IntelliSyntaxHighlightingEnabledValue != value)
                {
                    this.IntelliSyntaxHighlightingEnabledValue = value;
                    foreach (KeyValuePair<string, LanmeTia> setter in this.dic)
                    {
                        setter.Value.IntelliSyntaxHighlightingEnabled = value;
                    }

                    this.OnPropertyChanged("IntelliSyntaxHighlightingEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether to show error box under the editor.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("LanmeTia.ShowErrorBox", "Gets or sets a value that indicates whether to show error box under the editor.")]
        [DefaultValue(true)]
        public bool ShowErrorBox
        {
            get
            {
                return this.ShowErrorBoxValue;
            }

            set
            {
                if (this.ShowErrorBoxValue != value)
                {
                    this.ShowErrorBoxValue = value;
                    foreach (KeyValuePair<string, LanmeTia> setter in this.dic)
                    {
                        setter.Value.ShowErrorBox = value;
                    }

                    this.OnPropertyChanged("ShowErrorBox");
                }
            }
        }

        /// <summary>
        /// Gets the column names in the collection.
        /// </summary>
        public List<string> Columns
        {
            get
            {
                // Returns a new list on each call, in dictionary enumeration order. Changing it
                // does not add or remove columns.
                List<string> keys = new List<string>();
                foreach (var item in this.dic)
                {
                    keys.Add(item.Key);
                }

                return keys;
            }
        }

        /// <summary>
        /// Determines whether the collection contains specific element.
        /// </summary>
        /// <param name="columnName">ExpressionEditor column key.</param>
        /// <returns>True if column key is presented, false otherwise.</returns>
        public bool Contains(string columnName)
        {
            return this.dic.ContainsKey(columnName);
        }

        /// <summary>
        /// Update the LanmeTia column in the collection by the specific expression,
        /// column will be added if not have.
        /// </summary>
        /// <param name="columnName">LanmeTia column key.</param>
        /// <param name="expression">LanmeTia's Expression.</param>
        public void Update(string columnName, string expression)
        {
            // An existing column keeps its editor and settings; only the expression changes.
            if (this.dic.ContainsKey(columnName))
            {
                this.dic[columnName].Expression = expression;
            }
            else
            {
                // Add has already inserted the editor into dic when it returns, so a change event
                // raised by this assignment can resolve its column name.
                this.Add(columnName).Expression = expression;
            }
        }

        /// <summary>
        /// Adds an element with the provided column name.
        /// </summary>
        /// <param name="columnName">Column name used as a dictionary key.</param>
        /// <returns>Added LanmeTia instanse.</returns>
        public LanmeTia Add(string columnName)
        {
            if (this.dic.ContainsKey(columnName))
            {
                // Names are case-sensitive because dic uses the default string comparer.
                throw new DuplicateNameException("Column with the same name already exists in the collection");
            }

            LanmeTia expressionEditor = new LanmeTia(false);
            this.SetupExpressionEditor(expressionEditor);
            // Keep the insertion ahead of any expression assignment. The handler attached during
            // setup looks the sender up in dic, and First throws if it is absent.
            this.dic.Add(columnName, expressionEditor);
            return expressionEditor;
        }

        /// <summary>
        /// Removes the element with the provided column name.
        /// </summary>
        /// <param name="columnName">Column name.</param>
        /// <returns>True if column with the specified name exists and is successfully removed, false otherwise.</returns>
        public bool Remove(string columnName)
        {
            if (this.dic.ContainsKey(columnName))
            {
                // Detached before disposal so the editor cannot raise ExpressionChanged into this
                // collection afterwards.
                this.DetachHandler(columnName);
                this.dic[columnName].Dispose();
                return this.dic.Remove(columnName);
            }

            return false;
        }

        /// <summary>
        /// Removes all elements from the collection.
        /// </summary>
        public void Clear()
        {
            // Keys are copied first because Remove changes dic, and changing a Dictionary while
            // enumerating it throws InvalidOperationException.
            var keys = this.dic.Keys.ToArray();
            foreach (string key in keys)
            {
                this.Remove(key);
            }
        }

        /// <summary>
        /// Evaluates the expression of the specific column.
        /// </summary>
        /// <param name="columnName">Column name.</param>
        /// <returns>Evaluated value.</returns>
        public object Evaluate(string columnName)
        {
            // Throws KeyNotFoundException for an unknown column. Null is returned both when
            // evaluation fails and when the result itself is null.
            if (dic[columnName].TryEvaluate(out object result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Renames the target column.
        /// </summary>
        /// <param name="oldColumnName">Old column name.</param>
        /// <param name="newColumnName">New column name.</param>
        /// <returns>True if renamed successfully, false otherwise.</returns>
        public bool Rename(string oldColumnName, string newColumnName)
        {
            if (this.dic.ContainsKey(oldColumnName))
            {
                LanmeTia expressionEditor = this.dic[oldColumnName];
                this.dic[oldColumnName] = null;
                // The old key is removed before the new one is added, so renaming a column to its
                // own name succeeds. The editor and its attached handler are kept, so later
                // ExpressionChanged events report the new name.
                this.dic.Remove(oldColumnName);
                try
                {
                    this.dic.Add(newColumnName, expressionEditor);
                }
                catch (ArgumentException)
                {
                    this.dic.Add(oldColumnName, expressionEditor);
                    throw;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Opens a built-in expression editor form according to the specific column.
        /// </summary>
        /// <param name="column">Column name.</param>
        /// <param name="caption">Caption of the form.</param>
        /// <param name="showApplyButton"> Set True to show apply button.</param>
        /// <param name="location">Point that defines the location. Can be null.</param>
        /// <returns>Expression if the operation is "Ok", the original expression otherwise.</returns>
        public string OpenExpressionEditorForm(string column, string caption, bool showApplyButton, Point? location = null)
        {
            // An unknown column still opens the dialog, with an empty expression and no editor to
            // copy the engine from.
            LanmeTia editor = null;
            string expression = "";
            if (this.dic.ContainsKey(column))
            {
                editor = this.dic[column];
                expression = editor.Expression;
            }

            this.PrepareExpressionForm(expression, editor, caption, showApplyButton, location);
            // Blocks until the dialog closes. The shared form was prepared fresh for this call.
            DialogResult dialogResult = EditorForm.ShowDialog();
            // On OK the edited text is only returned, not written to the column's editor; the
            // caller applies it, for example through Update.
            return GetFormResult(expression, editor, dialogResult);
        }

        /// <summary>
        /// Opens a built-in expression editor form according to the specific column.
        /// </summary>
        /// <param name="expression">Expression.</param>
        /// <param name="caption">Caption of the form.</param>
        /// <param name="showApplyButton">Set True to show apply button.</param>
        /// <param name="location">Point that defines the location. Can be null.</param>
        /// <returns>Expression if the operation is "Ok", the original expression otherwise.</returns>
        internal string OpenCustomExpressionEditorForm(string expression, string caption, bool showApplyButton, Point? location = null)
        {
            // With no editor, the dialog gets the shared settings and recorded registrations but
            // nothing from CopyEngineFrom.
            this.PrepareExpressionForm(expression, null, caption, showApplyButton, location);
            DialogResult dialogResult = EditorForm.ShowDialog();
            return GetFormResult(expression, null, dialogResult);
        }

        /// <summary>
        /// Occurs when the current theme changes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ThemeChanged(object theme)
        {
            EditorForm.ThemeChanged(theme);
        }

        /// <summary>
        /// Sets custom engine and lexer.
        /// </summary>
        /// <param name="engine">Custom IEngine implementation.</param>
        /// <param name="lexer">Custom IExpressionLexer implementation.</param>
        public void SetCustomEngine(IEngine engine, IExpressionLexer lexer)
        {
            // Recorded functions and aliases are emptied, not set back to null, and are not
            // replayed into the new engine. After a call with two nulls, registrations are again
            // recorded and pushed to each editor.
            ExceptionFunctions?.Clear();
            ExceptionItemFields?.Clear();
            ExceptionItemEngine = engine;
            ExceptionItemParser = lexer;
            foreach (KeyValuePair<string, LanmeTia> setter in this.dic)
            {
                setter.Value.SetCustomEngine(engine, lexer);
            }
        }

        /// <summary>
        /// Adds the custom function.
        /// </summary>
        /// <param name="items">Expression items.</param>
        /// <param name="function">Function.</param>
        /// <param name="minArgsCount">Min count of arguments.</param>
        /// <param name="maxArgsCount">Max count of arguments.</param>
        public void AddFunction(List<ExpressionItem> items, Func<List<object>, object> function, int minArgsCount, int maxArgsCount)
        {
            // SetCustomEngine handed this same lexer instance to the editors, so the function is
            // registered on it once and not recorded.
            if (ExceptionItemParser != null)
            {
                ExceptionItemParser.AddFunction(items, function, minArgsCount, maxArgsCount);
                return;
            }

            if (ExceptionFunctions is null)
            {
                ExceptionFunctions = new List<FunctionRegistration>();
            }

            // Recorded so SetupExpressionEditor can replay it into editors added later. The
            // overload choice below must match the replay there.
            ExceptionFunctions.Add(new FunctionRegistration(items, function, minArgsCount, maxArgsCount));
            // A single item with a fixed arity uses the overload without a maximum: min 2 and max
            // 2 give AddFunction(item, function, 2). Several items, or none, go through the list
            // overload.
            if (items.Count == 1)
            {
                if (minArgsCount == maxArgsCount)
                {
                    foreach (KeyValuePair<string, LanmeTia> setter in this.dic)
                    {
                        setter.Value.AddFunction(items[0], function, minArgsCount);
                    }
                }
                else
                {
                    foreach (KeyValuePair<string, LanmeTia> setter in this.dic)
                    {
                        setter.Value.AddFunction(items[0], function, minArgsCount, maxArgsCount);
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<string, LanmeTia> setter in this.dic)
                {
                    setter.Value.AddFunction(items, function, minArgsCount, maxArgsCount);
                }
            }
        }

        /// <summary>
        /// Adds the current editor the ability to understand context alias.
        /// The HighlightTextBox will notify you of errors as u type.
        /// </summary>
        /// <param name="field">Field to be added.</param>
        /// <param name="alias">Expression to be added.</param>
        public void AddAlias(string field, string alias)
        {
            // As with AddFunction, an alias for a custom engine goes to that engine only and is
            // not recorded.
            if (ExceptionItemEngine != null)
            {
                ExceptionItemEngine.AddAlias(field, alias);
                return;
            }

            if (ExceptionItemFields is null)
            {
                ExceptionItemFields = new List<KeyValuePair<string, string>>();
            }

            // Recorded for replay into later editors, then pushed to the current ones.
            ExceptionItemFields.Add(new KeyValuePair<string, string>(field, alias));
            foreach (KeyValuePair<string, LanmeTia> setter in this.dic)
            {
                setter.Value.AddAlias(field, alias);
            }
        }

        /// <summary>
        /// Reset all properties to default values.
        /// </summary>
        public void Reset()
        {
            // Each setter also pushes its value to existing editors. SetCustomEngine runs last and
            // empties the recorded functions and aliases.
            this.DataMember = null;
            this.DataSource = null;
            this.ItemContext = null;
            this.UnderlineErrors = true;
            this.SyntaxHighlighting = true;
            this.IntelliAutoCompletionEnabled = true;
            this.IntelliErrorsEnabled = true;
            this.IntelliDescriptionEnabled = true;
            this.IntelliSyntaxHighlightingEnabled = true;
            this.ShowErrorBox = true;
            this.SetCustomEngine(null, null);
        }

        /// <summary>
        /// Shows the about dialog.
        /// </summary>
        public void ShowAboutBox()
        {
            C1.Util.Licensing.ProviderInfo.ShowAboutBox(this);
        }

        private void DetachHandler(string column)
        {
            if (dic.ContainsKey(column))
            {
                this.dic[column].ExpressionChanged -= this.ExpressionChanged_EventHandler;
            }
        }

        private void ExpressionChanged_EventHandler(object sender, EventArgs e)
        {
            var exEditor = (LanmeTia)sender;
            // Linear search by reference; the first entry holding the sender supplies the column
            // name. The dialog's editor is set up without this handler, so its edits never reach
            // here.
            this.OnExpressionChanged(new ExpressionCollectionEventArgs(dic.First(x => x.Value == exEditor).Key, exEditor.Expression));
        }

        private object GetDataRow(object val)
        {
            if (val is DataRowView view)
            {
                return view.Row;
            }

            return val;
        }

        /// <summary>
        /// Copies the shared state onto an editor. Engine precedence is the custom engine and lexer
        /// pair, else the recorded aliases and functions, else the engine of copyProps.
        /// PrepareExpressionForm passes the column's editor as copyProps.
        /// </summary>
        private void SetupExpressionEditor(LanmeTia setter, bool handler = true, LanmeTia copyProps = null)
        {
            setter.DataMember = this.DataMember;
            setter.DataSource = this.DataSource;
            setter.ItemContext = this.ItemContext;
            setter.UnderlineErrors = this.UnderlineErrors;
            setter.SyntaxHighlighting = this.SyntaxHighlighting;
            setter.IntelliAutoCompletionEnabled = IntelliAutoCompletionEnabled;
            setter.IntelliErrorsEnabled = IntelliErrorsEnabled;
            setter.IntelliDescriptionEnabled = IntelliDescriptionEnabled;
            setter.IntelliSyntaxHighlightingEnabled = IntelliSyntaxHighlightingEnabled;
            setter.ShowErrorBox = ShowErrorBox;
            if (ExceptionItemEngine != null && ExceptionItemParser != null)
            {
                setter.SetCustomEngine(ExceptionItemEngine, ExceptionItemParser);
            }
            else if (ExceptionItemFields != null || ExceptionFunctions != null)
            {
                // Aliases are replayed before functions, each in registration order.
                if (ExceptionItemFields != null)
                {
                    foreach (KeyValuePair<string, string> item in ExceptionItemFields)
                    {
                        setter.AddAlias(item.Key, item.Value);
                    }
                }

                if (ExceptionFunctions != null)
                {
                    foreach (FunctionRegistration item in ExceptionFunctions)
                    {
                        // Mirrors the overload choice in AddFunction.
                        if (item.Items.Count == 1)
                        {
                            if (item.MinArgsCount == item.MaxArgsCount)
                            {
                                setter.AddFunction(item.Items[0], item.Function, item.MinArgsCount);
                            }
                            else
                            {
                                setter.AddFunction(item.Items[0], item.Function, item.MinArgsCount, item.MaxArgsCount);
                            }
                        }
                        else
                        {
                            setter.AddFunction(item.Items, item.Function, item.MinArgsCount, item.MaxArgsCount);
                        }
                    }
                }
            }
            else if (copyProps != null)
            {
                setter.CopyEngineFrom(copyProps);
            }

            // False for the dialog's editor, whose changes must not raise the collection's
            // ExpressionChanged.
            if (handler)
            {
                setter.ExpressionChanged += new EventHandler(this.ExpressionChanged_EventHandler);
            }
        }

        internal void PrepareExpressionForm(string expression, LanmeTia editor, string caption, bool showApplyButton, Point? location)
        {
            var form = EditorForm;
            // Clears state left by a previous opening before this column's settings are applied.
            form.Reset();
            SetupExpressionEditor(form.ExpressionEditor, false, editor);
            form.OpenLocation = location;
            // Assigned after setup, so the expression reaches an editor that already has the data
            // source, functions and aliases.
            form.Expression = expression;
            form.ShowApplyButton = showApplyButton;
            form.Text = caption;
        }

        internal string GetFormResult(string expression, LanmeTia editor, DialogResult dialogResult)
        {
            if (dialogResult == DialogResult.OK)
            {
                return EditorForm.Expression;
            }
            else
            {
                // Any result other than OK puts the pre-dialog expression back on the column's
                // editor, undoing changes made to it while the dialog was open.
                if (editor != null)
                {
                    editor.Expression = expression;
                }

                return expression;
            }
        }

        /// <summary>
        /// Releases the unmanaged resources allocated by the component and optionally disposes the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (KeyValuePair<string, LanmeTia> setter in this.dic)
                {
                    // Entries can be null when stored through the indexer.
                    if (setter.Value != null)
                    {
                        setter.Value.ExpressionChanged -= this.ExpressionChanged_EventHandler;
                        setter.Value.Dispose();
                    }
                }

                // Disposed only if it was ever created; reading EditorForm here would create one.
                theExpressionEditorForm?.Dispose();
            }

            base.Dispose(disposing);
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Yields KeyValuePair entries, not editors.
            return this.dic.GetEnumerator();
        }

        /// <summary>
        /// Return a <see cref="IEnumerator"/> object for iterating this class instance.
        /// </summary>
        /// <returns>Return an <see cref="IEnumerator"/> object.</returns>
        public Dictionary<string, LanmeTia>.Enumerator GetEnumerator()
        {
            // The struct enumerator lets foreach over the collection avoid boxing; the explicit
            // interface version boxes it.
            return this.dic.GetEnumerator();
        }

        #endregion

        #region IExtenderProvider implementation

        /// <summary>
        /// Gets a value indicating whether the provided object of specified type can be extended.
        /// </summary>
        /// <param name="obj">Object to check.</param>
        /// <returns>Value indicating whether the object of specifinition type can be extended.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool IExtenderProvider.CanExtend(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Matched by exact full type name, so no reference to the grid assembly is needed.
            // Subclasses of the grid are not extended.
            string typeName = obj.GetType().FullName;
            return FlexGridTypeNames.Contains(typeName);
        }

        /// <summary>
        /// Gets the <see cref="ExpressionEditorCollection"/> for the specified control.
        /// </summary>
        /// <param name="obj">The object for which the property value is to be retrieved.</param>
        /// <returns>Corresponding <see cref="ExpressionEditorCollection"/> object or null.</returns>
        public ExpressionEditorCollection GetExpressionEditorCollection(object obj)
        {
            // Only objects registered through SetExpressionEditorCollection with a non-null value
            // get this collection back.
            if (ObjectsExtended.Contains(obj))
            {
                return this;
            }

            return null;
        }

        /// <summary>
        /// Sets the <see cref="ExpressionEditorCollection"/> for the specified control.
        /// </summary>
        /// <param name="obj">The object for which the property value is to be set.</param>
        /// <param name="value">Value to set.</param>
        public void SetExpressionEditorCollection(object obj, ExpressionEditorCollection value)
        {
            // Objects that cannot be extended are ignored without error.
            if (((IExtenderProvider)this).CanExtend(obj))
            {
                if (ObjectsExtended.Contains(obj))
                {
                    // Membership tracks only null versus non-null: any non-null value registers
                    // the object with this collection.
                    if (value == null)
                    {
                        ObjectsExtended.Remove(obj);
                    }
                }
                else
                {
                    if (value != null)
                    {
                        ObjectsExtended.Add(obj);
                    }
                }

                // The object is notified on every call, even when membership did not change. The
                // method may be public or non-public but must be an instance method taking one
                // object. If none exists, NotImplementedException is thrown after membership has
                // been updated.
                var onExpressionEditorCollectionChangedMethod = obj.GetType().GetMethod("OnExpressionEditorCollectionChanged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Type[] { typeof(object) }, null);
                if (onExpressionEditorCollectionChangedMethod != null)
                {
                    onExpressionEditorCollectionChangedMethod.Invoke(obj, new object[] { value });
                }
                else
                {
                    throw new NotImplementedException(string.Format("The object {0} does not implement the required OnExpressionEditorCollectionChanged method", obj));
                }
            }
        }

        #endregion

        #region Nested class: ExpressionCollectionEventArgs

        /// <summary>
        /// <see cref="EventArgs"/> contains details about <see cref="ExpressionChanged"/> event.
        /// </summary>
        public class ExpressionCollectionEventArgs : EventArgs
        {
            /// <summary>
            /// Column name of changed expression.
            /// </summary>
            public readonly string Column;

            /// <summary>
            /// Expression of changed item.
            /// </summary>
            public readonly string Expression;

            /// <summary>
            /// Initialize class instance.
            /// </summary>
            /// <param name="columnName">Column name.</param>
            /// <param name="expression">Expressio of item.</param>
            public ExpressionCollectionEventArgs(string columnName, string expression)
            {
                this.Column = columnName;
                this.Expression = expression;
            }
        }

        #endregion

        #region Nested delegate: ExpressionColectionEventHandler
        /// <summary>
        /// Delegate for handling <see cref="ExpressionChanged"/> event.
        /// </summary>
        /// <param name="sender">The source of event.</param>
        /// <param name="e">A <see cref="ExpressionCollectionEventArgs" /> that contains the event
        /// data.</param>
        public delegate void ExpressionColectionEventHandler(object sender, ExpressionCollectionEventArgs e);
        #endregion

        #region Nested type: FunctionRegistration

        /// <summary>
        /// Holds the arguments of one AddFunction call for replay into later editors. The caller's
        /// item list is stored by reference, so later changes to it appear in the replay.
        /// </summary>
        private struct FunctionRegistration
        {
            private List<ExpressionItem> items;
            private Func<List<object>, object> function;
            private int minArgsCount;
            private int maxArgsCount;

            public FunctionRegistration(List<ExpressionItem> items, Func<List<object>, object> function, int minArgsCount, int maxArgsCount)
            {
                Items = items;
                Function = function;
                MinArgsCount = minArgsCount;
                MaxArgsCount = maxArgsCount;
            }

            public List<ExpressionItem> Items
            {
                readonly get => items;
                set
                {
                    items = value;
                }
            }
            public Func<List<object>, object> Function
            {
                readonly get => function;
                set
                {
                    function = value;
                }
            }
            public int MinArgsCount
            {
                readonly get => minArgsCount;
                set
                {
                    minArgsCount = value;
                }
            }
            public int MaxArgsCount
            {
                readonly get => maxArgsCount;
                set
                {
                    maxArgsCount = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Lookups use Equals, and each extended object is added at most once.
        /// </summary>
        private List<object> ObjectsExtended = new List<object>();
        private List<string> FlexGridTypeNames = new List<string>() { "C1.Win.FlexGrid.C1FlexGrid" };
        private List<FunctionRegistration> ExceptionFunctions;
        private List<KeyValuePair<string, string>> ExceptionItemFields;
    }
}
