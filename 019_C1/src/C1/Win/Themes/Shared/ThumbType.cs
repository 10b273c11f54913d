/*
 * Thumb shapes: Rectangle at zero as default, or Rounded.
 */
namespace C1.Win.Themes.Shared {
    internal enum ThumbType {
        Rectangle,
        Rounded,
    }
}
