/*
 * Converts a Word file, or every matching file in a directory tree, to filtered HTML saved beside
 * each source with an .htm extension. Main checks the arguments and prints usage if they are
 * missing, then gives the path and pattern to a Convert2Html that reports progress through a
 * console reporter. Convert2Html checks whether the path is a file or a directory and walks
 * directories depth first. For each file it has the shared Word wrapper open, save and close, in
 * that order. Any exception ends the whole run and is printed by Main.
 */
using System;
using System.IO;
using Microsoft.Office.Interop.Word;

namespace Quadelor.ConvertDoc2Html
{
	class Program
	{
		static void Main(string[] args)
		{
			// Print usage/help if no arguments are specified
			if (args.Length < 1 || args[0].Length < 3)
			{
				// A first argument shorter than three characters, such as "C:", also lands here.
				Console.WriteLine("ConvertDoc2Html - Converts Microsoft Word documents to HTML documents");
				Console.WriteLine("Please use this tool in the following way...");
				Console.WriteLine("");
				Console.WriteLine("ConvertDoc2Html <input directory> [<file pattern>]");
				Console.WriteLine("\tinput directory\tis the directory that contains the Word documents you wish to convert");
				Console.WriteLine("\tfile pattern\t[Optional] indicates the file pattern, if not specified *.doc? will be used");
				Console.WriteLine("");
				Console.WriteLine("Examples:");
				Console.WriteLine("ConvertDoc2Html \"C:\\Documents\\Word Documents\\My Document.doc\"");
				Console.WriteLine("ConvertDoc2Html \"C:\\Documents\\Word Documents\"");
				Console.WriteLine("ConvertDoc2Html \"C:\\Documents\\Word Documents\" *.docx");
				Console.WriteLine("");
				Console.WriteLine("Note:");
				Console.WriteLine("Microsoft Word 2007 or higher must be installed");
				return;
			}

			string inputfiles = args[0];
			// In Directory.GetFiles '?' matches zero or one character, so this default picks up
			// both .doc and .docx files.
			string filepattern = "*.doc?";

			// Information meessage to console
			Console.WriteLine("ConvertDoc2Html - Converts Microsoft Word documents to HTML documents");
			Console.WriteLine("Input directory: " + inputfiles);
			
			// Only exactly two arguments set the pattern; any further arguments are ignored.
			if (args.Length == 2)
			{
				filepattern = args[1];
				Console.WriteLine("File pattern: " + filepattern);
			}
				
			// Start to proecss files
			try 
			{
				Convert2Html converter = new Convert2Html(new ConsoleReporter());
				converter.ProcessDirAndFiles(inputfiles, filepattern);
			}
			catch (System.Exception ex)
			{
				// Simple exception handling
				Console.WriteLine("");
				Console.WriteLine(ex.Message);
				// Failures in the Word wrapper carry the underlying error as InnerException, so it
				// is printed in full.
				if (ex.InnerException != null)
				{
					Console.WriteLine("");
					Console.WriteLine("Additional confusing error details:");
					Console.WriteLine(ex.InnerException.ToString());
				}
			}
		}

		/// <summary>
		/// Only per-file messages reach the console; the start, directory and completion reports
		/// are dropped.
		/// </summary>
		private class ConsoleReporter : StatusReporter
		{
			public void StartReport(string Message) { }
			public void DirectoryReport(string Message) { }
			public void FileReport(string Message) { Console.WriteLine(Message); }
			public void CompleteReport(string Message) { }
		}

		private class Convert2Html
		{
			/// <summary>
			/// One wrapper serves every file in the run, and Word is started only on the first
			/// open.
			/// </summary>
			private Word word;
			private string _inpath, _filepattern;

			protected StatusReporter _reporter;

			public Convert2Html(StatusReporter reporter)
			{
				word = new Word();
				_reporter = reporter;
			}

			/// <summary>
			/// Word is disposed only here, so it quits when the converter is finalized, not when
			/// processing returns.
			/// </summary>
			~Convert2Html()
			{
				word.Dispose();
			}

			public void ProcessDirAndFiles(string inpath, string filepattern)
			{
				_reporter.StartReport("Processing " + inpath + " and files with pattern " + filepattern);

				_inpath = inpath;
				// Stored so the recursive ProcessDirectory can read the pattern.
				_filepattern = filepattern;

				// Check file or directory
				if (File.Exists(inpath))
				{
					// Types of Files
					ProcessFile(inpath);
				} 
				else if (Directory.Exists(inpath)) 
				{
					ProcessDirectory(inpath);
				}
				else 
				{
					throw new Exception(inpath + " is not a valid file or directory");
				}

				// Reached only when every file converted, since exceptions propagate straight to
				// Main.
				_reporter.CompleteReport("Processing completed");
			}

			protected virtual void ProcessDirectory(string targetDirectory)
			{
				_reporter.DirectoryReport("Processing " + targetDirectory);
				
				// Process the list of files found in the directory.
				string[] fileEntries = Directory.GetFiles(targetDirectory, _filepattern);
				// A directory's own files are converted before its subdirectories are entered.
				foreach(string fileName in fileEntries)
				{
					ProcessFile(fileName);
				}

				// Recurse into subdirectories of this directory.
				string[] subdirectoryEntries = Directory.GetDirectories(targetDirectory);
				foreach(string subdirectory in subdirectoryEntries)
				{
					ProcessDirectory(subdirectory);
				}
			}
		
			protected virtual void ProcessFile(string fullfilename)
			{
				_reporter.FileReport("Processing " + fullfilename);

				FileInfo f = new FileInfo(fullfilename);
				// For C:\Docs\Report.docx, Name "Report.docx" has 11 characters and Extension
				// ".docx" has 5, so Substring(0, 6) gives "Report" and the output is
				// C:\Docs\Report.htm.
				string htmlfile = f.DirectoryName + Path.DirectorySeparatorChar + f.Name.Substring(0, f.Name.Length - f.Extension.Length) + ".htm";

				// Open Word file
				word.Open(fullfilename);

				// Save to html file
				word.SaveAs(htmlfile, WdSaveFormat.wdFormatFilteredHTML);

				// Close
				word.Close();
			}
		}

		private interface StatusReporter 
		{
			void StartReport(string Message);
			void DirectoryReport(string Message);
			void FileReport(string Message);
			void CompleteReport(string Message);
		}
		
	}
}
