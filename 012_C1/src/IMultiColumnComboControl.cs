#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.Common;
using C1.Win.Input.Base;
using C1.Win.FlexGrid;
using C1.Win.Input.Base.Views;
using C1.Framework.Accessibility;
using C1.Win.Input.MultiColumnCombo;

/// <summary>
/// Aggregates the text-editing, drop-down, sorting, search and unbound-mode contracts into the
/// single surface the combo control exposes. Columns is get-only here, though IDropDownView also
/// declares a setter for it.
/// </summary>
internal interface IMultiColumnComboControl : ITextEditorBase, IDropDownMessageHandler, IDropDownFormHost, ISupportSorting, IDropDownTextSync, ISupportUnboundMode, C1.Win.Input.Base.IDropDownControlBase
{
bool RowTracking { get; set; }
bool ShowColumnHeaders { get; set; }
int HeaderHeight { get; set; }
int DefaultColumnWidth { get; set; }
bool ExtendLastColumn { get; set; }
int ItemHeight { get; set; }
int ItemsCount { get; }
DisplayColumnCollection Columns { get; }
/// <summary>
/// Takes effect when DropDownView is set to Custom.
/// </summary>
IDropDownView CustomView { get; set; }
DropDownView DropDownView { get; set; }
IList<GroupDescription> GroupDescriptions { get; set; }
event EventHandler DropDownViewChanged;
void ScrollToCell(int columnIndex, int rowIndex);
}
internal interface ITextEditorBase
{
string Text { get; set; }
string SelectedText { get; set; }
int SelectionLength { get; set; }
int SelectionStart { get; set; }
int MaxLength { get; set; }
bool ReadOnly { get; set; }
HorizontalAlignment TextAlign { get; set; }
System.Windows.Forms.VisualStyles.VerticalAlignment VerticalAlign { get; set; }
string Placeholder { get; set; }
event EventHandler TextAlignChanged;
event EventHandler ReadOnlyChanged;
event EventHandler VerticalAlignChanged;
void SelectAll();
void Select(int start, int length);
}
internal interface IDropDownMessageHandler
{
int DropDownHeight { get; set; }
int MaxDropDownItems { get; set; }
int DropDownWidth { get; set; }
void PreProcessMessage(ref Message m);
void ProcessMouseMessage(ref Message m);
void ProcessKeyMessage(ref Message m);
}
internal interface IDropDownTextSync
{
bool AutoFiltering { get; set; }
bool AllowSearching { get; set; }
/// <summary>
/// Both overloads give every parameter after text a default value. A call that passes only the
/// text, or only text and startIndex, matches both overloads and does not compile. Name the third
/// argument to pick one.
/// </summary>
int FindString(string text, int startIndex = 0, int columnIndex = -1, bool caseSensitive = false, bool fullMatch = false);
/// <summary>
/// An empty columnName is the default here, where the int overload uses -1 for the same case.
/// </summary>
int FindString(string text, int startIndex = 0, string columnName = "", bool caseSensitive = false, bool fullMatch = false);
}
internal interface IComboViewHost: IDropDownEditorViewBase, IDropDownControlViewBase, IInputEditorViewBase, IAccessibleElementsHolder, ITextBoxBaseView
{
EditorTextBox GetViewSurface();
}
/// <summary>
/// TProduct must have a parameterless constructor so that the license can create its Product
/// instance.
/// </summary>
internal interface IProductLicense<out TProduct> where TProduct : ILicensedComponent, new()
{
TProduct Product { get; }
string LicenseKey { get; }
string LicenseOwner { get; }
string LicenseEmail { get; }
string LicenseCompany { get; }
string LicenseType { get; }
bool IsLicensed { get; }
bool IsTrial { get; set; }
bool IsExpired { get; }
DateTime BaseDate { get; }
ActivationState State { get; }
string Message { get; }
bool IsTrialLicense { get; }
int GetRemainingDays();
void GetActivationState(out ActivationState state, out string message);
}
/// <summary>
/// Animating is a separate state from Open and Closed, so checks for Open do not match a drop-down
/// that is still in transition.
/// </summary>
internal enum DropDownState
{
Closed,
Open,
Animating
}
internal enum ColumnPart
{
Header,
Cell,
Footer,
Border,
Separator,
Filler
}
[EditorBrowsable(EditorBrowsableState.Never)]
[Browsable(false)]
internal static class ComponentInfo
{
public const string ComponentName = "C1.Win.Input.MultiColumnCombo";
public const string ComponentDescription = "MultiColumnCombo for .NET6";
}

#if false // GrapeCity.Common.ActivationState is built once, in 003_C1
namespace GrapeCity.Common
{
/// <summary>
/// Expired states are distinct from NoLicense and InvalidLicense, and trial states are distinct
/// from the product states, so checks must name each state they accept.
/// </summary>
internal enum ActivationState
{
NoLicense,
InvalidLicense,
ProductActivated,
ProductExpired,
TrialActivated,
TrialExpired
}
}
#endif
#pragma warning restore 1591
