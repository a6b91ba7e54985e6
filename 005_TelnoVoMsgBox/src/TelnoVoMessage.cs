/*
 * Shows a borderless, topmost popup whose message text and id come from the command line, slides
 * it up from the bottom-right of the first screen's working area, and records the id as read in an
 * XML settings file. Main splits the first argument on '#', fills the label and id, then runs the
 * form. Load collapses the form, places it and starts the timer, then writes the record, retrying
 * on failure. Each timer tick grows the form until heightMax is reached. Errors in Load or a tick
 * show a warning and exit the application.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace TelnoVoMsgBox
{
	/// <summary>
	/// TelnoVoMessage 的摘要说明。
	/// </summary>
	public class TelnoVoMessage : System.Windows.Forms.Form
	{
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer timer1;
		
		/// <summary>
		/// heightMax is the height at which the slide-up stops; widthMax is the form width and also
		/// sets its distance from the right edge.
		/// </summary>
		private int heightMax=184;
		private int widthMax=210;
		private System.Windows.Forms.Button btClose;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Label lblCaption;
		/// <summary>
		/// Second '#'-separated field of the command line, written as the id attribute of a message
		/// element.
		/// </summary>
		private string id;

		

		public TelnoVoMessage()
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
				if(components != null)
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TelnoVoMessage));
			this.btClose = new System.Windows.Forms.Button();
			this.lblCaption = new System.Windows.Forms.Label();
			this.lblMessage = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// btClose
			// 
			this.btClose.Location = new System.Drawing.Point(80, 144);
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
			this.lblCaption.Location = new System.Drawing.Point(24, 18);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(145, 16);
			this.lblCaption.TabIndex = 3;
			this.lblCaption.Text = "来自补丁管理系统的消息";
			this.lblCaption.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblMessage
			// 
			this.lblMessage.BackColor = System.Drawing.Color.LightSkyBlue;
			this.lblMessage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblMessage.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lblMessage.Image = ((System.Drawing.Image)(resources.GetObject("lblMessage.Image")));
			this.lblMessage.Location = new System.Drawing.Point(16, 48);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(184, 88);
			this.lblMessage.TabIndex = 0;
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// timer1
			// 
			this.timer1.Interval = 10;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// TelnoVoMessage
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(208, 184);
			this.Controls.Add(this.lblCaption);
			this.Controls.Add(this.btClose);
			this.Controls.Add(this.lblMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "TelnoVoMessage";
			this.ShowInTaskbar = false;
			this.Text = "ShowMessage";
			this.TopMost = true;
			this.TransparencyKey = System.Drawing.Color.DeepSkyBlue;
			this.Load += new System.EventHandler(this.TelnoVoMessage_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{

			if(args.Length!=0)
			{
				// Text before the first '#' becomes the message and the next field the id, so
				// "Hello#42" gives message "Hello" and id "42"; any further fields are ignored.
				string InitcmdLineStr=args[0];
				string[] InitParamArray;
				TelnoVoMessage NewMessage=new TelnoVoMessage();
				InitParamArray=InitcmdLineStr.Split('#');
				NewMessage.lblMessage.Text=InitParamArray[0];			
				NewMessage.id=InitParamArray[1];
				Application.Run(NewMessage);
			}
		}

		private void ScrollUp()
		{
			try
			{
				// Growing by 3 px while moving up 3 px keeps the bottom edge fixed, so the popup
				// appears to rise out of the taskbar area.
				if(this.Height<heightMax)
				{
					this.Height=this.Height+3;
					this.Location=new Point(this.Location.X,this.Location.Y-3);
				}
				else
				{
					timer1.Enabled=false;
				}
			}
			catch(Exception ex)
			{

				throw(new Exception("显示消息的过程中ScrollUp出现异常->"+ex.Message));
			}
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			try
			{
				ScrollUp();
			}
			catch(Exception E)
			{				
				MessageBox.Show("运行异常！异常信息：" + E.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Warning); 
				Application.Exit();
			}
		}

		private void TelnoVoMessage_Load(object sender, System.EventArgs e)
		{
			try
			{
				//窗口大小
				this.Width = widthMax;
				// Starting at zero height hides the form until the timer grows it.
				this.Height = 0;
				
				Screen[] sc_all;
				
				sc_all=Screen.AllScreens;
				
				Screen sc;
			
				//从屏幕右下角弹出窗口
				sc=sc_all[0];

				// WorkingArea width and height are used as coordinates, which lands at the
				// bottom-right only when the working area starts at 0,0.
				this.Location=new Point(sc.WorkingArea.Width-widthMax-20,sc.WorkingArea.Height-25);
				timer1.Enabled=true;
				
				//记录前台已经显示了该消息
				int attempts=0;
                while(true)
				{
				   // Any exception in an attempt, such as a file locked by another popup, starts
				   // another attempt 100 ms later; after 50 attempts the last error is passed on
				   // to the handler below.
				   try
				   {
					

					    System.Xml.XmlDocument TelnoVoConfigXml= new System.Xml.XmlDocument();
					    string sXmlPath=System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles)+@"\UFIDASPUS\css\SpusConfig.xml";				
					    TelnoVoConfigXml.Load(sXmlPath);
					    System.Xml.XmlNode SpusHasRead=TelnoVoConfigXml.DocumentElement.SelectSingleNode("/configuration/css/hasread");
					    // If /configuration/css itself is absent, css_client is null and
					    // AppendChild throws, which the retry loop treats like any other failure.
					    if(SpusHasRead==null)
					    {
						    SpusHasRead=TelnoVoConfigXml.CreateNode(System.Xml.XmlNodeType.Element,"hasread",null);
                                                    System.Xml.XmlNode css_client = TelnoVoConfigXml.DocumentElement.SelectSingleNode("/configuration/css"); 
						    css_client .AppendChild(SpusHasRead);
					    }
                              
					    // A new message element is appended on every run, so the same id shown
					    // twice is recorded twice.
					    System.Xml.XmlElement TelnoVoConfigMessage=(System.Xml.XmlElement)TelnoVoConfigXml.CreateNode(System.Xml.XmlNodeType.Element,"message",null); 
					    TelnoVoConfigMessage.SetAttribute("id",id);
                                        System.Xml.XmlNode spushasread = TelnoVoConfigXml.DocumentElement.SelectSingleNode("/configuration/css/hasread");
                                        spushasread.AppendChild(TelnoVoConfigMessage);
					    
					    TelnoVoConfigXml.Save(sXmlPath);
					    break ;
				   }
				   catch
				   {
					    // Fifty attempts mean up to 49 sleeps, about 4.9 seconds, all on the UI
					    // thread during Load, so the popup does not slide while retrying.
					    if(++attempts>=50) throw;
					    System.Threading.Thread.Sleep(100);
                        continue;	   
				   }
				}

			}
			catch(Exception E)
			{				
				MessageBox.Show("运行异常111！异常信息：" + E.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Warning); 
				Application.Exit();
			}
		}

		private void btClose_Click(object sender, System.EventArgs e)
		{
			try
			{
				Application.Exit();
			}
			catch(Exception E)
			{				
				MessageBox.Show("运行异常！异常信息：" + E.Message,"补丁管理系统消息",MessageBoxButtons.OK,MessageBoxIcon.Warning); 
				Application.Exit();
			}

		}
	}
}
