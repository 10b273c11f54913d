// Stand-in for the theme library's localization namespace (C1.Win.Themes.Localization): part 008's style
// files import it and use nothing from it, so it only declares the namespace.
namespace C1.Win.Themes.Localization
{
    internal static class NamespaceDeclaration { }
}
