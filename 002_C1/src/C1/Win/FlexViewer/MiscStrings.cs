/*
 * Lets the viewer's status and message texts be overridden one by one; each getter returns the
 * value that was set, or the localized Misc text while none is set.
 */
using C1.Win.FlexViewer.Localization;
using Misc = C1.Win.FlexViewer.Localization.Strings.Misc;

namespace C1.Win.FlexViewer
{
    /// <summary>The pane's status and message texts; null sets the default.</summary>
    public class MiscStrings
    {
        /// <summary>
        /// A null field means no override, and the getter then reads the Misc text afresh on every
        /// get.
        /// </summary>
        private string errorFmt, errorMessageTitle, noMatchesFound, printJobNameFmt, requiresPlatformUpdate, searching;

        /// <summary>
        /// The constructor is internal, so code outside the assembly cannot create instances
        /// without access to internals.
        /// </summary>
        internal MiscStrings() { }

        /// <summary>
        /// Only null restores the default; an empty string is kept and returned as set.
        /// </summary>
        [C1Description("MiscStrings.ErrorFmt", "Gets or sets the format of the status text of an error.")]
        public string ErrorFmt { get => errorFmt ?? Misc.ErrorFmt; set => errorFmt = value; }

        [C1Description("MiscStrings.ErrorMessageTitle", "Gets or sets the title of error messages.")]
        public string ErrorMessageTitle { get => errorMessageTitle ?? Misc.ErrorMessageTitle; set => errorMessageTitle = value; }

        [C1Description("MiscStrings.NoMatchesFound", "Gets or sets the status text when a search finds nothing.")]
        public string NoMatchesFound { get => noMatchesFound ?? Misc.NoMatchesFound; set => noMatchesFound = value; }

        [C1Description("MiscStrings.PrintJobNameFmt", "Gets or sets the format of the print job name.")]
        public string PrintJobNameFmt { get => printJobNameFmt ?? Misc.PrintJobNameFmt; set => printJobNameFmt = value; }

        [C1Description("MiscStrings.RequiresWindows7PlatformUpdate", "Gets or sets the text shown when the renderer is missing.")]
        public string RequiresWindows7PlatformUpdate { get => requiresPlatformUpdate ?? Misc.RequiresWindows7PlatformUpdate; set => requiresPlatformUpdate = value; }

        [C1Description("MiscStrings.Searching", "Gets or sets the status text while searching.")]
        public string Searching { get => searching ?? Misc.Searching; set => searching = value; }
    }
}
