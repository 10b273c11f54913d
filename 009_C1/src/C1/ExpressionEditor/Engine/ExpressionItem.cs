using System;
using System.Collections.Generic;
using C1.ExpressionEditor.Localization;
namespace C1.ExpressionEditor.Engine
{
/// <summary>
/// Represents an item of the expression syntax - a keyword, an operator, a constant or a function.
/// </summary>
public class ExpressionItem : IComparable
{
        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionItem"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of this item.
        /// </param>
        /// <param name="syntax">
        /// The syntax method of this item.
        /// </param>
        /// <param name="type">
        /// The type of the item.
        /// </param>
        public ExpressionItem(string name, string syntax, ItemType type)
        {
            Name = name;
            Syntax = syntax;
            ItemType = type;
            Arguments = new List<Argument>();

            // Constants and operators look up their description by Name, functions by Syntax. Any
            // other type keeps a null description.
            switch (ItemType)
            {
                case ItemType.Constant:    Description = RuntimeStrings.Description.GetConstant(Name);
                    break;
                case ItemType.Operator: Description = RuntimeStrings.Description.GetOperator(Name);
                    break;
                case ItemType.AggregateFuncs:
                case ItemType.TextFuncs:
                case ItemType.DateTimeFuncs:
                case ItemType.LogicalFuncs:
                case ItemType.MathFuncs:
                case ItemType.ConvertFuncs: Description = RuntimeStrings.Description.GetFunction(Syntax);
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionItem"/> class with the specified custom description.
        /// </summary>
        /// <param name="name">
        /// The name of this item.
        /// </param>
        /// <param name="syntax">
        /// The syntax method of this item.
        /// </param>
        /// <param name="description">
        /// The custom description of this item.
        /// </param>
        /// <param name="type">
        /// The type of the item.
        /// </param>
        public ExpressionItem(string name, string syntax, string description, ItemType type)
        {
            Name = name;
            Syntax = syntax;
            ItemType = type;
            Arguments = new List<Argument>();

            Description = description;
        }

        /// <summary>
        /// Gets or sets the name of this item.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the syntax method of this item.
        /// </summary>
        public string Syntax { get; set; }
        /// <summary>
        /// Gets or sets the description of this item.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets a list of function arguments.
        /// </summary>
        public List<Argument> Arguments { get; set; }

        /// <summary>
        /// Gets or sets a value indicating that this function supports unlimited number of arguments.
        /// </summary>
        public bool IsMultiArguments { get; set; }

        /// <summary>
        /// Gets the type of the item.
        /// </summary>
        public ItemType ItemType { get; set; }

        /// <summary>
        /// Gets a definition of this item. For example - name of function and its arguments.
        /// </summary>
        public string Definition
        {
            get
            {
                // Relies on enum order: every ItemType declared after Field is rendered as a call
                // with an argument list, and earlier ones as a bare name.
                if (ItemType > ItemType.Field)
                {
                    string strArguments = string.Empty;
                    int count;
                    for (int i = 0, count1 = Arguments.Count; i < count1; i++)
                    {
                        Argument arg = Arguments[i];
                        strArguments += arg.Name;
                        if (i != count1 - 1)
                            strArguments += ", ";
                    }
                    count = Arguments.Count;
                    if(IsMultiArguments)
                        strArguments += "..." + Arguments[count - 1].Name + "N";
                    return Name + "(" + strArguments + ")";
                }

                return Name;
            }
        }

        int IComparable.CompareTo(object obj)
        {
            // Throws InvalidCastException for an object that is not an ExpressionItem. Null is
            // ordered before every item.
            ExpressionItem item = (ExpressionItem)obj;

            if (item is null)
                return 1;

            int result = string.Compare(Name, item.Name, StringComparison.Ordinal);

            if (result != 0) 
                return result;

            // Items with equal names, such as overloads, are ordered by argument count.
            return Arguments.Count.CompareTo(item.Arguments.Count);
        }
}
}
