// Stand-in for Microsoft Word's automation interface (Microsoft.Office.Interop.Word), which needs
// Word and COM. It holds only the members that ConvertDoc2Html calls: Open reads an Office Open XML
// package (.docx/.docm) and keeps the text of each paragraph, SaveAs writes them as a minimal HTML page.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Word
{
	public enum WdSaveFormat
	{
		wdFormatFilteredHTML = 10
	}

	public class ApplicationClass
	{
		public bool Visible { get; set; }

		public Documents Documents { get; } = new Documents();

		/// <summary>
		/// Empty in this stub, so nothing is shut down; Word's own Quit closes the application.
		/// </summary>
		public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
		{
		}
	}

	public class Documents
	{
		private static readonly XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

		public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly,
			ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate,
			ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate,
			ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
			ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
		{
			using (ZipArchive package = ZipFile.OpenRead((string)FileName))
			{
				ZipArchiveEntry entry = package.GetEntry("word/document.xml");
				if (entry == null)
				{
					throw new InvalidDataException(FileName + " holds no word/document.xml");
				}
				using (Stream stream = entry.Open())
				{
					return new Document(XDocument.Load(stream).Descendants(w + "p")
						.Select(p => string.Concat(p.Descendants(w + "t").Select(t => t.Value))).ToList());
				}
			}
		}
	}

	public class Document
	{
		private readonly List<string> paragraphs;

		public Document(List<string> paragraphs)
		{
			this.paragraphs = paragraphs;
		}

		public void Activate()
		{
		}

		/// <summary>
		/// Every argument but FileName is ignored here, so FileFormat does not change the output;
		/// Word itself saves in the format that FileFormat names.
		/// </summary>
		public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments,
			ref object Password, ref object AddToRecentFiles, ref object WritePassword,
			ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat,
			ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
			ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding,
			ref object AddBiDiMarks)
		{
			StringBuilder html = new StringBuilder("<html><head><meta charset=\"utf-8\"></head><body>\n");
			foreach (string paragraph in paragraphs)
			{
				html.Append("<p>").Append(WebUtility.HtmlEncode(paragraph)).Append("</p>\n");
			}
			File.WriteAllText((string)FileName, html.Append("</body></html>\n").ToString());
		}

		public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
		{
		}
	}
}
