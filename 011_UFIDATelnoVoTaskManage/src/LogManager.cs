/*
 * Formats messages with an INFO or ERROR tag and an optional bracketed program name, then WriteLog
 * stamps each with the local time and writes it as one line to TelnoVoLog.Log in a folder under
 * the common program files directory, creating the folder when absent.
 */
using System;
using System.IO;


namespace UFIDA.TelnoVo.TaskManage
{
	/// <summary>
	/// 日志管理类
	/// </summary>
	public class LogManager
	{
		public LogManager()
		{
		}

		public static  void WriteLogFile(string megLog)
		{
			WriteLog("|INFO|"+megLog);
		}
		public static  void WriteLogFile(string program, string megLog)
		{
			WriteLog("|INFO|["+program+"]"+megLog);
		}
		public static  void WriteLogFile(Exception ex)
		{
			WriteLog("|ERROR|Exception:"+ex.ToString());
		}
		public static  void WriteLogFile(string program, Exception ex)
		{
			WriteLog("|ERROR|["+program+"]Exception:"+ex.ToString());
		}
		private static void WriteLog(string megLog)
		{
			string logFileName;
			string logFilePath ;
			string strMsg;
			logFilePath =System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles)+"\\UFIDASPUS\\css\\SpusLog";
			if(logFilePath =="") return;
			if(Directory.Exists(logFilePath)==false)
			{
				Directory.CreateDirectory(logFilePath);
			}
            logFileName = "TelnoVoLog.Log";
 			logFilePath= logFilePath +"\\"+logFileName;
			// The tag's leading "|" is the only separator after the timestamp, so a line reads
			// like "timestamp|INFO|[program]message".
			strMsg =System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+ megLog ;
			if(File.Exists(logFilePath)==true)
			{
				StreamWriter sw = File.AppendText(logFilePath);
                
				sw.WriteLine(strMsg);
				// Closing the writer on each call flushes the line and releases the file before
				// the next call opens it again.
				sw.Close();				
			}
			else
			{
				StreamWriter sw = File.CreateText(logFilePath);
				sw.WriteLine(strMsg);
				sw.Close();		
			}

		}
	}
}
