/*
 * Tests the ConvertDoc2Html program end to end. Most tests build small .docx packages in a
 * temporary folder, run the program's entry point with chosen arguments, and check both what it
 * printed and the .htm files it wrote beside the inputs. The constructor creates that folder and
 * Dispose deletes it with its contents; xUnit makes a new instance for each test, so every test
 * gets its own folder. The last test calls the Word wrapper directly rather than going through
 * Run.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using Xunit;

namespace Quadelor.ConvertDoc2Html.Tests
{
	public class ProgramTests : IDisposable
	{
		/// <summary>
		/// A random name under the temp path keeps each instance's files apart from other tests and
		/// from earlier runs.
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public ProgramTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		// Runs the program through its real entry point and returns what it printed.
		private static string Run(params string[] args)
		{
			// The original writer is restored in the finally block even when the entry point
			// throws; otherwise later tests would keep writing into this StringWriter.
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				// The program is loaded by its assembly name. Main's single string[] parameter is
				// passed as one element of the object[] argument list.
				Assembly.Load("ConvertDoc2Html").EntryPoint.Invoke(null, new object[] { args });
			}
			finally
			{
				Console.SetOut(console);
			}
			return output.ToString();
		}

		// Writes a minimal .docx package, one w:p a paragraph, into the test's folder.
		private string WriteDocx(string name, params string[] paragraphs)
		{
			string path = Path.Combine(folder, name);
			// Needed for nested names such as sub/b.docx; for a plain name this is the test
			// folder, which already exists.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (ZipArchive package = ZipFile.Open(path, ZipArchiveMode.Create))
			using (StreamWriter writer = new StreamWriter(package.CreateEntry("word/document.xml").Open()))
			{
				writer.Write("<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body>");
				foreach (string paragraph in paragraphs)
				{
					// Escape turns & < > into entities, so "Fish & <chips>" stays the text of one
					// w:t element; the stub's SaveAs HTML-encodes it again, and that is what
					// OneDocumentIsSavedAsHtmlBesideIt checks.
					writer.Write("<w:p><w:r><w:t>" + System.Security.SecurityElement.Escape(paragraph) + "</w:t></w:r></w:p>");
				}
				writer.Write("</w:body></w:document>");
			}
			return path;
		}

		[Fact]
		public void NoArgumentPrintsUsage()
		{
			Assert.Contains("ConvertDoc2Html <input directory> [<file pattern>]", Run());
		}

		[Fact]
		public void OneDocumentIsSavedAsHtmlBesideIt()
		{
			string document = WriteDocx("report.docx", "Fish & <chips>", "Second");

			Assert.Contains("Processing " + document, Run(document));

			// The output keeps the input's folder and base name but takes the .htm extension:
			// report.docx becomes report.htm.
			string html = File.ReadAllText(Path.Combine(folder, "report.htm"));
			Assert.Contains("<p>Fish &amp; &lt;chips&gt;</p>", html);
			Assert.Contains("<p>Second</p>", html);
		}

		[Fact]
		public void FolderConvertsMatchingDocumentsInSubfolders()
		{
			WriteDocx("a.docx", "A");
			WriteDocx(Path.Combine("sub", "b.docx"), "B");
			// A file that is not a document sits in the same folder to show that the folder scan
			// skips it.
			File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a document");

			Run(folder);

			Assert.Contains("<p>A</p>", File.ReadAllText(Path.Combine(folder, "a.htm")));
			Assert.Contains("<p>B</p>", File.ReadAllText(Path.Combine(folder, "sub", "b.htm")));
			Assert.False(File.Exists(Path.Combine(folder, "notes.htm")));
		}

		[Fact]
		public void PatternLimitsTheDocumentsConverted()
		{
			WriteDocx("keep.docx", "Keep");
			WriteDocx("skip.docx", "Skip");

			Run(folder, "keep*");

			Assert.True(File.Exists(Path.Combine(folder, "keep.htm")));
			Assert.False(File.Exists(Path.Combine(folder, "skip.htm")));
		}

		[Fact]
		public void MissingPathIsReported()
		{
			string missing = Path.Combine(folder, "missing");

			Assert.Contains(missing + " is not a valid file or directory", Run(missing));
		}

		[Fact]
		public void UnreadableDocumentIsReportedWithDetails()
		{
			string document = Path.Combine(folder, "broken.docx");
			// Plain text is not a zip package, so the stub's ZipFile.OpenRead throws
			// InvalidDataException, and the program must print its type name among the details.
			File.WriteAllText(document, "not a package");

			string output = Run(document);

			Assert.Contains("Unable to open the document", output);
			Assert.Contains("Additional confusing error details:", output);
			Assert.Contains("InvalidDataException", output);
		}

		[Fact]
		public void MissingDocumentFailsTheOpenAfterAnEarlierOne()
		{
			// The first, successful Open shows that a later failure is still reported. A missing
			// path makes ZipFile.OpenRead throw FileNotFoundException, which must arrive wrapped
			// as the inner exception.
			using (Word word = new Word())
			{
				word.Open(WriteDocx("first.docx", "First"));

				Exception ex = Assert.Throws<Exception>(() => word.Open(Path.Combine(folder, "missing.docx")));

				Assert.Equal("Unable to open the document", ex.Message);
				Assert.IsType<FileNotFoundException>(ex.InnerException);
			}
		}
	}
}
