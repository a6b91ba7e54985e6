/*
 * Runs a hidden Windows Forms program that lives in the system tray, schedules update tasks, and
 * prepares the machine for them. Main allows one copy per executable path. It then applies machine
 * settings (cacls grants, IIS settings for 64-bit systems, a MIME entry, deleting one Global.asax,
 * a debug log file), alters the database through SPHandle, and runs StartForm. The tray menu
 * starts and stops scheduling, opens the settings and about dialogs, and launches external update
 * programs. All three timers drive the one TaskManager: timer1 fires once to run startup tasks and
 * enable the 60-second scan timer, while the static timerInterval repeats at a period computed in
 * minutes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Threading;
using UFIDA.TelnoVo.TaskManage;
using System.Xml;
using Microsoft.Win32;
using System.Security.Principal;
using System.Reflection;
using UFIDA.TelnoVo.Common;
using System.Management;
namespace UFIDA.TelnoVo
{
	/// <summary>
	/// 启动窗体类,创建右键菜单实现暂停、启动服务,退出服务,进入服务设置页面
	/// </summary>
	public class StartForm : Form
	{
		#region member variable
		/// <summary>
		/// 系统托盘使用的notifyIcon
		/// </summary>
		private System.Windows.Forms.NotifyIcon notifyIcon;
		/// <summary>
		/// 右键上下文菜单ContextMenu
		/// </summary>
		private System.Windows.Forms.ContextMenu contextMenu;
		/// <summary>
		/// 分割线
		/// </summary>
		private System.Windows.Forms.MenuItem menuItem4;
		/// <summary>
		/// 关于菜单项menuAbout
		/// </summary>
		private System.Windows.Forms.MenuItem menuAbout;
		/// <summary>
		/// 设置菜单项menuSetting
		/// </summary>
		private System.Windows.Forms.MenuItem menuSetting;
		/// <summary>
		/// 退出菜单项menuExit
		/// </summary>
		private System.Windows.Forms.MenuItem menuExit;
		/// <summary>
		/// 开始菜单项menuStart
		/// </summary>
		private System.Windows.Forms.MenuItem menuStart;
		/// <summary>
		/// 停止菜单项menuStop
		/// </summary>
		private System.Windows.Forms.MenuItem menuStop;
		/// <summary>
		/// 检查任务执行时间定时任务Timer，60秒执行一次
		/// </summary>
		private System.Windows.Forms.Timer timer;
		/// <summary>
		/// 立即更新菜单项menuUpdate
		/// </summary>
		private System.Windows.Forms.MenuItem menuUpdate;
		/// <summary>
		/// 分割线
		/// </summary>
		private System.Windows.Forms.MenuItem menuItem1;
		/// <summary>
		/// 在服务启动后，用于执行一些服务启动的同时需要执行的操作。启动后执行一次
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		/// <summary>
		/// 工具升级菜单menuUpdateCss
		/// </summary>
		private System.Windows.Forms.MenuItem menuUpdateCss;
		/// <summary>
		/// 分割线
		/// </summary>
		private System.Windows.Forms.MenuItem menuItem2;
        /// <summary>
        /// Separator placed just above the Exit item in the tray menu.
        /// </summary>
        private System.Windows.Forms.MenuItem menuItem3;
		/// <summary>
		/// 循环执行任务的定时Timer，间隔时间由任务管理实例计算得出。
		/// </summary>
		public static System.Windows.Forms.Timer timerInterval=null;
		/// <summary>
		/// 任务管理实例
		/// </summary>
		private TaskManager myTaskManager=null;
		/// <summary>
		/// Container
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion
		/// <summary>
		/// 构造函数，初始化菜单项，更新补丁服务器地址，创建任务管理实例myTaskManager，启动定时任务timer1。
		/// </summary>
		public StartForm()
		{
			// Any failure below is shown in a message box and the form is still returned to
			// Application.Run, so later handlers can see a partly set-up form.
			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();
                // Rewrites the patch server address in the shared config before any timer can read
                // it; the method ignores its own errors.
                UpdateussURL(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + "\\ufidaspus\\css\\SpusConfig.xml");
				// timerInterval must exist before timer1 is enabled, because timer1_Tick and
				// menuExit_Click use it without a null check.
				timerInterval=new System.Windows.Forms.Timer();
				timerInterval.Tick += new EventHandler(timerInterval_Tick);
				myTaskManager=new TaskManager();
				// Scheduling counts as running from startup, so only Stop is offered; Start
				// becomes available after Stop is chosen.
				menuStop.Enabled=true;
				menuStart.Enabled=false;
				// timer1 keeps the default Windows Forms interval (100 ms), so the startup work
				// runs shortly after the message loop begins rather than inside the constructor.
				timer1.Enabled=true;
				LogManager.WriteLogFile("自动更新服务端启动！");
			}
			catch(Exception ex)
			{
				MessageBox.Show("启动页面出错！"+"异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		#region Clear resource
		/// <summary>
		/// Clear resource
		/// </summary>
		/// <param name="disposing">true to release managed resources</param>
		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
				{
					if (components != null) 
					{
						components.Dispose();
					}
				}
				base.Dispose( disposing );
			}
			catch(Exception ex)
			{
				MessageBox.Show("关闭服务的过程中出现异常！"+"异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		#endregion

		#region Required method for Designer support - do not modify
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StartForm));
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.menuUpdate = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuStart = new System.Windows.Forms.MenuItem();
			this.menuStop = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuSetting = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuUpdateCss = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuExit = new System.Windows.Forms.MenuItem();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			// 
			// notifyIcon
			// 
			this.notifyIcon.ContextMenu = this.contextMenu;
			this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
			this.notifyIcon.Text = "星海U8自动更新服务端";
			this.notifyIcon.Visible = true;
			// 
			// contextMenu
			// 
            this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuUpdate,
            this.menuItem4,
            this.menuStart,
            this.menuStop,
            this.menuItem1,
            this.menuSetting,
            this.menuAbout,
            this.menuItem2,
            this.menuUpdateCss,
            this.menuItem3,
            this.menuExit});
			// 
			// menuUpdate
			// 
			this.menuUpdate.Index = 0;
			this.menuUpdate.Text = "立即更新(&U)";
			this.menuUpdate.Click += new System.EventHandler(this.menuUpdate_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 1;
			this.menuItem4.Text = "-";
			// 
			// menuStart
			// 
			this.menuStart.Index = 2;
			this.menuStart.Text = "启动 (&S)";
			this.menuStart.Click += new System.EventHandler(this.menuStart_Click);
			// 
			// menuStop
			// 
			this.menuStop.Index = 3;
			this.menuStop.Text = "停止 (&O)";
			this.menuStop.Click += new System.EventHandler(this.menuStop_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 4;
			this.menuItem1.MdiList = true;
			this.menuItem1.Text = "-";
			// 
			// menuSetting
			// 
			this.menuSetting.Index = 5;
			this.menuSetting.Text = "服务端工具 (&T) ";
			this.menuSetting.Click += new System.EventHandler(this.menuSetting_Click);
			// 
			// menuAbout
			// 
			this.menuAbout.Index = 6;
			this.menuAbout.Text = "关于 (&A) ...";
			this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 7;
			this.menuItem2.Text = "-";
			// 
			// menuUpdateCss
			// 
			this.menuUpdateCss.Index = 8;
			this.menuUpdateCss.Text = "工具升级(&N)";
			this.menuUpdateCss.Click += new System.EventHandler(this.menuUpdateCss_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 9;
			this.menuItem3.Text = "-";
			// 
			// menuExit
			// 
			this.menuExit.Index = 10;
			this.menuExit.Text = "退出 (&X)";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// timer
			// 
			this.timer.Interval = 60000;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// StartForm
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(192, 112);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StartForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Load += new System.EventHandler(this.StartForm_Load);
			this.Activated += new System.EventHandler(this.StartForm_Activated);

		}
		#endregion

		/// <summary>
		/// 启动主窗口
		/// </summary>
		[STAThread]
		static void Main() 
		{
			try
			{
				bool isRunning=false;
				// Single-instance check: another process counts as a duplicate only when it has
				// the same process name and the same main module path. A copy with the same name
				// started from a different folder is allowed to run.
				Process currentProcess=System.Diagnostics.Process.GetCurrentProcess();
				Process[] oProcess = System.Diagnostics.Process.GetProcessesByName(currentProcess.ProcessName);
				foreach(Process p in oProcess)
				{
					if(p.Id!= currentProcess.Id && p.MainModule.FileName== currentProcess.MainModule.FileName)
					{
						isRunning=true;
					}
				}
				if (isRunning)
				{
					MessageBox.Show("星海自动更新服务端已经在运行！","自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
					System.Windows.Forms.Application.Exit();
					return;
				}
				else
				{
                    // Machine setup failures are logged and ignored so the program still starts.
                    // The first step that throws skips the steps after it in MachineSetConfig.
                    try
                    {
                        LogManager.WriteLogFile("机器相关配置修改！");
                        MachineSetConfig();
                    }
                    catch (Exception ex)
                    {
                        LogManager.WriteLogFile(ex.Message.ToString());
                    }
					// Unlike the setup above, a failure in AlterDB reaches the outer catch, which
					// logs it, shows a message and never starts the form.
					UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle spHandle= new UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle();
					spHandle.AlterDB();
					System.Windows.Forms.Application.Run(new StartForm());
				}
		
			}
			catch(Exception ex)
			{
				LogManager.WriteLogFile(ex.Message  + "\r\n" +ex.StackTrace);
				MessageBox.Show("服务运行过程中出错！"+"异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

        /// <summary>
        /// 执行退出程序方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void menuExit_Click(object sender, System.EventArgs e)
		{
			try
			{
				// All three timers are stopped and the tray icon is hidden before exiting, so no
				// tick runs during shutdown and no stale icon is left in the tray.
				timer.Enabled=false;
				timer1.Enabled=false;
				timerInterval.Enabled=false;
				notifyIcon.Visible=false;
				LogManager.WriteLogFile("退出自动更新服务端！");
				this.ExitApplication();
			}
			catch(Exception ex)
			{
				MessageBox.Show("服务退出出现出错！"+"异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		private void ExitApplication()
		{
			Application.Exit();
		}

		/// <summary>
		/// 执行机器相关配置
		/// </summary>
		public static void MachineSetConfig()
		{
            // Steps run in this fixed order with no local error handling except inside
            // SetIISConfig. An exception from any other step abandons the steps after it.
            SetDirectoryPriviledge(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles)+"\\UFIDASPUS"); 
			SetIISConfig();
			SetMIMETypeForSpusms();
			DeleteGlobalasax();
			CreateSpusDebuglog();
		}
		/// <summary>
		/// 修改指定目录的权限
		/// </summary>
		/// <param name="directory">指定目录</param>
		public static void SetDirectoryPriviledge(string directory)
		{
			// cacls needs an existing target, so the folder is created first.
			if(!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}
			string path=Environment.GetFolderPath(System.Environment.SpecialFolder.System) +"\\cacls.exe";
			Process p=new Process();
			ProcessStartInfo startInfo=new ProcessStartInfo(path);
			startInfo.WindowStyle=ProcessWindowStyle.Hidden;
			p.StartInfo=startInfo;
			// /E edits the existing ACL instead of replacing it, /T applies the grant to all
			// subfolders and files, and /G IIS_IUSRS:C gives the IIS worker group Change access.
			p.StartInfo.Arguments="\""+directory+"\" /E /T /G IIS_IUSRS:C";
			p.Start();
			// Blocks until cacls finishes, so the permission is in place before the next setup
			// step runs.
			p.WaitForExit();
		}
        /// <summary>
        ///  安装.NetFramework框架
        /// </summary>
        public static void InstalldotNetFramework()
        {
            LogManager.WriteLogFile("判断要不要安装dotNetFramework");
            InstalldotNetFramework11();
        }
        /// <summary>
        /// 安装.Net Framework 1.1
        /// </summary>
        public static void InstalldotNetFramework11()
        {
            LogManager.WriteLogFile("判断要不要安装dotNetFramework1.1");
            // Builds the framework folder from the parent of the system folder; for example, a
            // system folder of C:\Windows\System32 gives C:\Windows as the base.
            string dotNetFrameworkPath = Environment.GetFolderPath(System.Environment.SpecialFolder.System).Substring(0, Environment.GetFolderPath(System.Environment.SpecialFolder.System).LastIndexOf('\\')) + @"\\Microsoft.NET\Framework\v1.1.4322";
            if (Directory.Exists(dotNetFrameworkPath))
            {
                if (File.Exists(dotNetFrameworkPath + "\\System.Windows.Forms.dll"))
                {
                    FileVersionInfo dotNetInfo = FileVersionInfo.GetVersionInfo(dotNetFrameworkPath + "\\System.Windows.Forms.dll");
                    string dotNetVersion = dotNetInfo.FileVersion.ToLower().ToString();
                    // Compares the file version without its last component. For example,
                    // "1.1.4322.573" is cut at the last dot to "1.1.4322", which matches, so no
                    // install happens; any other prefix leads to InstalldotNet.
                    if (dotNetVersion.Substring(0, dotNetVersion.LastIndexOf(".")) != "1.1.4322".ToLower().ToString())
                    {
                        InstalldotNet();
                    }
                }
                else
                {
                    InstalldotNet();
                }
            }
            else
            {
                InstalldotNet();
            }
        }
        /// <summary>
        /// 安装.Net Framework 1.1
        /// </summary>
        public static void InstalldotNet()
        {
            LogManager.WriteLogFile("安装dotNetFramework1.1");
            string installFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            // Nothing happens when the installer is not beside the entry assembly, or when the
            // user answers No.
            if (File.Exists(installFolder + "\\dotnetfx.exe"))
            {
                DialogResult result = MessageBox.Show("检测到环境需要安装NetFramework1.1", "自动更新客户端", MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    Process p = new Process();
                    ProcessStartInfo startInfo = new ProcessStartInfo(installFolder + "\\dotnetfx.exe");
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    p.StartInfo = startInfo;
                    p.Start();
                    p.WaitForExit();
                }
            }
        }

		/// <summary>
		/// 为64位操作系统设置兼容32位应用程序IIS 属性的设置
		/// </summary>
		public static void SetIISConfig()
		{
			SetIISCompatibleenable32bitapponwin64();
		}
        /// <summary>
        /// 为64位操作系统设置兼容32位应用程序IIS 属性的设置
        /// </summary>
        public static void SetIISCompatibleenable32bitapponwin64()
		{
			try
			{
				LogManager.WriteLogFile("为64位操作系统设置兼容32位应用程序IIS 属性的设置");
				string systemdrive=System.Environment.GetEnvironmentVariable("systemdrive");
				// The IIS settings are only changed when Detect3264 reports "64" and the admin
				// script exists under the system drive.
				if(Detect3264()=="64")
				{
					LogManager.WriteLogFile("操作系统是：64位");
					if(File.Exists(systemdrive+"\\inetpub\\adminscripts\\adsutil.vbs"))
					{
                        try
                        {
                            // Sets the 32-bit flag on the application pool whose name contains
                            // spaces, so the path is quoted. The default pool follows with the
                            // same flag and needs no quotes.
                            string Enable32bitapponwin64 = systemdrive + "\\inetpub\\adminscripts\\adsutil.vbs set \"/w3svc/apppools/Classic .NET AppPool/enable32bitapponwin64\" 1";
							LogManager.WriteLogFile(Enable32bitapponwin64);
							cmd(Enable32bitapponwin64);
							string enable32bitapponwin64 = systemdrive + "\\inetpub\\adminscripts\\adsutil.vbs set /w3svc/apppools/defaultapppool/enable32bitapponwin64 1";
							LogManager.WriteLogFile(enable32bitapponwin64);
							cmd(enable32bitapponwin64);
                        }
                        catch (Exception ex)
                        {
                            LogManager.WriteLogFile(ex.Message.ToString());
                        }
					}
				}
			}
			catch(Exception ex)
			{
                LogManager.WriteLogFile(ex.Message.ToString());
			}
        }
        /// <summary>
        /// 判断64位还是32位操作系统
        /// </summary>
        /// <returns>32位操作系统或64位操作系统</returns>
        public static string Detect3264()
        {
            LogManager.WriteLogFile("判断64位还是32位操作系统！");
            // "32" is the result when the query returns no rows or fails, so any error sends
            // callers down the 32-bit path.
            string Re = "32";
            try
            {
                ConnectionOptions objConnOpt = new ConnectionOptions();
                ManagementScope objMgmtScope = new ManagementScope(@"\\localhost", objConnOpt);
                ObjectQuery objQuery = new ObjectQuery("select AddressWidth from Win32_Processor");
                ManagementObjectSearcher objMgmtSearcher = new ManagementObjectSearcher(objMgmtScope, objQuery);
                ManagementObjectCollection objMgmtObjCollection = objMgmtSearcher.Get();
                foreach (ManagementObject objMgmtObj in objMgmtObjCollection)
                    Re = objMgmtObj["AddressWidth"].ToString();
                return Re;
            }
            catch (Exception ex)
            {
                LogManager.WriteLogFile(ex.Message.ToString());
                Re = "32";
                return Re;
            }
        }
		public static void CreateSpusDebuglog()
		{
			string spusLogPath=System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles)+"\\UFIDASPUS\\css\\SpusLog";

			// CreateDirectory does nothing if the folder already exists, so this is safe to repeat
			// on every start.
			System.IO.Directory.CreateDirectory(spusLogPath);
			// Same grant as SetDirectoryPriviledge, but sent through the cmd helper, so the result
			// is only logged and not awaited separately.
			string cmdstr="cacls \"" + spusLogPath + "\" /e /t /g IIS_IUSRS:c";
			cmd(cmdstr);
			// The existence check keeps an existing log from being truncated. Close releases the
			// handle that File.Create returns so the log can be written later.
			if(!File.Exists(spusLogPath+"\\SpusDebug.log"))
			{
				File.Create(spusLogPath+"\\SpusDebug.log").Close();
			}
		}
		public static void DeleteGlobalasax()
		{
			//清除CSS/web 目录下的Global.asax文件
			RegistryKey newRegKey = Registry.LocalMachine; 
			// Opened with write access. The key's default (unnamed) value holds the install root,
			// and an empty or missing value skips the deletion.
			RegistryKey nrRegKeyOne = newRegKey.OpenSubKey("SOFTWARE\\UFIDA\\Spus\\install",true); 
			if (nrRegKeyOne != null) 
			{ 
				string webfilepath=Convert.ToString(nrRegKeyOne.GetValue(""));
				if(webfilepath!="")
				{
					if(System.IO.Directory.Exists(webfilepath))
					{
						string wwebfilepath=webfilepath+"\\CSS\\web\\Global.asax";
						if(File.Exists(wwebfilepath))
						{
							// File.Delete fails on read-only files, so the attributes are reset to
							// Normal first.
							File.SetAttributes(wwebfilepath, FileAttributes.Normal);
							LogManager.WriteLogFile("删除多余文件"+wwebfilepath);

							File.Delete(wwebfilepath);
						}
					}
				}
				nrRegKeyOne.Close();
			}
		}
		public static void SetMIMETypeForSpusms()
		{
			// appcmd is only present where the newer IIS tooling is installed, so systems without
			// it are skipped silently.
			if(File.Exists(Environment.GetFolderPath(System.Environment.SpecialFolder.System) + "\\inetsrv\\appcmd.exe"))
			{
				string appcmd = Environment.GetFolderPath(System.Environment.SpecialFolder.System) + "\\inetsrv\\appcmd.exe";
				// Adds a staticContent entry that maps .asmx to text/plain; the +[...] syntax
				// appends to the collection.
				string mimetype2cmdstr=appcmd+"   set config /section:staticContent /+[fileExtension='.asmx',mimeType='text/plain'] ";
				cmd(mimetype2cmdstr);
			}
		}
		#region dos命令
		/// <summary>
		/// 执行dos命令通过外部进程
		/// </summary>
		/// <param name="argm"></param>
		/// <returns></returns>
		public static bool cmd(string argm)
		{
			// Runs a single command line by writing it to the standard input of a hidden cmd.exe
			// and then sending "exit".
			Process p=new Process();
			p.StartInfo.FileName   = "cmd.exe";
			p.StartInfo.UseShellExecute   = false;
			p.StartInfo.RedirectStandardInput   = true;
			p.StartInfo.RedirectStandardOutput   = true;
			p.StartInfo.RedirectStandardError   = true;
			p.StartInfo.CreateNoWindow   = true;
			try
			{
				p.Start();
				// Standard error is read asynchronously and standard output is read to the end
				// before WaitForExit; otherwise a full pipe buffer could block the child process
				// and WaitForExit would never return.
				p.BeginErrorReadLine();
				p.StandardInput.WriteLine(argm);
				p.StandardInput.WriteLine("exit");
				p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				LogManager.WriteLogFile("执行cmd:"+argm);
				p.Close();  
				// true only means the shell ran without throwing. The exit code of the command is
				// not checked, so a failed adsutil or appcmd call still returns true.
				return   true;  
			}
			catch 
			{
				return   false;
			}
		}
		#endregion
		/// <summary>
		/// 显示关于页面
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuAbout_Click(object sender, System.EventArgs e)
		{
			try
			{
				// ShowDialog blocks the tray menu until the about dialog is closed.
				AboutDialog aboutDialog = new AboutDialog();
				aboutDialog.ShowDialog();
			}
			catch(Exception ex)
			{
				MessageBox.Show("显示about窗体出错！"+"异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		/// <summary>
		/// 设置启动页面的激活事件，当设置页面关闭的时候，让启动窗体隐藏
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void StartForm_Activated(object sender, System.EventArgs e)
		{
			// 隐藏窗体
			this.Hide();
		}
		/// <summary>
		/// 设置菜单项设置菜单项的事件，判断设置窗体是否已经打开
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuSetting_Click(object sender, System.EventArgs e)
		{
			try
			{
				// GloableVariables.isActive is a shared flag; when it is set, no second settings
				// form is opened. Because Show is non-modal, the tray stays usable while the form
				// is open.
				if(GloableVariables.isActive)
				{
					MessageBox.Show("配置页面已经打开！","自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
					return;
				}
				SettingForm form = new SettingForm();
				form.Show();
			}
			catch(Exception ex)
			{
				MessageBox.Show("显示配置窗体出错！"+"异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		/// <summary>
		/// 设置startMenu菜单项的事件。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuStart_Click(object sender, System.EventArgs e)
		{
			try
			{
				//开始定时检查
				this.timer.Start();
				//根据不同的类型计算运行时间
				int j=0;
				// CalculateRunTime returns the loop period in minutes through j. For example, j =
				// 5 gives 60000 * 5 = 300000 ms, a five-minute period; j of 0 or less turns the
				// loop off.
				myTaskManager.CalculateRunTime(ref j);
				if(j>0)
				{
					timerInterval.Start();
					timerInterval.Interval=60000*j;
				}
				else
				{
					//停止检查
					timerInterval.Stop();
				}
				//提示服务已经启动
				MessageBox.Show("自动更新服务端服务已经启动！","自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
				// The menu state mirrors whether scheduling is active: Stop and Update are enabled
				// while it runs, Start while it is stopped.
				menuStop.Enabled=true;
				menuStart.Enabled=false;
				menuUpdate.Enabled=true;
				LogManager.WriteLogFile("启动自动更新服务端！");
			}
			catch(Exception ex)
			{
				MessageBox.Show("SpusScheduler服务启动失败！"+"异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		/// <summary>
		/// 设置stopMenu菜单项的事件。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuStop_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Stops both the 60-second scan and the loop timer. timer1 has already disabled
				// itself after its single run.
				this.timer.Stop();
				//停止定时检查
				timerInterval.Stop();
				MessageBox.Show("星海U8自动更新服务已经停止！","自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
				// Disabling Update here means an immediate update can only be requested while
				// scheduling is active.
				menuStart.Enabled=true;
				menuStop.Enabled=false;
				menuUpdate.Enabled=false;
				LogManager.WriteLogFile("停止自动更新服务端！");
			}
			catch(Exception ex)
			{
				MessageBox.Show("服务停止过程中出现错误！"+"异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		/// <summary>
		/// 设置启动窗体Load事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void StartForm_Load(object sender, System.EventArgs e)
		{
			try
			{
				// The form exists only to host the tray icon; moving it off-screen, making it
				// fully transparent and minimizing it keeps it from flashing, and the Activated
				// handler hides it.
				this.Top=1000;
				this.Opacity = 0;
				this.WindowState = FormWindowState.Minimized;
				// The Access database sits in a data folder beside the executable; IIS_IUSRS is
				// granted Change on it, and then on the backup folders.
				string dbPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location ) + @"\data\sp.mdb";
				Command.Execute("cacls", "\"" + dbPath + "\" /E /G IIS_IUSRS:C", "y");
				CaclsBackupFolder();
				ApacheManager.Instance.Prepare();
			}
			catch(Exception ex)
			{
				MessageBox.Show("启动异常！"+"异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
			
		}

		/// <summary>
		/// 设置定时器timer
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void timer_Tick(object sender, System.EventArgs e)
		{
			try
			{
				// Runs every 60 s. Only tasks reported as due under the "css" key are run; an
				// empty list means nothing happens this minute.
				System.Collections.ArrayList nextRunTimeList=new ArrayList();
				nextRunTimeList =myTaskManager.ScanNextRunTimeList("css");
				if(nextRunTimeList.Count!=0)
				{
					this.RunTaskList(nextRunTimeList);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show("星海U8自动更新扫描是否有任务要执行过程中出现异常！"+"异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		/// <summary>
		/// 根据任务列表中的任务安排进行执行
		/// </summary>
		/// <param name="myAl"></param>
		private void RunTaskList(ArrayList myAl)
		{
			// Holds the Parameters of the task being run so that the error message names the task
			// that failed.
			string task="";
			try
			{
				int size=myAl.Count;
				// Tasks run in list order, each closed after it runs. The first exception stops
				// the rest of the list and is rethrown with the task's Parameters added.
				for(int i=0;i<size;i++)
				{
					task=((UFIDA.TelnoVo.TaskManage.Task)myAl[i]).Parameters;
					string strReturn=((UFIDA.TelnoVo.TaskManage.Task)myAl[i]).Run();
					((UFIDA.TelnoVo.TaskManage.Task)myAl[i]).Close();
				}
			}
			catch(Exception ex)
			{
				throw new Exception("执行任务"+task+"的过程中出现错误->"+ex.Message);
			}
		}
		/// <summary>
		/// 设置菜单项立即更新菜单项的事件。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuUpdate_Click(object sender, System.EventArgs e)
		{
			try
			{
				LogManager.WriteLogFile("执行立即更新！");
				// Starts TelnoVoMessager.exe from the executable's folder with argument "1" and
				// does not wait for it to finish.
				string fileName=Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\TelnoVoMessager.exe");
				Process.Start(fileName,"1");
			}
			catch(Exception ex)
			{
				MessageBox.Show("立即更新任务执行失败！"+"异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		/// <summary>
		/// 获取开机执行时间在服务启动后执行的任务列表 
		/// myTaskManager.ScanTaskListOnSystemStart 
		/// 同时启动循环执行任务的定时器和检查任务执行时间的定时器
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Disabled first so this handler runs exactly once, even if the work below takes
			// longer than the timer interval.
			timer1.Enabled=false;
			try
			{
				// Enabled and then stopped so the loop timer is idle until a positive period from
				// CalculateRunTime restarts it, the same rule as in menuStart_Click.
				timerInterval.Enabled=true;
				timerInterval.Stop();
				int j=0;
				myTaskManager.CalculateRunTime(ref j);
				if(j>0)
				{
					timerInterval.Start();
					timerInterval.Interval=60000*j;
				}

				try
				{
					// SetUssList makes a web call with a 30-second timeout, so it runs on its own
					// thread to keep the tray responsive. Start failures are ignored.
					ThreadStart threadStart = new ThreadStart( this.SetUssList ); 
					Thread thread=new Thread(threadStart); 
					thread.Start();
				}
				catch{}

				// Tasks set to run when the service starts are run once here, on the UI thread.
				System.Collections.ArrayList taskList=new ArrayList();
				taskList = myTaskManager.ScanTaskListOnSystemStart("css");
				if(taskList.Count!=0)
				{
					this.RunTaskList(taskList);
				}
				// The 60-second scan is only enabled when the startup tasks finish without an
				// exception; otherwise the catch below shows the error.
				timer.Enabled=true;
				timer.Start();
				
			}
			catch(Exception ex)
			{
				MessageBox.Show("开机执行任务出错！"+"异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// 通过Web服务获取补丁下载服务器列表
		/// </summary>
		private void SetUssList()
		{
			LogManager.WriteLogFile("如果用户连接的是星海补丁服务器，通过Web服务获取星海补丁下载服务器列表  SetUssList() ");
			try
			{
				XmlDocument myDoc=new XmlDocument();
				myDoc.XmlResolver=null;
				myDoc.Load(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + "\\ufidaspus\\css\\SpusConfig.xml");

                XmlElement InternetSetting = (XmlElement)myDoc.DocumentElement.SelectSingleNode("/configuration/css/netsetting/internetsetting");
				// Every attribute read here must be present; a missing one throws a
				// NullReferenceException that the outer empty catch swallows, leaving the config
				// unchanged.
				int method=int.Parse(InternetSetting.Attributes.GetNamedItem("method").Value.Trim());
				string host=InternetSetting.Attributes.GetNamedItem("host").Value.Trim();
                string strPort = InternetSetting.Attributes.GetNamedItem("port").Value.Trim();
                // An empty port falls back to 80; for example, port="" gives 80, and port="8080"
                // gives 8080.
                if (strPort.Length == 0) strPort = "80";
                int port = int.Parse(strPort);
                string iusername = InternetSetting.Attributes.GetNamedItem("username").Value.Trim();
                string iuserpwd = InternetSetting.Attributes.GetNamedItem("userpwd").Value.Trim();
                string irequiredomain = InternetSetting.Attributes.GetNamedItem("requiredomain").Value.Trim();
                string idomain = InternetSetting.Attributes.GetNamedItem("domain").Value.Trim();
				try
				{
					// The eight arguments pass the connection settings read above unchanged; the
					// final 1 is passed as it stands.
					TelnoVoServiceClient.TelnoVoServiceClient ssproxy= new TelnoVoServiceClient.TelnoVoServiceClient(method,host,port,iusername,iuserpwd,irequiredomain,idomain,1);
					ssproxy.TimeOut=30000;
					string sresult1=ssproxy.GetUssListFromWebService();
					XmlElement ussList = (XmlElement)myDoc.DocumentElement.SelectSingleNode("/configuration/css/othersetting/usslist");
					// The returned server list replaces the usslist value and the config file is
					// saved. A failed call leaves the file untouched.
					ussList.SetAttribute("value",sresult1);
					myDoc.Save(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + "\\ufidaspus\\css\\SpusConfig.xml");
				}
				catch{}
			}
			catch
			{}
		}
		/// <summary>
		/// 设置timerInterval间隔的事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void timerInterval_Tick(object sender, System.EventArgs e)
		{
			try
			{
				// An exception is shown in a message box but does not stop timerInterval, so the
				// next tick tries again.
				ExecuteOnTimerInterval();
			}
			catch(Exception ex)
			{
				MessageBox.Show("循环执行任务出错！"+"异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		/// <summary>
		/// 循环执行任务
		/// myTaskManager.ScanTaskLisOnInterval
		/// </summary>
		private void ExecuteOnTimerInterval()
		{
			try
			{
				System.Collections.ArrayList taskList=new ArrayList();
				// Only tasks reported for the loop period under the "css" key are run. Errors are
				// rethrown with context for the tick handler to show.
				taskList = myTaskManager.ScanTaskLisOnInterval("css");
				if(taskList.Count!=0)
				{
					this.RunTaskList(taskList);
				}
			}
			catch(Exception ex)
			{
				throw new Exception("循环执行任务的过程中出现错误->"+ex.Message);
			}
		}
		/// <summary>
		/// 设置菜单项工具升级自动更新
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuUpdateCss_Click(object sender, System.EventArgs e)
		{
			try
			{
                // Clears read-only flags first, so that the self-update step and the config
                // rewrite below can overwrite files.
                MakeFilesWritable();
				LogManager.WriteLogFile(" menuUpdateCss_Click ");
                
                try
                {
                    // Errors from the self-update check are ignored so the main tool update still
                    // goes ahead.
                    SelfUpdater sup = new SelfUpdater();
                    sup.CheckUpdater();
					LogManager.WriteLogFile(" 为升级工具设置新版本 ");
                }
                catch
                {}

				string strApplicationDirectory=Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                // Goes up one level: for an executable at X\Bin\app.exe this yields X, so
                // UpdateConfig.xml and WebUpdateClient.exe are expected in X.
                strApplicationDirectory = Path.GetDirectoryName(strApplicationDirectory);
                //更新UpdateConfig.xml文件
                string config_file = strApplicationDirectory + "\\UpdateConfig.xml";
                // If the URL cannot be read, the exception reaches the outer catch and
                // WebUpdateClient.exe is not started.
                string urlUpdateClient = GetUpdateClientURl();
                XmlDocument myDoc = new XmlDocument();
                myDoc.XmlResolver = null;
                myDoc.Load(config_file);
                XmlElement myElement = (XmlElement)myDoc.DocumentElement.SelectSingleNode("/configuration/requesttype");
                // UpdateConfig.xml must already contain requesttype and requesturl elements; a
                // missing one makes the cast result null, and the assignment throws.
                myElement.InnerText = "CSS";
                myElement = (XmlElement)myDoc.DocumentElement.SelectSingleNode("/configuration/requesturl");
                myElement.InnerText = urlUpdateClient;
                myDoc.Save(config_file);
				string command=Path.GetFullPath(strApplicationDirectory+"\\WebUpdateClient.exe");
				// Launched with the argument "menu" and not awaited; the tray program keeps
				// running.
				Process.Start(command,"menu");
			}
			catch(Exception ex)
			{
				MessageBox.Show("工具升级出错！"+"异常信息："+ex.Message,"自动更新客户端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

        private void MakeFilesWritable()
        {
            try
            {
                string appDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                string appDataDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + @"\ufidaspus";
                string[] paths = new string[] { appDir, appDataDir };
                foreach (string p in paths)
                {
                    Process attrib = new Process();
                    ProcessStartInfo info = new ProcessStartInfo("attrib");
                    info.CreateNoWindow = true;
                    info.UseShellExecute = false;
                    // For each root, attrib -r clears the read-only flag on every match of "*", /s
                    // recurses into subfolders and /d includes folders. For example, root R
                    // becomes "R\*" -r /s /d.
                    info.Arguments = string.Format("\"{0}\" -r /s /d", Path.Combine(p, "*"));
                    attrib.StartInfo = info; attrib.Start(); attrib.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the caller continues whether or not the flags were
                // cleared.
                LogManager.WriteLogFile(ex);
            }
        }

		/// <summary>
		/// 获取升级URL . Update.asmx
		/// </summary>
		/// <returns></returns>
		private string GetUpdateClientURl()
		{
			try
			{
				XmlDocument myDoc=new XmlDocument();
				myDoc.XmlResolver=null;
				myDoc.Load(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + "\\ufidaspus\\css\\SpusConfig.xml");
                XmlElement urlUSSNode = (XmlElement)myDoc.DocumentElement.SelectSingleNode("/configuration/css/othersetting/ussurl");
				// Appends the web service page to the stored base address; a stored value B yields
				// "B/Update.asmx", so B should have no trailing slash.
				return urlUSSNode.GetAttribute("value")+"/Update.asmx";
			}
			catch(Exception ex)
			{
				throw new Exception("获取Web Services地址的过程中出现异常->"+ ex.Message);
			}
		}
		/// <summary>
		/// 补丁域名更新
		/// </summary>
		/// <param name="filePath"></param>
		private void UpdateussURL(string filePath)
		{
			try
			{
				XmlDocument myDoc=new XmlDocument();
				myDoc.XmlResolver=null;
				string ussURL=string.Empty;
				myDoc.Load(filePath);
                XmlElement urlUSSNode = (XmlElement)myDoc.DocumentElement.SelectSingleNode("/configuration/css/othersetting/ussurl");
				// The trimmed value attribute of the ussurl node is compared with a single
				// literal.
				ussURL=urlUSSNode.Attributes.GetNamedItem("value").Value.Trim();
				// The file is only rewritten when the value matches the first literal exactly; any
				// other value, or any error, leaves it unchanged.
				if(ussURL.CompareTo("http://203.0.113.10/spusinfocenter")==0)
				{
				    urlUSSNode.Attributes.GetNamedItem("value").Value="http://patchcenter.example/spusinfocenter";
					myDoc.Save(filePath);
					LogManager.WriteLogFile("补丁服务器域名更新成功！");

				}
			}
			catch{}
		}
		private void CaclsBackupFolder()
		{
			try
			{
				// The backup root comes from the database layer. Both the root and its "backup"
				// subfolder are created if missing and given IIS_IUSRS Change access.
				TelnoVo.TelnoVoDbAccess.SPHandle dbHandle = new UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle();
				string backupPath = dbHandle.GetSpBackupPath() ;
				if(!System.IO.Directory.Exists(backupPath))
				{ 
					System.IO.Directory.CreateDirectory(backupPath);
				}
				Command.Execute("cacls","\"" + backupPath +"\" /E /G IIS_IUSRS:C","y");
				// The second grant targets the subfolder itself; the cacls call above has no /T,
				// so the root grant does not pass down to existing children.
				backupPath += "\\backup";
				if(!System.IO.Directory.Exists(backupPath))
				{ 
					System.IO.Directory.CreateDirectory(backupPath);
				}
				Command.Execute("cacls","\"" + backupPath +"\" /E /G IIS_IUSRS:C","y");
			}
			catch{}
		}


	}
}
