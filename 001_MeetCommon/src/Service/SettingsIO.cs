/*
 * Reads and writes a caller-supplied DataSet as XML, either in the per-user, per-assembly isolated
 * store (the default) or at a plain file path. Filename and IsIsolatedMode must be set before Load
 * or Save. Both methods catch every exception and only write it to debug output; Save also returns
 * false.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml;

using System.Data;
using System.Reflection;
using System.Windows.Forms;

namespace MeetCommon.Service
{
	public class SettingsIO : IDisposable
	{
	    private DataSet dsValue;

	    private bool isHidden = false;

	    private bool isIsolated = true;

	    private string settingsFilename = "settings.config";

        /// <summary>
        /// intiialize the settings IO engine with valuue reference dataset
        /// </summary>
        public SettingsIO(DataSet valueDataset)
	    {
	        dsValue = valueDataset;
	    }

        /// <summary>
        /// Disposes the dataset the caller handed in, so that dataset must not be used after this
        /// object is disposed.
        /// </summary>
        public void Dispose() {
	        if (dsValue != null) {
	            dsValue.Dispose();
            }
        }

		public void LoadFromResource(string namespaseName, string filename)
		{
			Assembly lAssemble = Assembly.GetExecutingAssembly();
			// The resource name is namespace + "." + filename in the assembly holding this class;
			// a missing resource gives a null stream, and nothing is read.
			using(Stream fs = lAssemble.GetManifestResourceStream(namespaseName + "." + filename) )
			{
				if (fs != null && fs.Length > 0)
				{
					dsValue.ReadXml(fs);
				}
			}
		}

		/// <summary>
		/// load information from isolated storage
		/// </summary>
		public void Load()
		{
			try {
				if (isIsolated) {
					using (IsolatedStorageFile iFile = IsolatedStorageFile.GetUserStoreForAssembly()) {
						// OpenOrCreate makes an empty file on first run, and the Length check then
						// skips ReadXml; data that is read merges into rows already present.
						using (IsolatedStorageFileStream fStream = new IsolatedStorageFileStream(settingsFilename, FileMode.OpenOrCreate, FileAccess.ReadWrite, iFile)) {
							if (fStream.Length > 0) {
								dsValue.ReadXml(fStream);
							}
							fStream.Close();
						}
					}
				} else {
					using (FileStream fStream = new FileStream(settingsFilename, FileMode.OpenOrCreate, FileAccess.ReadWrite)) {
						if (fStream.Length > 0) {
							dsValue.ReadXml(fStream);
						}
						fStream.Close();
					}
				}
			} catch (IOException ex) {
				System.Diagnostics.Debug.WriteLine("SettingsIO : Load() : Exception : " + ex.Message) ;
			} catch (XmlException ex) {
				System.Diagnostics.Debug.WriteLine("SettingsIO : Load() : Exception : " + ex.Message) ;
			} catch (Exception ex) {
				System.Diagnostics.Debug.WriteLine("SettingsIO : Load() : Exception : " + ex.Message) ;
			}
		}

		/// <summary>
		/// save information to isolated storage
		/// </summary>
		public bool Save()
		{
			try
			{
				if (isIsolated)
				{
					using(IsolatedStorageFile iFile = IsolatedStorageFile.GetUserStoreForAssembly() )
					{
						// FileMode.Create truncates, so the old contents are replaced rather than
						// appended to.
						using(IsolatedStorageFileStream fStream = new IsolatedStorageFileStream(settingsFilename, FileMode.Create, FileAccess.Write, iFile) )
						{
							dsValue.WriteXml(fStream);
							fStream.Close();
						}
					}
				}
				else
				{
					FileInfo fInfo = null;
					if (File.Exists(settingsFilename)) {
						// Deleting first matters because on Windows FileMode.Create cannot
						// overwrite a file that carries the Hidden attribute.
						File.Delete(settingsFilename) ; // clean it and re-write
					}
					using(FileStream fStream = new FileStream(settingsFilename, FileMode.Create, FileAccess.Write) )
					{
						dsValue.WriteXml(fStream);
						fStream.Close();
					}
					fInfo = new FileInfo(settingsFilename) ;
					// The Hidden attribute is set or cleared on each save to match HiddenMode;
					// this happens only for plain files, never in isolated mode.
					if (isHidden) {
						fInfo.Attributes |= FileAttributes.Hidden ;
					} else {
						fInfo.Attributes &= ~FileAttributes.Hidden ;
					}
					fInfo.Refresh() ;
				}
				return true;
			} 
			catch (IOException ex)
			{
				System.Diagnostics.Debug.WriteLine("SettingsIO : Save() : Exception : " + ex.Message) ;
			}
			catch (XmlException ex)
			{
				System.Diagnostics.Debug.WriteLine("SettingsIO : Save() : Exception : " + ex.Message) ;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Debug.WriteLine("SettingsIO : Save() : Exception : " + ex.Message) ;
			}
			return false;
		}

		public DataSet Dataset
		{
			get {return dsValue;}
		}

		public string Filename
		{
			// Write-only: the current name cannot be read back.
			set {settingsFilename = value;}
		}

		public bool IsIsolatedMode
		{
			get {return isIsolated;}
            set { isIsolated = value; }
		}

        public bool HiddenMode
        {
			get {return isHidden;}
            set { isHidden = value; }
		}
	}
}
