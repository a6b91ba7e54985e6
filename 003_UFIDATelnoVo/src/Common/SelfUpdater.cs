/*
 * Refreshes the update tool's own files before it is started. It reads the update service address
 * from SpusConfig.xml and asks that service for the CSS update list. It then downloads only the
 * entries that target APPFILES and name one of the three ToolFiles, skipping copies that are
 * already current.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using WebUpdateClient;

namespace UFIDA.TelnoVo.Common
{
	/// <summary>
	/// 升级工具不能升级它自己：启动升级工具前，从升级服务取得它自己的新版本
	/// </summary>
	public class SelfUpdater
	{
		private static readonly string[] ToolFiles=new string[]{"WEBUPDATECLIENT.EXE","SHARPZIPLIB.DLL","COMPRESSIONEXTENSION.DLL"};

		public void CheckUpdater()
		{
			XmlDocument doc=new XmlDocument();
			doc.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)+"\\ufidaspus\\css\\SpusConfig.xml");
			XmlElement ussUrl=(XmlElement)doc.DocumentElement.SelectSingleNode("/configuration/css/othersetting/ussurl");
			UpdateWebServiceProxy service=new UpdateWebServiceProxy(ussUrl.GetAttribute("value")+"/Update.asmx");
			// The target is the parent of the folder that holds the entry assembly.
			string toolFolder=Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
			object[] updates=service.GetAllUpdateInfosCompressed("CSS");
			if(updates==null)
				return;
			foreach(UpdateInfos info in updates)
			{
				string name=info.filepath.TrimStart('\\','/');
				string path=Path.Combine(toolFolder,name);
				// Uppercasing the name makes the ToolFiles match case-insensitive.
				if(info.targetpath.ToUpper()!="APPFILES" || Array.IndexOf(ToolFiles,name.ToUpper())<0)
					continue;
				// A local file whose UTC write time is the same or newer is kept. After a
				// download, the write time is set to the service's time, so the next check skips
				// that file.
				if(File.Exists(path) && File.GetLastWriteTimeUtc(path)>=info.time.ToUniversalTime())
					continue;
				UpdateInfos file=service.GetFileCompressed(info.targetpath,name,"CSS");
				File.WriteAllBytes(path,file.bin);
				File.SetLastWriteTimeUtc(path,file.time.ToUniversalTime());
				LogManager.WriteLogFile("升级工具已更新："+name);
			}
		}
	}
}
