/*
 * Holds one shared, lazily created catalog that supplies the rules manager's caption strings and
 * its icon images through the IRulesLocalizer interface. Reading Instance the first time runs the
 * private constructor, which calls CreateIconTemplates once to fill every caption from
 * C1IconTemplate members and to load each image list from resources embedded in the executing
 * assembly. The two private GetIconList overloads build those lists from numbered file names, and
 * the public GetIconList later maps an IconListKey to one of the stored lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Reflection;
using C1.Win.RulesManager;

/// <summary>
/// All values are fixed when the instance is built, because every property has a private setter
/// that only CreateIconTemplates assigns.
/// </summary>
internal class IconCatalog : IRulesLocalizer
{
    /// <summary>
    /// Stays null until the first read of Instance, then keeps the one catalog for every later
    /// read.
    /// </summary>
    private static IconCatalog _instance;

    /// <summary>
    /// Being private, this constructor can only run through Instance, so the work in
    /// CreateIconTemplates happens once per process.
    /// </summary>
    private IconCatalog()
    {
        this.CreateIconTemplates();
    }

    public static IconCatalog Instance
    {
        get
        {
            // On the first call this creates the catalog and loads every image, so that first call
            // is the costly one; later calls return the stored object.
            if (_instance == null)
            {
                _instance = new IconCatalog();
            }
            return _instance;
        }
    }

    #region Icons
    /// <summary>
    /// Runs from the constructor and sets every caption and image property, so no property is read
    /// before it has been set.
    /// </summary>
    private void CreateIconTemplates()
    {
        this.Delete = C1.Framework.C1IconTemplate.Delete;
        this.AddRuleCaption = C1.Framework.C1IconTemplate.Up;
        this.EditRuleCaption = C1.Framework.C1IconTemplate.Down;
        this.DeleteRuleCaption = C1.Framework.C1IconTemplate.Bold;
        this.MoveUpCaption = C1.Framework.C1IconTemplate.Italic;
        this.MoveDownCaption = C1.Framework.C1IconTemplate.Underline;
        this.OkCaption = C1.Framework.C1IconTemplate.Strikeout;
        this.CancelCaption = C1.Framework.C1IconTemplate.ForeColor;
        this.ApplyCaption = C1.Framework.C1IconTemplate.BackColor;
        this.ConditionCaption = C1.Framework.C1IconTemplate.BorderColor;
        this.FormatCaption = C1.Framework.C1IconTemplate.Grid;
        this.NameCaption = C1.Framework.C1IconTemplate.DownArrow;
        this.ExpressionCaption = C1.Framework.C1IconTemplate.UpArrow;
        this.StopIfTrueCaption = C1.Framework.C1IconTemplate.Transparent;
        this.RangeCaption = C1.Framework.C1IconTemplate.Edit1;
        this.TextColorCaption = C1.Framework.C1IconTemplate.Plus1;
        // The chained assignment gives FontCaption and OrCaption the same value.
        this.FontCaption = this.OrCaption = C1.Framework.C1IconTemplate.Align;
        this.BackColorCaption = C1.Framework.C1IconTemplate.AlignLeft;
        this.BorderColorCaption = C1.Framework.C1IconTemplate.AlignRight;
        this.HistogramCaption = C1.Framework.C1IconTemplate.AlignTop;
        this.IconsCaption = C1.Framework.C1IconTemplate.AlignBottom;
        this.PriorityCaption = C1.Framework.C1IconTemplate.AlignTopLeft;
        this.ValueCaption = C1.Framework.C1IconTemplate.AlignTopRight;
        this.OperatorCaption = C1.Framework.C1IconTemplate.AlignBottomLeft;
        this.AndCaption = C1.Framework.C1IconTemplate.AlignBottomRight;
        this.NoneCaption = C1.Framework.C1IconTemplate.Histogram;
        this.ClearCaption = C1.Framework.C1IconTemplate.Gradient;
        this.TooltipCaption = C1.Framework.C1IconTemplate.Expression;
        this.HelpCaption = C1.Framework.C1IconTemplate.CheckBox;
        // Loads a single image by its resource name from the assembly that contains this class.
        this.DefaultIcon = AssemblyResource.GetResourceImage("Icons.png", Assembly.GetExecutingAssembly());
        this.TriangleIcons = this.GetIconList(3, "Triangle");
        // Arrow3 and Arrow4 pick numbered files out of the arrow set by explicit ids, so Arrow3
        // loads Arrow-1.png, Arrow-3.png and Arrow-5.png, while Arrow5 below uses the full range
        // from 1 to 5.
        this.Arrow3Icons = this.GetIconList("Arrow", 1, 3, 5);
        this.Arrow4Icons = this.GetIconList("Arrow", 1, 2, 4, 5);
        this.Arrow5Icons = this.GetIconList(5, "Arrow");
        this.TrafficLightIcons = this.GetIconList(3, "TrafficLight");
        this.RimmedTrafficLightIcons = this.GetIconList(3, "RimmedTrafficLight");
        this.SignIcons = this.GetIconList(3, "Sign");
        this.SymbolIcons = this.GetIconList(3, "Symbol");
        this.UncircledSymbolIcons = this.GetIconList(3, "UncircledSymbol");
        this.FlagIcons = this.GetIconList(3, "Flag");
        this.StarIcons = this.GetIconList(3, "Star");
        this.QuarterIcons = this.GetIconList(5, "Quarter");
        this.BoxIcons = this.GetIconList(5, "Box");
        this.RatingIcons = this.GetIconList(5, "Rating");
    }
    /// <summary>
    /// Builds one file name per id as name-id.png and keeps the order of the ids, so ids 1, 2, 4, 5
    /// give Arrow-1.png through Arrow-5.png without Arrow-3.png; an empty ids array returns an
    /// empty list.
    /// </summary>
    private IList<Image> GetIconList(string name, params int[] ids)
    {
        var iconList = new List<Image>();
        var iconSize = new Size(24, 24);
        foreach (var index in ids)
        {
            iconList.Add(AssemblyResource.GetResourceImage(string.Format("{0}-{1}.png", name, index), Assembly.GetExecutingAssembly()));
        }
        return iconList;
    }
    /// <summary>
    /// Numbers the files from 1 up to count, so count 3 with Flag loads Flag-1.png, Flag-2.png and
    /// Flag-3.png; a count of zero or less skips the loop and returns an empty list.
    /// </summary>
    private IList<Image> GetIconList(int count, string format)
    {
        var iconList = new List<Image>();
        var iconSize = new Size(24, 24);
        for (int i = 0; i < count; i++)
        {
            iconList.Add(AssemblyResource.GetResourceImage(string.Format("{0}-{1}.png", format, i + 1), Assembly.GetExecutingAssembly()));
        }
        return iconList;
    }
    #endregion
    #region Properties
    public string AddRuleCaption { get; private set; }
    public string EditRuleCaption { get; private set; }
    public string Delete { get; private set; }
    public string RangeCaption { get; private set; }
    public string TextColorCaption { get; private set; }
    public string DeleteRuleCaption { get; private set; }
    public string MoveUpCaption { get; private set; }
    public string MoveDownCaption { get; private set; }
    public string OkCaption { get; private set; }
    public string CancelCaption { get; private set; }
    public string ApplyCaption { get; private set; }
    public string ConditionCaption { get; private set; }
    public string FormatCaption { get; private set; }
    public string NameCaption { get; private set; }
    public string ExpressionCaption { get; private set; }
    public string StopIfTrueCaption { get; private set; }
    public string FontCaption { get; private set; }
    public string BackColorCaption { get; private set; }
    public string BorderColorCaption { get; private set; }
    public string HistogramCaption { get; private set; }
    public string IconsCaption { get; private set; }
    public string PriorityCaption { get; private set; }
    public string ValueCaption { get; private set; }
    public string OperatorCaption { get; private set; }
    public string AndCaption { get; private set; }
    public string NoneCaption { get; private set; }
    public string ClearCaption { get; private set; }
    public string TooltipCaption { get; private set; }
    public string HelpCaption { get; private set; }
    public string OrCaption { get; private set; }
    /// <summary>
    /// Image properties start as null and are filled only by CreateIconTemplates, which the
    /// constructor runs before Instance hands out the catalog.
    /// </summary>
    public Image DefaultIcon { get; private set;}
    public IList<Image> TriangleIcons { get; private set; }
    public IList<Image> Arrow3Icons { get; private set; }
    public IList<Image> Arrow4Icons { get; private set; }
    public IList<Image> Arrow5Icons { get; private set; }
    public IList<Image> TrafficLightIcons { get; private set; }
    public IList<Image> RimmedTrafficLightIcons { get; private set; }
    public IList<Image> SignIcons { get; private set; }
    public IList<Image> SymbolIcons { get; private set; }
    public IList<Image> UncircledSymbolIcons { get; private set; }
    public IList<Image> FlagIcons { get; private set; }
    public IList<Image> StarIcons { get; private set; }
    public IList<Image> QuarterIcons { get; private set; }
    public IList<Image> BoxIcons { get; private set; }
    public IList<Image> RatingIcons { get; private set; }
    #endregion
    #region GetImageList
    /// <summary>
    /// Get Image List from an IconListKey.
    /// </summary>
    public IList<Image> GetIconList(IconListKey iconListKey)
    {
        // Returns the list object held in the matching property rather than a copy, so a caller
        // that changes the returned list changes what later callers get for the same key.
        switch (iconListKey)
        {
            case IconListKey.Triangle:
                return this.TriangleIcons;
            case IconListKey.Arrow3:
                return this.Arrow3Icons;
            case IconListKey.Arrow4:
                return this.Arrow4Icons;
            case IconListKey.Arrow5:
                return this.Arrow5Icons;
            case IconListKey.TrafficLight:
                return this.TrafficLightIcons;
            case IconListKey.RimmedTrafficLight:
                return this.RimmedTrafficLightIcons;
            case IconListKey.Sign:
                return this.SignIcons;
            case IconListKey.Symbol:
                return this.SymbolIcons;
            case IconListKey.UncircledSymbol:
                return this.UncircledSymbolIcons;
            case IconListKey.Flag:
                return this.FlagIcons;
            case IconListKey.Star:
                return this.StarIcons;
            case IconListKey.Quarter:
                return this.QuarterIcons;
            case IconListKey.Box:
                return this.BoxIcons;
            case IconListKey.Rating:
                return this.RatingIcons;
        }
        // Any IconListKey value without a case above returns null, so callers must handle a
        // missing list.
        return null;
    }
    #endregion
}
