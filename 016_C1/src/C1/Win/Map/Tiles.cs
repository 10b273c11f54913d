using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using C1.Win.Map.Localization;

namespace C1.Win.Map
{
    /// <summary>
    /// The map's base layer of square tile images from a web tile service. UriFormat is the address
    /// of one tile, with {z} for the zoom level and {x}, {y} for the tile's column and row; with no
    /// UriFormat (the default) no tiles are drawn.
    /// </summary>
    public class TileLayer : NotifyObject
    {
        private string uriFormat;
        private int timeout;
        private bool useDefaultCredentials;

        public TileLayer()
        {
            Reset();
        }

        /// <summary>Gets the map the layer belongs to.</summary>
        public C1Map ParentMap { get; internal set; }

        /// <summary>Raised when the tile source changes, so that loaded tiles are dropped.</summary>
        internal event EventHandler SourceChanged;

        public string UriFormat { get => uriFormat; set => SetSource(ref uriFormat, value); }

        /// <summary>Gets or sets the download timeout, in milliseconds.</summary>
        public int Timeout
        {
            get => timeout;
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException(nameof(value), Strings.TimeoutShouldBePositive);
                timeout = value;
            }
        }

        /// <summary>Gets or sets whether downloads send the user's default credentials.</summary>
        public bool UseDefaultCredentials { get => useDefaultCredentials; set => SetSource(ref useDefaultCredentials, value); }

        private void SetSource<T>(ref T field, T value)
        {
            if (Equals(field, value))
                return;
            field = value;
            SourceChanged?.Invoke(this, EventArgs.Empty);
            Changed();
        }

        /// <summary>The address of one tile.</summary>
        internal string Uri(int zoom, int x, int y) => uriFormat.Replace("{z}", zoom.ToString()).Replace("{x}", x.ToString()).Replace("{y}", y.ToString());

        internal bool ShouldSerialize() => uriFormat != null || timeout != 30000 || useDefaultCredentials;

        internal void Reset()
        {
            uriFormat = null;
            timeout = 30000;
            useDefaultCredentials = false;
            SourceChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// What the map draws into: the map, the graphics and the tiles loaded so far. Tiles are
    /// downloaded when first asked for, here before the call returns.
    /// </summary>
    internal class MapDrawContext
    {
        private readonly Dictionary<string, Image> tiles = new Dictionary<string, Image>();

        internal MapDrawContext(C1Map map, Graphics graphics)
        {
            Map = map;
            Graphics = graphics;
        }

        internal C1Map Map { get; }
        internal Graphics Graphics { get; set; }

        /// <summary>The target is a metafile.</summary>
        internal bool IsMetafile;

        /// <summary>Drops the loaded tiles, after the tile source changed.</summary>
        internal void ClearTiles()
        {
            lock (tiles)
            {
                foreach (var image in tiles.Values)
                    image?.Dispose();
                tiles.Clear();
            }
        }

        /// <summary>Returns the tile's image, or null while it is loading or when it could not be had.</summary>
        internal Image GetTile(TileLayer layer, int zoom, int x, int y)
        {
            var uri = layer.Uri(zoom, x, y);
            lock (tiles)
            {
                if (tiles.TryGetValue(uri, out var image))
                    return image;
                tiles[uri] = null;
            }
            return Load(layer, uri);
        }

        protected virtual Image Load(TileLayer layer, string uri)
        {
            using (var stream = HttpDownloader.DownloadToStream(uri, layer.Timeout, layer.UseDefaultCredentials, Map?.Proxy, out _))
                return stream == null ? null : Store(uri, stream);
        }

        protected Image Store(string uri, Stream stream)
        {
            Image copy = null;
            try
            {
                stream.Position = 0;
                using (var image = Image.FromStream(stream))
                    copy = new Bitmap(image);
            }
            catch (ArgumentException)
            {
                // not an image: the tile stays blank
            }
            lock (tiles)
                tiles[uri] = copy;
            return copy;
        }
    }

    /// <summary>The map's own draw context: tiles download in the background, and TileLoaded is raised when one is in.</summary>
    internal class MapStateTracker : MapDrawContext
    {
        internal MapStateTracker(C1Map map) : base(map, null)
        {
        }

        internal event EventHandler TileLoaded;

        protected override Image Load(TileLayer layer, string uri)
        {
            var proxy = Map.Proxy;
            ThreadPool.QueueUserWorkItem(_ => HttpDownloader.DownloadWithCallbacks(uri, layer.Timeout, layer.UseDefaultCredentials, proxy,
                stream =>
                {
                    if (Store(uri, stream) != null && Map.IsHandleCreated)
                        Map.BeginInvoke((Action)(() => TileLoaded?.Invoke(this, EventArgs.Empty)));
                },
                error => { }));
            return null;
        }
    }
}
