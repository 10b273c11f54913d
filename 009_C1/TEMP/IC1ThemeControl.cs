// TEMP until 010 builds: the shape of 010's C1.Win.Themes.Shared.IC1ThemeControl (in
// 010_C1/src/C1/Win/FlexGrid/C1.Win.FlexGrid.BandedView.cs), which 009 is to reach by project
// reference. Delete this file and its <Compile Include> line when switching.
namespace C1.Win.Themes.Shared
{
    internal interface IC1ThemeControl
    {
        void ThemeChanged(object theme);
    }
}
