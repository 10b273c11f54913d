/*
 * Keeps two image sets per glyph type: defaults set by the grid, and custom images assigned
 * through the indexer. Reads prefer a non-null custom image, then the default, and otherwise
 * return null. Assigning a custom image repaints the owning frame when that frame already has a
 * handle and is visible. After Dispose, reads return null and writes are ignored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using C1.Win.TrueDBGrid.BaseGrid;

namespace C1.Win.TrueDBGrid
{
    public class GridGlyphs : IDisposable
    {
        private Dictionary<GlyphType, Image> internalGlyphs = new Dictionary<GlyphType, Image>();
        private Dictionary<GlyphType, Image> externalGlyphs = new Dictionary<GlyphType, Image>();

        private Frame owner;
        private bool disposed = false;

        internal GridGlyphs(Frame f)
        {
            this.owner = f;
        }

        /// <summary>
        /// Assigning null clears the custom image, so reads fall back to the default image again.
        /// </summary>
        public Image this[GlyphType glyph]
        {
            get
            {
                return GlyphStyleGet(glyph);
            }
            set
            {
                GlyphStyleSet(glyph, value);
            }
        }

        internal void SetDefaultGlyph(GlyphType gt, Image image)
        {
            internalGlyphs[gt] = image;
        }

        internal bool HasNoCustomGlyph(GlyphType gt)
        {
            if (!externalGlyphs.ContainsKey(gt) || externalGlyphs[gt] == null)
            {
                return true;
            }

            return false;
        }

        private Image GlyphStyleGet(GlyphType gt)
        {
            if (disposed)
            {
                return null;
            }

            if (externalGlyphs.ContainsKey(gt) && externalGlyphs[gt] != null)
            {
                return externalGlyphs[gt];
            }
            else if (internalGlyphs.ContainsKey(gt))
            {
                return internalGlyphs[gt];
            }

            return null;
        }

        private void GlyphStyleSet(GlyphType gt, Image image)
        {
            if (disposed)
            {
                return;
            }

            externalGlyphs[gt] = image;
            // Only a frame whose handle exists and which is visible is invalidated here to repaint
            // the change.
            if (owner.IsHandleCreated && owner.Visible)
            {
                owner.Invalidate();
            }
        }

        /// <summary>
        /// Every non-null image in both sets is disposed, including images assigned by callers, so
        /// those images must not be used afterwards; a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                foreach (Image e in internalGlyphs.Values)
                {
                    if (e != null)
                        e.Dispose();
                }
                foreach (Image e in externalGlyphs.Values)
                {
                    if (e != null)
                        e.Dispose();
                }
            }
            disposed = true;
        }
    }
}
