using System;
using System.IO;
using System.Reflection;
using Microsoft.Office.Interop.Word;

namespace Quadelor
{
	/// <summary>
	/// Wraps one Word application and at most one open document; Word is started lazily on the
	/// first Open and quit only through Dispose.
	/// </summary>
	class Word : IDisposable
	{
		// Used to indicate if Dispose has already been called
		private bool disposed = false;
	
		// Define word["Word.Application"] instance
		private ApplicationClass word = null;

		// Define document["Word.Document"] instance
		private Document doc = null;

		// Helper Fields - used when invoking methods
		private object isMissing = Missing.Value;
		private object isTrue = true;
		private object isFalse = false;
		private object readOnly = true;
		private object isVisible = false;
		private object addToRecentFiles = false;
		private object noEncodingDialog = true;
		
		// Local scope
		private void Start() 
		{
			// Reuses one Word instance across files, so a folder tree is converted without
			// restarting Word per document.
			if (word == null) 
			{
				// Instantiate word
				word = new ApplicationClass();
				word.Visible = (bool)isVisible;
			}
		}
		
		// -- Document functions
		public void Open(string filename) 
		{
			try 
			{
				// Check file exists
				FileInfo fi = new FileInfo(filename);
				// A missing file fails the open, so a following SaveAs never acts on an earlier doc.
				if (fi.Exists)
				{
					// Need to start word?
					Start();

					// Read-only open
					object fileName = filename;
					// Opened read-only, kept off the recent-files list and hidden, with no
					// encoding prompt, so unattended runs do not block on a dialog.
					doc = word.Documents.Open(ref fileName, ref isMissing,
					  ref readOnly, ref addToRecentFiles, ref isMissing,
					  ref isMissing, ref isMissing, ref isMissing,
					  ref isMissing, ref isMissing, ref isMissing,
					  ref isVisible, ref isMissing, ref isMissing,
					  ref noEncodingDialog, ref isMissing);
				
					// Active document
					doc.Activate();
				}
				else
				{
					throw new FileNotFoundException("Could not find the document", filename);
				}
			}
			catch (Exception ex) 
			{
				throw new Exception("Unable to open the document", ex);
			}
		}

		public void SaveAs(string filename, WdSaveFormat format) 
		{
			try 
			{
				object fileName = filename;  
				object Format = format;
				
				// Save fails with a wrapped exception if no document is open, since doc is null
				// then.
				doc.SaveAs(ref fileName, ref Format,
					ref isMissing, ref isMissing, ref isFalse, ref isMissing, ref isMissing, ref isFalse,
					ref isMissing, ref isMissing, ref isMissing, ref isMissing, ref isMissing, ref isMissing,
					ref isMissing, ref isMissing);
			}
			catch (Exception ex) 
			{
				throw new Exception("Unable to save the document", ex);
			}
		}

		public void Close() 
		{
			try 
			{
				if (doc != null) 
				{
					// Closes without saving changes; the HTML copy has already been written by
					// SaveAs.
					doc.Close(ref isFalse, ref isMissing, ref isMissing);
					doc = null;
				}
			}
			catch (Exception ex) 
			{
				throw new Exception("Unable to close the document", ex);
			}
		}
	
		// Dispose methods below....
		public void Dispose() 
		{
			Dispose(true);

			// We have manually called Dispose
			// on this object, so clear it from
			// the finalizer queue.
			GC.SuppressFinalize(this);
		}
  
		private void Quit() 
		{
			try 
			{
				if (word != null) 
				{
					word.Quit(ref isMissing, ref isMissing, ref isMissing);
					word = null;
				}
			}
			catch (Exception ex) 
			{
				throw new Exception("Unable to close Microsoft Word", ex);
			}
		}

		// Implementation of Dispose pattern.
		private void Dispose(bool disposing)
		{
			// Guards against a second call, so Close and Quit run at most once.
			if (!this.disposed)
			{
				// Free other state (managed objects).
				if (disposing)
				{
					// close doc and quit word!
					Close();
					// The document is closed before Word quits, so Quit is not asked to deal with
					// an open document.
					Quit();
				}

				disposed = true;
			}
		}       

		// Destructor
		~Word()
		{
			// Object was not cleaned up by
			// the caller to Dispose (or Finalize)
			Dispose(false);
		}
	}
}
