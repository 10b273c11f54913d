/*
 * Drives a print-document component that is loaded at run time and reached only through
 * reflection: generating, printing, loading, tags, body text and page settings. The assembly and
 * the types looked up in it are static and shared. Init fills them after FindAssembly loads the
 * assembly, or after a component is assigned through the C1PrintDocument setter. Each public
 * operation first reads C1PrintDocument, which creates the component on first use and hooks its
 * DocumentStarting and LongOperation events. When no component is available, the operation returns
 * without doing anything. Printing and generating show a progress form that LongOperation updates
 * and can cancel, and only the call that created that form closes it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Drawing.Printing;
using System.Windows.Forms;
using C1.Win.Schedule.Localization;
using static C1.Win.Schedule.Localization.Strings;
using C1.Win.Schedule.Printing;

namespace C1.Schedule.Printing
{
    /// <summary>
    /// Represents a C1.FenleVel.C1PrintDocument wrapper.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PrintDocumentWrapper : IDisposable
    {
        /// <summary>
        /// Static fields filled by Init; each stays null while no assembly is loaded or when the
        /// assembly lacks that type name.
        /// </summary>
        internal static Type TagType;
        internal static Type TagInputParamsType;
        internal static Type TagStringInputParamsType;
        internal static Type TagDateTimeInputParamsType;
        internal static Type TagListInputParamsType;
        internal static Type TagBoolInputParamsType;
        internal static Type TagNumericInputParamsType;
        internal static Type TagListInputParamsItemType;

        private static Type _tagCollectionType;
        private static Assembly _pdAssembly;
        private static Type _c1pdocType;
        private static Type _c1pdocFormatType;
        private static Type _refreshModeEnumType;
        private static Type _c1PageSettingsType;
        private static Type _pageLayoutType;
        private static Type _docInfoType;
        private static Type _scriptingOptionsType;

        /// <summary>
        /// Set when Init fails; after that InitPdocAssembly neither retries the load nor shows the
        /// error again.
        /// </summary>
        private static bool _errorMessageDisplayed;

        /// <summary>
        /// The component instance, either created lazily by the C1PrintDocument getter or assigned
        /// through its setter, and disposed in Dispose.
        /// </summary>
        private Component _c1pdoc;
        private PrintInfo _info;
        /// <summary>
        /// Kept so the same delegate given to AddEventHandler can later be passed to
        /// RemoveEventHandler.
        /// </summary>
        private Delegate _handler;
        /// <summary>
        /// Non-null only while a progress form is shown; while it is null, the LongOperation
        /// handler only pumps messages.
        /// </summary>
        private PrintProgressForm _frm;
        private Form _parentForm;

        internal PrintDocumentWrapper(PrintInfo info)
        {
            this._info = info;
            // The private handler is bound as an EventHandler by reflection; with
            // throwOnBindFailure false, a failed bind leaves _handler null instead of throwing.
            MethodInfo mi = this.GetType().GetMethod("c1PrintDocument1_DocumentStarting",
                BindingFlags.NonPublic | BindingFlags.Instance);
            _handler = Delegate.CreateDelegate(typeof (EventHandler), this, mi, false);
        }

        private bool InitPdocAssembly()
        {
            // Init runs until it succeeds or fails once: after a failure the flag blocks later
            // attempts, and after a success the non-null assembly does.
            if (!_errorMessageDisplayed && _pdAssembly == null)
                _errorMessageDisplayed = !Init();
            return _pdAssembly != null;
        }

        private bool Init()
        {
            // The C1PrintDocument setter may already have set the assembly; in that case only the
            // type lookups below run.
            if (_pdAssembly == null)
            {
                string asmName = "C1.PrintDocument.8";
                try
                {
#pragma warning disable
                    _pdAssembly = FindAssembly(asmName, null);
#pragma warning restore
                }
                catch
                {
                    MessageBox.Show(string.Format(MiscStrings.Item("PrintdocInitializationFailed", _info.Scheduler.CalendarInfo.CultureInfo),
                        asmName), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    _pdAssembly = null;
                }
            }

            if (_pdAssembly == null)
                return false;

            // Assembly.GetType returns null for a name it lacks, so any of these fields can stay
            // null; the Load overloads that take a format check _c1pdocFormatType for that reason.
            _c1pdocType =   _pdAssembly.GetType("C1.FenleVel.C1PrintDocument");
            _c1pdocFormatType = _pdAssembly.GetType("C1.FenleVel.C1DocumentFormatEnum");
            _refreshModeEnumType = _pdAssembly.GetType("C1.FenleVel.RefreshModeEnum");
            _c1PageSettingsType = _pdAssembly.GetType("C1.FenleVel.C1PageSettings");
            _pageLayoutType = _pdAssembly.GetType("C1.FenleVel.PageLayout");
            _scriptingOptionsType = _pdAssembly.GetType("C1.FenleVel.Scripting.ScriptingOptions");
            _docInfoType = _pdAssembly.GetType("C1.FenleVel.DocumentInfo");

            TagType = _pdAssembly.GetType("C1.FenleVel.Tag");
            _tagCollectionType = _pdAssembly.GetType("C1.FenleVel.TagCollection");
            TagInputParamsType = _pdAssembly.GetType("C1.FenleVel.TagInputParams");
            TagStringInputParamsType = _pdAssembly.GetType("C1.FenleVel.TagStringInputParams");
            TagDateTimeInputParamsType = _pdAssembly.GetType("C1.FenleVel.TagDateTimeInputParams");
            TagListInputParamsType = _pdAssembly.GetType("C1.FenleVel.TagListInputParams");
            TagBoolInputParamsType = _pdAssembly.GetType("C1.FenleVel.TagBoolInputParams");
            TagNumericInputParamsType = _pdAssembly.GetType("C1.FenleVel.TagNumericInputParams");
            TagListInputParamsItemType = _pdAssembly.GetType("C1.FenleVel.TagListInputParamsItem");

            return true;
        }

		///<summary> 
		///Loads specified assembly. 
		///</summary> 
		///<param name="assemblyName">Part of the assembly name.</param> 
		///<param name="assemblyPublicToken">Part of the assembly public token.</param> 
        ///<returns>Loaded assembly if successful.</returns> 
        internal static Assembly FindAssembly(string assemblyName, string assemblyPublicToken)
        {
            Assembly result;

            // A loaded assembly is returned if its full name contains the given text and also
            // contains the token when one is given; with a null or empty token, any name match is
            // returned.
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                if (asm.FullName.Contains(assemblyName))
                    if (string.IsNullOrEmpty(assemblyPublicToken) || (!string.IsNullOrEmpty(assemblyPublicToken) && asm.FullName.Contains(assemblyPublicToken)))
                        return asm;

            result = null;
            try
            {
                // Assembly.Load throws when nothing matches the name, which moves on to the
                // partial-name load.
                result = Assembly.Load(assemblyName);
            }
            catch
            {
                result = Assembly.LoadWithPartialName(assemblyName);
            }

            // The token is checked again against the newly loaded assembly; on a mismatch null is
            // returned, although the assembly stays loaded in the domain.
            if (result != null)
                if (string.IsNullOrEmpty(assemblyPublicToken) || (!String.IsNullOrEmpty(assemblyPublicToken) && result.FullName.Contains(assemblyPublicToken)))
                    return result;

            return null;
        }

        internal event EventHandler DocumentStarting;

        /// <summary>
        /// C1.FenleVel.C1PrintDocument component.
        /// </summary>
        [DefaultValue(null)]
        [C1Description("Printing.C1PrintDocument", "C1.FenleVel.C1PrintDocument component.")]
        public Component C1PrintDocument
        {
            get
            {
                // In design mode or with no scheduler, nothing is loaded or created, and only a
                // component assigned through the setter is returned.
                if (_info.Scheduler == null || _info.Scheduler.IsDesignMode)
                    return _c1pdoc;
                if (InitPdocAssembly() && _c1pdoc == null)
                {
                    // Handlers are attached right after creation; AddC1PrintDocumentHandler reads
                    // this property again, but _c1pdoc is already set, so no second instance is
                    // made.
                    _c1pdoc = (Component)Activator.CreateInstance(_c1pdocType);
                    if (_c1pdoc != null)
                        AddC1PrintDocumentHandler();
                }
                return _c1pdoc;
            }
            set
            {
                if (_c1pdoc != value)
                {
                    // Handlers come off the old component before it is replaced, so it stops
                    // forwarding its events to this wrapper.
                    if (_c1pdoc != null)
                        RemoveC1PrintDocumentHandler();
                    _c1pdoc = value;
                    if (_c1pdoc != null)
                    {
                        // A component assigned before any load supplies the assembly, and Init
                        // then fills the static types from it without searching.
                        if (_pdAssembly == null)
                        {
                            _pdAssembly = _c1pdoc.GetType().Assembly;
                            Init();
                        }
                        AddC1PrintDocumentHandler();
                    }
                }
            }
        }

        private void AddC1PrintDocumentHandler()
        {
            if (this.C1PrintDocument == null || _info.Scheduler == null || _info.Scheduler.IsDesignMode)
                return;

            EventInfo eventInfo = _c1pdocType.GetEvent("DocumentStarting");
            if (eventInfo != null)
                eventInfo.AddEventHandler(_c1pdoc, _handler);

            eventInfo = _c1pdocType.GetEvent("LongOperation");
            // The LongOperation handler is attached only when the event's delegate type is exactly
            // the one the handler is built as.
            if (eventInfo != null && eventInfo.EventHandlerType.Equals(typeof(C1.Win.LongOperationEventHandler)))
                eventInfo.AddEventHandler(_c1pdoc,
                    new C1.Win.LongOperationEventHandler(c1PrintDocument1_LongOperation));
        }

        private void RemoveC1PrintDocumentHandler()
        {
            if (this.C1PrintDocument == null || _info.Scheduler == null || _info.Scheduler.IsDesignMode)
                return;

            EventInfo eventInfo = _c1pdocType.GetEvent("DocumentStarting");
            if (eventInfo != null)
                eventInfo.RemoveEventHandler(_c1pdoc, _handler);

            eventInfo = _c1pdocType.GetEvent("LongOperation");
            // A new delegate with the same target and method compares equal to the one added
            // earlier, so this removes it.
            if (eventInfo != null && eventInfo.EventHandlerType.Equals(typeof(C1.Win.LongOperationEventHandler)))
                eventInfo.RemoveEventHandler(_c1pdoc,
                    new C1.Win.LongOperationEventHandler(c1PrintDocument1_LongOperation));
        }

        private void c1PrintDocument1_DocumentStarting(object sender, EventArgs e)
        {
            // Passes the component's DocumentStarting on to this wrapper's own event, with the
            // component as the sender.
            if (DocumentStarting != null)
                DocumentStarting(sender, e);
        }

        private void c1PrintDocument1_LongOperation(object sender, EventArgs e)
        {
            // Pumps pending window messages during long operations, so the progress form can
            // repaint and take the cancel click; this runs even when there is no progress form.
            Application.DoEvents();

            if (_frm == null)
                return;

            C1.Win.LongOperationEventArgs eventArgs = e as C1.Win.LongOperationEventArgs;
            if (eventArgs != null)
            {
                _frm.Progress = eventArgs.Complete;
                // A cancel click is passed on only when the operation reports that it can be
                // cancelled; otherwise the operation goes on.
                if (_frm.CancelClicked && eventArgs.CanCancel)
                    eventArgs.Cancel = true;
            }
        }

        /// <summary>
        /// Returns true only when this call created the form, so nested callers know who must close
        /// it. Print shows the form first, so the Generate it then calls gets false and leaves the
        /// form open for Print to hide.
        /// </summary>
        private bool ShowProgressForm()
        {
            if (!this._info.ShowProgressForm)
                return false;

            bool created = false;
            if (_frm == null)
            {
                _frm = new PrintProgressForm(this._info);
                created = true;
			}
            _frm.Show();
            Application.DoEvents();

            // The parent form is looked up once and cached; its Activated handler brings the
            // progress form back to the front whenever the parent is activated.
            if (_parentForm == null)
                _parentForm = _info.Scheduler.FindForm();
            if (_parentForm != null)
                _parentForm.Activated += frm_Activated;
            return created;
        }

        private void HideProgressForm()
        {
            // Unsubscribes before closing, so activating the parent no longer calls frm_Activated.
            if (_parentForm != null)
                _parentForm.Activated -= frm_Activated;

            CloseProgressForm();
        }

        private void frm_Activated(object sender, EventArgs e)
        {
            if (_frm != null)
                _frm.Activate();
        }

        private void CloseProgressForm()
        {
            if (_frm != null)
            {
                _frm.Close();
                _frm.Dispose();
                _frm = null;
            }
        }

        private void SetProgressFormText(string value)
        {
            if (_frm != null)
            {
                _frm.TxtPrinting = value;
                Application.DoEvents();
                // An empty text also serves as the signal to hide the progress form.
                if (value == "")
                    HideProgressForm();
            }
        }

        /// <summary>
        /// Gets a C1.FenleVel.DocumentInfo property value.
        /// </summary>
        public object GetDocumentInfoProperty(string propertyName)
        {
            if (C1PrintDocument == null)
                return null;

            // Returns null when the component has no DocumentInfo property, when the info object
            // is null, or when the named property is absent or null; any other value comes back as
            // its ToString text.
            PropertyInfo pi = _c1pdocType.GetProperty("DocumentInfo");
            if (pi != null)
            {
                Object di = pi.GetValue(_c1pdoc, null);
                if (di != null)
                {
#pragma warning disable
                    PropertyInfo dpi = _docInfoType.GetProperty(propertyName);
                    object value = dpi == null ? null : dpi.GetValue(di, null);
                    return value == null ? null : value.ToString();
#pragma warning restore
                }
            }
            return null;
        }

        /// <summary>
        /// Add an external assembly to the ExternalAssemblies collection.
        /// </summary>
        public void AddExternalAssembly(string assemblyName)
        {
            if (C1PrintDocument == null)
                return;

            PropertyInfo pi = _c1pdocType.GetProperty("ScriptingOptions");
            if (pi != null)
            {
                Object scrOptions = pi.GetValue(_c1pdoc, null);
                if (scrOptions != null)
                {
                    // The ExternalAssemblies list is changed in place on the document's scripting
                    // options, and a name already in it is not added twice.
                    pi = _scriptingOptionsType.GetProperty("ExternalAssemblies");
                    if (pi != null)
                    {
                        System.Collections.Specialized.StringCollection currCol =
                            (System.Collections.Specialized.StringCollection)pi.GetValue(scrOptions, null);
                        if (currCol != null && !currCol.Contains(assemblyName))
                            currCol.Add(assemblyName);
                    }
                }
            }
        }

        private void AddOwnAssembly()
        {
            // Module.Name is the file name of the module that holds this type, and that name is
            // what gets registered.
            AddExternalAssembly(this.GetType().Module.Name);
        }

        /// <summary>
        /// Loads the document from a stream.
        /// </summary>
        public void Load(Stream stream)
        {
            if (C1PrintDocument == null)
                return;

            // Each Load overload looks up the component's Load method by exact parameter types and
            // does nothing if there is none; after a load, this wrapper's module is added to the
            // document's external assemblies.
            MethodInfo mi = _c1pdocType.GetMethod("Load", new Type[] {typeof (Stream)});
            if (mi != null)
            {
                mi.Invoke(_c1pdoc, new object[] {stream});
                AddOwnAssembly();
            }
        }

        /// <summary>
        /// Loads the document from a stream in the specified format.
        /// </summary>
        public void Load(Stream stream, object documentFormat)
        {
            // The format overloads also need the format enum type, because it is part of the
            // looked-up signature.
            if (C1PrintDocument == null || _c1pdocFormatType == null)
                return;

            MethodInfo mi = _c1pdocType.GetMethod("Load", new Type[] {typeof (Stream), _c1pdocFormatType});
            if (mi != null)
            {
                mi.Invoke(_c1pdoc, new object[] {stream, documentFormat});
                AddOwnAssembly();
            }
        }

        /// <summary>
        /// Loads the document from a file.
        /// </summary>
        public void Load(string fileName)
        {
            if (C1PrintDocument == null)
                return;

            MethodInfo mi = _c1pdocType.GetMethod("Load", new Type[] {typeof (string)});
            if (mi != null)
            {
                mi.Invoke(_c1pdoc, new object[] {fileName});
                AddOwnAssembly();
            }
        }

        /// <summary>
        /// Loads the document from a file in the specified format.
        /// </summary>
        public void Load(string fileName, object documentFormat)
        {
            if (C1PrintDocument == null || _c1pdocFormatType == null)
                return;

            MethodInfo mi = _c1pdocType.GetMethod("Load", new Type[] {typeof (string), _c1pdocFormatType});
            if (mi != null)
            {
                mi.Invoke(_c1pdoc, new object[] {fileName, documentFormat});
                AddOwnAssembly();
            }
        }

        /// <summary>
        /// Prints the document.
        /// </summary>
        public void Print()
        {
            if (C1PrintDocument == null)
                return;

            MethodInfo mi = _c1pdocType.GetMethod("Print", new Type[]
                {Type.GetType("System.Drawing.Printing.PrinterSettings, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")});
            if (mi != null)
            {
                // Order for every Print overload: show the progress form, generate the document
                // under it, switch the text to the localized printing message, print, then hide
                // the form.
                ShowProgressForm();
                Generate();
                SetProgressFormText(PrintingStrings.Item("Printing", _info.Scheduler.CalendarInfo.CultureInfo));
                // This overload hands the component a null PrinterSettings.
                mi.Invoke(_c1pdoc, new object[] {null});
                HideProgressForm();
            }
        }

        /// <summary>
        /// Prints the document using the specified printer settings.
        /// </summary>
        public void Print(PrinterSettings printerSettings)
        {
            if (C1PrintDocument == null)
                return;

            MethodInfo mi = _c1pdocType.GetMethod("Print", new Type[] {typeof (PrinterSettings)});
            if (mi != null)
            {
                // A null argument becomes a new PrinterSettings, which starts out describing the
                // system default printer.
                if (printerSettings == null)
                    printerSettings = new PrinterSettings();
                ShowProgressForm();
                Generate();
                SetProgressFormText(PrintingStrings.Item("Printing", _info.Scheduler.CalendarInfo.CultureInfo));
                mi.Invoke(_c1pdoc, new object[] {printerSettings});
                HideProgressForm();
            }
        }

        /// <summary>
        /// Prints the document using the specified printer settings.
        /// </summary>
        public void Print(PrinterSettings printerSettings, bool showProgress)
        {
            if (C1PrintDocument == null)
                return;

            MethodInfo mi = _c1pdocType.GetMethod("Print", new Type[] {typeof (PrinterSettings), typeof (bool)});
            if (mi != null)
            {
                ShowProgressForm();
                Generate();
                SetProgressFormText(PrintingStrings.Item("Printing", _info.Scheduler.CalendarInfo.CultureInfo));
                // showProgress goes to the component; the wrapper's own progress form is shown
                // regardless, whenever PrintInfo.ShowProgressForm allows it.
                mi.Invoke(_c1pdoc, new object[] {printerSettings, showProgress});
                HideProgressForm();
            }
        }

        /// <summary>
        /// Prints the document using the specified printer and page settings.
        /// </summary>
        public void Print(PrinterSettings printerSettings, PageSettings defaultPageSettings, bool showProgress)
        {
            if (C1PrintDocument == null)
                return;

            MethodInfo mi = _c1pdocType.GetMethod("Print",
                new Type[] {typeof (PrinterSettings), typeof (PageSettings), typeof (bool)});
            if (mi != null)
            {
                ShowProgressForm();
                Generate();
                SetProgressFormText(PrintingStrings.Item("Printing", _info.Scheduler.CalendarInfo.CultureInfo));
                mi.Invoke(_c1pdoc, new object[] {printerSettings, defaultPageSettings, showProgress});
                HideProgressForm();
            }
        }

        /// <summary>
        /// Generates a document.
        /// </summary>
        public bool Generate()
        {
            if (C1PrintDocument == null)
                return false;

            // The value returned by the invoked Generate becomes this method's result; false comes
            // back when the component or the method is missing.
            MethodInfo mi = _c1pdocType.GetMethod("Generate", new Type[] {_refreshModeEnumType});
            if (mi != null)
            {
                bool closeFrmOnFinish = false;
                try
                {
                    // The finally block hides the form only when this call created it, so a form
                    // opened by a calling Print stays up; the hiding also runs if generation
                    // throws.
                    closeFrmOnFinish = ShowProgressForm();
#pragma warning disable
                    return (bool) mi.Invoke(_c1pdoc, new object[] {1});
#pragma warning restore
                }
                finally
                {
                    if (closeFrmOnFinish)
                        HideProgressForm();
                }
            }
            return false;
        }

        /// <summary>
        /// Reads tags from the C1 document.
        /// </summary>
        public void ReadTags(ref System.Collections.Generic.Dictionary<String, TagInfo> tags)
        {
            if (C1PrintDocument == null)
                return;

            PropertyInfo pi = _c1pdocType.GetProperty("Tags");
            if (pi != null)
            {
                Object coll = pi.GetValue(_c1pdoc, null);
                if (coll != null)
                {
#pragma warning disable
                    // The collection's Count and its int indexer are read by reflection, one
                    // position at a time.
                    int count = (int) _tagCollectionType.GetProperty("Count").GetValue(coll, null);
#pragma warning restore
                    for (int i = 0; i < count; i++)
                    {
                        TagInfo ti =
                            new TagInfo(
                                _tagCollectionType.GetProperty("Item", new Type[] {typeof (int)}).GetValue(coll, new object[] {i}));
                        // A new name is added; a name already present with the same Type is merged
                        // into the existing entry; a name present with a different Type has its
                        // entry replaced.
                        if (!tags.ContainsKey(ti.Name))
                            tags.Add(ti.Name, ti);
                        else if (tags[ti.Name].Type == ti.Type)
                            tags[ti.Name].Merge(ti);
                        else
                            tags[ti.Name] = ti;
                    }
                }
            }
        }

        /// <summary>
        /// Sets tag in the C1 document. The tag must exist in the document.
        /// </summary>
        /// <param name="name">The name of the tag.</param>
        /// <param name="value">The tag value.</param>
        public void SetDocumentTag(string name, object value)
        {
            if (C1PrintDocument == null)
                return;

            object coll = _c1pdocType.GetProperty("Tags").GetValue(_c1pdoc, null);
            // The string indexer is chosen by asking for an Item property that returns TagType and
            // takes a string, which tells it apart from the int indexer used in ReadTags.
            object tag = _tagCollectionType.GetProperty("Item", TagType, new Type[] {typeof (String)})
                .GetValue(coll, new object[] {name});
            TagType.GetProperty("Value").SetValue(tag, value, null);
        }

		/// <summary>
		/// Adds a tag in the C1 document.
		/// </summary>
		/// <param name="name">The name of the tag.</param>
		/// <param name="value">The tag value.</param>
        public void AddDocumentTag(string name, object value)
		{
			if (C1PrintDocument == null)
				return;

			// The tag is built with the constructor that takes a name and a value, then passed to
			// the collection's Add overload for TagType.
			object tag = Activator.CreateInstance(TagType, new object[] {name, value});
			MethodInfo mi = _tagCollectionType.GetMethod("Add", new Type[] {TagType});
			if (mi != null)
				mi.Invoke(_c1pdocType.GetProperty("Tags").GetValue(_c1pdoc, null), new object[] {tag});
		}

        /// <summary>
        /// Replaces the content of the C1 document's body with one text block per given text.
        /// </summary>
        /// <param name="texts">The texts of the blocks.</param>
        public void SetBodyTexts(System.Collections.Generic.IEnumerable<string> texts)
        {
            if (C1PrintDocument == null)
                return;

            object body = _c1pdocType.GetProperty("Body").GetValue(_c1pdoc, null);
            object children = body.GetType().GetProperty("Children").GetValue(body, null);
            // Existing body content is cleared first, so the body ends with exactly one text block
            // per string, in enumeration order; an empty sequence leaves the body empty.
            children.GetType().GetMethod("Clear").Invoke(children, null);
            Type textType = _pdAssembly.GetType("C1.FenleVel.RenderText");
            MethodInfo mi = children.GetType().GetMethod("Add");
            foreach (string text in texts)
                mi.Invoke(children, new object[] {Activator.CreateInstance(textType, new object[] {text})});
        }

        /// <summary>
        /// Clears the document.
        /// </summary>
        public void Clear()
        {
            if (C1PrintDocument == null)
                return;

            MethodInfo mi = _c1pdocType.GetMethod("Clear");
            if (mi != null)
                mi.Invoke(_c1pdoc, null);
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing && _c1pdoc != null)
            {
                // Disposing the component and clearing the field lets a later read of
                // C1PrintDocument create a fresh component, when not in design mode.
                _c1pdoc.Dispose();
                _c1pdoc = null;
            }
        }

        /// <summary>
        /// Sets PageSettings for the document.
        /// </summary>
        internal void SetPageSettings(PageSettings value)
        {
            if (C1PrintDocument == null || value == null)
                return;

            Object pageLayout = _c1pdocType.GetProperty("PageLayout").GetValue(_c1pdoc, null);
            // The PageSettings is wrapped in the library's page-settings type through the
            // constructor that takes a PageSettings, then stored on the document's PageLayout.
            _pageLayoutType.GetProperty("PageSettings").SetValue(pageLayout, Activator.CreateInstance(_c1PageSettingsType, value), null);
        }

        /// <summary>
        /// Gets PageSettings for the document.
        /// </summary>
        internal PageSettings GetPageSettings()
        {
            if (C1PrintDocument == null)
                return null;

            Object pageLayout = _c1pdocType.GetProperty("PageLayout").GetValue(_c1pdoc, null);
            object c1PS = _pageLayoutType.GetProperty("PageSettings").GetValue(pageLayout, null);
            // Conversion back goes through ToPageSettings, which takes the document; null comes
            // back when that method is missing or its result is not a PageSettings.
            MethodInfo mi = _c1PageSettingsType.GetMethod("ToPageSettings", new Type[] {_c1pdocType});
            if (mi != null)
                return mi.Invoke(c1PS, new object[] {_c1pdoc}) as PageSettings;
            return null;
        }
    }
}
