using C1.Util;
using GrapeCity.Documents.Drawing;
using System;
using System.Threading;

/// <summary>
/// Represents an &lt;image&gt; tag.
/// </summary>
internal class ImageElement : HtmlElement
{
  #region Private members

  // element that actually renders the image
  // we do this so we can display the image when it finishes loading
  private ImageNode imageNode; // image element

  /// <summary>
  /// Shown while the real image loads in the background.
  /// </summary>
  private static readonly Image placeholder; // image we display before the real image is available

  #endregion // Private members

  #region Initialization

  /// <summary>
  /// Gets the image displayed while images are being downloaded.
  /// </summary>
  public static Image PlaceholderImage
  {
    get
    {
      return placeholder;
    }
  }

  static ImageElement()
  {
    placeholder = ResourceLoader.DecodeImage("iVBORw0KGgoAAAANSUhEUgAAABwAAAAeCAMAAAAIG46tAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAwBQTFRFAAAAMwAAZgAAmQAAzAAA/wAAADMAMzMAZjMAmTMAzDMA/zMAAGYAM2YAZmYAmWYAzGYA/2YAAJkAM5kAZpkAmZkAzJkA/5kAAMwAM8wAZswAmcwAzMwA/8wAAP8AM/8AZv8Amf8AzP8A//8AAAAzMwAzZgAzmQAzzAAz/wAzADMzMzMzZjMzmTMzzDMz/zMzAGYzM2YzZmYzmWYzzGYz/2YzAJkzM5kzZpkzmZkzzJkz/5kzAMwzM8wzZswzmcwzzMwz/8wzAP8zM/8zZv8zmf8zzP8z//8zAABmMwBmZgBmmQBmzABm/wBmADNmMzNmZjNmmTNmzDNm/zNmAGZmM2ZmZmZmmWZmzGZm/2ZmAJlmM5lmZplmmZlmzJlm/5lmAMxmM8xmZsxmmcxmzMxm/8xmAP9mM/9mZv9mmf9mzP9m//9mAACZMwCZZgCZmQCZzACZ/wCZADOZMzOZZjOZmTOZzDOZ/zOZAGaZM2aZZmaZmWaZzGaZ/2aZAJmZM5mZZpmZmZmZzJmZ/5mZAMyZM8yZZsyZmcyZzMyZ/8yZAP+ZM/+ZZv+Zmf+ZzP+Z//+ZAADMMwDMZgDMmQDMzADM/wDMADPMMzPMZjPMmTPMzDPM/zPMAGbMM2bMZmbMmWbMzGbM/2bMAJnMM5nMZpnMmZnMzJnM/5nMAMzMM8zMZszMmczMzMzM/8zMAP/MM//MZv/Mmf/MzP/M///MAAD/MwD/ZgD/mQD/zAD//wD/ADP/MzP/ZjP/mTP/zDP//zP/AGb/M2b/Zmb/mWb/zGb//2b/AJn/M5n/Zpn/mZn/zJn//5n/AMz/M8z/Zsz/mcz/zMz//8z/AP//M///Zv//mf//zP//////AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA3jnFswAAAFJJREFUOE9jaMQN1jA0XscJBq8kqocgHoC7FtlHaxjoJ8nKev06CGO3kxUIwK7E6iCwHBk68dsJjVm6BcIaJIDuTwYUgBYI2JLgYEx9yB5EYwMAMKpxfJ5EspMAAAAASUVORK5CYII=");
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="ImageElement"/> class.
  /// </summary>
  /// <param name="parent">Parent element.</param>
  /// <param name="style">Element properties.</param>
  public ImageElement(ContainerNode parent, StyleSettings style) : base(parent, style) { }

  #endregion // Initialization

  #region Operations

  /// <summary>
  /// Creates the image element from the current tag.
  /// </summary>
  /// <param name="state">Current parsing state.</param>
  public override void Render(ElementState state)
  {
    state.OpenElement("img");
    // The node is added before the image is known, so the layout has a slot to fill when loading
    // finishes.
    imageNode = new ImageNode(state.Context, null);
    Parent.AddChild(imageNode);

    string[] attr = new string[] {
      "border","width","height","hspace","vspace","dir"
    };
    var style = StyleFactory.CreateDefault(this);
    style = state.ApplyAttributes(style, Parent as Element, attr);
    style = state.ApplyFormatting(style, Parent as Element);
    imageNode.Style = style;
    var margins = style.Margins;

    // Explicit sizes include the style's horizontal and vertical margins as well.
    if (style.Width > 0)
      imageNode.Width = style.Width + margins.Horizontal;
    if (style.Height > 0)
      imageNode.Height = style.Height + margins.Vertical;
    if (style.HasBackColor)
      imageNode.BackColor = style.BackColor;

    // load image
    var src = state.GetAttribute("src");
    if (src != null && src.Length > 0)
      LoadImage(state, src);

    state.ReadNext();
    state.CloseElement("img");
  }

  /// <summary>
  /// Loads the image from the given source and displays it in the image element.
  /// </summary>
  /// <param name="state">Current parsing state.</param>
  /// <param name="source">Image source.</param>
  private void LoadImage(ElementState state, string source)
  {
    // check for local image
    var images = ((Element)Parent).FindAncestor(typeof(ResourceSet)) as ResourceSet;
    string basePath;
    if (images != null && images.Images.Count > 0)
    {
      var key = source.StartsWith("res://") ? source.Substring(6) : source;
      Image image;
      if ((image = images.Images[key]) != null)
      {
        this.SetImage(image);
        return;
      }
    }

    basePath = images != null ? images.BasePath : string.Empty;
    // Only a resource set with LoadInBackground set, and a source that is not local, is loaded on a
    // separate thread; everything else loads at once on this thread.
    if ((images != null ? images.LoadInBackground : false) && !ImageFetcher.IsLocal(basePath, source))
    {
      // start background thread to load the image
      // pass 'this' explicitly so we're not dependent on thread order
      imageNode.Image = placeholder;
      new ImageLoader(this, source, basePath).Start();
    }
    else
    {
      // image is local, load it directly
      try
      {
        // A failed load is ignored, so the node stays empty.
        SetImage(ImageFetcher.Load(basePath, source, true));
      }
      catch (Exception)
      {
      }
    }
  }

  /// <summary>
  /// Displays the given image in the image element.
  /// </summary>
  /// <param name="image">Image to display.</param>
  internal void SetImage(Image image)
  {
    // This is also called from the loader thread, which writes the node without any locking.
    this.imageNode.Image = image;
    this.imageNode.Style.ImageScaling = ImageScaling.Stretch;
  }

  private class ImageLoader
  {
    private ImageElement owner;
    private string source;
    private string basePath;
    public ImageLoader(ImageElement owner, string source, string basePath)
    {
      this.owner = owner;
      this.source = source;
      this.basePath = basePath;
    }
    public void Start()
    {
      // Each image started this way gets its own thread.
      Thread thread = new Thread(Run);
      thread.Start();
    }
    private void Run()
    {
      try
      {
        owner.SetImage(ImageFetcher.Load(this.basePath, source, true));
      }
      catch (Exception)
      {
      }
    }
  }
  #endregion // Operations
}
