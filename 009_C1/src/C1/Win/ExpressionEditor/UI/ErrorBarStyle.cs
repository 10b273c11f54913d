using C1.Framework;
using C1.Win.Themes;

namespace C1.Win.ExpressionEditor.UI
{
    ///<summary>
    ///The <see cref="ErrorBarStyle"/> represents style containing display attributes that determine the appearance of error bar element on the screen.
    ///</summary>
    public class ErrorBarStyle : BaseTextStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorBarStyle"/> class.
        /// </summary>
        internal ErrorBarStyle()
        {
            // The error bar starts with square corners, set by property name on the base style.
            this.SetProperty(0, "Corners");
        }
    }
}
