/*
 * Edits a multi-value parameter as a drop-down menu of toggle buttons, one per distinct allowed
 * value, with a Select All button at index 0 when there are at least two options. _selectedButtons
 * is the shared record of pressed value buttons. It drives the menu text, ReadControlValue,
 * HasValue and Validate. _updating stops the PressedChanged handlers from reacting while the code
 * itself sets Pressed. Clicks only update the selection and text; the value is committed through
 * OnValueChanged when the drop-down closes, and Definition.Value receives the selected Tags as an
 * object[].
 */
using System;
using System.Collections.Generic;
using System.Text;
using C1.Win.InputPanel;

namespace C1.Win.FlexViewer
{
    internal class MenuParameterEditor : ParameterEditor
    {
        private InputMenu _menu;
        private InputButton _selectAllButton;
        /// <summary>
        /// Pressed value buttons; never holds _selectAllButton. It follows the order of the
        /// parameter's values after a refresh, and menu order after a user toggle.
        /// </summary>
        private List<InputButton> _selectedButtons;
        /// <summary>
        /// Re-entrancy guard: while true, OnItemPressedChanged and OnSelectAllPressedChanged do
        /// nothing.
        /// </summary>
        private bool _updating;

        #region AbstractParamEditor Members
        internal override void AddComponents(InputComponentCollection components)
        {
            _menu = new InputMenu();
            _menu.Text = Pane.ParameterStrings.NoneLabel;
            _menu.NoHideOnItemClick = true;
            _menu.GripHandleVisible = true;
            _menu.MaxDropDownItems = 12;
            // Committing once on close, rather than on each click, means toggling several items
            // causes a single commit.
            _menu.DropDownClosed += (sender, e) => OnValueChanged();
            components.Add(_menu);

            _selectedButtons = new List<InputButton>();
        }

        internal override void ApplyWidth(int width) => _menu.Width = width;

        private void UpdateMenuText()
        {
            int cnt = _selectedButtons.Count;
            if (cnt == 0)
            {
                _menu.Text = Pane.ParameterStrings.NoneLabel;
                return;
            }

            // Shows AllLabel when more than one item is pressed and the count equals every item
            // except Select All. For example, 2 values plus Select All gives 3 items, so 2 pressed
            // shows AllLabel. A single value button has no Select All, so it is listed by name.
            if (cnt > 1 && cnt == _menu.Items.Count - 1)
                _menu.Text = Pane.ParameterStrings.AllLabel;
            else
            {
                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < cnt; i++)
                {
                    // The length is checked before each label is appended, so the text can pass
                    // 180 characters by one label and separator before "..." ends it.
                    if (sb.Length > 180)
                    {
                        sb.Append("...");
                        break;
                    }

                    if (i > 0)
                        sb.Append(", ");

                    sb.Append(_selectedButtons[i].Text);
                }
                _menu.Text = sb.ToString();
            }
        }

