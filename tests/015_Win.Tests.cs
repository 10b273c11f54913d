/*
 * Tests C1InputPanel from end to end on real WinForms forms. Each test adds input components to a
 * panel shown by Show, then drives their elements with focus calls, PerformClick and protected key
 * or mouse handlers reached by reflection. It then checks layout bounds, values, commit events and
 * drop-down state. The regions cover layout, the single components, binding to a DataTable, and
 * themes. Each test owns one form, which Close disposes, and Invariant fixes the thread culture
 * wherever the expected number text depends on it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using C1.Win.InputPanel;
using Xunit;

public class InputPanelTests
{
    // A panel shown on a form (the elements need the handles and the binding context of a form).
    static C1InputPanel Show(int width = 400, int height = 400, params InputComponent[] items)
    {
        // ShowInTaskbar is off, so each test form stays out of the taskbar while it is shown.
        var form = new Form { Width = width, Height = height, ShowInTaskbar = false };
        var panel = new C1InputPanel { Dock = DockStyle.Fill };
        foreach (var c in items) panel.Items.Add(c);
        form.Controls.Add(panel);
        // Showing the form creates the handles, and DoEvents lets pending layout and binding
        // messages run before a test reads bounds or values.
        form.Show();
        Application.DoEvents();
        return panel;
    }

    static void Close(C1InputPanel panel)
    {
        // Disposing the form also disposes the panel and every element on it.
        panel.FindForm().Dispose();
    }

    static void Key(Control c, Keys key)
    {
        // Calling the protected OnKeyDown through reflection runs only the control's own handler,
        // without key preview or message routing.
        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new KeyEventArgs(key) });
    }

    static void Invariant(Action test)
    {
        CultureInfo old = Thread.CurrentThread.CurrentCulture;
        // The culture is changed on the current thread and restored in finally, so later tests get
        // their own culture back even when this one throws.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        try { test(); }
        finally { Thread.CurrentThread.CurrentCulture = old; }
    }

    #region Job 1: layout in rows, groups, separators, breaks, scrolling

    [Fact]
    public void ComponentsGoInRowsThatBreakWrapAndScroll()
    {
        var header = new InputGroupHeader { Text = "Group" };
        var b1 = new InputButton { Text = "One" };
        // Break = BreakType.Row after Two ends that row, so the separator starts below both
        // buttons.
        var b2 = new InputButton { Text = "Two", Break = BreakType.Row };
        var sep = new InputSeparator();
        var check = new InputCheckBox { Text = "Check" };
        var panel = Show(300, 400, header, b1, b2, sep, check);
        Rectangle h = panel.GetItemBounds(header), r1 = panel.GetItemBounds(b1), r2 = panel.GetItemBounds(b2),
            rs = panel.GetItemBounds(sep), rc = panel.GetItemBounds(check);
        // One and Two share a row: their tops are equal and Two lies to the right.
        Assert.Equal(r1.Top, r2.Top);
        Assert.True(r2.Left > r1.Right);
        Assert.True(rs.Top >= r1.Bottom && rc.Top >= rs.Bottom);
        // The separator stretches to the group header's right edge.
        Assert.Equal(h.Right, rs.Right);
        // Items after a group header are indented by GroupIndent from the header's left edge.
        Assert.Equal(h.Left + panel.GroupIndent, rc.Left);

        // Thirty more buttons overflow the 300-pixel width and wrap onto later rows.
        for (int i = 0; i < 30; i++) panel.Items.Add(new InputButton { Text = "Button " + i });
        var last = panel.Items[panel.Items.Count - 1];
        Assert.True(panel.GetItemBounds(last).Top > rc.Bottom);       // wrapped onto later rows
        // At 150 pixels the content is taller than the panel, so once DoEvents handles the resize
        // the vertical scroll bar shows.
        panel.FindForm().Height = 150;
        Application.DoEvents();
        Assert.True(panel.XPanel.ScrollBarVertical.Visible);
        panel.ScrollIntoView(last);
        // After ScrollIntoView, the last item's bounds, in client coordinates, end inside the
        // visible height.
        Assert.True(panel.GetItemBounds(last).Bottom <= panel.ClientSize.Height);
        Close(panel);
    }

    [Fact]
    public void CollapsedTakesNoPlaceHiddenKeepsIt()
    {
        var a = new InputButton { Text = "A" };
        var b = new InputButton { Text = "B" };
        var c = new InputButton { Text = "C" };
        var panel = Show(400, 200, a, b, c);
        int cLeft = panel.GetItemBounds(c).Left;
        // Hidden keeps B's slot, so C does not move; Collapsed then frees the slot, so C shifts
        // left.
        b.Visibility = Visibility.Hidden;
        Assert.Equal(cLeft, panel.GetItemBounds(c).Left);
        b.Visibility = Visibility.Collapsed;
        Assert.True(panel.GetItemBounds(c).Left < cLeft);
        Close(panel);
    }

    #endregion

    #region Job 2: the components

    [Fact]
    public void ButtonCheckBoxAndRadioButtonsActOnClick()
    {
        // CheckOnClick makes a click toggle the button's Pressed state.
        var button = new InputButton { Text = "Go", CheckOnClick = true };
        var check = new InputCheckBox { Text = "Check", ThreeState = true };
        var ra = new InputRadioButton { Text = "A", GroupName = "g", Checked = true };
        var rb = new InputRadioButton { Text = "B", GroupName = "g" };
        // other sits in group h, so changes in group g must leave it checked.
        var other = new InputRadioButton { Text = "X", GroupName = "h", Checked = true };
        var panel = Show(400, 200, button, check, ra, rb, other);
        int clicks = 0, commits = 0;
        button.Click += (s, e) => clicks++;
        check.ChangeCommitted += (s, e) => commits++;

        ((InputButtonElement)button.XInputElement).Inner.PerformClick();
        // Inner is the clickable part inside the element; clicking it raises the component's Click
        // once and, with CheckOnClick, leaves it pressed.
        Assert.Equal(1, clicks);
        Assert.True(button.Pressed);

        var box = (CheckBoxElement)check.XInputElement;
        // A three-state box goes Unchecked, Checked, Indeterminate, Unchecked, one step for each
        // Space press.
        var states = new[] { CheckState.Checked, CheckState.Indeterminate, CheckState.Unchecked };
        foreach (CheckState expected in states)
        {
            box.Focus();
            // Space goes to the panel, which acts for the focused element; both key down and key
            // up are sent, as a real press would send them.
            Key(panel, Keys.Space);
            typeof(Control).GetMethod("OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { new KeyEventArgs(Keys.Space) });
            Assert.Equal(expected, check.CheckState);
        }
        // Each toggle commits once: three presses, three commits.
        Assert.Equal(3, commits);

        rb.XInputElement.Focus();           // focus checks a radio button and clears the others of its group
        Assert.True(rb.Checked);
        Assert.False(ra.Checked);
        Assert.True(other.Checked);
        // Up moves the choice to the previous radio button in the group and checks it.
        Key(panel, Keys.Up);
        Assert.True(ra.Checked);
        Assert.False(rb.Checked);

        rb.AutoCheck = false;               // a click on it then leaves the choice where it is
        Rectangle r = panel.GetItemBounds(rb);
        // The click lands just inside the item's left edge at mid-height.
        var at = new MouseEventArgs(MouseButtons.Left, 1, r.X + 5, r.Y + r.Height / 2, 0);
        foreach (string handler in new[] { "OnMouseDown", "OnMouseUp" })
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { at });
        Assert.False(rb.Checked);
        Assert.True(ra.Checked);
        Close(panel);
    }

    [Fact]
    public void MenuAndSplitButtonDropDownTheirItems()
    {
        var menu = new InputMenu { Text = "Menu" };
        var item = new InputButton { Text = "Item" };
        menu.Items.Add(item);
        var split = new InputSplitButton { Text = "Split" };
        split.Items.Add(new InputButton { Text = "Other" });
        var panel = Show(400, 200, menu, split);
        int itemClicks = 0, splitClicks = 0;
        item.Click += (s, e) => itemClicks++;
        split.Click += (s, e) => splitClicks++;
        // An item inside a menu still reports the panel that owns the menu.
        Assert.Same(panel, item.InputPanel);

        var element = (MenuItemElement)menu.XInputElement;
        // inside_elem is the element's drop-down trigger; clicking it opens the drop-down.
        element.inside_elem.PerformClick();
        Assert.NotNull(element.DropDown);
        Assert.True(element.DropDown.Visible);
        ((InputButtonElement)item.XInputElement).Inner.PerformClick();
        Assert.Equal(1, itemClicks);
        // Clicking an item closes the menu by default, so DropDown goes back to null.
        Assert.Null(element.DropDown);

        // NoHideOnItemClick keeps the drop-down open after an item is clicked.
        menu.NoHideOnItemClick = true;
        element.OpenDropDown();
        ((InputButtonElement)item.XInputElement).Inner.PerformClick();
        Assert.NotNull(element.DropDown);
        element.CloseDropDown(false);

        var splitElement = (SplitButtonElement)split.XInputElement;
        // MainButton raises the split's Click without opening its list.
        splitElement.MainButton.PerformClick();
        Assert.Equal(1, splitClicks);
        Assert.Null(splitElement.DropDown);
        splitElement.inside_elem.PerformClick();
        Assert.InRange(splitElement.DropDown.Width, 1, 150);     // its item's width, not a window's default
        splitElement.CloseDropDown(false);
        // the split's main part shows hot while the split has the focus, and no longer once it goes
        splitElement.SetFocus(false);
        Assert.True(splitElement.MainButton.IsHot);
        element.SetFocus(false);
        Assert.False(splitElement.MainButton.IsHot);
        Close(panel);
    }

    [Fact]
    public void TextBoxCommitsOnLeaveAndEscapeRevertsIt()
    {
        var text = new InputTextBox { Text = "one" };
        var masked = new InputMaskedTextBox { Mask = "000-00" };
        var panel = Show(400, 200, text, masked);
        int commits = 0;
        text.ChangeCommitted += (s, e) => commits++;
        text.TextBox.Text = "two";                  // the user's edit
        // Calling OnValidating directly acts as the focus leaving the text box, which is when the
        // typed edit is committed.
        text.XInputElement.OnValidating(new CancelEventArgs());
        Assert.Equal(1, commits);
        text.TextBox.Text = "three";
        // Escape brings back the last committed text, two, and drops the uncommitted three.
        Key(text.TextBox, Keys.Escape);
        Assert.Equal("two", text.Text);

        masked.Text = "12345";
        // The mask 000-00 inserts the literal dash, so five digits read back as 123-45.
        Assert.Equal("123-45", masked.Text);
        Close(panel);
    }

    [Fact]
    public void LeavingAnElementForAnotherCommitsItsEditAndACancelKeepsTheFocus()
    {
        var text = new InputTextBox { Text = "one" };
        var check = new InputCheckBox();
        var panel = Show(400, 200, text, check);
        int commits = 0;
        text.ChangeCommitted += (s, e) => commits++;
        text.XInputElement.Focus();
        text.TextBox.Text = "two";
        // Moving the focus to another element validates the one it leaves, which commits that
        // element's edit.
        check.XInputElement.Focus();
        Assert.Equal(1, commits);
        Assert.Same(check.XInputElement, panel.FocusedElement);

        // A Validating handler that cancels blocks the move: nothing is committed and the focus
        // stays on the text box.
        text.Validating += (s, e) => e.Cancel = true;
        text.XInputElement.Focus();
        text.TextBox.Text = "three";
        check.XInputElement.Focus();
        Assert.Equal(1, commits);
        Assert.Same(text.XInputElement, panel.FocusedElement);
        Close(panel);
    }

    [Fact]
    public void NumericBoxTakesTypedDigitsSpinsWheelsAndCopies()
    {
        Invariant(() =>
        {
            var number = new InputNumericBox { Minimum = 0, Maximum = 200 };
            var panel = Show(400, 200, number);
            // Characters that are not digits are dropped when the text is read, so 12a3 becomes
            // 123.
            number.Text = "12a3";
            Assert.Equal(123m, number.Value);
            var element = (NumericBoxEditor)number.XInputElement;
            element.SpinUp();
            Assert.Equal(124m, number.Value);
            // A negative wheel delta of -120, one notch, steps the value down by one.
            element.HandleMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
            Assert.Equal(123m, number.Value);
            number.Value = 199;
            element.SpinUp();
            element.SpinUp();
            // 199 plus two steps would be 201; the second step is held at Maximum 200.
            Assert.Equal(200m, number.Value);             // clamped to Maximum

            element.TextBox.SelectAll();
            // The selected text 200 is copied, the value is cleared, and pasting brings 200 back
            // from the clipboard text.
            element.CopyToClipboard();
            number.ValueIsNull = true;
            element.PasteFromClipboard();
            Assert.Equal(200m, number.Value);
            Close(panel);
        });
    }

    [Fact]
    public void NumberFormatsPlaceDigitsGroupsSignsAndSymbols()
    {
        Invariant(() =>
        {
            var number = new InputNumericBox { Minimum = decimal.MinValue, Maximum = decimal.MaxValue };
            number.Format = "N2";
            number.Value = 1234567.891m;
            // N2 rounds 1234567.891 to two decimals with the invariant culture's comma groups.
            Assert.Equal("1,234,567.89", number.Text);
            number.Format = "C";
            number.Value = -5;
            // The invariant culture uses the general currency sign ¤ and puts negative amounts in
            // parentheses.
            Assert.Equal("(¤5.00)", number.Text);
            number.Format = "P0";
            number.Value = 0.25m;
            // The invariant percent pattern puts a space before the sign: 0.25 shows as 25 %.
            Assert.Equal("25 %", number.Text);
            number.Format = "#,##0.0;(#,##0.0)";
            number.Value = -1234.5m;
            // A custom format with a negative section shows -1234.5 through (#,##0.0), with no
            // minus sign.
            Assert.Equal("(1,234.5)", number.Text);
            number.Text = "";
            // Empty text means no value at all, not zero.
            Assert.True(number.ValueIsNull);
        });
    }

    [Fact]
    public void DatePickerStepsTheFieldPicksFromTheCalendarAndTakesTypedDates()
    {
        // With dd/MM/yyyy the day is the first field, so the first key steps change the day.
        var date = new InputDatePicker { Format = "dd/MM/yyyy", Value = new DateTime(2024, 5, 17) };
        var panel = Show(400, 300, date);
        int commits = 0;
        date.ChangeCommitted += (s, e) => commits++;
        var element = date.PickerElement;
        element.Focus();
        Key(element.EditTextBox, Keys.Up);                 // the first field, the day, goes up by one
        Key(element.EditTextBox, Keys.Enter);
        // Up moved the day from 17 to 18, and Enter committed it once.
        Assert.Equal(new DateTime(2024, 5, 18), date.Value);
        Assert.Equal(1, commits);

        element.inside_elem.PerformClick();
        // The element's input behaviour is cast to PopupLayout to reach the calendar inside the
        // open drop-down.
        var calendar = ((PopupLayout)element._inputBehavior).Calendar;
        // The calendar opens on the month of the current value, given as that month's first day.
        Assert.Equal(new DateTime(2024, 5, 1), calendar.DisplayMonth);
        calendar.OnKeyDown(new KeyEventArgs(Keys.Down));
        calendar.OnKeyDown(new KeyEventArgs(Keys.Enter));
        // Down moves one week, from 18 May to 25 May, and Enter picks that day, commits and closes
        // the drop-down.
        Assert.Equal(new DateTime(2024, 5, 25), date.Value);
        Assert.Equal(2, commits);
        Assert.Null(element.DropDown);

        // a separator goes on to the next field, but ends nothing more right after a field that finished by itself
        foreach (var typed in new[] { Tuple.Create("20/06/2024", new DateTime(2024, 6, 20)), Tuple.Create("2/7/2023", new DateTime(2023, 7, 2)) })
        {
            // Each character goes through OnKeyPress as if typed: in 20/06/2024 the two-digit day
            // fills its field, so the following slash only passes along, while in 2/7/2023 the
            // slash ends the one-digit day and month.
            foreach (char ch in typed.Item1)
                typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(element.EditTextBox, new object[] { new KeyPressEventArgs(ch) });
            Key(element.EditTextBox, Keys.Enter);
            Assert.Equal(typed.Item2, date.Value);
        }
        Close(panel);
    }

    [Fact]
    public void TimePickerSpinsTheFieldAndANullTimeStartsAtNow()
    {
        var time = new InputTimePicker { Format = "HH:mm", Value = new TimeSpan(9, 30, 0) };
        var panel = Show(400, 200, time);
        var element = time.PickerElement;
        // With HH:mm the hour is the first field, so SpinUp moves 9:30 to 10:30.
        element.SpinUp();
        Assert.Equal(new TimeSpan(10, 30, 0), time.Value);
        time.ValueIsNull = true;
        element.SpinUp();
        Assert.False(time.ValueIsNull);
        // From null, the first spin sets the time to now instead of stepping, so the value lands
        // within two minutes of the clock.
        Assert.True(Math.Abs((time.Value - DateTime.Now.TimeOfDay).TotalMinutes) < 2);
        Close(panel);
    }

    [Fact]
    public void ComboBoxOptionClickChoosesIt()
    {
        var combo = new InputComboBox { DropDownStyle = InputComboBoxStyle.DropDownList, Width = 180 };
        foreach (string s in new[] { "Red", "Green", "Blue" }) combo.Items.Add(new InputOption(s));
        var panel = Show(400, 200, combo);
        int commits = 0;
        combo.ChangeCommitted += (s, e) => commits++;
        combo.ComboElement.OpenDropDown();
        // the drop-down opens at its items' size (three rows), not at a window's default size, and as
        // wide as the combo, its options filling it
        Assert.InRange(combo.ComboElement.DropDown.Height, 1, 3 * 40);
        // HostControl is the view inside the drop-down that lays out and hit-tests the options.
        C1.Framework.XView view = combo.ComboElement.DropDown.HostControl;
        var option = combo.Items[2].XInputElement;
        // A point near the right edge of the third option's row must hit that option or one of its
        // children, so the options fill the drop-down's width.
        var hit = view.HitTest(new Point(view.ClientSize.Width - 5, view.GetBounds(option).Top + 5));
        Assert.True(hit == option || hit?.IsChildOf(option) == true);
        ((ComboOptionElement)combo.Items[2].XInputElement).OnClick();
        // Clicking the option selects index 2, Blue, commits once and closes the list.
        Assert.Equal(2, combo.SelectedIndex);
        Assert.Equal("Blue", combo.Text);
        Assert.Equal(1, commits);
        Assert.Null(combo.ComboElement.DropDown);
        Close(panel);
    }

    [Fact]
    public void ComboBoxKeysChooseHighlightAndPick()
    {
        var combo = new InputComboBox { DropDownStyle = InputComboBoxStyle.DropDownList };
        foreach (string s in new[] { "Red", "Green", "Blue" }) combo.Items.Add(new InputOption(s));
        combo.Items[1].Visibility = Visibility.Hidden;      // the keys step over the option the list does not show
        combo.SelectedIndex = 2;
        var panel = Show(400, 200, combo);
        combo.ComboElement.Focus();
        // From Blue, Up steps over the hidden Green and takes Red.
        Key(panel, Keys.Up);                                // the closed combo takes the option above
        Assert.Equal("Red", combo.Text);
        Key(panel, Keys.F4);                                // the open list highlights the chosen option
        // F4 opened the list with Red highlighted; Down then skips the hidden Green and highlights
        // Blue.
        Key(combo.ComboElement.DropDown, Keys.Down);        // the keys the drop-down gets move the highlight
        C1.Framework.XView view = combo.ComboElement.DropDown.HostControl;
        var red = combo.Items[0].XInputElement;
        // Moving the mouse over Red makes it hot without moving the keyboard highlight.
        typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view,
            new object[] { new MouseEventArgs(MouseButtons.None, 0, 5, view.GetBounds(red).Top + 5, 0) });
        Assert.True(red.IsHot && !red.IsPressed);           // the option under the mouse is told apart from the highlight
        // Blue is the keyboard highlight, shown as pressed, and is not hot.
        Assert.True(combo.Items[2].XInputElement.IsPressed && !combo.Items[2].XInputElement.IsHot);
        Key(combo.ComboElement.DropDown, Keys.Enter);       // which Enter picks
        Assert.Equal(2, combo.SelectedIndex);
        Assert.Null(combo.ComboElement.DropDown);
        Close(panel);
    }

    [Fact]
    public void ProgressBarKeepsItsValueInRange()
    {
        var bar = new InputProgressBar { Minimum = 10, Maximum = 20, Value = 15 };
        // 21 is above Maximum 20, so the setter throws instead of clamping.
        Assert.Throws<ArgumentOutOfRangeException>(() => bar.Value = 21);
        bar.Minimum = 30;                                    // the maximum and the value follow
        Assert.Equal(30, bar.Maximum);
        // Raising Minimum above both pulls Maximum and Value up to 30.
        Assert.Equal(30, bar.Value);
    }

    #endregion

    #region Job 3: binding

    [Fact]
    public void BoundPanelShowsTheRecordWritesEditsAndNavigates()
    {
        var table = new DataTable("People");
        table.Columns.Add("Name", typeof(string));
        table.Columns.Add("Active", typeof(bool));
        table.Rows.Add("Ann", true);
        table.Rows.Add("Bob", false);
        var panel = Show(400, 300);
        // Setting DataSource builds the items: a group header first, a navigator, and an editor
        // for each column that fits its type.
        panel.DataSource = new BindingSource(table, null);
        Application.DoEvents();
        Assert.IsType<InputGroupHeader>(panel.Items[0]);
        var navigator = panel.Items.OfType<InputDataNavigator>().Single();
        var name = panel.Items.OfType<InputTextBox>().Single(c => c.DataField == "Name");
        var active = panel.Items.OfType<InputCheckBox>().Single(c => c.DataField == "Active");
        Assert.Equal("Ann", name.Text);
        Assert.True(active.Checked);

        name.XInputElement.Focus();
        name.TextBox.Text = "Anna";                 // the navigator commits the focused edit
        ((DataNavigatorElement)navigator.XInputElement).Move(2);
        // After Move(2) the panel shows Bob's row, and row 0 holds the committed Anna.
        Assert.Equal("Bob", name.Text);
        Assert.False(active.Checked);
        Assert.Equal("Anna", table.Rows[0]["Name"]);
        Close(panel);
    }

    #endregion

    #region Job 4: themes

    /// <summary>
    /// A minimal theme: HasValue answers only for the panel and text paths, and GetColor gives
    /// black for the panel path and white for the rest.
    /// </summary>
    class Theme
    {
        public bool HasValue(string path) => path == @"C1InputPanel\Panel" || path == @"C1InputPanel\Text";
        public Color GetColor(string path) => path.EndsWith("Panel") ? Color.Black : Color.White;
    }

    [Fact]
    public void ThemeChangesTheLookAndNullRestoresIt()
    {
        var label = new InputLabel { Text = "Label" };
        var panel = Show(300, 200, label);
        // The panel brush colour is recorded before theming, so the null theme can be checked
        // against it.
        Color before = panel.InputStyle.BrushSet.GetBrushProvider(StyleBrush.Panel).GetBrushColor();
        // ThemeChanged takes the theme's colours for the paths it reports values for, so the panel
        // brush turns black and the text colour white.
        panel.ThemeChanged(new Theme());
        Assert.Equal(Color.Black, panel.InputStyle.BrushSet.GetBrushProvider(StyleBrush.Panel).GetBrushColor());
        Assert.Equal(Color.White, panel.Styles.InputStyle.ColorSet[StyleColor.Text]);
        panel.ThemeChanged(null);
        // Passing null returns the panel brush to the colour it had before the theme.
        Assert.Equal(before, panel.InputStyle.BrushSet.GetBrushProvider(StyleBrush.Panel).GetBrushColor());
        Close(panel);
    }

    #endregion
}
