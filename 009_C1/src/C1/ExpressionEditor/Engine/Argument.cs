using System;
using C1.ExpressionEditor.Localization;
namespace C1.ExpressionEditor.Engine
{
/// <summary>
/// Represents an argument of formula function.
/// </summary>
public class Argument
{
        private string fullname;
        private string name;
        private Type[] availableTypes;
        private string description;

        /// <summary>
        /// Initializes a new instance of the <see cref="Argument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of argument.
        /// </param>
        /// <param name="availableTypes">
        /// Type(s) which can be used as argument.
        /// </param>
        public Argument(string name, Type[] availableTypes)
        {
            this.fullname = name;

            // Only the part after the last dot is shown as the name, while the full dotted name is
            // the resource key. For example, "Text.value" displays as "value".
            int lastDelimPos = fullname.LastIndexOf('.');
            this.name = lastDelimPos < 0 ? fullname : fullname.Substring(lastDelimPos + 1);

            this.availableTypes = availableTypes;
            description = RuntimeStrings.Description.GetArgument(fullname);
            
            IsShowDescription = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Argument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of argument.
        /// </param>
        /// <param name="availableType">
        /// Type which can be used as argument.
        /// </param>
        public Argument(string name, Type availableType)
            : this(name, new Type[] { availableType })
        {
        }

        /// <summary>
        /// Gets the name of argument.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Gets or sets the description of argument.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether to show the description of this argument as tooltip in expression editor dialog.
        /// </summary>
        public bool IsShowDescription { get; set; }

        /// <summary>
        /// Gets the type which can be used as argument.
        /// </summary>
        public Type[] Types
        {
            get
            {
                return availableTypes;
            }
        }
}
}
