/*
 * Shows a parameter's allowed values as a single-choice drop-down list, where each option's Tag
 * holds the normalized value and its text holds the label. RefreshOptions rebuilds the options
 * from Definition.AllowedValues and selects the option whose Tag equals Definition.Value. When
 * nothing matches, it commits the control state and falls back to a none option or to an inserted
 * select-value prompt. Committing a choice goes through the base OnValueChanged path.
 * ReadControlValue, HasValue and Validate all work from the selected option's Tag.
 */
using System;
using C1.Win.InputPanel;

namespace C1.Win.FlexViewer
{
    internal class ComboBoxParameterEditor : ParameterEditor
    {
        private InputComboBox _comboBox;

        #region AbstractParamEditor Members
        /// <summary>
        /// Must run before any other member, because they all dereference _comboBox.
        /// </summary>
        internal override void AddComponents(InputComponentCollection components)
        {
            _comboBox = new InputComboBox();
            _comboBox.DropDownStyle = InputComboBoxStyle.DropDownList;
            _comboBox.MaxDropDownItems = 12;
            // A committed selection goes through the base commit path (TryCommit, then
            // Pane.ValidateEditors).
            _comboBox.ChangeCommitted += (sender, e) => OnValueChanged();
            components.Add(_comboBox);
        }

        internal override void ApplyWidth(int width) => _comboBox.Width = width;

        internal override void RefreshOptions()
        {
            Document.LabeledValues allowedValues = Definition.AllowedValues;
            InputComboBoxItemCollection items = _comboBox.Items;

            items.Clear(true);
            int noneIndex = -1;
            object neededValue = null;
            for (int i = 0; i < allowedValues.Count; i++)
            {
                Document.LabeledValue lv = allowedValues[i];
                // Normalizing lets Equals match stored Tags, e.g. a long 5 for an Integer
                // parameter becomes Int32 5.
                neededValue = NormalizeValue(lv.Value);

                bool exists = false;
                // An entry is skipped only when both its label and its value match an existing
                // option, so the same label with a different value still gets its own option.
                for (int j = 0; j < items.Count; j++)
                {
                    InputComponent item = items[j];
                    if (item.Text == lv.Label)
                    {
                        if (neededValue != null)
                            exists = neededValue.Equals(item.Tag);
                        else
                            exists = item.Tag == null;

                        if (exists)
                            break;
                    }
                }

                if (!exists)
                {
                    InputOption itm = new InputOption(lv.Label);
                    // A null-valued entry becomes the none option and has no Tag; if several null
                    // entries have different labels, noneIndex ends up at the last one.
                    if (neededValue == null)
                        noneIndex = items.Count;
                    else
                        itm.Tag = neededValue;
                    items.Add(itm);
                }
            }

            // A nullable parameter with no null entry gets a NoneLabel option at index 0, so
            // noneIndex is always valid in the nullable branch below.
            if (noneIndex < 0 && Definition.Nullable)
            {
                items.Insert(0, new InputOption(Pane.ParameterStrings.NoneLabel));
                noneIndex = 0;
            }

            bool found = false;
            neededValue = NormalizeValue(Definition.Value);

            // Picks the first option whose Tag equals the normalized current value; a null value
            // matches the first option with a null Tag.
            for (int l = 0; l < items.Count; l++)
            {
                if (neededValue == null)
                {
                    if (items[l].Tag == null)
                        found = true;
                }
                else if (neededValue.Equals(items[l].Tag))
                    found = true;

                if (found)
                {
                    _comboBox.SelectedIndex = l;
                    break;
                }
            }
            if (!found)
            {
                // Runs before the fallback selection below is set, so Definition.Value is read
                // from the combo box's selection at this moment.
                CommitControlValue();
                if (Definition.Nullable)
                    _comboBox.SelectedIndex = noneIndex;
                else
                {
                    // For a required parameter this prompt has a null Tag, so HasValue is false
                    // and Validate reports ValueNotSpecified until a real option is picked.
                    InputOption selVal = new InputOption(Pane.ParameterStrings.SelectValue);
                    items.Insert(0, selVal);
                    _comboBox.SelectedIndex = 0;
                }
            }

            // One option leaves nothing to choose. For example, a nullable parameter with one
            // allowed value has two options and stays enabled.
            _comboBox.Enabled = items.Count > 1;
        }

        internal override void ReadControlValue()
        {
            int selInd = _comboBox.SelectedIndex;
            // A none or prompt option has a null Tag, so it writes null.
            Definition.Value = selInd < 0 ? null : _comboBox.Items[selInd].Tag;
        }

        internal override bool HasValue()
        {
            int selInd = _comboBox.SelectedIndex;
            return selInd < 0 ? false : _comboBox.Items[selInd].Tag != null;
        }

        /// <summary>
        /// Always returns true: a missing required value only sets the message, and TryCommit then
        /// shows it and still commits.
        /// </summary>
        internal override bool Validate(ref string error)
        {
            object val = null;
            int selIndex = _comboBox.SelectedIndex;
            if (selIndex >= 0)
                val = _comboBox.Items[selIndex].Tag;

            if (!Definition.Nullable && val == null)
                error = Pane.ParameterStrings.ValueNotSpecified;

            return true;
        }

        internal override void FocusEditor() => _comboBox.Focus();
        #endregion
    }
}
