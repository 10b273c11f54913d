/*
 * Adds a "Reset categories" button to the standard designer collection dialog when the edited
 * object is a LanmeTiaPanel, and always gives the dialog a localized caption. Clicking the button
 * calls the panel's ResetCategories method by reflection, reports the change, and closes the
 * dialog.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Reflection;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace C1.Win.ExpressionEditor.Design
{
    internal class ExpressionItemCategoriesCollectionUITypeEditor : CollectionEditor
    {
        public ExpressionItemCategoriesCollectionUITypeEditor(Type type)
            : base(type)
        {
        }

        protected override CollectionForm CreateCollectionForm()
        {
            CollectionEditor.CollectionForm form = base.CreateCollectionForm();

            // Add Reset Categories button to better UI.
            if (Context.Instance is LanmeTiaPanel)
            {
                Button btn = new Button();
                btn.Name = "btnResetCategories";
                btn.Text = Localization.DesignStrings.ResetCategories;
                btn.AutoSize = true;
                btn.Click += new EventHandler(Btn_Click);

                // Assumes that the seventh child of the dialog's first control is the
                // TableLayoutPanel holding the dialog's buttons.
                TableLayoutPanel tableLayout = (TableLayoutPanel)form.Controls[0].Controls[6];
                // Moving the two existing buttons to columns 1 and 2 frees column 0 for the new
                // button.
                tableLayout.ColumnCount = 3;
                tableLayout.SetColumn(tableLayout.Controls[0], 1);
                tableLayout.SetColumn(tableLayout.Controls[1], 2);
                tableLayout.Controls.Add(btn, 0, 0);
            }

            form.Text = Localization.DesignStrings.ExpressionItemCategoriesCollectionUITypeEditor;

            return form;
        }

        void Btn_Click(object sender, EventArgs e)
        {
            C1.Win.ExpressionEditor.LanmeTiaPanel panel = this.Context.Instance as C1.Win.ExpressionEditor.LanmeTiaPanel;

            if (panel != null)
            {
                // NonPublic is included so that a non-public ResetCategories is also found.
                MethodInfo mi = panel.GetType().GetMethod("ResetCategories", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

                if (mi != null)
                {
                    mi.Invoke(panel, null);
                    // Raises the designer's ComponentChanged notification so the reset is recorded
                    // as a change.
                    Context.OnComponentChanged();
                }
            }

            Control button = sender as Control;
            if (button != null) button.FindForm()?.Close();
        }
    }
}
