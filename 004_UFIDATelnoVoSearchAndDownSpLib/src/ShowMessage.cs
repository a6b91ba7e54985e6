/*
 * Shows a borderless, always-on-top notice that slides up from the lower right of the screen and
 * reports a patch-update status chosen by an integer state code. Main stores the code from the
 * command line in a static field before it builds the form, and the constructor copies it in. The
 * Load handler places the window, lets ExecuteOnState set the labels and buttons, which for states
 * 1 and 3 also tests the network and searches for patches, and then starts the slide. Three timers
 * run in a chain: timer1 grows the window, timer2 holds it for StayTime, and timer3 shrinks it and
 * ends the program. The caption that ExecuteOnState puts on btView decides what that button does.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Xml;
using System.Diagnostics;
using System.Reflection;
using UFIDA.TelnoVo.TelnoVoServiceClient;

namespace UFIDA.TelnoVo.SearchAndDownSpLib
{
	/// <summary>
	/// ShowMessage 的摘要说明。
	/// </summary>
	public class ShowMessage : System.Windows.Forms.Form
	{				
		/// <summary>
		/// Slide-up timer: each 10 ms tick calls ScrollUp, which hands over to timer2 once the full
		/// height is reached.
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		/// <summary>
		/// Pause timer: its interval is replaced by StayTime, and its first tick disables it, so it
		/// fires once before the slide-down.
		/// </summary>
		private System.Windows.Forms.Timer timer2;
		/// <summary>
		/// Slide-down timer: each tick calls ScrollDown, which exits the application once the
		/// window is 3 pixels high or less.
		/// </summary>
		private System.Windows.Forms.Timer timer3;		
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btView;
		private System.Windows.Forms.Button btClose;
		private System.Windows.Forms.PictureBox pictureBox1;		
		//---------------------------------	
		private string m_SpInfoXml;		
		/// <summary>
		/// State code that ExecuteOnState shows; 0, the default, is displayed as the unknown state.
		/// </summary>
		private int m_CurrentState=0;	
		/// <summary>
		/// Static so Main can set it before the constructor runs, because the constructor reads it.
		/// </summary>
		private static int iState;
		//---------------------------------
		private System.Windows.Forms.Label lblMessage;
		/// <summary>
		/// Second line of the two-line messages; a message is split by hand across lblMessage and
		/// lblMessage2.
		/// </summary>
		private System.Windows.Forms.Label lblMessage2;
		private System.Windows.Forms.Label lblCaption;	


		/// <summary>
		/// Windows Forms needs a single-threaded apartment for its message loop and dialogs.
		/// </summary>
		[STAThread]
		static void Main(string[] args) 
		{	
            try
            {
                // With no argument the form starts in state 1, which checks the connection and
                // searches for patches.
                if (0 == args.Length)
                {
                    iState = 1;
                }
                else
                {
                    // A non-numeric argument throws here and is reported by the catch below;
                    // numbers outside 0 to 10 reach the default case of ExecuteOnState.
                    iState = Convert.ToInt32(args[0]);
                }    
			
                // The constructor copies iState, so it must be created only after iState is set.
                ShowMessage cMessageForm = new ShowMessage();
                System.Windows.Forms.Application.Run(cMessageForm);
            }
            catch (Exception e)
            {
                MessageBox.Show("消息服务运行过程中出错！异常信息：" + e.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                CommonClass.AppExit(0);
            }
		}
		//用当前状态来初始化消息窗口
		public int CurrentState
		{
			// Only ShowMessage_Load reads this, so a value set after the form has loaded does not
			// change what is shown.
			get{return this.m_CurrentState;}
			set{this.m_CurrentState=value;}
		}
		//获取或设置补丁Xml
		public string SpInfoXml
		{
			// SearchSpAndShow fills this with the filtered patch list, and btView_Click passes it
			// to ShowUpdateForm.
			get{return this.m_SpInfoXml;}
			set{this.m_SpInfoXml=value;}
		}	
		/// <summary>
		/// Starts from zero height and turns on timer1; Show raises Load the first time, and Load
		/// does the same sizing, places the window and also starts timer1.
		/// </summary>
		public void ScrollShow()
		{ 
            try
            {
                //面显示面板向上滚动效果。
                this.Width = widthMax;
                this.Height = 0;
                base.Show();
                timer1.Enabled = true;
            }
            catch (Exception e)
            {
                throw new Exception("显示消息的过程中ScrollShow出现异常->" + e.Message); 
            }	
		}
        /// <summary>
        /// heightMax equals the designer's client height of 184, which is the full size of the
        /// window.
        /// </summary>
        int heightMax = 184;
        int widthMax = 210;
        /// <summary>
        /// Milliseconds the window stays fully shown, since it becomes timer2.Interval; 100000 is
        /// 100 seconds.
        /// </summary>
        public int StayTime = 100000;
		//面板达到最高时的时间的设置。
		private void ScrollUp()
		{
            try
            {
                // Growing by 3 from 0 gives 183 after 61 ticks, and one more tick gives 186, so
                // the final height overshoots 184 by 2 before timer1 stops.
                if (this.Height < this.heightMax)
                {
                    this.Height = this.Height + 3;
                    // Moving up by the same 3 pixels keeps the bottom edge in place, so the window
                    // appears to rise.
                    this.Location = new Point(this.Location.X, this.Location.Y - 3);
                }
                else
                {
                    timer1.Enabled = false;
                    timer2.Enabled = true;
                    timer2.Interval = this.StayTime;
                }
            }
            catch (Exception e)
            {
                throw new Exception("显示消息的过程中ScrollUp出现异常->" + e.Message); 
            }
		}
		//面板向下滚动效果。
		private void ScrollDown()
		{
            try
            {
                // Shrinking from 186 by 3 reaches 3 after 61 ticks, and the else branch then ends
                // the program, so the height never goes below zero.
                if (this.Height > 3)
                {
                    this.Height = this.Height - 3;
                    this.Location = new Point(this.Location.X, this.Location.Y + 3);
                }
                else
                {
                    timer3.Enabled = false;
                    // Ends the message loop started in Main, which ends the program.
                    System.Windows.Forms.Application.Exit();
                }
            }
            catch (Exception e)
            {
                throw new Exception("显示消息的过程中ScrollDown出现异常->" + e.Message);
            }
		}
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			try
			{
				// ScrollUp rethrows with a prefixed message; here it is shown and the program
				// exits.
				ScrollUp();
			}
			catch(Exception ex)
			{
				MessageBox.Show("运行异常！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				CommonClass.AppExit(0);
			}
		}

		private void timer2_Tick(object sender, System.EventArgs e)
		{
			try
			{
				// Disabling first makes timer2 a one-shot delay between slide-up and slide-down.
				timer2.Enabled=false;
				timer3.Enabled=true;
			}
			catch(Exception ex)
			{
				MessageBox.Show("运行异常！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				CommonClass.AppExit(0);
			}
		}

		private void timer3_Tick(object sender, System.EventArgs e)
		{
			try
			{
				ScrollDown();
			}
			catch(Exception ex)
			{
				MessageBox.Show("运行异常！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				CommonClass.AppExit(0);
			}
		}

		/// <summary>
		/// Reads the proxy settings and the service base URL from SpusConfig.xml under Common
		/// Program Files, builds a service client with them and tests the link. Any failure, such
		/// as a missing file, node or attribute or a non-numeric method or port, returns false,
		/// which callers show as a connection error.
		/// </summary>
		public bool	IsConnected() 
		{
            try
            {
                System.Xml.XmlDocument cCfgDom = new System.Xml.XmlDocument();
                cCfgDom.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\UFIDASPUS\\css\\SpusConfig.xml");
                XmlElement internetElement = (XmlElement)cCfgDom.DocumentElement.SelectSingleNode("/configuration/css/netsetting/internetsetting");
                string method = internetElement.Attributes.GetNamedItem("method").Value.Trim();
                string host = internetElement.Attributes.GetNamedItem("host").Value.Trim();
                string port = internetElement.Attributes.GetNamedItem("port").Value.Trim();
                // An empty port in the config falls back to 80.
                if (port.Trim().Length == 0) port = "80";
                string username = internetElement.Attributes.GetNamedItem("username").Value.Trim();
                string userpwd = internetElement.Attributes.GetNamedItem("userpwd").Value.Trim();
                string requiredomain = internetElement.Attributes.GetNamedItem("requiredomain").Value.Trim();
                string domain = internetElement.Attributes.GetNamedItem("domain").Value.Trim();

                XmlElement uElement = (XmlElement)cCfgDom.DocumentElement.SelectSingleNode("/configuration/css/othersetting/ussurl");
                string postUrl = uElement.GetAttribute("value") + "/SpusInfoService.asmx";
                TelnoVoServiceClient.TelnoVoServiceClient conncheck = new TelnoVoServiceClient.TelnoVoServiceClient(Convert.ToInt32(method), host, Convert.ToInt32(port), username, userpwd, requiredomain, domain, 2);
                conncheck.TimeOut = 30000;
                if (conncheck.TestLink(postUrl))
                    return true;
                else
                    return false;
            }
            catch{return false;}
		}

        public ShowMessage()
        {
            try
            {
                this.InitializeComponent();
                // Copies the code Main stored, for ShowMessage_Load to pass to ExecuteOnState.
                this.m_CurrentState = iState;
            }
            catch (Exception e)
            {
                MessageBox.Show("初始化消息窗体的过程中出现异常，请重新启动服务！异常信息：" + e.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                CommonClass.AppExit(0);
            }
        }
		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
				base.Dispose( disposing );
			}
			catch(Exception ex)
			{
				MessageBox.Show("关闭消息窗体的过程中出现异常！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ShowMessage));
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.timer2 = new System.Windows.Forms.Timer(this.components);
			this.timer3 = new System.Windows.Forms.Timer(this.components);
			this.lblMessage = new System.Windows.Forms.Label();
			this.btView = new System.Windows.Forms.Button();
			this.btClose = new System.Windows.Forms.Button();
			this.lblCaption = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblMessage2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// timer1
			// 
			this.timer1.Interval = 10;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// timer2
			// 
			this.timer2.Interval = 10;
			this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
			// 
			// timer3
			// 
			this.timer3.Interval = 10;
			this.timer3.Tick += new System.EventHandler(this.timer3_Tick);
			// 
			// lblMessage
			// 
			this.lblMessage.BackColor = System.Drawing.Color.LightSkyBlue;
			this.lblMessage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblMessage.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lblMessage.Image = ((System.Drawing.Image)(resources.GetObject("lblMessage.Image")));
			this.lblMessage.Location = new System.Drawing.Point(32, 58);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(160, 24);
			this.lblMessage.TabIndex = 0;
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblMessage.Visible = false;
			// 
			// btView
			// 
			this.btView.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btView.BackgroundImage")));
			this.btView.Location = new System.Drawing.Point(48, 136);
			this.btView.Name = "btView";
			this.btView.Size = new System.Drawing.Size(40, 24);
			this.btView.TabIndex = 1;
			this.btView.Text = "查看";
			this.btView.Click += new System.EventHandler(this.btView_Click);
			// 
			// btClose
			// 
			this.btClose.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btClose.BackgroundImage")));
			this.btClose.Location = new System.Drawing.Point(104, 136);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(40, 24);
			this.btClose.TabIndex = 2;
			this.btClose.Text = "关闭";
			this.btClose.Click += new System.EventHandler(this.btClose_Click);
			// 
			// lblCaption
			// 
			this.lblCaption.ForeColor = System.Drawing.Color.Goldenrod;
			this.lblCaption.Image = ((System.Drawing.Image)(resources.GetObject("lblCaption.Image")));
			this.lblCaption.Location = new System.Drawing.Point(36, 18);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(116, 16);
			this.lblCaption.TabIndex = 3;
			this.lblCaption.Text = "自动更新服务端";
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
			this.pictureBox1.Location = new System.Drawing.Point(10, 16);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(24, 16);
			this.pictureBox1.TabIndex = 4;
			this.pictureBox1.TabStop = false;
			// 
			// lblMessage2
			// 
			this.lblMessage2.BackColor = System.Drawing.Color.LightSkyBlue;
			this.lblMessage2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblMessage2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lblMessage2.Image = ((System.Drawing.Image)(resources.GetObject("lblMessage2.Image")));
			this.lblMessage2.Location = new System.Drawing.Point(32, 86);
			this.lblMessage2.Name = "lblMessage2";
			this.lblMessage2.Size = new System.Drawing.Size(160, 24);
			this.lblMessage2.TabIndex = 5;
			this.lblMessage2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblMessage2.Visible = false;
			// 
			// ShowMessage
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(208, 184);
			this.Controls.Add(this.lblMessage2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.lblCaption);
			this.Controls.Add(this.btClose);
			this.Controls.Add(this.btView);
			this.Controls.Add(this.lblMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "ShowMessage";
			this.ShowInTaskbar = false;
			this.Text = "ShowMessage";
			this.TopMost = true;
			this.TransparencyKey = System.Drawing.Color.DeepSkyBlue;
			this.Load += new System.EventHandler(this.ShowMessage_Load);
			this.ResumeLayout(false);

		}
		#endregion

		//窗体的初始化事件
		private void ShowMessage_Load(object sender, System.EventArgs e)
		{
			// Any exception here, including one rethrown by ExecuteOnState, shows a message and
			// ends the program before the window ever slides up.
			try
			{
				//窗蓝的宽高设置
				this.Width=widthMax;
				// Zero height keeps the window invisible until timer1 grows it.
				this.Height=0;
				//获取程序窗口的显示位置
				Screen[] cS=Screen.AllScreens;
				Screen cRect=cS[0];
				// For a working area of 1920 by 1040 this gives (1690, 1015); the small initial
				// height makes the window rise from near the bottom.
				this.Location=new Point(cRect.WorkingArea.Width-widthMax-20,cRect.WorkingArea.Height-25);
				//设置窗体的显示时间
				timer2.Interval=StayTime;
				//根据状态执行相应的操作
				this.ExecuteOnState(m_CurrentState);
				//可见
				timer1.Enabled=true;
			}
			catch(Exception ex)
			{
				MessageBox.Show("运行异常！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				Application.Exit();
			}
		}

		private void btView_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Stopping both later timers keeps the hidden window from running its pause and
				// slide-down.
				timer3.Enabled=false;
				timer2.Enabled=false;
				this.Hide();
				// The action depends on the current button caption, so captions set in
				// ExecuteOnState must match these literals exactly. Other captions end the
				// program, as the window is hidden and its timers are stopped.
				if(btView.Text=="查看")
				{
					// ShowDialog blocks until the update form is closed.
					ShowUpdateForm showupdateform=new ShowUpdateForm();
					showupdateform.SpInfoXml=this.m_SpInfoXml;
					showupdateform.ShowDialog();
				}
				else if(btView.Text=="升级")
				{
					// Two GetDirectoryName calls go one folder above the running program, so
					// C:\A\B\app.exe looks for C:\A\WebUpdateClient.exe, started with the argument
					// "menu".
					string cExePath=System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
					cExePath=System.IO.Path.GetDirectoryName(cExePath);
					Process cProcess=Process.Start(System.IO.Path.GetFullPath(cExePath+"\\WebUpdateClient.exe"),"menu");
					CommonClass.AppExit(0);
				}
				else
				{
					CommonClass.AppExit(0);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show("运行异常！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				CommonClass.AppExit(0);
			}
		}

		private void btClose_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Both captions that btClose gets end the program right away.
				Application.Exit();
			}
			catch(Exception ex)
			{
				MessageBox.Show("运行异常！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				CommonClass.AppExit(0);
			}
		}
		/// <summary>
		/// Turns a state code into label text, button captions, visibility and button layout.
		/// States 1 and 3 also do network work on the UI thread, and because Load starts timer1
		/// only after this returns, the window stays hidden until that work finishes. Of the
		/// captions set on btView, only the ones from ShowSpFound and state 10 have their own
		/// branch in btView_Click.
		/// </summary>
		private void ExecuteOnState(int myState)
		{	 
            try
            {
                //对每一种情况作出不同的反应
                switch (myState)
                {
                    //无法知道状态
                    case 0:
                    // Every code without its own case, negative ones included, shows the unknown
                    // state.
                    default:
                        this.lblMessage.Text = "未知状态";
                        this.lblMessage.Visible = true;
                        this.lblMessage2.Visible = false;
                        this.btClose.Text = "关闭";
                        this.btView.Visible = false;
                        SetButtonPosition(1);
                        this.Refresh();
                        break;
                    //正在查找更新补丁
                    case 1:
                        this.lblMessage.Text = "正在检测网络连接.....";
                        this.lblMessage.Visible = true;
                        this.lblMessage2.Visible = false;
                        this.btClose.Text = "关闭";
                        this.btView.Visible = false;
                        SetButtonPosition(1);
                        this.Refresh();
                        // Runs synchronously; while the link test waits, the form cannot repaint
                        // or respond.
                        if (IsConnected())
                        {
                            SearchSpAndShow();
                        }
                        else
                        {
                            ShowConnectError();
                        }
                        break;
                    //网络连接错误
                    case 2:
                        ShowConnectError();
                        break;
                    //从补丁服务器搜索补丁
                    case 3:
                        SearchSpAndShow();
                        break;
                    //没有找到补丁
                    case 4:
                        ShowNoSpFound();
                        break;
                    //有新的补丁需要安装
                    case 5:
                        ShowSpFound();
                        break;
                    //下载补丁成功！ 
                    case 6:
                        this.lblMessage.Text = "补丁下载完毕！";
                        this.lblMessage.Visible = true;
                        this.lblMessage2.Visible = false;
                        this.btClose.Text = "取消";
                        this.btView.Visible = true;
                        this.btView.Text = "确定";
                        SetButtonPosition(2);
                        this.Refresh();	
                        break;
                    //补丁下载失败！ 
                    case 7:
                        this.lblMessage.Text = "补丁下载失败！";
                        this.lblMessage.Visible = true;
                        this.lblMessage2.Visible = false;
                        this.btClose.Text = "取消";
                        this.btView.Visible = true;
                        this.btView.Text = "失败信息";
                        SetButtonPosition(2);
                        this.Refresh();	
                        break;
                    //补丁安装成功！
                    case 8:
                        this.lblMessage.Text = "补丁安装成功！";
                        this.lblMessage.Visible = true;
                        this.lblMessage2.Visible = false;
                        this.btClose.Text = "关闭";
                        this.btView.Visible = false;
                        SetButtonPosition(1);
                        this.Refresh();
                        break;
                    //补丁安装过程出现错误！
                    case 9:
                        this.lblMessage.Text = "补丁安装过程出现错误！";
                        this.lblMessage.Visible = true;
                        this.lblMessage2.Visible = false;
                        this.btClose.Text = "取消";
                        this.btView.Visible = true;
                        this.btView.Text = "错误信息";
                        SetButtonPosition(2);
                        this.Refresh();
                        break;
                    case 10:
                        this.lblMessage.Text = "更新工具有新版本发布，";
                        this.lblMessage.Visible = true;
                        this.lblMessage2.Text = "请确认是否升级？";
                        this.lblMessage2.Visible = true;

                        this.btClose.Text = "取消";
                        this.btView.Visible = true;
                        this.btView.Text = "升级";
                        //设定两个按钮的位置
                        SetButtonPosition(2);
                        this.Refresh();
                        break;
                }
            }
            catch (Exception e)
            {
                throw new Exception("根据当前的状态执行相应的操作的过程中出现异常->" + e.Message);
            }
		}

		//网络连接错误时的提示
		private void ShowConnectError()
		{
            // The text is split because each label is a fixed 160 by 24 box.
            this.lblMessage.Text = "网络连接错误，无法进行补";
            this.lblMessage2.Text = "丁更新！";
            this.lblMessage.Visible = true;
            this.lblMessage2.Visible = true;
            this.btClose.Text = "关闭";
            this.btView.Visible = false;
            SetButtonPosition(1);
            this.Refresh();
		}

		//从补丁服务器搜索补丁，并根据结果显示提示
		private void SearchSpAndShow()
		{
            this.lblMessage.Text = "正在从补丁服务器搜索您需";
            this.lblMessage2.Text = "要的补丁...";
            this.lblMessage.Visible = true;
            this.lblMessage2.Visible = true;
            this.btClose.Text = "取消";
            this.btView.Visible = false;
            SetButtonPosition(1);
            this.Refresh();

            // An exception here, before the try below, goes up through ExecuteOnState to the Load
            // handler, which shows it and exits.
            SpSearcher cSpSearcher = new SpSearcher();
            string sXml = cSpSearcher.SearchSp();
            LogManager.WriteLogFile("远程请求的XML:" + sXml.ToString());
            XmlDocument cSpsDom = new XmlDocument();
            try
            {
                cSpsDom.LoadXml(sXml);
                // UnRead holds server messages; each child must carry content and id attributes,
                // or the catch below runs.
                XmlNode xnUnRead = cSpsDom.DocumentElement.SelectSingleNode("/splist/UnRead");
                if (xnUnRead != null)
                {
                    // Each unread server message starts its own TelnoVoMsgBox.exe process, one per
                    // child node.
                    foreach (XmlNode eMsg in xnUnRead.ChildNodes)
                    {
                        Process cProcess = new Process();
                        string sContent = eMsg.Attributes["content"].Value;
                        // Spaces and double quotes are removed from the content, and QuoteArgument
                        // then turns content#id into one command-line argument.
                        sContent = sContent.Replace(" ", string.Empty).Replace("\"", string.Empty);
                        ProcessStartInfo cProcessStartInfo = new ProcessStartInfo("TelnoVoMsgBox.exe", QuoteArgument(sContent.Trim() + "#" + eMsg.Attributes["id"].Value));
                        cProcessStartInfo.UseShellExecute = false;
                        cProcessStartInfo.WindowStyle = ProcessWindowStyle.Normal;
                        cProcess.EnableRaisingEvents = true;
                        cProcess.StartInfo = cProcessStartInfo;
                        cProcess.Start();
                    }
                }
            }
            catch (Exception eP)
            {
                // On failure the error is logged and the method returns without changing the
                // labels, so the searching message and the cancel button stay on screen.
                MessageBox.Show("获取系统消息出现异常，请查看日志");
                Exception cE = eP;
                // DocumentElement is null when LoadXml failed before reading a root element, so
                // the Error node is looked up only for a parsed document.
                XmlNode xnError = cSpsDom.DocumentElement == null ? null : cSpsDom.DocumentElement.SelectSingleNode("/splist/Error");
                if (xnError != null)
                {
                    LogManager.WriteLogFile(xnError.InnerText);
                }
                LogManager.WriteLogFile(cE);
                return;
            }

            //获取节点个数，为大于1说明有消息，又因xml结构其实也有一个节点，所以做了如下判断
            int iNodeCount = cSpsDom.DocumentElement.ChildNodes.Count - 1;
            if (iNodeCount > 0)
            {
                // The filtered document holds only spinfo nodes, never UnRead, so the recount
                // below counts patches alone.
                cSpsDom = RemoveModuleNoContain(cSpsDom);
                // Stored even when the filter left no patches.
                m_SpInfoXml = cSpsDom.InnerXml.ToString();
                iNodeCount = cSpsDom.DocumentElement.ChildNodes.Count;
                if (iNodeCount > 0)
                {
                    ShowSpFound();
                    return;
                }
            }
            ShowNoSpFound();
		}

		//将文本作为单个命令行参数传递
		private static string QuoteArgument(string value)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder("\"");
			int backslashes = 0;
			foreach (char c in value)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				if (c == '"')
					sb.Append('\\', backslashes * 2 + 1);
				else
					sb.Append('\\', backslashes);
				backslashes = 0;
				sb.Append(c);
			}
			// Trailing backslashes are doubled so the closing quote still ends the argument.
			sb.Append('\\', backslashes * 2);
			sb.Append('"');
			return sb.ToString();
		}

		//没有找到补丁时的提示
		private void ShowNoSpFound()
		{
            this.lblMessage.Text = "搜索完毕，补丁服务器上没";
            this.lblMessage2.Text = "有找到您需要的补丁！";
            this.lblMessage.Visible = true;
            this.lblMessage2.Visible = true;
            this.btClose.Text = "关闭";
            this.btView.Visible = false;
            SetButtonPosition(1);
            this.Refresh();
		}

		//找到需要安装的补丁时的提示
		private void ShowSpFound()
		{
            this.lblMessage.Text = "检测到您有新的补丁需要安";
            this.lblMessage2.Text = "装！";
            this.lblMessage.Visible = true;
            this.lblMessage2.Visible = true;
            this.btClose.Text = "取消";
            this.btView.Visible = true;
            this.btView.Text = "查看";
            //设定两个按钮的位置
            SetButtonPosition(2);
            this.Refresh();
		}

		//根据制定的展示模块，移除其他的模
		private XmlDocument RemoveModuleNoContain(XmlDocument myDom)
		{
			XmlDocument ghostDom=new XmlDocument();
			XmlDocument cfgDom=new XmlDocument();
			cfgDom.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)+ "\\UFIDASPUS\\css\\SpusConfig.xml");
			XmlDocument moduleDom=new XmlDocument();
			moduleDom.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\UFIDASPUS\\css\\UfProductInfo.xml");

			string ghostStr="<splist InstallTip='0'>";

			//订阅信息
			XmlElement psubElement=null;
			XmlNodeList subNodes=cfgDom.DocumentElement.SelectNodes("/configuration/css/subscribinfo/sub");
			foreach(XmlNode sub in subNodes)
			{
				string enabled=sub.Attributes.GetNamedItem("enabled").Value.Trim().ToString();
				// The match on Y ignores case, and when several subscriptions are enabled the last
				// one wins.
				if(enabled.ToUpper()=="Y")
				{
					psubElement=(XmlElement)sub;
				}
			}
			// With no enabled subscription no patch is subscribed, so the list comes back empty.
			if(psubElement==null)
			{
				ghostDom.LoadXml(ghostStr+"</splist>");
				return ghostDom;
			}
			string version=psubElement.Attributes.GetNamedItem("version").Value.Trim().ToString();
			string pmodule=psubElement.Attributes.GetNamedItem("module").Value.Trim().ToString();

			string subModule=pmodule.ToUpper();
			// Leading, trailing or doubled separators give empty entries, which the check inside
			// the loop skips.
			string[] modules=subModule.Split('|');
			modules=RemoveRepeatModule(modules);

			ArrayList kbList=new ArrayList();
			ArrayList hyList=new ArrayList();
			ArrayList cpList=new ArrayList();
			ArrayList savingmodules=new ArrayList();
			foreach(string module in modules)
			{
				if(module!="" && module!=null)
				{
					XmlNodeList Nodes=myDom.DocumentElement.SelectNodes("/splist/spinfo");
					foreach(XmlNode sp in Nodes)
					{
						// The name is upper-cased with .MSI appended; it serves as the duplicate
						// key in the lists below and for the prefix tests.
						string spname=sp.Attributes.GetNamedItem("spname").Value.Trim().ToString().ToUpper() + ".MSI";
						string spmodule=sp.Attributes.GetNamedItem("modules").Value.Trim().ToString().ToUpper();
						string[] spmodules=spmodule.Split('|');
						// Tested before any module rule, so KB patches are kept whatever the
						// module is, though each is added only once.
						if(spname.StartsWith("KB"))
						{
							if(!kbList.Contains(spname))
							{
								kbList.Add(spname);
								ghostStr+=sp.OuterXml.ToString();
							}
						}
						else if(module.StartsWith("HY") && module!="HY")
						{
							if(spname.StartsWith("HY-"))
							{
								if(ModuleInDownload(module,spmodules))
								{
									if(!hyList.Contains(spname))
									{
										ghostStr+=sp.OuterXml.ToString();
										hyList.Add(spname);
									}
								}
							}
						}
						else
						{
							// Example: for module GL and version V the product info must hold a
							// coderef with setupcode hygl under version value V.
							if(HasInProductInfo("HY"+module,version,moduleDom))
							{
								if(spname.StartsWith("CP"))
								{
									if(ModuleInDownload(module,spmodules))
									{
										if(!cpList.Contains(spname))
										{
											ghostStr+=sp.OuterXml.ToString();
											cpList.Add(spname);
										}
									}
								}
							}
							else	//如果不存在，则为单独的模块。
							{
								if(ModuleInDownload(
									module,spmodules))
								{
									if(!savingmodules.Contains(spname))
									{
										ghostStr+=sp.OuterXml.ToString();
										savingmodules.Add(spname);
									}
								}
							}
						}
					}
				}
			}	
			ghostStr+="</splist>";
			ghostDom.LoadXml(ghostStr);
			return ghostDom;
		}

		//检查补丁是否下载
		private bool ModuleInDownload(string module,string[] arrModules)
		{
			// Exact, case-sensitive comparison; the caller upper-cases both the module and the
			// patch's module list first.
			foreach(String item in arrModules)
			{
				if(item==module)
					return true;
			}
			return false;
		}
		//检查模块是否在产品信息中
		private bool HasInProductInfo(string module,string moduleversion,XmlDocument moduleDom)
		{
			// Only the module code is lower-cased; the version must match the value attribute
			// exactly.
			module=module.ToLower();
			//小写了。
			XmlNodeList Nodes=moduleDom.DocumentElement.SelectNodes(
				"/ufproductinfo/product/version[@value='"+moduleversion+ "']/reference/coderef[@setupcode='"+module+"']");
			if(Nodes.Count>0)return true;
			else return false;
		}
		/// <summary>
		/// Removes repeats without regard to case and keeps first-seen order, returning upper-case
		/// values; for example GL|gl|AP gives GL and AP.
		/// </summary>
		private string[] RemoveRepeatModule(string[] modules)
		{
			ArrayList tempList=new ArrayList();
			foreach(string temp in modules){
				string jk=temp;
				if(!tempList.Contains(jk.ToUpper())){
					tempList.Add(jk.ToUpper());
				}
			}
				
			string[] arrModules=new string[tempList.Count];
			int i=0;
			foreach(object obj in tempList)
			{
				string temp=(string)obj;
				arrModules[i]=temp;
				i++;
			}
			return arrModules;
		}

		//控制按钮的位置
		private void SetButtonPosition(int i)
		{
            try
            {
                switch (i)
                {
                    //当只有一个按钮是可见的时候。
                    case 1:
                        // Centres the 40-pixel close button: with the window 210 wide its left
                        // edge goes to 85.
                        this.btClose.Left = this.Width / 2 - 20;
                        break;
                    //当两个按钮为可见时。
                    case 2:
                    default:
                        // With two buttons the designer's 48 for btView is replaced by 40, leaving
                        // a 24-pixel gap before btClose at 104.
                        this.btView.Left = 40;
                        this.btClose.Left = 104;
                        break;
                }
            }
            catch (Exception e)
            {
                throw new Exception("根据最下排可见按纽的个数，对按纽的位置进行重排的过程中出现异常->" + e.Message);
            }
		}

		private void ShowMsg()
		{
		}
	}
}
