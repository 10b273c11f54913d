// Stand-in for C1.Win.CoditionalFormatting (the spelling is the callers'): the contract between a view
// that shows items (rows) of fields and the conditional-formatting engine that styles them. The view
// raises ItemFormatting for each item and field it draws and DataChanged when its data changes; the
// engine answers with a style. Written from 019's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace C1.Win.CoditionalFormatting
{
    /// <summary>A view whose items can be formatted by rules.</summary>
    public interface IFormattableView
    {
        event EventHandler<ItemFormattingEventArgs> ItemFormatting;
        event ListChangedEventHandler DataChanged;
        IEnumerable<string> GetFieldNames();
        int GetItemCount();
        object GetValue(int item, string field);
        /// <summary>Redraws the view, so its items are formatted anew.</summary>
        void UpdateView();
    }

    /// <summary>The look of one formatted item.</summary>
    public interface IItemStyle
    {
        FontStyle FontStyle { get; set; }
        ContentAlignment TextAlignment { get; set; }
        Color ForeColor { get; set; }
        Color BackColor { get; set; }
        Color BorderColor { get; set; }
        Image Icon { get; set; }
    }

    /// <summary>Raised by a view for an item and field it is about to draw; handlers set Style.</summary>
    public class ItemFormattingEventArgs : CancelEventArgs
    {
        public ItemFormattingEventArgs(int item, string field)
        {
            Item = item;
            Field = field;
        }

        public int Item { get; }
        public string Field { get; }
        public IItemStyle Style { get; set; }
    }
}
