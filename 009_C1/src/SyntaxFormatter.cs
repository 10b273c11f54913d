/*
 * Builds the HTML-like tooltip text for expression items. One form is the item's definition with
 * its name colored, followed by its description. The other is a call signature with the current
 * argument in bold and that argument's description. GetColor picks the colour from the syntax
 * style for the item's category.
 */
using System;
using C1.ExpressionEditor.Engine;
using C1.Win.ExpressionEditor.UI;

internal static class SyntaxFormatter
{
    internal static string GetErrorMessage(ErrorInfo error)
    {
        return error.Message;
    }

    internal static string BuildItemDescription(ExpressionItem item, SyntaxStyles syntax)
    {
        var definition = item.Definition;
        // The definition must contain the name, because the split below relies on this index; only
        // the first occurrence is colored.
        int ind = definition.IndexOf(item.Name);

        var before = definition.Substring(0, ind);
        var after = definition.Substring(ind + item.Name.Length);

        return $"{before}<font color=\"{GetColor(item, syntax)}\">{item.Name}</font>{after}<br>{item.Description}";
    }

    internal static string BuildSignatureHtml(ExpressionItem item, SyntaxStyles syntax, int currentArg)
    {
        var argList = string.Empty;
        var arguments = item.Arguments;
        int count = arguments.Count;

        for (int i = 0; i < count; i++)
        {
            // currentArg is zero-based here, so a value of -1 or past the end leaves every name
            // plain.
            argList += currentArg == i ? "<b>" + arguments[i].Name + "</b>" : arguments[i].Name;

            if (i != count - 1)
            {
                argList += ", ";
            }
        }

        if (item.IsMultiArguments)
        {
            // Repeats the last argument's name with an N suffix after an ellipsis and no comma, so
            // arguments a and b give "a, b...bN".
            argList += "..." + arguments[count - 1].Name + "N";
        }

        string toolTip = $"<font color=\"{GetColor(item, syntax)}\">{item.Name}</font>" + $"({argList})";
        // The description line is appended only when currentArg indexes an existing argument.
        if (arguments.Count > currentArg && currentArg >= 0)
        {
            toolTip += "<br>" + arguments[currentArg].Description;
        }

        return toolTip;
    }

    private static string GetColor(ExpressionItem item, SyntaxStyles syntax)
    {
        // Black is the fallback for item types outside the switch and for styles whose ForeColor
        // is empty.
        var color = System.Drawing.Color.FromArgb(0, 0, 0);

        switch (item.ItemType)
        {
            case ItemType.Field:
                if (!syntax.Field.ForeColor.IsEmpty)
                {
                    color = syntax.Field.ForeColor;
                }

                break;
            case ItemType.Constant:
                if (!syntax.Constant.ForeColor.IsEmpty)
                {
                    color = syntax.Constant.ForeColor;
                }

                break;
            case ItemType.Operator:
                if (!syntax.Operator.ForeColor.IsEmpty)
                {
                    color = syntax.Operator.ForeColor;
                }

                break;
            case ItemType.AggregateFuncs:
            case ItemType.TextFuncs:
            case ItemType.DateTimeFuncs:
            case ItemType.LogicalFuncs:
            case ItemType.MathFuncs:
            case ItemType.ConvertFuncs:
                if (!syntax.Function.ForeColor.IsEmpty)
                {
                    color = syntax.Function.ForeColor;
                }

                break;
        }

        // Named colors are written by name, and other colors as # followed by their ARGB hex from
        // Color.Name; black from FromArgb is not a named color, so it yields #ff000000.
        return (color.IsNamedColor ? "" : "#") + color.Name;
    }
}
