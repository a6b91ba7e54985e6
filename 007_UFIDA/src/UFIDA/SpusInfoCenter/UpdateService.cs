/*
 * Serves update files from the site's Updates folder through a web service. Clients can list a
 * type folder's files with their relative paths and UTC write times, fetch one file with its
 * bytes, or upload a file into a version folder. All three web methods map request paths through
 * MapUpdatePath before touching the disk, and they report failures as null or an error string
 * rather than as faults.
 */
using System;
using System.Collections;
using System.IO;
using System.Web.Services;


namespace UFIDA.SpusInfoCenter
{
	//This class stor files in an array list
	public class UpdateInfos 
	{
		/// <summary>
		/// targetpath is the top folder (AppFiles or ConfigFiles) and filepath is the rest of the
		/// path after it. bin is filled only when a file is fetched, and time keeps its fixed
		/// initial date unless a write time is assigned.
		/// </summary>
		public string softname="";
		public string targetpath="";
		public string filepath="";
		public byte[] bin=null;
		public DateTime time=new DateTime(1981,12,22);
	}

	/// <summary>
	/// Summary description for Update.
	/// </summary>
	public class Update : System.Web.Services.WebService
	{
		private System.ComponentModel.IContainer components = null;

		public Update()
		{
			InitializeComponent();
		}



		#region Web 服务设计器生成的代码
		
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		//Get all the files of a path and store them in an arraylist,recursively
		private UpdateInfos GetUpdateInfos(string filepath)
		{
			UpdateInfos updateinfo=new UpdateInfos();
			// The added 9 skips "AppFiles" plus one separator, while 11 skips only the letters of
			// "ConfigFiles". So ...\AppFiles\bin\a.dll gives bin\a.dll, but
			// ...\ConfigFiles\x.config gives \x.config.
			int head=filepath.IndexOf("AppFiles");
			if(head<0)
			{
				head=filepath.IndexOf("ConfigFiles");
				updateinfo.targetpath="ConfigFiles";
				head=head+11;
			}
			else
			{
				updateinfo.targetpath="AppFiles";
				head=head+9;
			}
		
			string filename=filepath.Substring(head,filepath.Length-head);
			updateinfo.filepath=filename;

			// UTC write time, so the value does not depend on the server's time zone.
			updateinfo.time=File.GetLastWriteTimeUtc(filepath);
				
			return updateinfo;
		}
		private UpdateInfos GetUpdateInfosAndBinary(string filepath,string targetpath)
		{
			UpdateInfos updateinfo=new UpdateInfos();
			FileStream infile=File.OpenRead(filepath);
			int head=filepath.IndexOf("AppFiles");
			if(head<0)
			{
				head=filepath.IndexOf("ConfigFiles");
				updateinfo.targetpath="ConfigFiles";
				head=head+11;
			}
			else
			{
				updateinfo.targetpath="AppFiles";
				head=head+9;
			}
			string filename=filepath.Substring(head,filepath.Length-head);
			updateinfo.filepath=filename;
			// The buffer is sized from the stream length, and the stream is closed in finally even
			// if reading throws.
			updateinfo.bin=new byte[infile.Length];
			try
			{
				infile.Read(updateinfo.bin,0,(int)infile.Length);
			}
			finally
			{
				infile.Close();
			}

			updateinfo.time=File.GetLastWriteTimeUtc(filepath);

			return updateinfo;
		}
		//Map a path below the Updates folder and make sure it does not leave that folder
		private string MapUpdatePath(string relative)
		{
			// Both paths are normalized and given exactly one trailing separator, so the prefix
			// test compares whole folder names. A sibling folder such as UpdatesOld does not
			// match, and a relative path whose .. climbs above Updates throws.
			string basePath=Path.GetFullPath(Server.MapPath("Updates")).TrimEnd(Path.DirectorySeparatorChar,Path.AltDirectorySeparatorChar)+Path.DirectorySeparatorChar;
			string mapped=Server.MapPath("Updates/"+relative);
			string full=Path.GetFullPath(mapped).TrimEnd(Path.DirectorySeparatorChar,Path.AltDirectorySeparatorChar)+Path.DirectorySeparatorChar;
			if(!full.StartsWith(basePath,StringComparison.OrdinalIgnoreCase))
			{
				throw new UnauthorizedAccessException("Path is outside the Updates folder.");
			}
			// Returns the MapPath form rather than the normalized one; callers open it directly.
			return mapped;
		}
		private ArrayList GetUpdateInfosRecursive(string path)
		{
			ArrayList infolist=new ArrayList();

			// A folder's own files are listed before the files from its subfolders, and each
			// subfolder's results are appended in the order GetDirectories returns them.
			string[] currfiles=Directory.GetFiles(path);
			string[] currpath=Directory.GetDirectories(path);
		

			foreach(string f in currfiles)
			{
				infolist.Add(GetUpdateInfos(f));
			}																									
			foreach(string p in currpath)
			{
				ArrayList sublist=GetUpdateInfosRecursive(p);
				foreach(UpdateInfos u in sublist)
				{
					infolist.Add(u);
				}
			}

			return infolist;

		}

		// This method returns all the updates of corresponding type("Client","Css") in an arraylist
		[WebMethod]
		public ArrayList GetAllUpdateInfosCompressed(string type)
		{
			try
			{
				ArrayList infolist=new ArrayList();
				
				string path=MapUpdatePath(type+"/");

				infolist=GetUpdateInfosRecursive(path);

				return infolist;

			}
			catch
			{
				// Any failure, including a path outside Updates or a missing folder, returns null
				// instead of a SOAP fault.
				return null;
			}
		}
		
		[WebMethod]
		public UpdateInfos GetFileCompressed(string targetpath,string fpath,string type)
		{
			UpdateInfos temp;
			try
			{
				// A missing file returns null, the same reply as an error.
				string filepath=MapUpdatePath(type+"/"+targetpath+"/"+fpath);
				if(File.Exists(filepath))
				{
					temp=GetUpdateInfosAndBinary(filepath,targetpath);
					return temp;
				}
			}
			catch
			{
				return null;
			}
			return null;
		}

		[WebMethod]
		public string UploadFileCompressed(string version,string fpath,Byte[] content)
		{
			string err;
			try
			{
				string filepath=MapUpdatePath(version+"/"+fpath);
				if (File.Exists(filepath))
				{
					// An existing file is deleted before being rewritten. The target folder must
					// already exist, since File.Create throws otherwise and the catch turns that
					// into the error text.
					File.Delete(filepath);
				}
				using(FileStream outfile=File.Create(filepath))
				{
					outfile.Write(content,0,content.Length);
				}
			}
			catch(Exception ex)
			{
				// Failures return text with the stack trace instead of throwing, so callers must
				// check the reply for "Upload done !".
				err=("Upload Failed : "+ex.Message+"\r\n"+ex.StackTrace);
				return err;
			}
			return "Upload done !";
		}

	}
}
