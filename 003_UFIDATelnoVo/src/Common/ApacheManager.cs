/*
 * Singleton that probes the local web service with a 30-second request and runs web.sh from the
 * install path through bash, but only when no HTTP response comes back at all.
 */
using System;
using System.Diagnostics;
using System.Net;
using UFIDA.TelnoVo.TelnoVoDbAccess;

namespace UFIDA.TelnoVo.Common
{
	/// <summary>
	/// 准备提供本服务端Web应用（css\web）和补丁仓库的Web服务器：没有响应时运行安装目录中的启动脚本
	/// </summary>
	public class ApacheManager
	{
		private static ApacheManager instance=new ApacheManager();
		private const string WebUrl="http://127.0.0.1:8090/spusinfocenter/SpusInfoService.asmx";

		public static ApacheManager Instance
		{
			get { return instance; }
		}

		public void Prepare()
		{
			try
			{
				HttpWebRequest request=(HttpWebRequest)WebRequest.Create(WebUrl);
				request.Timeout=30000;
				request.GetResponse().Close();
			}
			catch(WebException e)
			{
				// Any HTTP reply, even an error status, means a server is listening, so the script
				// runs only on timeouts or connection failures.
				if(e.Response!=null)
					return;
				string script=new SPHandle().GetInstallPath()+"/web.sh";
				LogManager.WriteLogFile("启动Web服务器："+script);
				Process.Start("bash","\""+script+"\"");
			}
		}
	}
}
