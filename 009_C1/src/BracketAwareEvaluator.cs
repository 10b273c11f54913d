using System;
using System.Globalization;
using System.Collections.Generic;
internal class BracketAwareEvaluator : ExpressionEngine
{
protected override bool IsDateDelimiter(char c)
{
// The apostrophe is accepted as a date delimiter, a bracket start and a quote start alike. The
// overrides below decide which reading applies.
return c == '#' || c == '\'';
}
protected override bool IsBracketStart(char c)
{
return c == '[' || c == '\'';
}
protected override bool IsQuoteStart(char c)
{
return c == '\'';
}
protected override void ReadDateLiteral(ref char current)
{
int offset = 1;
// Scans up to the closing '#'. A literal opened with an apostrophe must still be closed by '#'.
for (; offset + Position < Length; offset++)
{
current = Source[Position + offset];
if (current == '#')
{
break;
}
}
// A one-character source cannot contain both delimiters, so it is reported even when that
// character is '#'.
if (current != '#' || Length == 1)
{
this.AddError(Position, Position + offset, global::C1.ExpressionEditor.Engine.ErrorType.CanNotFindFinalDateDelimiter);
return;
}
DateTime date;
// Parsed with the engine's culture, so the accepted date order follows CultureInfo.
if (!DateTime.TryParse(Source.Substring(Position + 1, offset - 1), CultureInfo, DateTimeStyles.None, out date))
{
this.AddError(Position, Position + offset, global::C1.ExpressionEditor.Engine.ErrorType.IncorrectDateFormat);
return;
}
// Skips the text and both delimiters. For example, "#1/2/2020#" advances Position by 10.
Position += offset + 1;
Token = new ParsedToken(date, OperatorKind.Operand, OperatorGroup.Constant);
}
protected override void ReadBracketName(ref char current)
{
int offset;
char opening = current;
for (offset = 1; offset + Position < Length; offset++)
{
current = Source[Position + offset];
// Each opening character only matches its own closer, so ']' inside a quoted name and an
// apostrophe inside brackets are kept as text.
if (current == ']' && opening == '[' || current == '\'' && opening == '\'')
{
break;
}
}
if (current != ']' && opening == '[')
{
this.AddError(Position, 1, global::C1.ExpressionEditor.Engine.ErrorType.CanNotFindFinalSquareBracket);
return;
}
if (current != '\'' && opening == '\'')
{
this.AddError(Position, 1, global::C1.ExpressionEditor.Engine.ErrorType.CanNotFindFinalQuote);
return;
}
// The name excludes both delimiters. For "[Price]", offset is 6 and the name is "Price".
string name = Source.Substring(Position + 1, offset - 1);
Position += offset + 1;
// An apostrophe-quoted text becomes a field only when it matches a column of a non-null data
// source. Otherwise it stays a string constant. Square brackets always give a field.
if (this.IsQuoteStart(opening) && !this.IsColumnName(name))
{
Token = new ParsedToken(name, OperatorKind.Operand, OperatorGroup.Constant);
return;
}
Token = new ParsedToken(name, OperatorKind.Operand, OperatorGroup.Field);
}
protected override void ReadQuotedString(ref char current)
{
int offset = 1;
for (; offset + Position < Length; offset++)
{
current = Source[Position + offset];
if (current == '\'')
{
int next;
// At the end of input a space stands in for the next character, so a final apostrophe always
// closes the string.
if (offset + Position >= Length - 1)
{
next = 32;
}
else
{
next = Source[Position + offset + 1];
}
// An apostrophe followed by another apostrophe is an escaped quote. The second one is skipped and
// the scan goes on.
if (next != 39)
{
break;
}
offset++;
}
}
if (current != '\'')
{
this.AddError(Position, 1, global::C1.ExpressionEditor.Engine.ErrorType.CanNotFindFinalQuote);
return;
}
string text = Source.Substring(Position + 1, offset - 1);
Position += offset + 1;
// Doubled apostrophes are collapsed. For example, 'it''s' produces the constant it's.
Token = new ParsedToken(text.Replace("''", "'"), OperatorKind.Operand, OperatorGroup.Constant);
}
private bool IsColumnName(string name)
{
List<string> columns = this.GetColumnNames();
// Without a data source no name counts as a column, even if GetColumnNames returns entries.
if (DataSource != null && columns.Contains(name))
{
return true;
}
return false;
}
}
