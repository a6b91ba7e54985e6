/*
 * Runs one update pass on a worker thread that the form starts, and reports through the form's two
 * delegates. Do counts the stale entries first. When there are none it reports that the version is
 * current and stops. Otherwise it kills a fixed set of processes by name and records restart paths
 * for two of them. It then downloads each stale file through UpdateWebServiceClient and writes it
 * with the server's timestamp. Last, it starts the recorded executables again and sets progress to
 * full. A download error affects only its own file and does not stop the pass.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace WebUpdateClient
{
	public class Threads
	{
		/// <summary>
		/// Update entries from the service. Do and GetNumberToUpdate cast every element to
		/// UpdateInfos, so any other element type throws.
		/// </summary>
		private object [] updates = null;
		private string StartupPath = "";
        private frmUpdate.OutputDelegate outputDelegate = null;
        private frmUpdate.ProgressDelegate progressDelegate = null; 

        public Threads(object[] updates, string StartupPath, frmUpdate.OutputDelegate outputDelegate, frmUpdate.ProgressDelegate progressDelegate)
		{
		  
			this.updates = updates ;
			this.StartupPath = StartupPath ;
			this.outputDelegate = outputDelegate;
			this.progressDelegate = progressDelegate;
		}

		public void Do()
		{
            LogManager.WriteLogFile("Do()！");

            // The count is taken before any process is killed. When it is zero, Do returns before
            // it stops anything.
            int updateCount = GetNumberToUpdate();
 

			int iUpdated = 0 ;
			 
			ArrayList listRunning = new ArrayList ( ) ;

            try
            {
                // Resets the bar to 0 of updateCount. An exception thrown by the form's handler is
                // only written to the console.
                progressDelegate(0, updateCount);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + "\r\n" + ex.StackTrace);
            }

			if ( updateCount > 0 )
			{
				outputDelegate( "升级前需要停止相关程序... \r\n" ) ;

				Process[] processes = Process.GetProcessesByName("SpusCsc") ;
				if(processes.Length>0)
				{
					outputDelegate ( "正在退出SpusCsc.exe \r\n" ) ;
				}
				foreach(Process p in processes)
				{
					// The break keeps one restart path per process name, however many instances
					// are running. The path is built from the entry assembly's folder plus a fixed
					// subfolder, not from the running process's own location.
					listRunning.Add(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)+ "\\CSC\\"+p.ProcessName+".exe");
					break;
				}
				foreach(Process p in processes)
				{
					p.Kill();
				}

				// This name and the next are killed without recording a path, so Do does not
				// restart them at the end.
				processes = Process.GetProcessesByName("SpusCscMessager") ;
				if(processes.Length>0)
				{
					outputDelegate ( "正在退出SpusCscMessager.exe \r\n" ) ;
				}
				foreach(Process p in processes)
				{
					p.Kill();
				}


                processes = Process.GetProcessesByName("TelnoVoMessager");
                if (processes.Length > 0)
                {
                    outputDelegate("正在退出TelnoVoMessager.exe \r\n");
                }
                foreach (Process p in processes)
                {
                    p.Kill();
                }

                processes = Process.GetProcessesByName("TelnoVo");
                if (processes.Length > 0)
                {
                    outputDelegate("正在退出TelnoVo.exe \r\n");
                }
                foreach (Process p in processes)
                {
                    listRunning.Add(Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\css\\" + p.ProcessName + ".exe"));
                    break;
                }
                foreach (Process p in processes)
                {
                    p.Kill();
                }
			}
            else
            {
                outputDelegate("您的版本已经是最新版本！ \r\n");
                return;
            }

			// i counts every entry, skipped ones included, and is used only in the log line.
			int i=0 ;
			foreach ( object objupdate in updates )
			{
				i++ ;

				UpdateInfos info = ( UpdateInfos ) objupdate ;
                LogManager.WriteLogFile(" UpdateWebServiceClient 第 " + i + " 个  " + info.filepath.ToString() + "  " + info.targetpath.ToString() + "  下载时间  " + info.time.ToString());
                UpdateWebServiceClient upd = new UpdateWebServiceClient();
				string path ;
				string baseFolder ;

				// A target of "APPFILES", in any case, resolves under StartupPath. Any other
				// target resolves under a fixed folder below Common Program Files, and that folder
				// is also the base for the containment check.
				if ( info.targetpath.ToUpper()== "APPFILES" )
				{
					baseFolder = StartupPath ;
					path = StartupPath + "\\" + info.filepath ;
				}
				else
				{
                    LogManager.WriteLogFile(" Environment.GetFolderPath ");
					baseFolder = Environment.GetFolderPath( Environment.SpecialFolder.CommonProgramFiles ) + "\\ufidaspus" ;
					path = Environment.GetFolderPath( Environment.SpecialFolder.CommonProgramFiles ) + "\\ufidaspus\\" + info.filepath ;
 
				} 

				// Rejects entries whose file path leaves the base folder. For example, with base
				// C:\App and filepath "..\x.dll", the path resolves to C:\x.dll, which does not
				// start with C:\App\, so the entry is skipped.
				if ( ! IsInsideFolder( baseFolder, path ) )
				{
					LogManager.WriteLogFile("文件路径 '" + info.filepath + "' 不在目标目录内，跳过不下载。");
					outputDelegate("升级出错 : 文件路径 '" + info.filepath + "' 不在目标目录内 \r\n" ) ;
					continue ;
				}
  
				// A file downloads when it is missing or its UTC write time is earlier than the
				// entry's time. An equal time counts as up to date.
				if ( ! File.Exists( path ) || File.GetLastWriteTimeUtc( path ) < info.time.ToUniversalTime() )
				{
					LogManager.WriteLogFile("正在下载文件 '" + info.filepath + "'... \r\n");

					outputDelegate("正在下载文件 '" + info.filepath + "'... \r\n" ) ; 
 
					try
					{
                        LogManager.WriteLogFile(" upd.GetFileCompressed ");

                        // The timeout is set only on this client. The constructor leaves the proxy
                        // at -1.
                        upd.TimeOut = 900000;
                        
						// The config is reread for every file. The type selects the proxy settings
						// and is also sent to the service.
						string sType = CommonFunction.GetRequesType();
						// Backslashes become forward slashes in the path sent to the service.
						// targetpath is passed unchanged.
						UpdateInfos info2 = upd.GetFileCompressed(info.targetpath, info.filepath.Replace("\\", "/"),sType);

                        // For these three file names, compared in any case, the download still
                        // runs, but nothing is written, no success message is shown and no
                        // progress step is counted.
                        if (info.filepath.ToUpper() != "WEBUPDATECLIENT.EXE" &&
                            info.filepath.ToUpper() != "SHARPZIPLIB.DLL" &&
                                info.filepath.ToUpper() != "COMPRESSIONEXTENSION.DLL")
						{
							if ( File.Exists( path ) )
							{
								// Clearing attributes such as read-only lets File.Create overwrite
								// the existing file.
								File.SetAttributes( path,FileAttributes.Normal);
							}

							// The folder is found by cutting the file name off the end. For
							// example, ...\sub\a.dll gives ...\sub\. A failure to create it is
							// swallowed and then shows up at File.Create.
							string folderPath = path.Substring(0, path.Length - Path.GetFileName(path).Length);

							try
							{
								Directory.CreateDirectory( folderPath );
							}
							catch
							{
							}

							// A null or empty payload leaves the existing file as it was. The
							// success message and the progress step still follow.
							if ( info2.bin!=null && info2.bin.Length > 0 )
							{ 
								using ( FileStream fs = File.Create( path ) )
								{
                                    LogManager.WriteLogFile("创建文件  " + path + "   并写入大小是  " + info2.bin.Length + "   这个大的文件" + info2.filepath.ToString() );

									fs.Write( info2.bin, 0, info2.bin.Length ) ;
								}
								// Stamping the server's time makes the next staleness check see
								// equal times and skip this file.
								File.SetLastWriteTimeUtc( path, info2.time.ToUniversalTime() ) ;
							}
                             
							outputDelegate("文件'" + info.filepath + "' @ " + info.time.ToUniversalTime()+ "升级成功!  \r\n" ) ; 

							try
							{
								// iUpdated counts only the files handled in this branch, so the
								// bar can stop short of updateCount. The final call after the loop
								// sets it to full.
								iUpdated ++ ; 
								progressDelegate(  iUpdated,updateCount ) ; 
							}
 
							catch ( Exception ex2 )
							{
                                LogManager.WriteLogFile(ex2.StackTrace.ToString());
								Console.WriteLine ( ex2.Message + "\r\n" + ex2.StackTrace ) ;
							}
						}
					}
					catch ( Exception ex )
					{
                        // The error is logged and shown for this file, and then the loop moves on
                        // to the next entry.
                        LogManager.WriteLogFile("\n\n升级出错 :   " + ex.StackTrace.ToString() + "\n\n");

						outputDelegate("升级出错 : " + ex.Message + " \r\n" ) ;
					}
				}
                else
                {
                    LogManager.WriteLogFile("跳过          本地的文件  " + path + "  和服务器上的文件日期一样，跳过不下载。  文件的日期是   " + info.time.ToUniversalTime().ToString());
                }
				 
			}
            LogManager.WriteLogFile("文件下载成功   共替换 " +iUpdated+ "  个文件"); 

			// Restarts the recorded executables after all downloads finish. A failure to start one
			// is reported, and the loop still tries the rest.
			for ( i=0 ; i<listRunning.Count ; i++ )
			{
				try
				{
					outputDelegate ( " 正在启动" + listRunning[i].ToString() + "...  \r\n" ) ; 
					Process.Start ( listRunning[i].ToString() );
				}
				catch(Exception ex)
				{
					outputDelegate ( " 启动"  + listRunning [ i ].ToString ( ) + "出错 : " + ex.Message+" \r\n" ) ;
				}
			}
			outputDelegate("\r\n 升级完成 !  \r\n" ) ; 
		 
			try
			{
                progressDelegate( updateCount, updateCount ) ;  
			}
			catch ( Exception ex3 )
			{
				Console.WriteLine ( ex3.Message + "\r\n" + ex3.StackTrace ) ;
			}
		}

		/// <summary>
		/// Resolves both paths to absolute form, including any ".." segments, and checks whether
		/// the file path sits strictly below the base folder, ignoring case.
		/// </summary>
		private static bool IsInsideFolder ( string baseFolder, string path )
		{
			try
			{
				// An empty base resolves to the current directory. Trimming the trailing
				// separators and then adding exactly one stops a base of C:\App from matching
				// C:\AppData\x.
				string fullBase = Path.GetFullPath( string.IsNullOrEmpty( baseFolder ) ? "." : baseFolder )
					.TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar ;
				string fullPath = Path.GetFullPath( path ) ;
				return fullPath.StartsWith( fullBase, StringComparison.OrdinalIgnoreCase ) ;
			}
			catch
			{
				// Any path that GetFullPath rejects is treated as outside the folder.
				return false ;
			}
		}

		/// <summary>
		/// Uses the same staleness test as Do, and its result becomes Do's updateCount. The
		/// non-APPFILES path is joined with forward slashes, which the Windows file APIs accept as
		/// separators.
		/// </summary>
		public int GetNumberToUpdate ( )
		{
		  
		  
			int num = 0 ;
    
			LogManager.WriteLogFile("  GetNumberToUpdate "); 
      
			foreach ( object objupdate in updates )
			{
				UpdateInfos info = ( UpdateInfos ) objupdate ; 

				UpdateWebServiceClient upd = new UpdateWebServiceClient() ;

				string path ;

				if ( info.targetpath.ToUpper()== "APPFILES" )
				{
					path = StartupPath + "\\" + info.filepath ;
				}
				else
				{
					path = Environment.GetFolderPath( Environment.SpecialFolder.CommonProgramFiles ) + "/ufidaspus/" + info.filepath ;
				} 
 
				if ( ! File.Exists( path ) || File.GetLastWriteTimeUtc( path ) < info.time.ToUniversalTime() )
					num ++ ; 
			}
			return num ;
		}
	}
}
