// Stand-in for the print-document engine's localized strings (C1.FenleVel.Localization): the
// English texts of the messages the engine's classes use. Compiled into C1.PrintDocument.8.
namespace C1.FenleVel.Localization
{
    public static class Strings
    {
        public static class EmbeddedFontCollection
        {
            public static class Errors
            {
                /// <summary>{0} name, {1} charset, {2} bold, {3} italic.</summary>
                public static string FontAlreadyExists
                {
                    get { return "The font \"{0}\" (charset {1}, bold {2}, italic {3}) is already embedded."; }
                }
            }
        }

        public static class Serializer
        {
            public static class Errors
            {
                public static string AliasAlreadyUsed { get { return "The alias \"{0}\" is already used (type {1})."; } }
                public static string IdAlreadyUsed { get { return "The alias \"{0}\": id {1} is already used."; } }
                public static string TypeAlreadyAliased { get { return "The alias \"{0}\": the type {1} already has an alias."; } }
            }
        }

        public static class TableVectorGroup
        {
            public static class Errors
            {
                public static string PageHeaderDefinedAlready { get { return "Another group of the table is already its page header."; } }
                public static string PageFooterDefinedAlready { get { return "Another group of the table is already its page footer."; } }
                public static string ColumnHeaderDefinedAlready { get { return "Another group of the table is already its column header."; } }
                public static string ColumnFooterDefinedAlready { get { return "Another group of the table is already its column footer."; } }
            }
        }

        public static class C1MultiDocument
        {
            /// <summary>{0} the type name.</summary>
            public static string UnknownDocument { get { return "A document of type {0} cannot be added to a multi-document."; } }
        }

        public static class DocumentLocation
        {
            /// <summary>{0} the page number.</summary>
            public static string Page { get { return "Page {0}"; } }
        }
    }
}
