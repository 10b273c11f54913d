/*
 * Shows a clickable element whose content is a centred text glyph or an image, and raises
 * Incremented with the button's fixed step each time it is clicked. EllipticalSpinButton reuses
 * that content but sizes itself from its own label and paints its background and border as an
 * ellipse, a rounded rectangle or a plain rectangle. IncrementEventArgs carries the step to
 * subscribers. Both Layout overrides take the height from a text measurement plus the style's
 * padding, border and margins. Image content is fitted to that height afterwards, so Layout must
 * run before the button is drawn.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using C1.Util.Localization;
using C1.Util;
using C1.Win.Schedule;
using C1.Framework;

	internal class SpinButton : ButtonElement
	{
		/// <summary>
		/// Step passed to Incremented on every click. Any integer is accepted, but only 0, -1 and 1
		/// select a built-in glyph in the first constructor.
		/// </summary>
		public int Increment { get; set; }
		private TextElement _text;
		internal ImageElement imageElement;
		internal SpinButton(Style style, int incr)
		{
			this.Style = style;
			this.RightToLeft = false;
			this.Increment = incr;

			// Any increment other than 0, -1 or 1 leaves '?' as the visible label.
			char c = '?';
			switch(incr)
			{
				case 0:
					c = 'w';
					break;
				case -1:
					c = '3';
					break;
				case 1:
					c = '4';
					break;
			}
			this._text = new TextElement(c.ToString());
			// The child gets a Style of its own, so centring it does not change the button's
			// Style.
			this._text.Style = new Style();
			this._text.Style.HorizontalAlignment = 
				this._text.Style.VerticalAlignment = 
				Alignment.Center;
			this.Children.Add(this._text);
		}

		internal SpinButton(Style style, char ch, int incr)
		{
			this.Style = style;
			this.RightToLeft = false;
			this.Increment = incr;

			// Same as the constructor above, except the caller picks the glyph. It is converted
			// with the invariant culture.
			this._text = new TextElement(ch.ToString(CultureInfo.InvariantCulture));
			this._text.Style = new Style();
			this._text.Style.HorizontalAlignment = 
				this._text.Style.VerticalAlignment = 
				Alignment.Center;
			this.Children.Add(this._text);
		}

        /// <summary>
        /// Image variant: _text stays null, so Text returns null until a non-empty string is
        /// assigned.
        /// </summary>
        internal SpinButton(Style style, Image im, int incr)
        {
            this.Style = style;
            this.RightToLeft = false;
            this.Increment = incr;

            this.imageElement = new ImageElement(im);
            this.imageElement.Style = new Style();
            this.imageElement.Style.ImageAlignment = ImageAlignment.Center;
            this.imageElement.Style.ImageScaling = ImageScaling.AutoSize;
            this.Children.Add(this.imageElement);
        }

        internal event EventHandler<IncrementEventArgs> Incremented;

		/// <summary>
		/// Nothing happens when no handler is attached. Otherwise the handler receives this
		/// button's Increment.
		/// </summary>
		protected override void OnClick()
		{
			if(this.Incremented != null)
				this.Incremented(this, new IncrementEventArgs(this.Increment));
		}

		 public override void Layout(System.Drawing.Graphics g)
		{
            // Measuring "MM" in the button's own style ties the height to the font, not to the
            // label. The label may therefore be wider or narrower without changing the height.
            Size sz = new TextElement(this.Style).Measure(g, "MM");
			int h = sz.Height
				+ this.Style.Padding.Height
				+ this.Style.Border.Height
				+ this.Style.Margins.Height;
			if (this.Height != h)
				this.Height = h;

            if (this.imageElement != null && this.imageElement.Image != null)
            {
                // Rescales only when the image height no longer matches the inner height, and
                // keeps the aspect ratio. Example: inner height 16 and a 32x24 image give width
                // (int)(16*32/24) = 21, so the button becomes 21 plus the horizontal padding wide.
                if (this.imageElement.Height != this.Height - this.Style.Padding.Height)
                {
                    this.imageElement.Height = this.Height - this.Style.Padding.Height;
                    this.imageElement.Width = (int)((double)this.imageElement.Height * (double)this.imageElement.Image.Width / (double)this.imageElement.Image.Height);
                    this.Width = this.imageElement.Width + this.Style.Padding.Width;
                }
            }
			// Runs after the height and width are settled, so the base layout works from the final
			// size.
			base.Layout (g);
		}

        public string Text
        {
            get
            {
                if (this._text == null)
                {
                    return null;
                }
                return this._text.Text;
            }
            // On a text button, any value (even null) is stored directly. On an image button, only
            // a non-empty value replaces the image with a new centred text child; null or empty
            // leaves the image in place.
            set
            {
                if (this._text != null)
                {
                    this._text.Text = value;
                }
                else if (!String.IsNullOrEmpty(value))
                {
                    this.Children.Clear();
                    this.imageElement = null;
                    this._text = new TextElement(value);
                    this._text.Style = new Style();
                    this._text.Style.HorizontalAlignment = this._text.Style.VerticalAlignment = Alignment.Center;
                    this.Children.Add(this._text);
                }
            }
        }

        public Image Image
        {
            get
            {
                if (this.imageElement == null)
                {
                    return null;
                }
                return this.imageElement.Image;
            }
            // Mirrors Text: a non-null image replaces the text child, while null assigned to a
            // text button is ignored.
            set
            {
                if (this.imageElement != null)
                {
                    this.imageElement.Image = value;
                }
                else if (value != null)
                {
                    this.Children.Clear();
                    this._text = null;
                    this.imageElement = new ImageElement(value);
                    this.imageElement.Style = new Style();
                    this.imageElement.Style.ImageAlignment = ImageAlignment.Center;
                    this.imageElement.Style.ImageScaling = ImageScaling.AutoSize;
                    this.Children.Add(this.imageElement);
                }
            }
        }
	}
    /// <summary>
    /// Circle is set to true by every constructor, so the ellipse is the default shape until a
    /// caller clears Circle.
    /// </summary>
    internal class EllipticalSpinButton : SpinButton
	{
        private bool _circle;
        internal EllipticalSpinButton(Style style, int incr)
			: base(style, incr)
		{
            this.Circle = true;
		}

        internal EllipticalSpinButton(Style style, char ch, int incr)
			: base(style, ch, incr)
		{
            this.Circle = true;
		}

        internal EllipticalSpinButton(Style style, Image im, int incr)
            : base(style, im, incr)
		{
            this.Circle = true;
        }

		public override void Layout(System.Drawing.Graphics g)
		{
            // Measures the actual label, falling back to "MM" when it is empty or the button shows
            // an image. A longer label therefore gives a larger button.
            var s = String.IsNullOrEmpty(Text) ? "MM" : Text;
            Size sz = new TextElement(this.Style).Measure(g, s);
			int h = sz.Height
				+ this.Style.Padding.Height
				+ this.Style.Border.Height
				+ this.Style.Margins.Height;
			// Width is made equal to height so the ellipse is a circle. Both change only when the
			// measured height differs from the current one.
			if (this.Height != h)
				this.Height = this.Width = h;

            if (this.imageElement != null && this.imageElement.Image != null)
            {
                // The image is only shrunk, never enlarged. When it is too wide, Height is set to
                // -1 and the width is clamped to the inner width.
                if (this.imageElement.Height > this.Height - this.Style.Padding.Height)
                    this.imageElement.Height = this.Height - this.Style.Padding.Height;
                if (this.imageElement.Width > this.Width - this.Style.Padding.Width)
                {
                    this.imageElement.Height = -1;
                    this.imageElement.Width = this.Width - this.Style.Padding.Width;
                }
            }

            // Does not call base.Layout. Children are laid out and aligned here only while the
            // element is dirty, and the flag is then cleared.
            if (this.IsDirty)
            {
                this.LayoutChildren(g);
                this.AlignChildren(g);
                this.SetDirty(false);
            }
		}

		public override void RenderContent(System.Drawing.Graphics g, System.Drawing.Rectangle area)
		{
			// The caller's smoothing mode is restored at the end, so anti-aliasing does not carry
			// over to whatever is drawn next on the same Graphics.
			SmoothingMode sm = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			area = this.RenderStyle.MarginsRtl.Deflate(area);
			// Background painting is skipped when the margins leave no positive area.
			if(area.Width > 0 && area.Height > 0)
			{
				Brush brush = this.RenderStyle.BackBrushProvider.GetBrush(area);
				if(brush != null)
				{
					// Circle wins over Corners; the ellipse is inscribed in the area inside the
					// margins.
					if(this.Circle)
					{
						g.FillEllipse(brush, area);
					}
					else if(!this.Style.Corners.IsEmpty)
					{

						GraphicsPath gp = new GraphicsPath();
						this.BuildRoundRectPath(this.Style, gp, area, Thickness.Empty);
						g.FillPath(brush, gp);
					}
					else
					{
						g.FillRectangle(brush, area);
					}
				}
			}

			// The border is drawn inside the area reduced by the border thickness. The pen width
			// comes from the left border only, and the colour switches to the Hot style's border
			// colour while the pointer is over the button and a Hot style exists.
			area = this.Style.Border.Deflate(area);
			if(!this.Style.Border.IsEmpty && this.Style.BorderColor != Color.Transparent)
			{
				using(Pen p = new Pen(
						  this.IsHot && this.Style.Hot != null ? 
						  	this.Style.Hot.BorderColor : this.Style.BorderColor, 
						  	this.Style.Border.Left
						  	))
				{
					// Inset keeps the stroke inside the shape, so it does not spill into the
					// margins.
					p.Alignment = PenAlignment.Inset;

					if(this.Circle)
					{
						g.DrawEllipse(p, area);
					}
					else if(!this.Style.Corners.IsEmpty)
					{
						GraphicsPath gp = new GraphicsPath();
						this.BuildRoundRectPath(this.Style, gp, area, Thickness.Empty);
						g.DrawPath(p, gp);
					}
					else
					{
						g.DrawRectangle(p, area);
					}
				}
			}
			area = this.Style.Padding.Deflate(area);

			g.SmoothingMode = sm;
		}

		public bool Circle
		{
			get	{	return this._circle;	}
			set	{	this._circle = value;	}
		}
	}

	/// <summary>
	/// Immutable carrier for the step: the value is fixed in the constructor and exposed read-only.
	/// </summary>
	internal class IncrementEventArgs : EventArgs
	{
		private int _increment;
		public IncrementEventArgs(int increment)
		{
			this._increment = increment;
		}

		public int Increment
		{
			get	{	return this._increment;	}
		}
	}
