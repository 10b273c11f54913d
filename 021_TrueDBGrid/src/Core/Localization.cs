// Localized text and the description attribute the grid's files name (missing from the part).
using System;
using System.ComponentModel;

namespace C1.Win.TrueDBGrid.Localization
{
    /// <summary>Description attribute keyed for localization; the English text is the default.</summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class C1DescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Key is stored beside the English text given to DescriptionAttribute, and that text is
        /// what Description returns.
        /// </summary>
        internal C1DescriptionAttribute(string key, string description) : base(description)
        {
            Key = key;
        }

        internal string Key { get; }
    }

    /// <summary>
    /// Each property returns fixed English text. ProcessingRowOf and Pass are composite format
    /// strings with two arguments: string.Format(ProcessingRowOf, 3, 10) gives "Processing row 3 of
    /// 10".
    /// </summary>
    internal static class Strings
    {
        internal static string BinaryReaderNotInitialized => "The binary reader is not initialized.";
        internal static string BinaryWriterNotInitialized => "The binary writer is not initialized.";
        internal static string StreamReaderNotInitialized => "The stream reader is not initialized.";
        internal static string StreamWriterNotInitialized => "The stream writer is not initialized.";
        internal static string FilePathNotInitialized => "The file path is not initialized.";
        internal static string ColumnNotVisible => "The column is not visible.";
        internal static string RowNotVisible => "The row is not visible.";
        internal static string ProcessingRowOf => "Processing row {0} of {1}";
        internal static string Pass => "(pass {0} of {1})";
    }

    /// <summary>
    /// Fixed English texts, returned as new reads of constant strings on each access.
    /// </summary>
    internal static class DesignStrings
    {
        internal static string None => "(none)";
        internal static string CanNotRenamedBuiltInStyle => "A built-in style cannot be renamed.";
        internal static string InvalidOrDuplicateName => "The name is invalid or already used.";
        /// <summary>
        /// The message states the range 0 to 255, both ends included.
        /// </summary>
        internal static string ValueMustBetweenZeroAnd255 => "The value must be between 0 and 255.";
    }
}