        internal override void RefreshOptions()
        {
            Document.LabeledValues allowedValues = Definition.AllowedValues;
            InputComponentCollection items = _menu.Items;

            // The old Select All button is cleared along with the items, so the reference is
            // dropped too.
            items.Clear(true);

            _selectAllButton = null;
            int noneIndex = -1;
            object neededValue = null;
            for (int i = 0; i < allowedValues.Count; i++)
            {
                Document.LabeledValue lv = allowedValues[i];
                neededValue = NormalizeValue(lv.Value);
                bool exists = false;

                // Unlike the combo box, duplicates are detected by value alone, so only the first
                // null entry and the first occurrence of each value get a button.
                if (neededValue == null)
                    exists = noneIndex >= 0;
                else
                {
                    for (int j = 0; j < items.Count; j++)
                    {
                        if (neededValue.Equals(items[j].Tag))
                        {
                            exists = true;
                            break;
                        }
                    }
                }

                if (!exists)
                {
                    InputButton itm = new InputButton();
                    itm.Text = lv.Label;
                    // The none button keeps a null Tag, and noneIndex records its position before
                    // Select All shifts the indices.
                    if (neededValue == null)
                        noneIndex = items.Count;
                    else
                        itm.Tag = neededValue;
                    itm.CheckOnClick = true;
                    itm.PressedChanged += OnItemPressedChanged;
                    items.Add(itm);
                }
            }
            _menu.Enabled = items.Count > 0;

            // Suppresses OnItemPressedChanged while Pressed is set below; otherwise it would
            // rebuild _selectedButtons mid-loop.
            _updating = true;

            _selectedButtons.Clear();
            neededValue = NormalizeValue(Definition.Value);

            if (neededValue != null)
            {
                // NormalizeValue has already turned arrays and collections into object[]; a single
                // value is wrapped as a one-element array.
                object[] selVals = neededValue as object[];
                if (selVals == null)
                    selVals = new[] { neededValue };

                for (int n = 0; n < selVals.Length; n++)
                {
                    // Each element is normalized again so DBNull becomes null and numbers match
                    // the Tag types.
                    object val = NormalizeValue(selVals[n]);
                    if (val == null)
                    {
                        if (noneIndex >= 0)
                        {
                            InputButton itm = (InputButton)items[noneIndex];
                            // The Pressed check stops a value that appears twice in the selection
                            // from being added twice.
                            if (!itm.Pressed)
                            {
                                _selectedButtons.Add(itm);
                                itm.Pressed = true;
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < items.Count; j++)
                        {
                            InputButton itm = (InputButton)items[j];
                            if (val.Equals(itm.Tag) && !itm.Pressed)
                            {
                                _selectedButtons.Add(itm);
                                itm.Pressed = true;
                                break;
                            }
                        }
                    }
                }

                // A count mismatch means some values were unmatched or repeated, so the matched
                // state is written back. For example, {1, 7} with 7 not allowed leaves one button
                // pressed, and Definition.Value becomes {1}.
                if (selVals.Length != _selectedButtons.Count)
                    CommitControlValue();
            }

            if (items.Count > 1)
            {
                _selectAllButton = new InputButton();
                _selectAllButton.Text = Pane.ParameterStrings.SelectAllLabel;
                _selectAllButton.Tag = null;
                _selectAllButton.CheckOnClick = true;
                // Compared before the insert, so items.Count here is the number of value buttons.
                _selectAllButton.Pressed = _selectedButtons.Count == items.Count;
                _selectAllButton.PressedChanged += OnSelectAllPressedChanged;
                items.Insert(0, _selectAllButton);
            }

            UpdateMenuText();
            _updating = false;
        }

        /// <summary>
        /// User toggle of a value button: rebuilds _selectedButtons in menu order, then syncs
        /// Select All. Setting _selectAllButton.Pressed does not re-enter
        /// OnSelectAllPressedChanged, because _updating is set.
        /// </summary>
        private void OnItemPressedChanged(object sender, EventArgs e)
        {
            if (!_updating)
            {
                _updating = true;
                _selectedButtons.Clear();
                InputComponentCollection items = _menu.Items;
                for (int i = 0; i < items.Count; i++)
                {
                    InputButton itm = (InputButton)items[i];
                    if (itm != _selectAllButton && itm.Pressed)
                        _selectedButtons.Add(itm);
                }

                if (_selectAllButton != null)
                    _selectAllButton.Pressed = _selectedButtons.Count == items.Count - 1;
                UpdateMenuText();
                _updating = false;
            }
        }

        private void OnSelectAllPressedChanged(object sender, EventArgs e)
        {
            if (!_updating && _selectAllButton != null)
            {
                _updating = true;
                InputComponentCollection items = _menu.Items;
                _selectedButtons.Clear();
                if (_selectAllButton.Pressed)
                {
                    // Starts at 1 because index 0 is the Select All button itself.
                    for (int i = 1; i < items.Count; i++)
                    {
                        InputButton itm = (InputButton)items[i];
                        _selectedButtons.Add(itm);
                        itm.Pressed = true;
                    }
                }
                else
                {
                    for (int i = 1; i < items.Count; i++)
                        ((InputButton)items[i]).Pressed = false;
                }

                // Sets the text directly instead of calling UpdateMenuText, since every value
                // button or none is pressed.
                if (_selectedButtons.Count > 0)
                    _menu.Text = Pane.ParameterStrings.AllLabel;
                else
                    _menu.Text = Pane.ParameterStrings.NoneLabel;

                _updating = false;
            }
        }

        /// <summary>
        /// Writes null for an empty selection, otherwise an object[] of Tags in which the none
        /// button contributes a null element.
        /// </summary>
        internal override void ReadControlValue()
        {
            int cnt = _selectedButtons.Count;

            if (cnt == 0)
            {
                Definition.Value = null;
                return;
            }

            object[] values = new object[cnt];

            for (int i = 0; i < cnt; i++)
                values[i] = _selectedButtons[i].Tag;

            Definition.Value = values;
        }

        internal override bool HasValue() => _selectedButtons.Count > 0;

        /// <summary>
        /// Always returns true; a missing required value only produces the message that TryCommit
        /// shows.
        /// </summary>
        internal override bool Validate(ref string error)
        {
            if (!Definition.Nullable && _selectedButtons.Count == 0)
                error = Pane.ParameterStrings.ValueNotSpecified;

            return true;
        }

        internal override void FocusEditor() => _menu.Focus();
        #endregion
    }
}
