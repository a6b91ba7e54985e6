/*
 * Shows and drives the download of a list of patch files, one after another, through a
 * UFWebDownloader Job. FileList and ThreadNum must be set before the form loads. Load sizes the
 * layout and enables a one-second timer, whose first tick calls BeginDownLoad. BeginDownLoad reads
 * proxy settings from an XML file, creates a Job that writes to a .temp file, and hooks its
 * progress, completion and error events. JobCompleted renames the temp file and records the patch
 * through SPHandle, then either starts the next index through Invoke or, after the last file, runs
 * a backup and exits; the cancel paths delete files and records instead.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using UFIDA.U8.Pub.WebFileLoader;
using System.Net;
using UFIDA.U8.Pub.UFWebDownloader;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Threading;
using UFIDA.TelnoVo.TelnoVoDbAccess;

//----------------------------
//  功能：定义下载窗体类
//----------------------------

namespace UFIDA.TelnoVo.SearchAndDownSpLib
{
	public class DownProgress : System.Windows.Forms.Form
	{
		//标记是否备份正在进行
		private bool _isBackupRunning = false;

		//文件列表指可以运行文件的数组
		private ArrayList m_FileList;

		/// <summary>
		/// Zero-based position of the file now downloading; it only moves forward, in JobCompleted,
		/// and bounds the clean-up loop in DeleteTask.
		/// </summary>
		int myIndex = 0; //窗体内部使用的下载文件索引
		/// <summary>
		/// Passed to each Job as its thread count through Convert.ToInt16, so a value above 32767
		/// throws OverflowException, which BeginDownLoad's handler catches.
		/// </summary>
		int m_ThreadNum = 0;
		/// <summary>
		/// Set once an error box or a cancellation has run, so ProcessDownError and DeleteTask act
		/// only the first time.
		/// </summary>
		bool HasExit = false;

		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.Windows.Forms.Timer timerWait;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Replaced only when no job exists or the last one has completed; JobCompleted reads it to
		/// decide whether to keep the downloaded file.
		/// </summary>
		private UFIDA.U8.Pub.UFWebDownloader.Job job;
		private System.Windows.Forms.HelpProvider spusHelp;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btFinishNotify;
		private System.Windows.Forms.Label lblCurrentFileState;
		private System.Windows.Forms.Label lblLocalPath;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ProgressBar pgFileProgress;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label lblCurrentCount;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lblCount;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.ProgressBar pgFileCount;
		private System.Windows.Forms.Panel pnTwo;
		private System.Windows.Forms.Panel pnOne;

		private bool isjobcomplete = true;

		/// <summary>
		/// Parameterless delegate used with Invoke so that label and progress bar updates run on
		/// the form's thread.
		/// </summary>
		public delegate void Action();

		//程序线程数
		public int ThreadNum
		{
			get
			{	return m_ThreadNum;	}
			set
			{	m_ThreadNum = value;	}
		}
		//文件列表
		public ArrayList FileList
		{
			get
			{	return m_FileList;	}
			set
			{	m_FileList = value;	}
		}


		public DownProgress()
		{
			try
			{
				//
				// Windows 窗体设计器支持所必需的
				//
				InitializeComponent();

			}
			catch(Exception exp)
			{
				// A failure while building the controls is reported, and the application ends
				// through AppExit(0).
				MessageBox.Show("初始化下载窗体的过程中出现异常，请重新启动服务！异常信息：" + exp.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				CommonClass.AppExit(0);
			}
		}


		/// <summary>
		///清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
			{
				// Designer components are disposed only on explicit disposal; any error is shown
				// and ends the application.
				LogManager.WriteLogFile("DownProgress.cs->Dispose","清理所有正在使用的资源");
				if( disposing )
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
				base.Dispose( disposing );
			}
			catch(Exception exp)
			{
				MessageBox.Show("关闭下载窗体的过程中出现异常！异常信息：" + exp.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				CommonClass.AppExit(0);
			}
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DownProgress));
			this.timerWait = new System.Windows.Forms.Timer(this.components);
			this.spusHelp = new System.Windows.Forms.HelpProvider();
			this.pnTwo = new System.Windows.Forms.Panel();
			this.btCancel = new System.Windows.Forms.Button();
			this.btFinishNotify = new System.Windows.Forms.Button();
			this.lblCurrentFileState = new System.Windows.Forms.Label();
			this.lblLocalPath = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.pgFileProgress = new System.Windows.Forms.ProgressBar();
			this.pnOne = new System.Windows.Forms.Panel();
			this.label5 = new System.Windows.Forms.Label();
			this.lblCurrentCount = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.lblCount = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.pgFileCount = new System.Windows.Forms.ProgressBar();
			this.pnTwo.SuspendLayout();
			this.pnOne.SuspendLayout();
			this.SuspendLayout();
			// 
			// timerWait
			// 
			this.timerWait.Interval = 1000;
			this.timerWait.Tick += new System.EventHandler(this.timerWait_Tick);
			// 
			// pnTwo
			// 
			this.pnTwo.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnTwo.BackgroundImage")));
			this.pnTwo.Controls.Add(this.btCancel);
			this.pnTwo.Controls.Add(this.btFinishNotify);
			this.pnTwo.Controls.Add(this.lblCurrentFileState);
			this.pnTwo.Controls.Add(this.lblLocalPath);
			this.pnTwo.Controls.Add(this.label7);
			this.pnTwo.Controls.Add(this.pgFileProgress);
			this.pnTwo.Location = new System.Drawing.Point(0, 80);
			this.pnTwo.Name = "pnTwo";
			this.pnTwo.Size = new System.Drawing.Size(400, 160);
			this.pnTwo.TabIndex = 34;
			// 
			// btCancel
			// 
			this.btCancel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btCancel.BackgroundImage")));
			this.btCancel.Location = new System.Drawing.Point(208, 127);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(80, 24);
			this.btCancel.TabIndex = 42;
			this.btCancel.Text = "取消";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// btFinishNotify
			// 
			this.btFinishNotify.BackColor = System.Drawing.SystemColors.Control;
			this.btFinishNotify.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btFinishNotify.BackgroundImage")));
			this.btFinishNotify.Location = new System.Drawing.Point(104, 127);
			this.btFinishNotify.Name = "btFinishNotify";
			this.btFinishNotify.Size = new System.Drawing.Size(80, 24);
			this.btFinishNotify.TabIndex = 41;
			this.btFinishNotify.Text = "最小化";
			this.btFinishNotify.Click += new System.EventHandler(this.btFinishNotify_Click);
			// 
			// lblCurrentFileState
			// 
			this.lblCurrentFileState.BackColor = System.Drawing.SystemColors.Control;
			this.lblCurrentFileState.Image = ((System.Drawing.Image)(resources.GetObject("lblCurrentFileState.Image")));
			this.lblCurrentFileState.Location = new System.Drawing.Point(17, 10);
			this.lblCurrentFileState.Name = "lblCurrentFileState";
			this.lblCurrentFileState.Size = new System.Drawing.Size(368, 16);
			this.lblCurrentFileState.TabIndex = 40;
			// 
			// lblLocalPath
			// 
			this.lblLocalPath.Image = ((System.Drawing.Image)(resources.GetObject("lblLocalPath.Image")));
			this.lblLocalPath.Location = new System.Drawing.Point(16, 89);
			this.lblLocalPath.Name = "lblLocalPath";
			this.lblLocalPath.Size = new System.Drawing.Size(368, 24);
			this.lblLocalPath.TabIndex = 39;
			// 
			// label7
			// 
			this.label7.Image = ((System.Drawing.Image)(resources.GetObject("label7.Image")));
			this.label7.Location = new System.Drawing.Point(16, 67);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(144, 16);
			this.label7.TabIndex = 38;
			this.label7.Text = "当前文件本地存储位置：";
			// 
			// pgFileProgress
			// 
			this.pgFileProgress.Location = new System.Drawing.Point(16, 32);
			this.pgFileProgress.Name = "pgFileProgress";
			this.pgFileProgress.Size = new System.Drawing.Size(368, 24);
			this.pgFileProgress.TabIndex = 37;
			// 
			// pnOne
			// 
			this.pnOne.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnOne.BackgroundImage")));
			this.pnOne.Controls.Add(this.label5);
			this.pnOne.Controls.Add(this.lblCurrentCount);
			this.pnOne.Controls.Add(this.label3);
			this.pnOne.Controls.Add(this.label2);
			this.pnOne.Controls.Add(this.lblCount);
			this.pnOne.Controls.Add(this.label1);
			this.pnOne.Controls.Add(this.label8);
			this.pnOne.Controls.Add(this.pgFileCount);
			this.pnOne.Location = new System.Drawing.Point(0, 0);
			this.pnOne.Name = "pnOne";
			this.pnOne.Size = new System.Drawing.Size(400, 80);
			this.pnOne.TabIndex = 35;
			// 
			// label5
			// 
			this.label5.Image = ((System.Drawing.Image)(resources.GetObject("label5.Image")));
			this.label5.Location = new System.Drawing.Point(288, 16);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(56, 16);
			this.label5.TabIndex = 41;
			this.label5.Text = "个。";
			// 
			// lblCurrentCount
			// 
			this.lblCurrentCount.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.lblCurrentCount.Image = ((System.Drawing.Image)(resources.GetObject("lblCurrentCount.Image")));
			this.lblCurrentCount.Location = new System.Drawing.Point(269, 16);
			this.lblCurrentCount.Name = "lblCurrentCount";
			this.lblCurrentCount.Size = new System.Drawing.Size(24, 16);
			this.lblCurrentCount.TabIndex = 40;
			// 
			// label3
			// 
			this.label3.Image = ((System.Drawing.Image)(resources.GetObject("label3.Image")));
			this.label3.Location = new System.Drawing.Point(200, 16);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 16);
			this.label3.TabIndex = 39;
			this.label3.Text = "正在下载第";
			// 
			// label2
			// 
			this.label2.Image = ((System.Drawing.Image)(resources.GetObject("label2.Image")));
			this.label2.Location = new System.Drawing.Point(151, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 16);
			this.label2.TabIndex = 38;
			this.label2.Text = "个文件，";
			// 
			// lblCount
			// 
			this.lblCount.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.lblCount.Image = ((System.Drawing.Image)(resources.GetObject("lblCount.Image")));
			this.lblCount.Location = new System.Drawing.Point(120, 16);
			this.lblCount.Name = "lblCount";
			this.lblCount.Size = new System.Drawing.Size(32, 16);
			this.lblCount.TabIndex = 37;
			// 
			// label1
			// 
			this.label1.Image = ((System.Drawing.Image)(resources.GetObject("label1.Image")));
			this.label1.Location = new System.Drawing.Point(72, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.TabIndex = 36;
			this.label1.Text = "总共有";
			// 
			// label8
			// 
			this.label8.Image = ((System.Drawing.Image)(resources.GetObject("label8.Image")));
			this.label8.Location = new System.Drawing.Point(16, 16);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(56, 16);
			this.label8.TabIndex = 35;
			this.label8.Text = "总进度：";
			// 
			// pgFileCount
			// 
			this.pgFileCount.Location = new System.Drawing.Point(16, 41);
			this.pgFileCount.Name = "pgFileCount";
			this.pgFileCount.Size = new System.Drawing.Size(368, 24);
			this.pgFileCount.TabIndex = 34;
			// 
			// DownProgress
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(400, 240);
			this.ControlBox = false;
			this.Controls.Add(this.pnOne);
			this.Controls.Add(this.pnTwo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.spusHelp.SetHelpKeyword(this, "用友U8自动更新/U8TelnoVo.htm");
			this.spusHelp.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DownProgress";
			this.spusHelp.SetShowHelp(this, true);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "下载进度";
			this.Load += new System.EventHandler(this.DownProgress_Load);
			this.pnTwo.ResumeLayout(false);
			this.pnOne.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region 公共函数
		/// <summary>
		/// 窗口加载事件
		/// </summary>
		private void DownProgress_Load(System.Object sender, System.EventArgs e)
		{

			try
			{
				// The help file is expected in the same folder as the entry executable.
				this.spusHelp.HelpNamespace = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + @"\Spus.chm";

				// With a single file the overall-progress panel is hidden, the detail panel moves
				// up by that panel's height (from Top 80 to 0), and the form shrinks by the same
				// 80 pixels.
				if (m_FileList.Count == 1)
				{
					//隐藏总下载进度
					this.pnOne.Visible = false;

					this.pnTwo.Top = this.pnTwo.Top - this.pnOne.Height;

					this.Height -= this.pnOne.Height;

				}

				//加载下载文件总数
				this.lblCount.Text = m_FileList.Count.ToString();

				// Overall progress is kept as a percentage across all files and is computed in
				// progressRate.
				this.pgFileCount.Maximum = 100;
				this.pgFileCount.Minimum = 0;

				// The download starts on the first timer tick, about one second later, not inside
				// Load.
				timerWait.Enabled = true;
			}
			catch(Exception exp)
			{
				MessageBox.Show("运行异常！异常信息：" + exp.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				CommonClass.AppExit(0);
			}

		}


		#endregion


		#region 用户交互事件



		private void btCancel_Click(object sender, System.EventArgs e)
		{
			// The caption changes to exit only after everything has finished; until then a click
			// cancels either the backup or the download.
			if (btCancel.Text == "取消")
			{
				if (_isBackupRunning)
				{
					CancelBackup();
				}
				else
				{
					try
					{
						if (MessageBox.Show("您确认要取消本次下载么？","自动更新服务端",MessageBoxButtons.OKCancel,MessageBoxIcon.Question) == DialogResult.OK)
						{
							// DeleteTask cancels the running job and removes the downloaded files
							// and patch records before exiting.
							DeleteTask();
						}
					}
					catch (Exception ex)
					{
						MessageBox.Show("取消下载任务的过程中出错！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Warning);
						CommonClass.AppExit(0);
					}
				}
			}
			else
			{
				//退出
				Application.Exit();
			}
		}

		private void CancelBackup()
		{
			try
			{
				DialogResult dlgRes;

				dlgRes = MessageBox.Show("您确认要取消备份么？","自动更新服务端",MessageBoxButtons.OKCancel,MessageBoxIcon.Question);
				if (dlgRes == DialogResult.OK)
				{
					// Confirming ends the application through AppExit(0); declining leaves the
					// backup running.
					CommonClass.AppExit(0);
				}
			}
			catch (Exception exp)
			{
				MessageBox.Show("取消备份的过程中出错！异常信息：" + exp.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				CommonClass.AppExit(0);

			}
		}

		/// <summary>
		/// 下载后动作
		/// </summary>
		private void btFinishNotify_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Before completion this button only minimizes the form; JobCompleted gives it the
				// exit caption, after which it closes the form.
				if (this.btFinishNotify.Text.Trim() != "退出")
				{
					this.WindowState = FormWindowState.Minimized;
				}
				else
				{
					this.Close();
				}
			}
			catch(Exception exp)
			{
				MessageBox.Show("运行异常！异常信息：" + exp.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				CommonClass.AppExit(0);
			}

		}

		/// <summary>
		/// 定时器1秒后开始下载补丁
		/// </summary>
		private void timerWait_Tick(object sender, System.EventArgs e)
		{
			try
			{
				LogManager.WriteLogFile("DownProgress.cs->timerWait_Tick","开始执行下载补丁！");
				// The timer is disabled first so that the download starts just once.
				timerWait.Enabled = false;
				//异步执行下载功能
				BeginDownLoad();
			}
			catch(Exception exp)
			{
				MessageBox.Show("运行异常！异常信息：" + exp.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				CommonClass.AppExit(0);
			}
		}
		#endregion

		#region 下载进度设置
		/// <summary>
		/// 开始下载补丁文件
		/// </summary>
		private void BeginDownLoad()
		{
			try
			{
				LogManager.WriteLogFile("DownProgress.cs->BeginDownLoad","正在下载第"  + myIndex + "个补丁！");

				// The total is refreshed for every file, and the per-file bar restarts from zero.
				int i = m_FileList.Count;
				this.lblCount.Text = i.ToString();
				this.pgFileProgress.Value=0;

				string webPath = ((DownFileInfo)m_FileList[this.myIndex]).Url;
				string localPath = ((DownFileInfo)m_FileList[this.myIndex]).FileName;
				// LastIndexOf plus one leaves just the file name, or the whole path when it has no
				// backslash, because -1 + 1 gives Substring(0).
				this.Invoke(new Action(delegate
				{
					this.lblCurrentFileState.Text="正在创建文件 " + localPath.Substring(localPath.LastIndexOf("\\")+1);
				}));
				this.Refresh();

				//仅仅新建时创建下载工作线程
				if (job==null || job.IsCompleted)
				{
					#region 设置从IE获取代理服务器
					// Proxy settings come from the internetsetting element of SpusConfig.xml under
					// the common program files folder; a missing file or element makes a later
					// call throw, and the catch below ends the application.
					System.Xml.XmlDocument xmlDoc=new System.Xml.XmlDocument();
					string filename = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + @"\ufidaspus\css\SpusConfig.xml";
					xmlDoc.Load(filename);
					System.Xml.XmlElement xmlElem=(System.Xml.XmlElement)xmlDoc.DocumentElement.SelectSingleNode(@"/configuration/css/netsetting/internetsetting");
					string method=xmlElem.GetAttribute("method");
					string host=xmlElem.GetAttribute("host");
					string port=xmlElem.GetAttribute("port");
					string user=xmlElem.GetAttribute("username");
					string pwd=xmlElem.GetAttribute("userpwd");
					string islogindomainuser=xmlElem.GetAttribute("requiredomain");
					string logindomain  =xmlElem.GetAttribute("domain");

					UFIDA.U8.Pub.WebFileLoader.IWebEnvironment env;
					ICredentials myCredentials;
					// Method 3 uses the browser proxy, method 2 a custom proxy built as host:port,
					// and any other value no proxy.
					env = new UFIDA.U8.Pub.WebFileLoader.WebEnvironment();
					//判断使用从IE中获取或自定义代理或者不使用代理
					if (method.Trim()=="3")
					{
						LogManager.WriteLogFile("DownProgress.cs->BeginDownLoad","使用IE代理");
						env.UseIEProxy=true;
					}
					else if (method.Trim()=="2")
					{
						LogManager.WriteLogFile("DownProgress.cs->BeginDownLoad","使用自定义代理");
						env.UseProxy=true;
						// The domain is included only when requiredomain is y, in either case and
						// ignoring surrounding spaces.
						if (islogindomainuser.Trim().ToLower()=="y")
						{
							myCredentials = new NetworkCredential(user, pwd, logindomain);
						}
						else
						{
							myCredentials = new NetworkCredential(user, pwd);
						}
						string proxyurl ="";
						proxyurl = host + ":" + port;
						env.ProxyUrl = proxyurl;
						env.ProxyUsername = user;
						env.ProxyPassword = pwd;
						env.ProxyDomain =logindomain ;
						// Authentication is turned on only when both the user name and the
						// password are non-empty.
						if(pwd !="" && user !="")
							env.UseAuthentication =true;
						LogManager.WriteLogFile("DownProgress.cs->BeginDownLoad","用户名："+user +" 密码：******" +" 所在域："+logindomain +" 代理："+proxyurl);

					}
					else
					{
						LogManager.WriteLogFile("DownProgress.cs->BeginDownLoad","不使用代理");
						env.UseProxy = false;
					}
				
					#endregion

					LogManager.WriteLogFile("DownProgress.cs->BeginDownLoad","开始执行下载补丁！");

					// The job writes to a .temp file next to the target; a leftover one is removed
					// first, and JobCompleted renames it on success.
					string FileName = localPath + ".temp";
					if (File.Exists(FileName))
						File.Delete(FileName);

					job = new UFIDA.U8.Pub.UFWebDownloader.Job(webPath,FileName,Convert.ToInt16(m_ThreadNum),env);

					LogManager.WriteLogFile("DownProgress.cs->BeginDownLoad","webPath=" + webPath + ",localPath=" + localPath + ",m_ThreadNum=" + m_ThreadNum);
				}
				
				#region job下载过程
				// The three handlers are attached to the current job before it starts; progress,
				// completion and errors arrive only through them.
				if (job != null)
				{
					// The shown count is one-based, so index 0 displays as 1.
					this.lblCurrentCount.Text = Convert.ToString(myIndex + 1);

					LogManager.WriteLogFile("DownProgress.cs->BeginDownLoad","添加事件处理函数progressRate");

					job.Progress += new ProgressEventHandle(progressRate);

					LogManager.WriteLogFile("DownProgress.cs->BeginDownLoad","添加事件处理函数JobCompleted");

					job.Completed += new CompletedEventHandler(JobCompleted);

					LogManager.WriteLogFile("DownProgress.cs->BeginDownLoad","添加事件处理函数ProcessDownError");
					job.ExceptionError += new ExceptionEventHandle(ProcessDownError);

					job.Start();
				}
				#endregion
			}
			catch(Exception exp)
			{
				// Any failure here, including config or file errors, shows a message and ends the
				// application.
				MessageBox.Show("下载过程中出现错误！错误信息：" + exp.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				CommonClass.AppExit(0);
			}
		}
		/// <summary>
		/// 下载过程中出错处理
		/// </summary>
		private void ProcessDownError(object sender, ExceptionEventArgs args)
		{
			// Error events may arrive more than once; HasExit makes sure that only the first one
			// shows a message and exits.
			isjobcomplete = false;
			string errmsg = args.message;
			LogManager.WriteLogFile("DownProgress.cs->ProcessDownError","出错了："+errmsg);
			if (!HasExit)
			{
				HasExit = true;
				MessageBox.Show("下载过程中出现错误！异常信息：" + errmsg,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				CommonClass.AppExit(0);
			}
		}
		/// <summary>
		/// 下载过程中更新进度条
		/// </summary>
		private void progressRate(object sender, ProgressEventArgs args)
		{
			try
			{
				int rate = args.rate;
				long completedsize = args.completedsize;
				long length = args.length;

				LogManager.WriteLogFile("DownProgress.cs->progressRate","progressRate进度：" + Convert.ToString(rate));

				this.Invoke(new Action(delegate
				{
					// The full local path is shown on every progress event, before the range
					// check.
					lblLocalPath.Text = Path.GetFullPath(((DownFileInfo)m_FileList[myIndex]).FileName);
				}));

				// Rates above 100 are ignored; the per-file bar keeps its default maximum of 100,
				// and a larger Value would throw.
				if (rate > 100)
				{
					return;
				}

				this.Invoke(new Action(delegate{
													  //设置下载状态显示
													  this.lblCurrentFileState.Text = string.Format("当前文件下载状态:{0}% {1} KB of {2} KB", rate, (int)(completedsize / 1024), (int)(length / 1024));
													  //设置progressbar显示
													  this.pgFileProgress.Value = rate;
													  // Each file gets an equal share of the overall bar:
													  // with 4 files, myIndex 2 and rate 50, (200 + 50) /
													  // 4 = 62 after integer division.
													  this.pgFileCount.Value = (100 * this.myIndex + rate) / this.m_FileList.Count;
				}
				));
			}
			catch(System.Threading.ThreadAbortException tae)
			{
				HasExit = true;
				DeleteTask();
				
				// An aborted progress thread is logged, and the application is ended.
				LogManager.WriteLogFile(tae);
				CommonClass.AppExit(0);

			}
			catch(Exception exp)
			{
				MessageBox.Show("下载过程中出现错误！异常信息：" + exp.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				CommonClass.AppExit(0);
			}
		}

		/// <summary>
		/// job下载完成事件
		/// </summary>
		private void JobCompleted(object sender, CompletedEventArgs args)
		{
			try
			{
				LogManager.WriteLogFile("DownProgress.cs->JobCompleted","第" + myIndex + "个下载任务处理完成！");

				string FileName = ((DownFileInfo)m_FileList[this.myIndex]).FileName;
				string FileName2 = FileName + ".temp";

				// The temp file is kept and no record is saved unless the job finished without an
				// exception; either way the code below still moves to the next file or to the
				// backup.
				if (job.IsCompleted && !job.HasException)
				{
					// An existing target is deleted first, because File.Move fails when the
					// destination exists.
					if (File.Exists(FileName))
						File.Delete(FileName);

					File.Move(FileName2,FileName);
					//插入补丁信息
					SPHandle handle = new SPHandle();
					// SPSave gets the patch's XML only after its file is in its final place.
					handle.SPSave(((DownFileInfo)m_FileList[this.myIndex]).SpXml);
				}
				// For any file but the last, the index advances and the next download starts
				// through Invoke; BeginDownLoad creates a new job when the previous one reports
				// completed.
				if (myIndex<m_FileList.Count-1)
				{
					LogManager.WriteLogFile(((DownFileInfo)m_FileList[this.myIndex]).SpName +"下载完毕！");
					myIndex=myIndex+1;

					this.Invoke(new Action(delegate{
														  this.lblLocalPath.Text="";
					}));

					this.Invoke(new Action(BeginDownLoad));

				}
				else
				{
					// After the last file, the backup is marked as running so that cancel asks
					// about it, BackupNewNew runs, and the form switches to its finished state.
					_isBackupRunning = true;

					this.Invoke(new Action(delegate{
														  this.Text="正在备份补丁...";
					}));
					
					BackupHelper backupHelper = new BackupHelper();
					backupHelper.BackupNewNew();

					//备份成功后，更改界面
					this.Invoke(new Action(delegate{
													  this.Text="补丁备份完毕！";
													  this.label5.Visible = false;
													  this.lblCurrentCount.Visible = false;
													  this.label3.Width=130;
													  this.label3.Text="已经全部下载完毕!";
													  this.pgFileCount.Value=100;
													  // Both buttons get the exit caption: the visible one
													  // now closes the form, and the hidden cancel button
													  // would quit the application.
													  this.btFinishNotify.Text = "退出";
													  this.btCancel.Text="退出";
													  this.btCancel.Visible =false;	
					}));

					LogManager.WriteLogFile(((DownFileInfo)m_FileList[this.myIndex]).SpName +"下载完毕！");

					// Clicking OK ends the application.
					DialogResult result = MessageBox.Show("下载完毕!","自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Information);
					if ( result==DialogResult.OK )
					{
						CommonClass.AppExit(0);
					}
				}
			}
			catch(Exception exp)
			{
				MessageBox.Show("下载过程中出现错误！异常信息：" + exp.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				CommonClass.AppExit(0);
			}
		}
		/// <summary>
		/// 删除书签文件
		/// </summary>
		private void DeleteTask()
		{
			try
			{
				LogManager.WriteLogFile("DownProgress.cs->DeleteTask","开始删除任务！");
				// Runs only once; later calls, or calls after an error box has run, do nothing.
				if (!HasExit)
				{
					// Files from the first through the current one are removed, with their temp
					// files; a failure on one file is swallowed so the rest are still tried.
					for (int i=0;i<=this.myIndex;i++)
					{
						try
						{
							//中途取消下载时取消当前工作线程
							if (job!=null && !job.IsCompleted)
							{
								job.Cancel();
							}
							string FileName = ((DownFileInfo)m_FileList[i]).FileName;
							//等待工作线程完全退出
							if (i==this.myIndex) Thread.Sleep(1000);

							FileInfo fi = new FileInfo(FileName);
							fi.Delete();
							//删除正在下载的临时文件
							File.Delete(FileName + ".temp");
							LogManager.WriteLogFile(((DownFileInfo)m_FileList[i]).SpName +"被取消下载！");
							LogManager.WriteLogFile("DownProgress.cs->DeleteTask","删除任务结束！");
						}
						catch {}
					}
					MessageBox.Show("本次下载任务已经成功取消！","自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Information);

					//删除已安装补丁中关于取消补丁的纪录
					SPHandle handle = new SPHandle();
					// Patch records are removed for every file in the list, including files never
					// downloaded.
					foreach (DownFileInfo df in m_FileList)
						handle.SPDelete(df.SpName);

					HasExit = true;
					Application.Exit();
				}
			}
			catch(Exception exp)
			{
				// Errors are rethrown with added context; btCancel_Click shows them and ends the
				// application.
				throw new Exception("取消补丁下载的过程中出现异常->" + exp.Message);
			}
		}

		#endregion


	}

	/// <summary>
	/// 补丁下载文件信息
	/// </summary>
	public class DownFileInfo
	{
		private string spname;
		private string filename;
		private string url;
		private string spxml;

		/// <summary>
		/// Carries one patch: its name for logs and record removal, the final local path, the
		/// download URL, and the XML handed to SPSave.
		/// </summary>
		public DownFileInfo(string strSpName,string strFileName,string strUrl,string strSpXml)
		{
			spname = strSpName;
			filename = strFileName;
			url = strUrl;
			spxml = strSpXml;
		}

		public string SpName
		{
			get
			{	return spname;	}
			set
			{	spname = value;	}
		}
		public string FileName
		{
			get
			{	return filename;	}
			set
			{	filename = value;	}
		}
		public string Url
		{
			get
			{	return url;	}
			set
			{	url = value;	}
		}
		public string SpXml
		{
			get
			{	return spxml;	}
			set
			{	spxml = value;	}
		}
		
	}
}
