using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// Keys and the actions they start.
	/// </summary>
	public class KeyMap
	{
		/// <summary>
		/// An action started by a key; returns whether the key was handled.
		/// </summary>
		public delegate bool DoAction();

		private Dictionary<Keys, DoAction> _handlers = new Dictionary<Keys, DoAction>();

		/// <summary>
		/// Binds the key (with its modifiers) to the action.
		/// </summary>
		public void AddHandler(Keys keyData, DoAction action)
		{
			_handlers[keyData] = action;
		}

		/// <summary>
		/// Runs the action bound to the key; false when there is none or it did not handle the key.
		/// </summary>
		public bool HandleKey(Keys keyData)
		{
			DoAction action;
			return _handlers.TryGetValue(keyData, out action) && action();
		}
	}

	/// <summary>
	/// A stack of key maps: the top one is asked first.
	/// </summary>
	public class KeyMapStack : Stack<KeyMap>
	{
		/// <summary>
		/// Asks the maps from the top down until one handles the key.
		/// </summary>
		public bool HandleKey(Keys keyData)
		{
			foreach (KeyMap map in this)
				if (map.HandleKey(keyData))
					return true;
			return false;
		}
	}
}
