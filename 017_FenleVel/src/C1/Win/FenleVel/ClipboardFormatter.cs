/*
 * Wraps HTML in the Windows clipboard HTML format. It finds the body's content, or wraps the input
 * in html and body tags when no usable body is found. It then marks that content with the fragment
 * comments and prefixes a header giving the UTF-8 byte offsets of the HTML and of the fragment.
 */
using System;
using System.Text;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// Makes the clipboard's HTML format: a header with the byte offsets of the HTML and of the
	/// fragment, then the HTML with the fragment marked.
	/// </summary>
	internal static class ClipboardFormatter
	{
		private const string Header = "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";
		private const string FragmentStart = "<!--StartFragment-->";
		private const string FragmentEnd = "<!--EndFragment-->";

		public static string HtmlToClipboard(string html)
		{
			int bodyStart = html.IndexOf("<body", StringComparison.OrdinalIgnoreCase);
			if (bodyStart >= 0)
				bodyStart = html.IndexOf('>', bodyStart) + 1;
			int bodyEnd = html.LastIndexOf("</body", StringComparison.OrdinalIgnoreCase);
			// A "<body" without a closing '>' makes bodyStart 0 and is wrapped here. For example,
			// "hi" becomes "<html><body>hi</body></html>", with bodyStart 12 and bodyEnd 14.
			if (bodyStart <= 0 || bodyEnd < bodyStart)
			{
				html = "<html><body>" + html + "</body></html>";
				bodyStart = "<html><body>".Length;
				bodyEnd = html.Length - "</body></html>".Length;
			}
			string marked = html.Substring(0, bodyStart) + FragmentStart + html.Substring(bodyStart, bodyEnd - bodyStart)
				+ FragmentEnd + html.Substring(bodyEnd);

			// D10 pads each number to ten digits, so the header always has 105 characters, whether
			// it is filled with zeros or with the real offsets.
			int headerLength = string.Format(Header, 0, 0, 0, 0).Length;
			Encoding utf8 = Encoding.UTF8;
			int startHtml = headerLength;
			int startFragment = startHtml + utf8.GetByteCount(marked.Substring(0, marked.IndexOf(FragmentStart) + FragmentStart.Length));
			int endFragment = startHtml + utf8.GetByteCount(marked.Substring(0, marked.IndexOf(FragmentEnd)));
			int endHtml = startHtml + utf8.GetByteCount(marked);
			return string.Format(Header, startHtml, endHtml, startFragment, endFragment) + marked;
		}
	}
}
