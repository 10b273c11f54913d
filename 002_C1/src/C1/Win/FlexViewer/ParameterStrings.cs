using C1.Win.FlexViewer.Localization;
using C1.Win.FlexViewer.Localization.Strings;

namespace C1.Win.FlexViewer
{
	/// <summary>
	/// A helper object containing <see cref="C1FlexViewerPane"/> parameters localizable strings.
	/// </summary>
	public class ParameterStrings
	{
		private string _allLabel;
		private string _applyParameters;
		private string _falseLabel;
		private string _invalidValueFmt;
		private string _nullLabel;
		private string _noneLabel;
		private string _parametersHeader;
		private string _selectAllLabel;
		private string _selectValue;
		private string _trueLabel;
		private string _valueNotSpecified;

		/// <summary>
		/// Every string starts at its default from Parameter so that no property is ever null; each
		/// setter also turns null into an empty string.
		/// </summary>
		internal ParameterStrings()
		{
			ResetAllLabel();
			ResetApplyParameters();
			ResetFalseLabel();
			ResetInvalidValueFmt();
			ResetNullLabel();
			ResetNoneLabel();
			ResetParametersHeader();
			ResetSelectAllLabel();
			ResetSelectValue();
			ResetTrueLabel();
			ResetValueNotSpecified();
		}

		/// <summary>
		/// Gets or sets the text label displayed when all options are selected.
		/// </summary>
		[C1Description("ParameterStrings.AllLabel", "Gets or sets the text label displayed when all options are selected.")]
		public string AllLabel { get { return _allLabel; } set { _allLabel = value ?? string.Empty; } }
		/// <summary>
		/// A designer writes the value out only when it differs from the default. Without this
		/// every label would be serialized even when untouched.
		/// </summary>
		protected internal bool ShouldSerializeAllLabel() { return AllLabel != Parameter.AllLabel; }
		/// <summary>
		/// Restores the default text. The designer reset command uses it, and so does the
		/// constructor to fill the field.
		/// </summary>
		protected internal void ResetAllLabel() { AllLabel = Parameter.AllLabel; }

		/// <summary>
		/// Gets or sets the text displayed on the 'Apply Parameters' button.
		/// </summary>
		[C1Description("ParameterStrings.ApplyParameters", "Gets or sets the text displayed on the 'Apply Parameters' button.")]
		public string ApplyParameters { get { return _applyParameters; } set { _applyParameters = value ?? string.Empty; } }
		/// <summary>
		/// Follows the same serialize-only-when-changed rule as AllLabel. A value the user changed
		/// to exactly the default counts as unchanged.
		/// </summary>
		protected internal bool ShouldSerializeApplyParameters() { return ApplyParameters != Parameter.ApplyParameters; }
		protected internal void ResetApplyParameters() { ApplyParameters = Parameter.ApplyParameters; }

		/// <summary>
		/// Gets or sets the 'No' option text for the boolean parameter editor.
		/// </summary>
		[C1Description("ParameterStrings.FalseLabel", "Gets or sets the 'No' option text for the boolean parameter editor.")]
		public string FalseLabel { get { return _falseLabel; } set { _falseLabel = value ?? string.Empty; } }
		protected internal bool ShouldSerializeFalseLabel() { return FalseLabel != Parameter.FalseLabel; }
		protected internal void ResetFalseLabel() { FalseLabel = Parameter.FalseLabel; }

		/// <summary>
		/// Gets or sets the format string for a notification that the specified value is invalid for a parameter of a given type.
		/// </summary>
		[C1Description("ParameterStrings.InvalidValueFmt", "Gets or sets the format string for a notification that the specified value is invalid for a parameter of a given type.")]
		public string InvalidValueFmt { get { return _invalidValueFmt; } set { _invalidValueFmt = value ?? string.Empty; } }
		/// <summary>
		/// The stored format string is compared as text only; placeholders inside it are never
		/// checked here.
		/// </summary>
		protected internal bool ShouldSerializeInvalidValueFmt() { return InvalidValueFmt != Parameter.InvalidValueFmt; }
		protected internal void ResetInvalidValueFmt() { InvalidValueFmt = Parameter.InvalidValueFmt; }

