using C1.FenleVel;
using System.Drawing;
namespace C1.FenleVel
{
    /// <summary>
    /// Represents a shadow for text. It is used for controls that support shadows.
    /// </summary>
    /// <example>
    /// The following example shows how to set up the shadow:
    /// <code>
    /// font = new Font("Verdana", 14);
    ///	topText.Style.Color = Color.Yellow;
    ///	topText.Style.BackColor = Color.Green;
    ///	topText.Style.Border = new Border(true, 2, Color.Black);
    ///	topText.Style.Font = font;
    ///	topText.Style.Shadow = new Shadow(0.7f, 0.02f, new Unit(15, UnitTypeEnum.Pixel), 45, Color.Gray);
    /// </code>
    /// </example>
    public struct Shadow : IShadow
    {
        #region fields
        /// <summary>
        /// Shadow is a struct, so assigning it or reading it from another object's property yields
        /// a copy, and changing that copy leaves the stored shadow unchanged; reassign the whole
        /// value instead.
        /// </summary>
        private float _transparency;
        private float _size;
        private Unit _distance;
        private float _angle;
        private Color _color;

        /// <summary>
        /// A null expression means no expression is set for that setting. default(Shadow) also
        /// leaves every expression null, with zero numbers, zero distance and an empty Color.
        /// </summary>
        private string _transparencyExpr;
        private string _sizeExpr;
        private string _distanceExpr;
        private string _angleExpr;
        private string _colorExpr;
        #endregion fields

        #region ctors
        /// <summary>
        /// Initializes a new instance of the <see cref="Shadow"/> structure.
        /// </summary>
        /// <param name="transparency">
        ///	The transparency.
        /// </param>
        /// <param name="size">
        ///	The size of the shadow.
        /// </param>
        /// <param name="distance">
        ///	The distance of the shadow.
        /// </param>
        /// <param name="angle">
        ///	The angle of the shadow.
        /// </param>
        /// <param name="color">
        ///	The color of the shadow.
        /// </param>
        public Shadow(float transparency, float size, Unit distance, float angle, Color color)
        {
            // Values are stored exactly as given, with no range checks, so negative or
            // out-of-range transparency, size or angle are kept as they are.
            _transparency = transparency;
            _size = size;
            // Unit carries its own unit type, so the distance keeps whatever unit the caller
            // chose, for example 15 pixels in the sample above.
            _distance = distance;
            _angle = angle;
            _color = color;

            // Every expression starts out null, so a shadow built with this constructor uses only
            // the literal values until an expression is assigned.
            _transparencyExpr = _sizeExpr = _distanceExpr = _angleExpr = _colorExpr = null;
        }
        #endregion ctors

        /// <summary>
        /// Gets or sets the transparency of a shadow by <see cref="float"/> value.
        /// </summary>
        public float Transparency
        {
            get { return _transparency; }
            set { _transparency = value; }
        }
        /// <summary>
        /// Gets or sets the size of a shadow by <see cref="float"/> value.
        /// </summary>
        public float Size
        {
            get { return _size; }
            set { _size = value; }
        }
        /// <summary>
        /// Gets or sets the distance of a shadow by <see cref="Unit"/> value.
        /// </summary>
        public Unit Distance
        {
            get { return _distance; }
            set { _distance = value; }
        }
        /// <summary>
        /// Gets or sets the angle of a shadow by <see cref="float"/> value.
        /// </summary>
        public float Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }
        /// <summary>
        /// Gets or sets the color of a shadow.
        /// </summary>
        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        /// <summary>
        /// Gets or sets the transparency of a shadow by <see cref="float"/> value expression.
        /// </summary>
        public string TransparencyExpr
        {
            // The expression is stored as plain text and is not parsed or checked here; an invalid
            // expression is accepted without error.
            get { return _transparencyExpr; }
            set { _transparencyExpr = value; }
        }
        /// <summary>
        /// Gets or sets expression the size of a shadow.
        /// </summary>
        public string SizeExpr
        {
            get { return _sizeExpr; }
            set { _sizeExpr = value; }
        }
        /// <summary>
        /// Gets or sets expression of the distance of a shadow.
        /// </summary>
        public string DistanceExpr
        {
            get { return _distanceExpr; }
            set { _distanceExpr = value; }
        }
        /// <summary>
        /// Gets or sets expression of the angle of a shadow.
        /// </summary>
        public string AngleExpr
        {
            get { return _angleExpr; }
            set { _angleExpr = value; }
        }
        /// <summary>
        /// Gets or sets expression of the color of a shadow.
        /// </summary>
        public string ColorExpr
        {
            get { return _colorExpr; }
            set { _colorExpr = value; }
        }

        #region IShadow Members

        /// <summary>
        /// The IShadow members are implemented explicitly, so they can only be reached through an
        /// IShadow reference. Calling them that way boxes the struct, and the boxed copy is
        /// separate from the original value.
        /// </summary>
        void IShadow.ResetAll()
        {
        }

        void IShadow.ResetTransparency()
        {
        }

        bool IShadow.HasTransparency
        {
            get { return true; }
        }

        void IShadow.ResetSize()
        {
        }

        bool IShadow.HasSize
        {
            get { return true; }
        }

        void IShadow.ResetDistance()
        {
        }

        bool IShadow.HasDistance
        {
            get { return true; }
        }

        void IShadow.ResetAngle()
        {
        }

        bool IShadow.HasAngle
        {
            get { return true; }
        }

        void IShadow.ResetColor()
        {
        }

        bool IShadow.HasColor
        {
            get { return true; }
        }

        #endregion
    }
}
