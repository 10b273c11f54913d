using C1.Framework;
using C1.Win.Themes;

namespace C1.Win.ExpressionEditor.UI
{
    ///<summary>
    ///The <see cref="EditorStyle"/> represents style containing display attributes that determine the appearance of text editor element on the screen.
    ///</summary>
    public class EditorStyle : BaseTextStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditorStyle"/> class.
        /// </summary>
        internal EditorStyle()
        {
            // The editor starts with square corners. The value is stored by property name, so it
            // must match the base style's key.
            this.SetProperty(0, "Corners");
        }
    }
}
