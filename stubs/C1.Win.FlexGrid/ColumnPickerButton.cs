// Stand-in for the grid library's column picker button (part of C1FlexGrid): the top-left header
// cell shows a button while a column picker view is set (SetColumnPickerView); a click opens the view
// (a Control implementing IColumnPickerView) in a small tool window under the header, which closes
// when it loses focus or on Escape.
using System.Drawing;
using System.Windows.Forms;
using C1.Win.FlexGrid.ColumnPicker;

namespace C1.Win.FlexGrid
{
    public partial class C1FlexGridBase
    {
        bool _pickerHooked;
        Form _pickerForm;

        void HookColumnPickerButton()
        {
            if (_pickerHooked)
                return;
            _pickerHooked = true;
            Paint += (s, e) =>
            {
                Rectangle r = ColumnPickerButtonRect();
                if (r.Width < 12 || r.Height < 10)
                    return;
                // three short lines: a list of columns
                int x = r.Left + (r.Width - 10) / 2, y = r.Top + (r.Height - 8) / 2;
                using (var pen = new Pen(Styles.Fixed.ForeColor))
                    for (int i = 0; i < 3; i++)
                        e.Graphics.DrawLine(pen, x, y + 3 * i, x + 10, y + 3 * i);
            };
            MouseClick += (s, e) =>
            {
                // the release of a header drag or resize over the button is no click
                if (e.Button == MouseButtons.Left && !_dragging && _resizeCol < 0 && ColumnPickerButtonRect().Contains(e.Location))
                    ShowColumnPicker();
            };
        }

        /// <summary>The header cells above the row headers, while a picker view is set.</summary>
        Rectangle ColumnPickerButtonRect()
        {
            EnsureLayout();
            return _columnPickerView is Control ? new Rectangle(0, 0, _fixedWidth, _fixedHeight) : Rectangle.Empty;
        }

        void ShowColumnPicker()
        {
            if (_pickerForm != null || !(_columnPickerView is Control view))
                return;
            IColumnPickerView picker = _columnPickerView;
            picker.Initialize(null);
            var form = new Form
            {
                FormBorderStyle = FormBorderStyle.SizableToolWindow,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.Manual,
                KeyPreview = true,
                ClientSize = picker.ViewDefaultSize,
                Location = PointToScreen(new Point(0, _fixedHeight))
            };
            view.Dock = DockStyle.Fill;
            form.Controls.Add(view);
            form.Deactivate += (s, e) => form.Close();
            form.KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) form.Close(); };
            form.FormClosed += (s, e) =>
            {
                form.Controls.Remove(view);
                picker.ReleaseResources();
                _pickerForm = null;
                form.Dispose();
            };
            _pickerForm = form;
            form.Show(FindForm());
        }
    }
}