		/// <summary>
		/// Gets or sets the Null checkbox label for the nullable parameters.
		/// </summary>
		[C1Description("ParameterStrings.NullLabel", "Gets or sets the Null checkbox label for the nullable parameters.")]
		public string NullLabel { get { return _nullLabel; } set { _nullLabel = value ?? string.Empty; } }
		/// <summary>
		/// The Null checkbox label is persisted only when it differs from the default.
		/// </summary>
		protected internal bool ShouldSerializeNullLabel() { return NullLabel != Parameter.NullLabel; }
		protected internal void ResetNullLabel() { NullLabel = Parameter.NullLabel; }

		/// <summary>
		/// Gets or sets the text label displayed when none of the available options are selected.
		/// </summary>
		[C1Description("ParameterStrings.NoneLabel", "Gets or sets the text label displayed when none of the available options are selected.")]
		public string NoneLabel { get { return _noneLabel; } set { _noneLabel = value ?? string.Empty; } }
		/// <summary>
		/// NoneLabel is shared by the menu caption for an empty selection and the extra "none"
		/// combo item, so changing it affects both.
		/// </summary>
		protected internal bool ShouldSerializeNoneLabel() { return NoneLabel != Parameter.NoneLabel; }
		protected internal void ResetNoneLabel() { NoneLabel = Parameter.NoneLabel; }

		/// <summary>
		/// Gets or sets the text used as caption for the Parameters panel.
		/// </summary>
		[C1Description("ParameterStrings.ParametersHeader", "Gets or sets the text used as caption for the Parameters panel.")]
		public string ParametersHeader { get { return _parametersHeader; } set { _parametersHeader = value ?? string.Empty; } }
		protected internal bool ShouldSerializeParametersHeader() { return ParametersHeader != Parameter.ParametersHeader; }
		protected internal void ResetParametersHeader() { ParametersHeader = Parameter.ParametersHeader; }

		/// <summary>
		/// Gets or sets the 'Select All' option text used for the multivalue parameters.
		/// </summary>
		[C1Description("ParameterStrings.SelectAllLabel", "Gets or sets the 'Select All' option text used for the multivalue parameters.")]
		public string SelectAllLabel { get { return _selectAllLabel; } set { _selectAllLabel = value ?? string.Empty; } }
		/// <summary>
		/// The Select All text is persisted only when customized, like the other labels.
		/// </summary>
		protected internal bool ShouldSerializeSelectAllLabel() { return SelectAllLabel != Parameter.SelectAllLabel; }
		protected internal void ResetSelectAllLabel() { SelectAllLabel = Parameter.SelectAllLabel; }

		/// <summary>
		/// Gets or sets the text prompt used for a parameter which value is not selected yet.
		/// </summary>
		[C1Description("ParameterStrings.SelectValue", "Gets or sets the text prompt used for a parameter which value is not selected yet.")]
		public string SelectValue { get { return _selectValue; } set { _selectValue = value ?? string.Empty; } }
		/// <summary>
		/// This prompt becomes a real first combo item for non-nullable parameters whose value is
		/// missing.
		/// </summary>
		protected internal bool ShouldSerializeSelectValue() { return SelectValue != Parameter.SelectValue; }
		protected internal void ResetSelectValue() { SelectValue = Parameter.SelectValue; }

		/// <summary>
		/// Gets or sets the 'Yes' option text for the boolean parameter editor.
		/// </summary>
		[C1Description("ParameterStrings.TrueLabel", "Gets or sets the 'Yes' option text for the boolean parameter editor.")]
		public string TrueLabel { get { return _trueLabel; } set { _trueLabel = value ?? string.Empty; } }
		protected internal bool ShouldSerializeTrueLabel() { return TrueLabel != Parameter.TrueLabel; }
		protected internal void ResetTrueLabel() { TrueLabel = Parameter.TrueLabel; }

		/// <summary>
		/// Gets or sets the error message text for a parameter that has to be set.
		/// </summary>
		[C1Description("ParameterStrings.ValueNotSpecified", "Gets or sets the error message text for a parameter that has to be set.")]
		public string ValueNotSpecified { get { return _valueNotSpecified; } set { _valueNotSpecified = value ?? string.Empty; } }
		/// <summary>
		/// The same text serves as the error for both combo and menu editors when a required value
		/// is empty.
		/// </summary>
		protected internal bool ShouldSerializeValueNotSpecified() { return ValueNotSpecified != Parameter.ValueNotSpecified; }
		protected internal void ResetValueNotSpecified() { ValueNotSpecified = Parameter.ValueNotSpecified; }
	}
}
