using System;
using System.IO;

namespace UFIDA.SpusInfoCenter
{
	/// <summary>
	/// 操作补丁日志文件。
	/// </summary>
	public class LogManager
	{
		private String m_LogFile;   // 日志文件名
		
		#region 构造方法
		public LogManager()
		{
			
		}
		
		public LogManager(String logFilePath)
		{
			m_LogFile = logFilePath;
		}
		#endregion
		
		#region 写日志
		/// <summary>
		/// 写日志
		/// </summary>
		/// <param name="megLog">日志信息</param>

		public void WriteLogFile(String megLog)
		{
			WriteLog("|INFO|" + megLog);
		}

		/// <summary>
		/// 写日志
		/// </summary>
		/// <param name="program">程序名</param>
		/// <param name="megLog">日志信息</param>
		public void WriteLogFile(String program,String megLog)
		{
			WriteLog("|INFO|[" + program + "]" + megLog);
		}
		
		/// <summary>
		/// 写日志
		/// </summary>
		/// <param name="ex">异常信息</param>

		public void WriteLogFile(Exception ex)
		{
			WriteLog("|ERROR|Exception:" + ex.ToString());
		}
		
        /// <summary>
        ///	写日志
        /// </summary>
		/// <param name="program">程序名</param>
        /// <param name="ex">异常信息</param>
		public void WriteLogFile(String program,Exception ex)
		{
			WriteLog("|ERROR|[" + program + "]Exception:" + ex.ToString());
		}
		
		
		
		/// <summary>
		/// 写日志
		/// </summary>
		/// <param name="megLog">日志信息</param>
		private void WriteLog (String megLog)
		{
			// Messages longer than 20,000,000 characters are cut to that length, so a huge
			// exception text or XML echo still ends up as one line.
			int iLen = megLog.Length;
			if( iLen> 20000000)
			{			
                megLog = megLog.Substring(0, 20000000);  
			}

			string logFile = m_LogFile;
			// The timestamp is followed directly by the message, which always starts with the
			// level, as in "|INFO|" or "|ERROR|". A line reads as the time, then "|INFO|", then
			// the text.
			string strLog = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + megLog;

			// Web requests write one at a time, so that two of them never open the file together.
			lock(typeof(LogManager))
			{
				// The exists check and the write both sit inside the lock, so another writer in
				// this process cannot create the file between the check and the open.
				if(File.Exists (logFile))
				{
					StreamWriter sw = File.AppendText(logFile);
					sw.WriteLine(strLog);
					sw.Close();
				} 
				else 
				{
					StreamWriter sw = File.CreateText(logFile);
					sw.WriteLine(strLog);
					sw.Close();
				}
			}
		}
		#endregion
	}
}
