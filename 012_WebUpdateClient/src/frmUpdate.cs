/*
 * Entry point and window for the updater. Run with no arguments, Main only asks the service how
 * many files are stale. When the count is positive, it launches a messenger executable chosen by
 * the request type and exits. Run with "menu", it shows the form, whose start button fetches the
 * update list on the UI thread and passes it to a Threads instance running on a new thread. The
 * worker reports back through UpdateText and UpdateProgress, which move the calls onto the UI
 * thread. The ini class is a separate helper for reading and writing INI files.
 */
using System;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;

namespace WebUpdateClient
{
	public class frmUpdate : System.Windows.Forms.Form
	{ 
		/// <summary>
		/// Threads calls both delegate types from its worker thread. The handlers bound to them
		/// must post the work back to the UI thread themselves.
		/// </summary>
		public delegate void OutputDelegate ( string appendText ); 
		public delegate void ProgressDelegate ( int current, int total );

		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.TextBox txtOutput;
		private System.Windows.Forms.Button btExit;
		private System.Windows.Forms.Button btWebUpdate; 
		private System.Windows.Forms.Label lblProgress;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmUpdate()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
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

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmUpdate));
			this.btWebUpdate = new System.Windows.Forms.Button();
			this.txtOutput = new System.Windows.Forms.TextBox();
			this.btExit = new System.Windows.Forms.Button();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.lblProgress = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btWebUpdate
			// 
			this.btWebUpdate.BackColor = System.Drawing.SystemColors.Control;
			this.btWebUpdate.Location = new System.Drawing.Point(245, 217);
			this.btWebUpdate.Name = "btWebUpdate";
			this.btWebUpdate.Size = new System.Drawing.Size(72, 24);
			this.btWebUpdate.TabIndex = 0;
			this.btWebUpdate.Text = "开始升级";
			this.btWebUpdate.Click += new System.EventHandler(this.btWebUpdate_Click);
			// 
			// txtOutput
			// 
			this.txtOutput.BackColor = System.Drawing.SystemColors.HighlightText;
			this.txtOutput.Location = new System.Drawing.Point(10, 8);
			this.txtOutput.Multiline = true;
			this.txtOutput.Name = "txtOutput";
			this.txtOutput.ReadOnly = true;
			this.txtOutput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtOutput.Size = new System.Drawing.Size(398, 136);
			this.txtOutput.TabIndex = 1;
			this.txtOutput.Text = "";
			// 
			// btExit
			// 
			this.btExit.Enabled = false;
			this.btExit.Location = new System.Drawing.Point(333, 216);
			this.btExit.Name = "btExit";
			this.btExit.Size = new System.Drawing.Size(72, 24);
			this.btExit.TabIndex = 2;
			this.btExit.Text = "退出";
			this.btExit.Click += new System.EventHandler(this.btExit_Click);
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(10, 187);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(398, 17);
			this.progressBar1.TabIndex = 4;
			// 
			// lblProgress
			// 
			this.lblProgress.Location = new System.Drawing.Point(10, 167);
			this.lblProgress.Name = "lblProgress";
			this.lblProgress.Size = new System.Drawing.Size(144, 17);
			this.lblProgress.TabIndex = 5;
			this.lblProgress.Text = "升级进度：";
			// 
			// frmUpdate
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(416, 253);
			this.Controls.Add(this.btWebUpdate);
			this.Controls.Add(this.lblProgress);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.btExit);
			this.Controls.Add(this.txtOutput);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmUpdate";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "lorvifen U8 SPUS工具升级";
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.frmUpdate_KeyPress);
			this.Load += new System.EventHandler(this.frmUpdate_Load);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmUpdate_KeyUp);
			this.ResumeLayout(false);

		}
		#endregion
    
		[STAThread]
		static void Main ( string [] args )
		{
			// No arguments runs the silent check, and "menu" opens the window. Any other first
			// argument falls through, and the program ends without doing anything.
			if ( args.Length == 0 )
			{	

				// A service failure gives -1, so it takes the same path as having nothing to
				// update.
				int count = GetNumberToUpdate() ;

				if ( count > 0 )
				{ 
					string sType = CommonFunction.GetRequesType();
					string sPath = "";
					 

					if(sType=="CSC")
					{
						sPath = Application.StartupPath + "\\CSC\\SpusCscMessager.exe" ;
					}
					else
					{
						sPath = Path.GetFullPath( Application.StartupPath + "\\css\\TelnoVoMessager.exe" ) ;
					} 
  
					// Starts the executable with "10" as its only argument, and then this process
					// exits without waiting for it.
					Process.Start ( sPath, "10" ) ;
					 
					Application.Exit() ;
				}
				else
					Application.Exit() ;
			}
			else if ( args [ 0 ] == "menu")
			{
				Application.Run ( new frmUpdate ( ) ) ;
			}
		}

		/// <summary>
		/// Returns -1 when the client cannot be built, the service call throws, or the service
		/// returns null. An empty list gives 0. Otherwise it returns how many entries are missing
		/// locally or older than the server's time, using the same rule as Threads.
		/// </summary>
		public static int GetNumberToUpdate ( )
		{
			int num = 0 ;
		  
			string type = CommonFunction.GetRequesType();
				
		  
 
			object[] updates=null;

			try
			{ 
				UpdateWebServiceClient upd = new UpdateWebServiceClient() ;
				updates = upd.GetAllUpdateInfosCompressed( type ) ;
			}
			catch
			{
			 
				updates = null ;
			}

			if ( updates == null )
				return -1 ;

			foreach ( object objupdate in updates )
			{
				UpdateInfos info = ( UpdateInfos ) objupdate ;


				string path ;

				if ( info.targetpath.ToUpper()== "APPFILES" )
				{
					path = Application.StartupPath + "\\" + info.filepath ;
				}
				else
				{
					path = Environment.GetFolderPath( Environment.SpecialFolder.CommonProgramFiles ) + "/ufidaspus/" + info.filepath ;
 
				} 
				if ( ! File.Exists( path ) || File.GetLastWriteTimeUtc( path ) < info.time.ToUniversalTime() )
					num++ ;
			}
			return num ;
		}
 
		private void btWebUpdate_Click ( object sender, System.EventArgs e )
		{
			LogManager.WriteLogFile("调用 WebUpdateClient  中的 btWebUpdate_Click "); 
			// Disabling the button stops a second pass from starting while this one runs.
			btWebUpdate.Enabled = false ;
			this.Cursor = Cursors.WaitCursor;
			txtOutput.Text += "正在搜索升级文件 ... \r\n" ;
			txtOutput.SelectionStart = txtOutput.Text.Length ;
			// Lets the new status text paint before the service call, which blocks on the UI
			// thread.
			Application.DoEvents ( ) ;

			string type = CommonFunction.GetRequesType();
					 
			object[] updates = null ;

			try
			{
				UpdateWebServiceClient upd = new UpdateWebServiceClient() ;
				updates = upd.GetAllUpdateInfosCompressed( type ) ;
			}
			catch(Exception ex)
			{  
				LogManager.WriteLogFile(ex.Message+"\t"+ex.StackTrace); 
				txtOutput.Text += "您所请求的更新服务器错误！ \r\n" ; 
				btExit.Enabled = true ;
				this.Cursor = Cursors.Arrow;
				return ;
			}
 


			// Only a null result shows this box and re-enables both buttons. An empty array goes
			// to the worker, which reports the current version.
			if ( updates == null )
			{
				MessageBox.Show ( "没有搜索到任何更新信息，您的工具可能是最新版本!" ) ;
				this.Cursor = Cursors.Default;
				btExit.Enabled = true ;
				btWebUpdate.Enabled = true ;
			}
			else
			{
				LogManager.WriteLogFile(" Threads(updates, Application.StartupPath, new OutputDelegate( UpdateText ), new ProgressDelegate( UpdateProgress ) ) "); 
 
				Threads thread = new Threads ( updates, Application.StartupPath, new OutputDelegate( UpdateText ),
					new ProgressDelegate( UpdateProgress ) ) ;
				// The worker runs Do. The Exit button is enabled at once, while the work is still
				// running.
				Thread t = new Thread ( new ThreadStart ( thread.Do ) ) ;
				t.Start ( ) ;
				this.Cursor = Cursors.Default;
				btExit.Enabled = true ;
			}
		}
 
		private  void UpdateText ( string appendText)
		{
			// A call from another thread is posted through BeginInvoke without waiting. When the
			// posted call runs on the UI thread, it takes the else branch.
			if (this.InvokeRequired)
			{
				OutputDelegate d = new OutputDelegate(UpdateText);
				this.BeginInvoke(d, new object[] { appendText });
			}
			else
			{ 
				txtOutput.Text += appendText;
				txtOutput.SelectionStart = txtOutput.Text.Length ;
				txtOutput.ScrollToCaret ( ) ;
			} 
		}

		private  void UpdateProgress ( int  current,int total)
		{
			if (this.InvokeRequired)
			{
				ProgressDelegate d = new ProgressDelegate (UpdateProgress);
				// Same marshalling as UpdateText. The integers are boxed into the argument array.
				this.BeginInvoke(d, new object[] { current,total });
			}
			else
			{ 
				progressBar1.Value=current;
				progressBar1.Maximum=total;
			} 
		}
 

		private void btExit_Click ( object sender, System.EventArgs e )
		{
			Close ( ) ;
		}

		private void frmUpdate_Load ( object sender, System.EventArgs e )
		{
		}

		private void frmUpdate_KeyPress ( object sender, System.Windows.Forms.KeyPressEventArgs e )
		{

		}

		private void frmUpdate_KeyUp ( object sender, System.Windows.Forms.KeyEventArgs e )
		{ 
			if ( e.KeyCode == Keys.F12 )
			{ 
			}
		}
	}

	/// <summary>
	/// Thin wrapper over the kernel32 private-profile functions for the INI file named in path.
	/// Each call goes to the file directly, with no caching.
	/// </summary>
	public class ini 
	{ 
		public String path;//Section为标题，Key为变量,Value为变量值,path为Ini文件路径
		[DllImport("kernel32")]
		private static extern long WritePrivateProfileString(string section, string key,string val, string filePath); 
		[DllImport("kernel32")]
		private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

		public ini(string INIPath)
		{
			path = INIPath; 
		}
		public void IniWriteValue(string Section, string Key, string Value)
		{
			WritePrivateProfileString(Section, Key, Value, this.path); 
		}
		public String IniReadValue(string Section, string Key)
		{ 
			StringBuilder temp = new StringBuilder(255);
			// The buffer size of 255 includes the terminator, so at most 254 characters come back.
			// A missing key or file yields the empty default.
			int i = GetPrivateProfileString(Section, Key, "", temp,255, this.path);
			return temp.ToString();
		}
  
		 
	}
}
