/*
 * A design-time drop-down editor lets a column choose one of its frame's grid drop-downs, or none.
 * EditValue builds a borderless list with a None entry followed by the sorted drop-down names,
 * then shows it through the editor service. A click on the list closes it, and the chosen index
 * maps back to a drop-down, with 0 meaning null.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using C1.Win.TrueDBGrid.BaseGrid;

namespace C1.Win.TrueDBGrid
{
	public class DropDownTypeEditor : UITypeEditor
	{
		private IWindowsFormsEditorService _edSvc = null;


		public DropDownTypeEditor()
		{
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if(context!=null && context.Instance != null)
				return UITypeEditorEditStyle.DropDown; 
			else
				return base.GetEditStyle(context);
		}

		public void OnListBoxClick(object sender, EventArgs e)
		{
			// _edSvc is assigned in EditValue before the list is wired to this handler.
			_edSvc.CloseDropDown();
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{ 
			if(context!= null && context.Instance!=null && provider!=null)
			{
				C1DataColumn col = context.Instance as C1DataColumn;
				var columnFrame = col != null ? col.XpDropdown : null;
				if (columnFrame is null)
				{
					return value;
				}
				Frame frame = columnFrame;
				
				_edSvc=(IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if(_edSvc!=null)
				{
					ListBox lbx=new ListBox();
					lbx.IntegralHeight=true;
					lbx.Click+=new EventHandler(OnListBoxClick);
					lbx.BorderStyle=System.Windows.Forms.BorderStyle.None;

					lbx.Items.Add(Localization.DesignStrings.None);

					ArrayList gridDropdowns = frame.GridDropdowns;
					if (gridDropdowns.Count == 0)
						frame.CopyToCollection();
					gridDropdowns.Sort();

					int selIndex=-1;
					for(int i=0;i<gridDropdowns.Count;i++)
					{
						C1TrueDBDropdown dropdown = (C1TrueDBDropdown)gridDropdowns[i];
						lbx.Items.Add(dropdown.Name);
						// List indices are one past the drop-down indices because None holds slot
						// 0; for example, the drop-down at i=2 is item 3.
						if((object)dropdown==value)
							selIndex=i+1;
					}
					if(selIndex>-1)
						lbx.SelectedIndex=selIndex;
					_edSvc.DropDownControl(lbx);
					// With nothing selected, the incoming value is returned unchanged.
					if(lbx.SelectedItem==null)
						return value;
					else
					{
						if(lbx.SelectedIndex==0) 
							return null;
						return gridDropdowns[lbx.SelectedIndex-1];
					}
				}
			}
			return value;
		}
	}	
}
