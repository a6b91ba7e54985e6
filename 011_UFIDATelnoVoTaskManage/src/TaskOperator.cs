/*
 * Starts WebUpdateClient.exe from the folder above the entry assembly's folder, logs the start
 * through LogManager and returns a message naming the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace UFIDA.TelnoVo.TaskManage
{
	/// <summary>
	/// 由DotNetDll类型的任务调用的操作
	/// </summary>
	public class TaskOperator
	{
		public TaskOperator()
		{
		}

		/// <summary>
		/// 启动升级工具，检查是否有新版本的工具
		/// </summary>
		public string ExecUpdateClient()
		{
			string fileName=Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)),"WebUpdateClient.exe"));
			Process.Start(fileName);
			LogManager.WriteLogFile("TaskOperator","启动升级工具："+fileName);
			return "任务已经成功启动："+fileName;
		}
	}
}
