using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace C1.Win.RulesManager.Model
{
    /// <summary>
    /// Represents a strongly typed collection of <see cref="IItemRange">IItemRange</see> objects.
    /// </summary>
    public class ItemRangeCollection : System.ComponentModel.BindingList<IItemRange>, IItemRangeCollection, ICloneable
    {
        /// <summary>
        /// Create an object of type <see cref="ItemRangeCollection">ItemRangeCollection</see>.
        /// </summary>
        public ItemRangeCollection() { }

        /// <summary>
        /// Create an object of type <see cref="ItemRangeCollection">ItemRangeCollection</see>.
        /// </summary>
        /// <param name="prototype">Source <see cref="ItemRangeCollection">ItemRangeCollection</see>.</param>
        public ItemRangeCollection(ItemRangeCollection prototype)
        {
            // Each item is cloned, so the copy shares no range objects with the prototype. Every
            // item must implement ICloneable, or the cast throws InvalidCastException. A null or
            // empty prototype gives an empty collection.
            if (prototype == null || prototype.Count() == 0)
            {
                return;
            }
            foreach (var item in prototype)
            {
                var clone = (IItemRange)((ICloneable)item).Clone();
                this.Add(clone);
            }
        }

        /// <summary>
        /// Add multiple <see cref="IItemRange">IItemRange</see> objects to the end of the collection.
        /// </summary>
        /// <param name="ranges">An <see cref="IEnumerable<IItemRange>">IEnumerable<IItemRange></see>.</param>
        public void AddRange(IEnumerable<IItemRange> ranges)
        {
            // A null or empty sequence adds nothing. Items are added as given, without cloning,
            // and null items are not filtered out.
            if (ranges == null || ranges.Count() == 0)
            {
                return;
            }
            foreach (var item in ranges)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// Clear the exist <see cref="IItemRange">IItemRange</see> objects, and sets the specified <see cref="IItemRange">IItemRange</see> objects into the collection.
        /// </summary>
        /// <param name="text">Ranges separated by semicolons.</param>
        public bool SetRange(string text)
        {
            // Null or empty text clears the collection and counts as success.
            if (string.IsNullOrEmpty(text))
            {
                Clear();
                return true;
            }
            // Parsed ranges are gathered here first. The collection is replaced only after every
            // segment has parsed, so a false result leaves the current ranges unchanged.
            List<IItemRange> ranges = new List<IItemRange>();
            string[] items = text.Split(';');
            foreach (var item in items)
            {
                // Empty segments are skipped, so "A;;B;" is read as the two segments "A" and "B".
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }
                // A segment with no colon is parsed as a field range. It fails if no fields come
                // out or any field is null.
                if (!item.Contains(':'))
                {
                    var range = new FieldRange(item);
                    if (range.Fields == null || range.Fields.Count() == 0 || range.Fields.Contains(null))
                    {
                        return false;
                    }
                    ranges.Add(range);
                }
                else if (!item.Contains('[') && item.Split(':').Length == 2)
                {
                    // A segment with exactly one colon and no bracket is parsed as an item range,
                    // such as "1:5". It fails if either end is negative.
                    var range = new ItemRange(item);
                    if (range.FirstItem < 0 || range.LastItem < 0)
                    {
                        return false;
                    }
                    ranges.Add(range);
                }
                else
                {
                    // Any other segment with a colon is parsed as a custom range, for example one
                    // with brackets or more than one colon. It needs valid fields and two
                    // non-negative ends.
                    var range = new CustomItemRange(item);
                    if (range.Fields == null || range.Fields.Count() == 0 || range.Fields.Contains(null) || range.FirstItem < 0 || range.LastItem < 0)
                    {
                        return false;
                    }
                    ranges.Add(range);
                }
            }
            Clear();
            AddRange(ranges);
            return true;
        }

        /// <summary>
        /// Returns a string that represents the current collection.
        /// </summary>
        /// <returns>The ranges of the current <see cref="ItemRangeCollection">ItemRangeCollection</see>, separated by semicolons.</returns>
        public override string ToString()
        {
            if (this.Count == 0)
            {
                return string.Empty;
            }
            // Null items are left out of the text, so the string may list fewer ranges than Count.
            return string.Join(";", this.Where(x => x != null).Select(x => x.ToString()));
        }

        /// <summary>
        /// Create a new object that is a copy of the current object.
        /// </summary>
        /// <returns>A new object that is a copy of the current object.</returns>
        public object Clone()
        {
            return new ItemRangeCollection(this);
        }
    }
}
