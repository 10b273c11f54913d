/*
 * Applies an ordered list of conditional formatting rules to any number of attached
 * IFormattableView objects. Attach subscribes to each view's ItemFormatting and DataChanged events
 * and creates a FormattableViewSource that mirrors Rules index by index. OnRuleChanged keeps every
 * mirror in step as rules are added, deleted, moved or changed. When a view formats an item,
 * OnItemFormatting evaluates each enabled rule through that view's calc engine and merges the
 * styles of rules that return true, placing gradient points within each rule's value range.
 * BeginUpdate and EndUpdate nest through a counter; while it is above zero, views are not redrawn
 * and field names are not rebuilt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using C1.CalcEngine;
using C1.Win.CoditionalFormatting;
using C1.Win.RulesManager;
using C1.Win.RulesManager.Model;

internal class FormattingRuleManager : BaseNotifyPropertyChanged, IRuleEngine, INotifyPropertyChanged, IUpdatable, IDisposable
{
    /// <summary>
    /// Counts nested BeginUpdate calls; IsUpdating is true while it is not zero.
    /// </summary>
    private int _suspendCount = 0;
    /// <summary>
    /// Field names offered for expressions. The list starts with CurrentValue, the same name the
    /// field sources get as VirtualFieldName, and keeps it first after every rebuild.
    /// </summary>
    private List<string> _names;
    private CultureInfo _cultureInfo = CultureInfo.CurrentCulture;
    /// <summary>
    /// One entry per attached view, each holding rule snapshots in the same order as Rules, so a
    /// rule index in Rules is also its snapshot index.
    /// </summary>
    private IList<FormattableViewSource> _sources;
    /// <summary>
    /// Backing delegate for BeforeTooltipShowEvent. The accessors below change it without a lock.
    /// </summary>
    private EventHandler<BeforeTooltipShowEventArgs> BeforeTooltipShow;
    #region constants

    private const string CURRENT = "CurrentValue";

    #endregion

    #region ctor
    public FormattingRuleManager()
    {
        _names = new List<string>() { CURRENT };
        _sources = new List<FormattableViewSource>();
        // Rules is already set by its property initializer when this runs, so its ListChanged
        // event can be hooked here.
        Store = new ExpressionEditorDialog(this);
        Rules.ListChanged += new ListChangedEventHandler(OnRuleChanged);
    }
    #endregion       

    #region Event handlers

    /// <summary>
    /// Event fired when a rule in the rule collection changes.
    /// </summary>
    public event ListChangedEventHandler RulesChanged;


    /// <summary>
    /// Occurs before the tooltip is displayed.
    /// </summary>
    public event EventHandler<BeforeTooltipShowEventArgs> BeforeTooltipShowEvent
    {
        add
        {
            EventHandler<BeforeTooltipShowEventArgs> handler = BeforeTooltipShow;
            EventHandler<BeforeTooltipShowEventArgs> prevHandler;

            // The new combined delegate is stored only if the field still holds the value that was
            // read. If another thread changed it in between, CompareExchange returns that newer
            // value and the loop combines again, so no handler is lost.
            do
            {
                prevHandler = handler;
                EventHandler<BeforeTooltipShowEventArgs> newhandler = (EventHandler<BeforeTooltipShowEventArgs>)Delegate.Combine(prevHandler, value);
                handler = Interlocked.CompareExchange(ref BeforeTooltipShow, newhandler, prevHandler);
            }
            while (handler != prevHandler);
        }
        remove
        {
            EventHandler<BeforeTooltipShowEventArgs> handler = BeforeTooltipShow;
            EventHandler<BeforeTooltipShowEventArgs> prevHandler;

            // Same retry loop as add, with Delegate.Remove in place of Delegate.Combine.
            do
            {
                prevHandler = handler;
                EventHandler<BeforeTooltipShowEventArgs> newhandler = (EventHandler<BeforeTooltipShowEventArgs>)Delegate.Remove(prevHandler, value);
                handler = Interlocked.CompareExchange(ref BeforeTooltipShow, newhandler, prevHandler);
            }
            while (handler != prevHandler);
        }
    }

    /// <summary>
    /// Raises the <see cref="BeforeTooltipShowEvent"/> event.
    /// </summary>
    /// <param name="e">A <see cref="BeforeTooltipShowEventArgs"/> that contains the event data.</param>
    protected void TooltipShowing(BeforeTooltipShowEventArgs e)
    {
        if (BeforeTooltipShow != null)
        {
            BeforeTooltipShow(this, e);
        }
    }

    /// <summary>
    /// Public entry that lets code outside the class raise BeforeTooltipShowEvent.
    /// </summary>
    public void RaiseTooltipShowing(BeforeTooltipShowEventArgs e)
    {
        TooltipShowing(e);
    }

    /// <summary>
    /// Occurs when the item at the given index is being created for the given view.
    /// </summary>
    /// <param name="sender">The view that the item is being created for.</param>
    /// <param name="e">A <see cref="ItemFormattingEventArgs"/> that contains the event data.</param>
    private void OnItemFormatting(object sender, ItemFormattingEventArgs e)
    {
        FormattableViewSource source = OfSources(sender);
        if (e == null || source == null || source.CalcEngine == null)
        {
            return;
        }

        // A style that already implements IItemStyleEx is merged into directly. Otherwise a
        // writable ItemStyle copy is built, only once a valid, enabled rule is reached.
        IItemStyleEx item = e.Style as IItemStyleEx;
        object result = null;
        bool booleanResult = false;
        bool matched = false;
        for (int i = 0; i < Rules.Count; i++)
        {
            IRule rule = Rules[i];
            if (rule.IsValid && rule.Enabled)
            {
                if (item == null && e.Style != null)
                {
                    item = new ItemStyle();
                    item.FontStyle = e.Style.FontStyle;
                    item.TextAlignment = e.Style.TextAlignment;
                    item.ForeColor = e.Style.ForeColor;
                    item.BorderColor = e.Style.BorderColor;
                    item.Icon = e.Style.Icon;
                }

                // Only rules whose AppliesTo covers this item and field are evaluated.
                if (CheckAppliesTo(e, rule))
                {
                    // set the current value.
                    FormattableViewFieldSource customValueEngine = source.CalcEngine.DataSource as FormattableViewFieldSource;
                    // The target field and CurrentIndex are set before the expression, so the
                    // evaluation reads the value of this item and field.
                    if (customValueEngine != null)
                    {
                        customValueEngine.TargetFieldName = e.Field;
                    }

                    source.CalcEngine.CurrentIndex = e.Item;

                    // set expression.
                    source.CalcEngine.Expression = rule.Expression;

                    // evaluate.
                    if (source.CalcEngine.TryEvaluate(out result))
                    {
                        // Only a boolean true counts as a match; other results and failed
                        // evaluations are skipped. The rule index i goes to the merge, so the
                        // gradient uses the value range of the snapshot at the same index.
                        if (result is bool && (booleanResult = (bool)result))
                        {
                            // matched.
                            item = MergeItemStyle(item, rule.Style, source, i);
                            matched = true;

                            // Gradient.Scale receives the item's own number, parsed with Culture,
                            // so the bar or colour can be placed against the rule's value range;
                            // text that does not parse, or no field source to read it from, leaves
                            // Scale unchanged.
                            if (item.Gradient != null)
                            {
                                string currentValue = customValueEngine?.ReadValue(e.Item, e.Field)?.ToString();
                                float val;
                                if (currentValue != null && float.TryParse(currentValue,
                                    NumberStyles.Float, this.Culture, out val))
                                {
                                    item.Gradient.Scale = val;
                                }
                            }

                            // StopIfTrue ends the walk here, so later rules cannot add to the
                            // style.
                            if (rule.StopIfTrue)
                            {
                                e.Style = item;
                                return;
                            }
                        }
                    }
                }
            }
        }

        // If no rule matched, the original style is returned unchanged, and a copy made for the
        // merge is dropped with its empty back colour.
        if (matched)
            e.Style = item;
    }

    private void OnDataChanged(object sender, ListChangedEventArgs e)
    {
        if (_sources.Count == 0)
        {
            return;
        }

        // Only the source of the view that raised the event is rebuilt. Its cached item count,
        // field names and value ranges are read again from the changed data.
        foreach (FormattableViewSource o in _sources)
        {
            if (o.FormattableView == sender)
            {
                o.RemoveRules(Rules, true);
            }
        }

        // Field names are rebuilt from every source, since a change in one view can add or drop
        // columns.
        UpdateFieldNames();
        Store.Reload();
        OnPropertyChanged("Sources");
    }

    private void OnRuleChanged(object sender, ListChangedEventArgs e)
    {
        IRule rule;
        // Each change type is passed to every source as the matching list edit, keeping the
        // snapshots aligned with Rules.
        switch (e.ListChangedType)
        {
            case ListChangedType.ItemAdded:
                rule = Rules[e.NewIndex];
                foreach (FormattableViewSource source in _sources)
                {
                    // Passing !IsUpdating stops the sources from redrawing their views while
                    // updates are suspended.
                    source.InsertRule(e.NewIndex, rule, !IsUpdating);
                }
                break;

            // For a deletion, NewIndex carries the position that was removed.
            case ListChangedType.ItemDeleted:
                foreach (FormattableViewSource source in _sources)
                {
                    source.RemoveAt(e.NewIndex, !IsUpdating);
                }
                break;

            case ListChangedType.ItemMoved:
                foreach (FormattableViewSource source in _sources)
                {
                    source.MoveRule(e.OldIndex, e.NewIndex, !IsUpdating);
                }
                break;

            case ListChangedType.ItemChanged:
                rule = Rules[e.NewIndex];
                foreach (FormattableViewSource source in _sources)
                {
                    source.ReplaceRule(e.NewIndex, rule, !IsUpdating);
                }
                break;

            // Resets and other change types rebuild every source's list from the whole of Rules.
            default:
                foreach (FormattableViewSource source in _sources)
                {
                    source.AddRules(Rules, !IsUpdating);
                }
                break;
        }

        // RulesChanged is raised only after all sources are updated, so its handlers see snapshots
        // that match Rules.
        if (RulesChanged != null)
        {
            RulesChanged(this, e);
        }

        OnPropertyChanged(nameof(Rules));
    }

    #endregion
           
    #region Overridden methods
    /// <summary>
    /// Raises the <see cref="BaseNotifyPropertyChanged.PropertyChanged"/> event.
    /// </summary>
    /// <param name="e">A <see cref="PropertyChangedEventArgs"/> that contains the event data.</param>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // An empty property name is treated as a change to everything, so every source rebuilds
        // its snapshots.
        if (string.IsNullOrEmpty(e.PropertyName))
        {
            foreach (var item in _sources)
            {
                item.AddRules(Rules, !IsUpdating);
            }
        }
    }
    #endregion

    #region Public properties

    /// <summary>
    /// Gets or sets a <see cref="CultureInfo"/> that contains information about the format of numbers.
    /// </summary>
    /// <remarks>
    /// The numerical rules take effect if the item's value is a number.
    /// </remarks>
    public CultureInfo Culture
    {
        get
        {
            return _cultureInfo;
        }
        set
        {
            // Value ranges depend on how cell text parses under the culture, so each source gets
            // the new culture and rebuilds its ranges.
            if (_cultureInfo != value)
            {
                _cultureInfo = value;
                foreach (FormattableViewSource item in _sources)
                {
                    item.Culture = Culture;
                    item.AddRules(Rules, !IsUpdating);
                }

                OnPropertyChanged(nameof(Culture));
            }
        }
    }

    /// <summary>
    /// Gets the data source of the first attached view.
    /// </summary>
    public object Tag
    {
        get
        {
            if (_sources == null || _sources.Count == 0)
            {
                return null;
            }

            // This is the field source of the first attached view, set as the calc engine's
            // DataSource.
            return _sources[0].CalcEngine.DataSource;
        }
    }

    /// <summary>
    /// Gets the list of available field names.
    /// </summary>
    public IEnumerable<string> FieldNames
    {
        get { return _names; }
    }

    /// <summary>
    /// Gets or sets the collection of rules.
    /// </summary>
    public RuleCollection Rules { get; private set; } = new RuleCollection();

    private IRuleHolder _customTooltip;

    /// <summary>
    /// Gets the object that is reloaded whenever the attached views change.
    /// </summary>
    public IRuleHolder Store
    {
        get { return _customTooltip; }
        private set
        {
            _customTooltip = value;
        }
    }

    /// <summary>
    /// Gets whether the manager is inside a <see cref="BeginUpdate"/>/<see cref="EndUpdate"/> block.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public bool IsUpdating
    {
        get { return _suspendCount != 0; }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Determines whether the specified source is in the view.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <returns><c>true</c> if <paramref name="source"/> is in the view; otherwise <c>false</c>.</returns>
    public bool IsAttached(object source)
    {
        // True only when source is an IFormattableView that has an entry in _sources.
        if(source is IFormattableView)
        {
            if (_sources.Count == 0)
                return false;
            IEnumerable<FormattableViewSource> targetsources = _sources.Where(x => x.FormattableView == source);
            if (targetsources == null || targetsources.Count() == 0)
            {
                return false;
            }
            return _sources.First() != null;
        }
        return false;
    }

    /// <summary>
    /// Adds a source.
    /// </summary>
    /// <param name="source">The (<see cref="IFormattableView"/>) object that the item is being created for.</param>
    public void Attach(object source)
    {
        IFormattableView view = source as IFormattableView;
        if (view != null)
        {
            // A view that is already attached is ignored, so its events never get a second pair of
            // handlers.
            foreach(var s in _sources)
            {
                if (s.FormattableView == source)
                    return;    
            }

            view.ItemFormatting += new EventHandler<ItemFormattingEventArgs>(OnItemFormatting);
            view.DataChanged += new ListChangedEventHandler(OnDataChanged);

            FormattableViewSource newsource = new FormattableViewSource(view);
            _sources.Add(newsource);
            // The snapshots are built before the field names are merged and Store is reloaded. The
            // merge is skipped while updating.
            newsource.AddRules(this.Rules, !IsUpdating);
            UpdateFieldNames(newsource);
            Store.Reload();
            OnPropertyChanged("Sources");
        }
    }

    /// <summary>
    /// Removes a source object that is being added with the view.
    /// </summary>
    /// <param name="source">The (<see cref="IFormattableView"/>)  object that the item is being removed from.</param>
    /// <param name="force">Whether to only detach the event handlers and keep the source.</param>
    public void Detach(object source, bool force = false)
    {            
        IFormattableView view = source as IFormattableView;
        if(view != null)
        {
            // Removing new delegate instances works because delegates compare equal when their
            // target and method match.
            view.ItemFormatting -= new EventHandler<ItemFormattingEventArgs>(OnItemFormatting);
            view.DataChanged -= new ListChangedEventHandler(OnDataChanged);

            // With force, only the event handlers are removed and the view keeps its entry in
            // _sources.
            if(force)
            {
                return;
            }

            // We can't remove item when enumerate _sources.
            for (int i = 0; i < _sources.Count; i++)
            {
                FormattableViewSource s = _sources[i];
                if (s.FormattableView == source)
                {
                    _sources.Remove(s);
                    // The field names are rebuilt from scratch, because names that only this view
                    // had must go.
                    UpdateFieldNames();
                    Store.Reload();

                    // The handlers are already removed, so this redraw no longer passes through
                    // OnItemFormatting.
                    if (!IsUpdating)
                    {
                        s.Clear();
                    }

                    OnPropertyChanged("Sources");
                }
            }
        }
    }

    /// <summary>
    /// Whether the source is an <see cref="IFormattableView"/> instance.
    /// </summary>
    /// <param name="source">The object to determine.</param>
    public bool CanAttach(object source)
    {
        return source as IFormattableView != null;
    }

    /// <summary>
    /// Suspends the updates of the views.
    /// </summary>
    public virtual void BeginUpdate()
    {
        // Each call must be matched by EndUpdate before views refresh again.
        _suspendCount++;
    }

    /// <summary>
    /// Resumes the updates of the views.
    /// </summary>
    public virtual void EndUpdate()
    {
        // Unbalanced calls are clamped. EndUpdate without BeginUpdate takes the count to -1,
        // resets it to 0 and still sends the full notification, which makes every source rebuild
        // its snapshots.
        if (--_suspendCount <= 0)
        {
            _suspendCount = 0;
            OnPropertyChanged(string.Empty);
        }
    }

    #endregion

    #region Private methods
    private FormattableViewSource OfSources(object source)
    {
        object obj = source;
        if(obj is IFormattableView)
        {
            if (_sources.Count == 0)
                return null;
            // Returns the entry whose FormattableView is the sender.
            return _sources.Where(x => x.FormattableView == obj).First();
        }
        return null;
    }

    private void UpdateFieldNames(FormattableViewSource source)
    {
        // Returns without change while updating, so _names can lag until the next rebuild outside
        // an update.
        if (IsUpdating || source == null)
        {
            return;
        }

        foreach (var name in source.FormattableView.GetFieldNames())
        {
            // Names are added once, in the order they first appear across sources.
            if (!_names.Contains(name))
            {
                _names.Add(name);
            }
        }
    }

    private void UpdateFieldNames()
    {
        if (IsUpdating)
        {
            return;
        }

        // CurrentValue is put back first before the sources add their names.
        _names.Clear();
        _names.Add(CURRENT);

        foreach (FormattableViewSource source in _sources)
        {
            UpdateFieldNames(source);
        }
    }
    #endregion

    #region internal methods
    /// <summary>
    /// Folds one matched rule's style into the style built so far. The first match is cloned whole;
    /// later matches only fill what earlier ones left empty, so rules earlier in the list win.
    /// Gradient points are given numbers from the value range of rule index in source.
    /// </summary>
    private static IItemStyleEx MergeItemStyle(IItemStyleEx destination, IItemStyleEx from, IRuleSheet source, int index)
    {
        // A rule with no style changes nothing.
        if (from == null)
        {
            return destination;
        }

        // First match: the clone keeps all of the rule's style, and each gradient point list is
        // placed within this rule's range.
        if (destination == null)
        {
            destination = (IItemStyleEx)from.Clone();

            // Apply custom values range
            if (destination.Gradient != null)
            {
                ValueRange range = source.GetRuleAt(index);
                if (destination.Gradient.BackgroundPoints != null)
                {
                    for (int j = 0; j < destination.Gradient.BackgroundPoints.Length; j++)
                    {
                        destination.Gradient.BackgroundPoints[j] = ApplyValue(destination.Gradient.BackgroundPoints[j], range);
                    }
                }
                if (destination.Gradient.HistogramPoints != null)
                {
                    for (int j = 0; j < destination.Gradient.HistogramPoints.Length; j++)
                    {
                        destination.Gradient.HistogramPoints[j] = ApplyValue(destination.Gradient.HistogramPoints[j], range);
                    }
                }
                if (destination.Gradient.IconPoints != null)
                {
                    for (int j = 0; j < destination.Gradient.IconPoints.Length; j++)
                    {
                        destination.Gradient.IconPoints[j] = ApplyValue(destination.Gradient.IconPoints[j], range);
                    }
                }
            }

            return destination;
        }
         
        // Font styles are combined with OR. Colours and alignment are taken from the rule only
        // where they are still empty or default.
        destination.FontStyle |= from.FontStyle;

        if (destination.ForeColor.IsEmpty)
        {
            destination.ForeColor = from.ForeColor;
        }

        if (destination.BorderColor.IsEmpty)
        {
            destination.BorderColor = from.BorderColor;
        }

        if (destination.TextAlignment == default(System.Drawing.ContentAlignment))
        {
            destination.TextAlignment = from.TextAlignment;
        }

        if (from.Gradient != null)
        {
            // The range is read from this rule's own snapshot, not from the rule that supplied the
            // existing gradient.
            ValueRange range = source.GetRuleAt(index);
            // The gradient of 'from' is copied here, and its points are rescaled to this rule's range.
            if (destination.Gradient == null)
            {
                destination.Gradient = (GradientSettings)from.Gradient.Clone();
                if (destination.Gradient.BackgroundPoints != null)
                {
                    for (int j = 0; j < destination.Gradient.BackgroundPoints.Length; j++)
                    {
                        destination.Gradient.BackgroundPoints[j] = ApplyValue(destination.Gradient.BackgroundPoints[j], range);
                    }
                }
                if (destination.Gradient.HistogramPoints != null)
                {
                    for (int j = 0; j < destination.Gradient.HistogramPoints.Length; j++)
                    {
                        destination.Gradient.HistogramPoints[j] = ApplyValue(destination.Gradient.HistogramPoints[j], range);
                    }
                }
                if (destination.Gradient.IconPoints != null)
                {
                    for (int j = 0; j < destination.Gradient.IconPoints.Length; j++)
                    {
                        destination.Gradient.IconPoints[j] = ApplyValue(destination.Gradient.IconPoints[j], range);
                    }
                }
            }
            else
            {
                // An existing gradient only receives background points when it has none.
                if (destination.Gradient.BackgroundPoints == null || destination.Gradient.BackgroundPoints.Length == 0)
                {
                    if (from.Gradient.BackgroundPoints != null && from.Gradient.BackgroundPoints.Length > 0)
                    {
                        destination.Gradient.BackgroundPoints = new GradientPoint[from.Gradient.BackgroundPoints.Length];
                        for (int i = 0; i < from.Gradient.BackgroundPoints.Length; i++)
                        {
                            destination.Gradient.BackgroundPoints[i] = ApplyValue(from.Gradient.BackgroundPoints[i], range);
                        }
                    }
                }

                // An empty histogram colour means no histogram yet, so the colour, the gradient
                // flag and the points all come from this rule together.
                if (destination.Gradient.HistogramColor.IsEmpty)
                {
                    destination.Gradient.HistogramColor = from.Gradient.HistogramColor;
                    destination.Gradient.IsGradientHistogram = from.Gradient.IsGradientHistogram;
                    if (from.Gradient.HistogramPoints != null && from.Gradient.HistogramPoints.Length > 0)
                    {
                        destination.Gradient.HistogramPoints = new GradientPoint[from.Gradient.HistogramPoints.Length];
                        for (int i = 0; i < from.Gradient.HistogramPoints.Length; i++)
                        {
                            destination.Gradient.HistogramPoints[i] = ApplyValue(from.Gradient.HistogramPoints[i], range);
                        }
                    }
                }

                // Icon points are taken only together with an icon list, when no list has been set
                // yet.
                if (destination.Gradient.IconList == IconListKey.None)
                {
                    destination.Gradient.IconList = from.Gradient.IconList;
                    if (from.Gradient.IconPoints != null && from.Gradient.IconPoints.Length > 0)
                    {
                        destination.Gradient.IconPoints = new GradientPoint[from.Gradient.IconPoints.Length];
                        for (int i = 0; i < from.Gradient.IconPoints.Length; i++)
                        {
                            destination.Gradient.IconPoints[i] = ApplyValue(from.Gradient.IconPoints[i], range);
                        }
                    }
                }
            }

        }

        // The rule's plain icon is used only when no icon list is set and no icon is present yet.
        if (destination.Gradient == null || destination.Gradient.IconList == IconListKey.None)
        {
            if (destination.Icon == null)
            {
                destination.Icon = from.Icon;
            }
        }

        // The rule's back colour is taken only if no background gradient point of non-default type
        // has a visible, non-transparent colour. Such a point already supplies the background.
        if (destination.BackColor.IsEmpty)
        {
            bool transparent = true;
            if (destination.Gradient != null && destination.Gradient.BackgroundPoints != null && destination.Gradient.BackgroundPoints.Length > 0)
            {
                foreach (GradientPoint p in destination.Gradient.BackgroundPoints)
                {
                    if (p.Type != default(GradientPointType))
                    {
                        if (!p.Color.IsEmpty && p.Color != System.Drawing.Color.Transparent)
                        {
                            transparent = false;
                        }
                    }
                }
            }

            if (transparent)
            {
                destination.BackColor = from.BackColor;
            }
        }

        return destination;
    }

    /// <summary>
    /// Turns a point's setting into a number within the range. MaxValue and MinValue take the range
    /// ends, Percent interpolates between them, and other types keep their own Value.
    /// </summary>
    private static GradientPoint ApplyValue(GradientPoint point, ValueRange source)
    {
        switch (point.Type)
        {
            case GradientPointType.MaxValue:
                point.NumericValue = source.Max;
                break;
            case GradientPointType.MinValue:
                point.NumericValue = source.Min;
                break;
            case GradientPointType.Percent:
                // Value is a percentage. With Min 10, Max 50 and Value 25, the result is 10 + 40 ×
                // 0.25 = 20.
                point.NumericValue = source.Min + (source.Max - source.Min) * (point.Value * 0.01f);
                break;
            default:
                point.NumericValue = point.Value;
                break;
        }

        return point;
    }

    private bool CheckAppliesTo(ItemFormattingEventArgs e, IRule rule)
    {
        // A rule without AppliesTo applies nowhere.
        if (rule?.AppliesTo == null)
        {
            return false;
        }

        // An empty AppliesTo applies to every item and field, as GetValueRange also treats it.
        if (rule.AppliesTo.Count == 0)
        {
            return true;
        }

        // One range that contains the item and field is enough; null entries are skipped.
        foreach (IItemRange range in rule.AppliesTo)
        {
            if (range != null && range.IsInRange(e.Item, e.Field))
            {
                return true;
            }
        }

        return false;
    }
    #endregion

    #region IDisposable implementation

    /// <summary>
    /// Releases all resources used by this <see cref="FormattingRuleManager"/>.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases the unmanaged resources used by this <see cref="FormattingRuleManager"/>.
    /// </summary>
    /// <param name="disposing">
    /// True to release both managed and unmanaged resources; false to release
    /// only unmanaged resources.
    /// </param>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // BeginUpdate stops the views from redrawing at each detach and at the clearing of
            // Rules.
            BeginUpdate();
            if (_sources.Count > 0)
            {
                // Walks backwards by index over _sources.
                for (int i = _sources.Count - 1; i >= 0; i--)
                {
                    // disposing is true here and is passed as force, so each view only loses its
                    // event handlers.
                    Detach(_sources[i].FormattableView, disposing);
                }
            }

            if (Rules != null)
            {
                // The handler is removed before Clear, so clearing the rules does not go through
                // OnRuleChanged.
                Rules.ListChanged -= new ListChangedEventHandler(OnRuleChanged);
                Rules.Clear();
            }
            // Closes the block opened above. At count zero it sends the empty-name notification.
            EndUpdate();
        }
    }
    #endregion
}
