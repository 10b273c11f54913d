using System;
using System.Drawing;
using System.Drawing.Imaging;
using C1.Util.DX;
using C1.Util.DX.Direct2D;

/// <summary>An image made by an effect, with its size.</summary>
internal class EffectImage : IDisposable
{
    internal C1.Util.DX.Direct2D.Image Image { get; set; }
    internal int Width { get; set; }
    internal int Height { get; set; }

    public void Dispose()
    {
        Image?.Dispose();
        Image = null;
    }
}

/// <summary>
/// The outline buttons' effect: a glyph (the half of the input bitmap picked by iRect) drawn in the
/// fore colour, by its alpha, over the back colour, inside a one-pixel border.
/// </summary>
internal class ArrowEffectState : EffectImage
{
    internal RectL iRect;
    internal ColorF iBorderColor, iBackColor, iForeColor;

    internal void FinalizeEffect(Effect effect)
    {
        var input = (effect.GetInput(0) as C1.Util.DX.Direct2D.Bitmap)?.GdiBitmap;
        int w = Math.Max(1, iRect.Width), h = Math.Max(1, iRect.Height);
        var bmp = new System.Drawing.Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        Color back = iBackColor.ToColor(), fore = iForeColor.ToColor(), border = iBorderColor.ToColor();
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                Color c = x == 0 || y == 0 || x == w - 1 || y == h - 1 ? border : back;
                if (input != null && iRect.X + x < input.Width && iRect.Y + y < input.Height)
                {
                    int a = input.GetPixel(iRect.X + x, iRect.Y + y).A;
                    c = Color.FromArgb(Math.Max(c.A, a), (fore.R * a + c.R * (255 - a)) / 255, (fore.G * a + c.G * (255 - a)) / 255, (fore.B * a + c.B * (255 - a)) / 255);
                }
                bmp.SetPixel(x, y, c);
            }
        }
        Image = new C1.Util.DX.Direct2D.Bitmap(bmp);
        Width = w;
        Height = h;
    }
}

internal class ArrowCustomEffect : ArrowEffectState { }

internal class AlternateOutlineEffect : ArrowEffectState { }

/// <summary>
/// A host's store of styled resources: bitmaps, colours and the effects built from them, each by
/// index. Changing a colour or bitmap runs its change handlers, which drop the effects built from
/// it; they are built again on next use.
/// </summary>
internal abstract class ExtensionInstance
{
    private int updating;

    internal DirectRenderHost Host { get; private set; }

    /// <summary>Joins the store to the host and sets its styles up.</summary>
    internal void Attach(DirectRenderHost host)
    {
        Host = host;
        ApplyStyles();
    }

    internal virtual BitmapStore GetBitmapStore() => null;
    internal virtual ColorStore GetColorStore() => null;
    internal virtual EffectStore GetEffectStore() => null;
    protected virtual void ApplyStyles() { }

    /// <summary>Changes between BeginUpdate and EndUpdate are shown once, at the end.</summary>
    internal void BeginUpdate() => updating++;

    internal void EndUpdate()
    {
        if (--updating == 0)
            Host?.InvalidateContent();
    }

    private void Changed()
    {
        if (updating == 0)
            Host?.InvalidateContent();
    }

    internal abstract class Store<T>
    {
        protected readonly ExtensionInstance owner;
        protected readonly T[] values;
        private readonly Action<ExtensionInstance>[] handlers;

        protected Store(ExtensionInstance owner, int count)
        {
            this.owner = owner;
            values = new T[count];
            handlers = new Action<ExtensionInstance>[count];
        }

        internal void AddChangeHandler(int index, Action<ExtensionInstance> handler) => handlers[index] += handler;

        protected void Set(int index, T value)
        {
            values[index] = value;
            handlers[index]?.Invoke(owner);
            owner.Changed();
        }
    }

    internal class BitmapStore : Store<C1.Util.DX.Direct2D.Bitmap>
    {
        private readonly Func<DirectRenderHost, ExtensionInstance, C1.Util.DX.Direct2D.Bitmap>[] factories;

        internal BitmapStore(ExtensionInstance owner, int count) : base(owner, count)
        {
            factories = new Func<DirectRenderHost, ExtensionInstance, C1.Util.DX.Direct2D.Bitmap>[count];
        }

        internal void Register(int index, Func<DirectRenderHost, ExtensionInstance, C1.Util.DX.Direct2D.Bitmap> factory) => factories[index] = factory;

        internal C1.Util.DX.Direct2D.Bitmap this[int index]
        {
            get => values[index] ?? (values[index] = factories[index]?.Invoke(owner.Host, owner));
            set => Set(index, value);
        }
    }

    internal class ColorStore : Store<ColorF>
    {
        internal ColorStore(ExtensionInstance owner, int count) : base(owner, count) { }

        internal ColorF this[int index]
        {
            get => values[index];
            set => Set(index, value);
        }
    }

    internal class EffectStore : Store<EffectImage>
    {
        private readonly Func<DirectRenderHost, ExtensionInstance, EffectImage>[] factories;

        internal EffectStore(ExtensionInstance owner, int count) : base(owner, count)
        {
            factories = new Func<DirectRenderHost, ExtensionInstance, EffectImage>[count];
        }

        internal void Register(int index, Func<DirectRenderHost, ExtensionInstance, EffectImage> factory) => factories[index] = factory;

        internal EffectImage this[int index] => values[index] ?? (values[index] = factories[index]?.Invoke(owner.Host, owner));

        /// <summary>Drops the built effects; the next use builds them again.</summary>
        internal void Invalidate(int[] indexes)
        {
            foreach (int i in indexes)
            {
                values[i]?.Dispose();
                values[i] = null;
            }
        }
    }
}
