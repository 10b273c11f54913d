using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.Win.RulesManager.Model
{
    /// <summary>
    /// Represents a strongly typed collection of <see cref="IRule">IRule</see> objects.
    /// </summary>
    public class RuleCollection : System.ComponentModel.BindingList<IRule>, IRuleCollection
    {
        /// <summary>
        /// This flag is true only while a rule is being moved. It mutes the Remove and Insert
        /// notifications so listeners see one ItemMoved event.
        /// </summary>
        private bool _changing;
        /// <summary>
        /// Create an object of type <see cref="RuleCollection">RuleCollection</see>.
        /// </summary>
        public RuleCollection() { }

        /// <summary>
        /// Add multiple <see cref="IRule">IRule</see> objects to the end of the collection.
        /// </summary>
        /// <param name="rules">An <see cref="IEnumerable<IRule>">IEnumerable<IRule></see>.</param>
        public void AddRange(IEnumerable<IRule> rules)
        {
            if (rules == null)
            {
                return;
            }
            foreach (var item in rules)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// Increases the priority of a specified <see cref="IRule">IRule</see> object in the collection.
        /// </summary>
        /// <param name="rule">An <see cref="IRule">IRule</see> to be increased.</param>
        public void IncreasePriority(IRule rule)
        {
            int oldIndex = this.IndexOf(rule);
            // Index 0 is the highest priority. The first rule, and a rule not in the list (IndexOf
            // returns -1), are left where they are.
            if (oldIndex > 0)
            {
                // The rule is removed and then inserted at oldIndex - 1. It swaps with the rule
                // above: in [A,B,C], raising C gives [A,C,B].
                int newIndex = oldIndex - 1;
                _changing = true;
                this.Remove(rule);
                this.Insert(newIndex, rule);
                _changing = false;
                // This is raised after the flag is reset so it passes through OnListChanged. It
                // carries the new index first and the old index second.
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, newIndex, oldIndex));
            }
        }

        /// <summary>
        /// Decreases the priority of a specified <see cref="IRule">IRule</see> object in the collection.
        /// </summary>
        /// <param name="rule">An <see cref="IRule">IRule</see> to be decreased.</param>
        public void DecreasePriority(IRule rule)
        {
            int oldIndex = this.IndexOf(rule);
            // The last rule, and a rule not in the list, are left where they are.
            if (oldIndex >= 0 && oldIndex < this.Count - 1)
            {
                // Once the rule is removed, inserting it at oldIndex + 1 puts it just after its
                // old neighbour. In [A,B,C], lowering A gives [B,A,C].
                int newIndex = oldIndex + 1;
                _changing = true;
                this.Remove(rule);
                this.Insert(newIndex, rule);
                _changing = false;
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, newIndex, oldIndex));
            }
        }

        /// <summary>
        /// Raises the ListChanged event unless the collection is moving a rule.
        /// </summary>
        /// <param name="e">Arguments of the event.</param>
        protected override void OnListChanged(ListChangedEventArgs e)
        {
            // Every notification is dropped while a move is underway, not only ItemMoved.
            if (!_changing)
            {
                base.OnListChanged(e);
            }
        }
    }
}
