/*
 * Event-argument classes that carry data from the viewer pane to event handlers: a context-menu
 * request from either the mouse or the keyboard, an operation failure, clicked or hovered
 * hyperlinks, a clicked outline target, and a user action. The click and action classes derive
 * from CancelEventArgs, so a handler can set Cancel. The error class also exposes settable
 * StatusText, Handled and ThrowException; these classes only store such values for the code that
 * raises the event to read back.
 */
using System;
using System.ComponentModel;

using C1.Win.Document;

namespace C1.Win.FlexViewer
{
	public class ContextMenuPopupEventArgs : EventArgs
	{
		int x, y;
		bool fromKeyboard;

		/// <summary>
		/// Keyboard-triggered popup: no position is given, so X and Y stay 0 and FromKeyboard is
		/// true.
		/// </summary>
		public ContextMenuPopupEventArgs()
		{
			this.fromKeyboard = true;
		}

		/// <summary>
		/// Mouse-triggered popup at the given coordinates; FromKeyboard stays false.
		/// </summary>
		public ContextMenuPopupEventArgs(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public bool FromKeyboard
		{
			get { return this.fromKeyboard; }
		}

		public  int X
		{
			get { return this.x; }
		}

		public int Y
		{
			get { return this.y; }
		}
	}

	public class OperationErrorEventArgs:EventArgs
	{
		Exception ex;
		string statusText;
		FlexViewerErrorOperation operation;
		bool throwException;
		bool handled;

		/// <summary>
		/// Uses the inner exception's message when there is one, else the outer message, then
		/// inserts it into the pane's ErrorFmt format string. ex must not be null.
		/// </summary>
		public OperationErrorEventArgs(C1FlexViewerPane fvp, Exception ex, FlexViewerErrorOperation operation)
		{
			this.ex = ex;
			this.operation = operation;
			if(ex.InnerException != null)
				this.statusText = ex.InnerException.Message;
			else
				this.statusText = ex.Message;
			this.statusText = string.Format(fvp.MiscStrings.ErrorFmt, this.statusText);
		}
		public Exception Exception{
			get {return this.ex;}
		}
		public FlexViewerErrorOperation Operation{
			get {return this.operation;}
		}
		public string StatusText{
			get {return this.statusText;}
			set {this.statusText = value;}
		}
		public bool ThrowException{
			get {return this.throwException;}
			set {this.throwException = value;}
		}
		public bool Handled{
			get {return this.handled;}
			set {this.handled = value;}
		}
	}

	public class HyperlinkClickedEventArgs : System.ComponentModel.CancelEventArgs
	{
		C1.Win.Document.C1Hyperlink hyperlink;
		public HyperlinkClickedEventArgs(C1.Win.Document.C1Hyperlink hyperlink)
		{
			this.hyperlink = hyperlink;
		}

		public C1.Win.Document.C1Hyperlink Hyperlink
		{
			get{return hyperlink;}
		}
	}

	public class HyperlinkHoveredEventArgs : System.EventArgs
	{
		C1.Win.Document.C1Hyperlink hyperlink;
		public HyperlinkHoveredEventArgs(C1.Win.Document.C1Hyperlink hyperlink)
		{
			this.hyperlink = hyperlink;
		}

		public C1.Win.Document.C1Hyperlink Hyperlink
		{
			get{return hyperlink;}
		}
	}

	public class OutlineClickedEventArgs : System.ComponentModel.CancelEventArgs
	{
		C1LinkTargetBase linkTarget;
		public OutlineClickedEventArgs(C1LinkTargetBase linkTarget)
		{
			this.linkTarget = linkTarget;
		}

		public C1LinkTargetBase LinkTarget
		{
			get{return linkTarget;}
			// Settable, unlike Hyperlink in the hyperlink classes, so a handler can replace the
			// target.
			set{linkTarget = value;}
		}
	}

	public class UserFlexViewerActionEventArgs : System.ComponentModel.CancelEventArgs
	{
		FlexViewerAction action;
		public UserFlexViewerActionEventArgs(FlexViewerAction action)
		{
			this.action = action;
		}

		public FlexViewerAction Action
		{
			get{return action;}
		}
	}

}
