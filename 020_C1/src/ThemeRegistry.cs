/*
 * Registers themes by name. In design mode it holds them directly; at run time it holds
 * `WeakReference`s, so a theme that nothing else references can be collected. The mode is fixed at
 * construction, and each method works only on the dictionary for that mode, except `Clear`, which
 * empties both. At run time, `CheckWeakReferences` removes entries whose theme has been collected
 * before lookups, additions, listing and after removals. Access goes through one lock, which is
 * the `SyncRoot` of the active dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using C1.Win.Schedule.UI;
using System.Windows.Forms;


internal class ThemeRegistry
{
	//----------------------------------------------------------------------------
	private bool _useWeakReferences;
	private object _syncObject;
	private bool _IsInDesignMode;
	private Dictionary<string, WeakReference> _runTimeThemes = new Dictionary<string, WeakReference>();
	private Dictionary<string, BaseTheme> _designModeThemes = new Dictionary<string, BaseTheme>();

	//----------------------------------------------------------------
	// construction
	internal ThemeRegistry()
	{
		this._IsInDesignMode = C1.Win.Design.DesignUtil.IsInDesignMode();
		// The lock object is the `SyncRoot` of whichever dictionary the mode uses.
		this._syncObject = this._IsInDesignMode ? ((ICollection)this._designModeThemes).SyncRoot : ((ICollection)this._runTimeThemes).SyncRoot;
	}

	//----------------------------------------------------------------
	public List<C1.Framework.Theme> GetAllThemes()
	{
		List<C1.Framework.Theme> lst = new List<C1.Framework.Theme>();
		if (this._IsInDesignMode)
		{
			// In design mode, the list holds every registered theme; at run time it holds only
			// those whose weak reference is still alive.
			lst.AddRange(this._designModeThemes.Values);
			return lst;
		}

		this.CheckWeakReferences();

		lock (this._syncObject)
		{
			foreach (KeyValuePair<string, WeakReference> pair in this._runTimeThemes)
			{
				WeakReference wr = pair.Value;
				if (wr.IsAlive)
				{
					lst.Add(wr.Target as BaseTheme);
				}
			}
		}
		return lst;
	}
	//----------------------------------------------------------------
	public bool ContainsTheme(string theme)
	{
		this.CheckWeakReferences();
		if (this._IsInDesignMode)
		{
			return this._designModeThemes.ContainsKey(theme);
		}
		else
		{
			return this._runTimeThemes.ContainsKey(theme);
		}
	}
	//----------------------------------------------------------------
	public object SyncRoot
	{
		get
		{
			return this._syncObject;
		}
	}
	//----------------------------------------------------------------
	public void Add(BaseTheme theme)
	{
		if (this._IsInDesignMode)
		{
			lock (this._syncObject)
			{
				// `Dictionary.Add` throws `ArgumentException` when a theme with the same `Name` is
				// already registered, in either mode.
				this._designModeThemes.Add(theme.Name, theme);
			}
		}
		else
		{
			this.CheckWeakReferences();
			lock (this._syncObject)
			{
				this._runTimeThemes.Add(theme.Name, new WeakReference(theme));
			}
		}
	}
	//----------------------------------------------------------------
	public void RemoveTheme(BaseTheme theme)
	{
		this.RemoveThemeByName(theme.Name);
	}
	//----------------------------------------------------------------
	public void RemoveThemeByName(string theme)
	{
		if (this._IsInDesignMode)
		{
			lock (this._syncObject)
			{
				this._designModeThemes.Remove(theme);
			}
		}
		else
		{
			lock (this._syncObject)
			{
				// An unknown name is ignored; at run time, entries whose theme has been collected
				// are then removed as well.
				if (this._runTimeThemes.ContainsKey(theme))
				{
					this._runTimeThemes.Remove(theme);
				}
			}
			this.CheckWeakReferences();
		}
	}

	//----------------------------------------------------------------
	public BaseTheme this[string key]
	{
		get
		{
			if (this._IsInDesignMode)
			{
				lock (this._syncObject)
				{
					if (this._designModeThemes.ContainsKey(key))
					{
						return (this._designModeThemes[key]);
					}
				}
			}
			else
			{
				this.CheckWeakReferences();
				lock (this._syncObject)
				{
					if (this._runTimeThemes.ContainsKey(key))
					{
						return (this._runTimeThemes[key].Target as BaseTheme);
					}
				}
			}

			// Returns null when the key is missing or, at run time, when its theme has been
			// collected.
			return null;
		}
	}
	//----------------------------------------------------------------
	public void Clear()
	{
		lock (this._syncObject)
		{
			this._runTimeThemes.Clear();
			this._designModeThemes.Clear();
		}
	}
	//----------------------------------------------------------------
	private void CheckWeakReferences()
	{

		//If in Design mode exit-method
		if (this._IsInDesignMode || this._useWeakReferences)
		{
			return;
		}

		//Setting flag so that the method does not run again while running
		this._useWeakReferences = true;

		//collecting themes to be deleted
		List<string> deletedThemes = new List<string>();

		// Dead keys are gathered first and removed afterwards, because a `Dictionary` cannot be
		// changed while it is being enumerated.
		lock (this._syncObject)
		{
			foreach (KeyValuePair<string, WeakReference> pair in this._runTimeThemes)
			{
				if (!pair.Value.IsAlive)
				{
					deletedThemes.Add(pair.Key);
				}
			}

			//deleting themes
			foreach (string themeKey in deletedThemes)
			{
				this._runTimeThemes.Remove(themeKey);
			}
		}

		//method can run again
		this._useWeakReferences = false;
	}
}
