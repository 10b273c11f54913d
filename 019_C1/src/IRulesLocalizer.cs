/*
 * Localized captions and icon images for the rules manager interface: caption strings for buttons,
 * labels and fields, a default icon, and one image list per icon set.
 */
using System.Collections.Generic;
using System.Drawing;
using C1.Win.RulesManager;

internal interface IRulesLocalizer {
    string AddRuleCaption { get; }
    string EditRuleCaption { get; }
    string DeleteRuleCaption { get; }
    string MoveUpCaption { get; }
    string MoveDownCaption { get; }
    string OkCaption { get; }
    string CancelCaption { get; }
    string ApplyCaption { get; }
    string ConditionCaption { get; }
    string FormatCaption { get; }
    string NameCaption { get; }
    string ExpressionCaption { get; }
    string StopIfTrueCaption { get; }
    string RangeCaption { get; }
    string FontCaption { get; }
    string TextColorCaption { get; }
    string BackColorCaption { get; }
    string BorderColorCaption { get; }
    string HistogramCaption { get; }
    string IconsCaption { get; }
    string PriorityCaption { get; }
    string ValueCaption { get; }
    string OperatorCaption { get; }
    string AndCaption { get; }
    string OrCaption { get; }
    string NoneCaption { get; }
    string ClearCaption { get; }
    string HelpCaption { get; }
    string TooltipCaption { get; }
    Image DefaultIcon { get; }
    /// <summary>
    /// One list per IconListKey member besides None, declared in the same order as the enum, from
    /// Triangle through Rating.
    /// </summary>
    IList<Image> TriangleIcons { get; }
    IList<Image> Arrow3Icons { get; }
    IList<Image> Arrow4Icons { get; }
    IList<Image> Arrow5Icons { get; }
    IList<Image> TrafficLightIcons { get; }
    IList<Image> RimmedTrafficLightIcons { get; }
    IList<Image> SignIcons { get; }
    IList<Image> SymbolIcons { get; }
    IList<Image> UncircledSymbolIcons { get; }
    IList<Image> FlagIcons { get; }
    IList<Image> StarIcons { get; }
    IList<Image> QuarterIcons { get; }
    IList<Image> BoxIcons { get; }
    IList<Image> RatingIcons { get; }
    /// <summary>
    /// Returns the icon list for the given key, as an alternative to reading the named properties
    /// above.
    /// </summary>
    IList<Image> GetIconList(IconListKey key);
}
