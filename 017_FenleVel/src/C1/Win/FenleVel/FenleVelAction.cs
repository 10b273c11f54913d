using System;
using System.Collections.Generic;
using System.Drawing;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// Reads the preview action named by a tool strip item's tag, the group of actions it belongs
	/// to and its image.
	/// </summary>
	public static class FenleVelAction
	{
		private const string TagPrefix = "FenleVelActionEnum.";
		private static readonly Dictionary<string, Image> s_images = new Dictionary<string, Image>();

		/// <summary>
		/// The action a tag names ("FenleVelActionEnum.Name"), else None.
		/// </summary>
		public static FenleVelActionEnum ActionFromTag(string tag)
		{
			FenleVelActionEnum action;
			if (tag != null && tag.StartsWith(TagPrefix, StringComparison.Ordinal)
				&& Enum.TryParse(tag.Substring(TagPrefix.Length), out action))
				return action;
			return FenleVelActionEnum.None;
		}

		/// <summary>
		/// The group of actions that makes the action available.
		/// </summary>
		public static FenleVelActionFlags ActionFlags(FenleVelActionEnum action)
		{
			switch (action)
			{
				case FenleVelActionEnum.FileOpen: return FenleVelActionFlags.FileOpen;
				case FenleVelActionEnum.FileSave: return FenleVelActionFlags.FileSave;
				case FenleVelActionEnum.PageSetup: return FenleVelActionFlags.PageSetup;
				case FenleVelActionEnum.Print: return FenleVelActionFlags.Print;
				case FenleVelActionEnum.Reflow: return FenleVelActionFlags.Reflow;
				case FenleVelActionEnum.PageSingle:
				case FenleVelActionEnum.PageContinuous:
				case FenleVelActionEnum.PageFacing:
				case FenleVelActionEnum.PageFacingContinuous: return FenleVelActionFlags.PageView;
				case FenleVelActionEnum.GoFirst:
				case FenleVelActionEnum.GoPrev:
				case FenleVelActionEnum.GoNext:
				case FenleVelActionEnum.GoLast:
				case FenleVelActionEnum.GoPageNumber:
				case FenleVelActionEnum.GoPageCount:
				case FenleVelActionEnum.GoPageLabel:
				case FenleVelActionEnum.HistoryPrev:
				case FenleVelActionEnum.HistoryNext: return FenleVelActionFlags.Navigation;
				case FenleVelActionEnum.HandTool: return FenleVelActionFlags.HandTool;
				case FenleVelActionEnum.SelectTextTool: return FenleVelActionFlags.SelectTextTool;
				case FenleVelActionEnum.Find: return FenleVelActionFlags.Find;
				case FenleVelActionEnum.ZoomInTool:
				case FenleVelActionEnum.ZoomOutTool: return FenleVelActionFlags.ZoomInTool;
				case FenleVelActionEnum.ZoomIn:
				case FenleVelActionEnum.ZoomFactor: return FenleVelActionFlags.ZoomIn;
				case FenleVelActionEnum.ZoomOut: return FenleVelActionFlags.ZoomOut;
				case FenleVelActionEnum.SearchLabel:
				case FenleVelActionEnum.SearchText:
				case FenleVelActionEnum.SearchNext:
				case FenleVelActionEnum.SearchPrevious:
				case FenleVelActionEnum.MatchCase:
				case FenleVelActionEnum.MatchWholeWord:
				case FenleVelActionEnum.CloseSearch: return FenleVelActionFlags.Search;
				default: return FenleVelActionFlags.None;
			}
		}

		/// <summary>
		/// The image of the action in the image set: a blank 16 x 16 placeholder (the images are
		/// not in the project); null for an action without an image.
		/// </summary>
		public static Image GetImage(ImageSetEnum imageSet, FenleVelActionEnum action)
		{
			if (action == FenleVelActionEnum.None)
				return null;
			string key = imageSet + "." + action;
			Image image;
			lock (s_images)
			{
				if (!s_images.TryGetValue(key, out image))
					s_images[key] = image = new Bitmap(16, 16);
			}
			return image;
		}
	}
}
