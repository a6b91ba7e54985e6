/*
 * A network-settings page for the auto-update server that reads and writes the netsetting branch
 * of the shared configuration DOM in GloableVariables.ConfigDom. On Load it sets the HTTP/FTP
 * choice from the connectmethod attribute and places a CtrlInternetSetting in pnSetting. It then
 * fills that control from the internetsetting attributes and the othersetting/usslist value.
 * SaveValue writes the choice and the child control's values back into the DOM in memory only, and
 * HasChanged compares that DOM with the file on disk. Load must run before SaveValue, because the
 * child control only exists once radioInternet_Click has run.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace UFIDA.TelnoVo.UserControls
{
	/// <summary>
	/// CtrlNetSetting 的摘要说明。
	/// </summary>
	public class CtrlNetSetting : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Caption used by every warning box this control shows.
		/// </summary>
		private const string theCaption = "自动更新服务端";

		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.RadioButton radioLocal;
		private System.Windows.Forms.RadioButton radioInternet;
		private System.Windows.Forms.PictureBox picIntenet;
		private System.Windows.Forms.PictureBox picLocal;
		private System.Windows.Forms.PictureBox picLocalLine;
		private System.Windows.Forms.Label lblSource;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Panel pnSetting;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.RadioButton radioFtp;
		private System.Windows.Forms.RadioButton radioHttp;
		private System.Windows.Forms.Label label3;
		/// <summary> 
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Created lazily in radioInternet_Click and reused afterwards; both SetCtrlInternetSetting
		/// and SaveInternetSetting depend on it being non-null.
		/// </summary>
		private CtrlInternetSetting ctrlInternetSetting = null;
		
		public CtrlNetSetting()
		{
			// A designer failure is reported and not rethrown, so the control can still be
			// constructed with some child controls missing.
			try
			{
				//
				// Windows 窗体设计器支持所必需的
				//
				InitializeComponent();
			}
			catch(System.Exception err)
			{
				MessageBox.Show("初始化网络设置的过程中出现异常，请重新启动服务！异常信息：" + err.Message,theCaption,MessageBoxButtons.OK,MessageBoxIcon.Warning);				
			}
		}

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// An error during disposal is shown to the user instead of being propagated.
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
			catch(System.Exception err)
			{
				MessageBox.Show("关闭网络设置组件的过程中出现异常！异常信息：" + err.Message,theCaption,MessageBoxButtons.OK,MessageBoxIcon.Warning);				
			}
		}

		#region 组件设计器生成的代码
		/// <summary> 
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{ 
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlNetSetting));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label2 = new System.Windows.Forms.Label();
			this.radioLocal = new System.Windows.Forms.RadioButton();
			this.radioInternet = new System.Windows.Forms.RadioButton();
			this.picIntenet = new System.Windows.Forms.PictureBox();
			this.picLocal = new System.Windows.Forms.PictureBox();
			this.picLocalLine = new System.Windows.Forms.PictureBox();
			this.lblSource = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pnSetting = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.radioFtp = new System.Windows.Forms.RadioButton();
			this.radioHttp = new System.Windows.Forms.RadioButton();
			this.label3 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picIntenet)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picLocal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picLocalLine)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(600, 24);
			this.pictureBox1.TabIndex = 1;
			this.pictureBox1.TabStop = false;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("宋体",9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.label2.ForeColor = System.Drawing.Color.Gray;
			this.label2.Image = ((System.Drawing.Image)(resources.GetObject("label2.Image")));
			this.label2.Location = new System.Drawing.Point(75, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(160, 24);
			this.label2.TabIndex = 5;
			this.label2.Text = "基本配置—>网络环境设置";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// radioLocal
			// 
			this.radioLocal.ForeColor = System.Drawing.Color.Black;
			this.radioLocal.Location = new System.Drawing.Point(64, 56);
			this.radioLocal.Name = "radioLocal";
			this.radioLocal.Size = new System.Drawing.Size(149, 32);
			this.radioLocal.TabIndex = 3;
			this.radioLocal.Text = "通过本公司服务器下载";
			this.radioLocal.Visible=false;
			// 
			// radioInternet
			// 
			this.radioInternet.Checked = true;
			this.radioInternet.ForeColor = System.Drawing.Color.Black;
			this.radioInternet.Location = new System.Drawing.Point(224, 56);
			this.radioInternet.Name = "radioInternet";
			this.radioInternet.Size = new System.Drawing.Size(136, 32);
			this.radioInternet.TabIndex = 4;
			this.radioInternet.TabStop = true;
			this.radioInternet.Text = "通过用友服务器下载";
			this.radioInternet.Visible=false;
			this.radioInternet.Click += new System.EventHandler(this.radioInternet_Click);
			// 
			// picIntenet
			// 
			this.picIntenet.Image = ((System.Drawing.Image)(resources.GetObject("picIntenet.Image")));
			this.picIntenet.Location = new System.Drawing.Point(16, 256);
			this.picIntenet.Name = "picIntenet";
			this.picIntenet.Size = new System.Drawing.Size(32, 32);
			this.picIntenet.TabIndex = 5;
			this.picIntenet.TabStop = false;
			// 
			// picLocal
			// 
			this.picLocal.Image = ((System.Drawing.Image)(resources.GetObject("picLocal.Image")));
			this.picLocal.Location = new System.Drawing.Point(16, 56);
			this.picLocal.Name = "picLocal";
			this.picLocal.Size = new System.Drawing.Size(40, 40);
			this.picLocal.TabIndex = 13;
			this.picLocal.TabStop = false;
			// 
			// picLocalLine
			// 
			this.picLocalLine.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("picLocalLine.BackgroundImage")));
			this.picLocalLine.Location = new System.Drawing.Point(93, 38);
			this.picLocalLine.Name = "picLocalLine";
			this.picLocalLine.Size = new System.Drawing.Size(499, 8);
			this.picLocalLine.TabIndex = 22;
			this.picLocalLine.TabStop = false;
			// 
			// lblSource
			// 
			this.lblSource.Location = new System.Drawing.Point(10, 36);
			this.lblSource.Name = "lblSource";
			this.lblSource.Size = new System.Drawing.Size(86, 16);
			this.lblSource.TabIndex = 24;
			this.lblSource.Text = "网络环境配置";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 224);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(58, 12);
			this.label1.TabIndex = 26;
			this.label1.Text = "连接设置 ";
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox2.BackgroundImage")));
			this.pictureBox2.Location = new System.Drawing.Point(80, 224);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(496, 8);
			this.pictureBox2.TabIndex = 25;
			this.pictureBox2.TabStop = false;
			// 
			// pnSetting
			// 
			this.pnSetting.Location = new System.Drawing.Point(56, 56);
			this.pnSetting.Name = "pnSetting";
			this.pnSetting.Size = new System.Drawing.Size(528, 160);
			this.pnSetting.TabIndex = 32;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.radioFtp);
			this.panel2.Controls.Add(this.radioHttp);
			this.panel2.Controls.Add(this.label3);
			this.panel2.Location = new System.Drawing.Point(56, 248);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(528, 56);
			this.panel2.TabIndex = 33;
			// 
			// radioFtp
			// 
			this.radioFtp.ForeColor = System.Drawing.Color.Black;
			this.radioFtp.Location = new System.Drawing.Point(188, 12);
			this.radioFtp.Name = "radioFtp";
			this.radioFtp.Size = new System.Drawing.Size(92, 23);
			this.radioFtp.TabIndex = 32;
			this.radioFtp.Text = "使用ftp连接";
			this.radioFtp.CheckedChanged += new System.EventHandler(this.radioFtp_CheckedChanged);
			// 
			// radioHttp
			// 
			this.radioHttp.Checked = true;
			this.radioHttp.ForeColor = System.Drawing.Color.Black;
			this.radioHttp.Location = new System.Drawing.Point(76, 12);
			this.radioHttp.Name = "radioHttp";
			this.radioHttp.Size = new System.Drawing.Size(104, 24);
			this.radioHttp.TabIndex = 31;
			this.radioHttp.TabStop = true;
			this.radioHttp.Text = "使用http连接";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(4, 18);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(80, 16);
			this.label3.TabIndex = 30;
			this.label3.Text = "连接方式：";
			// 
			// CtrlNetSetting
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.pnSetting);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.lblSource);
			this.Controls.Add(this.picLocalLine);
			this.Controls.Add(this.picLocal);
			this.Controls.Add(this.picIntenet);
			this.Controls.Add(this.radioInternet);
			this.Controls.Add(this.radioLocal);
			this.Controls.Add(this.pictureBox1);
			this.ForeColor = System.Drawing.Color.Black;
			this.Name = "CtrlNetSetting";
			this.Size = new System.Drawing.Size(600, 330);
			this.Load += new System.EventHandler(this.CtrlNetSetting_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picIntenet)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picLocal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picLocalLine)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Exceptions raised by InitConfigSetting arrive here with their wrapped "-&gt;" message
		/// chain and end as a single warning box.
		/// </summary>
		private void CtrlNetSetting_Load(object sender, System.EventArgs e)
		{
			try
			{
				InitConfigSetting(sender,e);
			}
			catch(System.Exception err)
			{
				MessageBox.Show("运行异常！异常信息：" + err.Message,theCaption,MessageBoxButtons.OK,MessageBoxIcon.Warning);				
			}
		}
		
		/// <summary>
		/// 判断网络环境设置的内容是否发生变化
		/// </summary>
		/// <returns>返回是否发生变化</returns>
		public bool HasChanged()
		{
			// This compares the in-memory configuration with the copy on disk under Common Program
			// Files. The OuterXml strings are compared as they are, so a change only in letter
			// case, such as in a password, counts as a change.
			XmlElement curNetNode = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/netsetting");

			// There is no catch here, so a missing file, or a missing netsetting node
			// (SelectSingleNode returns null), throws straight to the caller.
			XmlDocument tmpXD = new XmlDocument();
			tmpXD.Load(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + @"\ufidaspus\css\SpusConfig.xml");
			XmlElement orgNetNode = (XmlElement)tmpXD.DocumentElement.SelectSingleNode("/configuration/css/netsetting");
			if (curNetNode.OuterXml == orgNetNode.OuterXml)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// 初始化界面
		/// </summary>
		private void InitConfigSetting(object sender, System.EventArgs e)
		{
			try
			{
				//判断连接方式是Http还是Ftp
				XmlElement netNode = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/netsetting");

				// A missing attribute makes GetNamedItem return null, so reading Value throws; the
				// catch below wraps that error.
				string connectMethod = netNode.Attributes.GetNamedItem("connectmethod").Value.Trim();
				string loadFrom = netNode.Attributes.GetNamedItem("loadfrom").Value.Trim();
				// The comparison ignores case, so "http" and "Http" both select HTTP. Any other
				// value, including "ftp" or an empty string, selects FTP.
				if (connectMethod.ToUpper() == "HTTP")
				{
					this.radioHttp.Checked = true;
				}
				else
				{
					this.radioFtp.Checked = true;
				}
				// radioInternet is hidden and setting Checked does not raise Click. The handler is
				// therefore called directly so the child control exists before
				// SetCtrlInternetSetting fills it.
				this.radioInternet.Checked = true;
				radioInternet_Click(sender, e);
				SetCtrlInternetSetting();
				netNode = null;
			}
			catch(System.Exception err)
			{
				throw new System.Exception("从配置文件中获取相应信息，初始化界面的过程中出现异常->" + err.Message);
			}

		}



		#region  对ctrlInternetSetting进行操作
		/// <summary>
		/// 对ctrlInternetSetting进行赋值
		/// </summary>
		private void SetCtrlInternetSetting()
		{
			try
			{
				// All eight attributes must be present on internetsetting. SetValueToInternetNode
				// writes every one of them, so a node that has been saved once reads back without
				// error.
				XmlElement curInternetSettingNode = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/netsetting/internetsetting");
				string curInternetMethod = curInternetSettingNode.Attributes.GetNamedItem("method").Value.Trim();
				string curInternetHost = curInternetSettingNode.Attributes.GetNamedItem("host").Value.Trim();
				string curInternetPort = curInternetSettingNode.Attributes.GetNamedItem("port").Value.Trim();
				string curInternetUserName = curInternetSettingNode.Attributes.GetNamedItem("username").Value.Trim();
				string curInternetUserPwd = curInternetSettingNode.Attributes.GetNamedItem("userpwd").Value.Trim();
				string curInternetRequireDomain = curInternetSettingNode.Attributes.GetNamedItem("requiredomain").Value.Trim();
				string curInternetDomain = curInternetSettingNode.Attributes.GetNamedItem("domain").Value.Trim();
				string curInternetUss = curInternetSettingNode.Attributes.GetNamedItem("uss").Value.Trim();

				// The same variable is reused for the usslist node, whose value attribute is
				// passed as the last SetValue argument.
				curInternetSettingNode = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/othersetting/usslist");
				string ussListValue = curInternetSettingNode.Attributes.GetNamedItem("value").Value.Trim();
				// SetValue takes its arguments by position, in the same order the attributes are
				// read above.
				ctrlInternetSetting.SetValue(curInternetMethod,curInternetHost,curInternetPort,curInternetUserName,curInternetUserPwd,curInternetRequireDomain,curInternetDomain,curInternetUss,ussListValue);
			}
			catch(System.Exception err)
			{
				throw new System.Exception("用配置文件中的值设置ctrlInternetSetting的过程中出现异常->" + err.Message);
			}
		}
		#endregion

		/// <summary>
		/// 控制设置界面显示类容
		/// </summary>
		private void radioInternet_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (this.radioInternet.Checked)
				{
					if (ctrlInternetSetting == null)
					{
						ctrlInternetSetting = new CtrlInternetSetting();
					}
					// The panel is cleared before the add, so it never holds more than one child
					// control.
					pnSetting.Controls.Clear();
					pnSetting.Controls.Add(ctrlInternetSetting);
				}
			}
			catch(System.Exception err)
			{
				MessageBox.Show("运行异常！异常信息：" + err.Message,theCaption,MessageBoxButtons.OK,MessageBoxIcon.Warning);				
			}

		}

		/// <summary>
		/// 保存配置信息
		/// </summary>
		public bool SaveValue(out string Msg)
		{
			try
			{
				// Only the in-memory DOM is changed here, so HasChanged returns true after this
				// call until the file on disk matches it.
				XmlElement curNetNode = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/netsetting");
				//设置连接方式
				if (radioHttp.Checked == true)
				{
					curNetNode.SetAttribute("connectmethod","http");
				}
				else
				{
					curNetNode.SetAttribute("connectmethod","ftp");
				}
				// loadfrom is always written as "internet", whatever it held before.
				curNetNode.SetAttribute("loadfrom","internet");
				SaveInternetSetting();
				Msg = "网络配置保存成功！";
				return true;

			}
			catch(System.Exception err)
			{
				// Any failure, including a null child control when Load never ran, becomes false
				// plus a message instead of an exception.
				Msg = "保存网络设置饿过程中出错->" + err.Message;
				return false;
			}
		}

		#region 保存Internet界面的配置信息
		/// <summary>
		/// 保存Internet界面的配置信息
		/// </summary>
		private void SaveInternetSetting()
		{
			try
			{
				XmlElement curInternetSettingNode = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/netsetting/internetsetting");
				string myMethod = ctrlInternetSetting.GetMethod();
				string myUss = ctrlInternetSetting.GetUss();

				// Only method "2" keeps host, port, credentials and domain. Any other method value
				// writes empty strings for all of them and keeps only the method and uss.
				if (myMethod == "2")
				{
					string myHost = ctrlInternetSetting.GetHost();
					string myPort = ctrlInternetSetting.GetPort();
					string myUserName = ctrlInternetSetting.GetUserName();
					string myUserPwd = ctrlInternetSetting.GetUserPwd();
					string myRequireDomain = ctrlInternetSetting.GetRequireDomain();
					
					// The flag is normalised, so "Y" or "y" is stored as "y" with the domain.
					// Anything else is stored as "n" with an empty domain.
					if (myRequireDomain.ToUpper() == "Y")
					{
						string myDomain = ctrlInternetSetting.GetDomain();
						this.SetValueToInternetNode(curInternetSettingNode,"2",myHost,myPort,myUserName,myUserPwd,"y",myDomain,myUss);
					}
					else
					{
						this.SetValueToInternetNode(curInternetSettingNode,"2",myHost,myPort,myUserName,myUserPwd,"n","",myUss);
					}
				}
				else
				{
					this.SetValueToInternetNode(curInternetSettingNode,myMethod,"","","","","","",myUss);
				}
			}
			catch(System.Exception err)
			{
				throw new System.Exception("保存internet设置的过程中出现异常->" + err.Message);
			}
		}
		#endregion

		/// <summary>
		/// 保存internetsetting节点的值
		/// </summary>
		private void SetValueToInternetNode(XmlElement internetNode,string myMethod,string myHost,string myPort,string myUserName,string myUserPwd,string myRequireDomain,string myDomain,string myUss)
		{
			try
			{
				// SetAttribute creates or overwrites each attribute, so all eight are present
				// after this call.
				internetNode.SetAttribute("method",myMethod);
				internetNode.SetAttribute("host",myHost);
				internetNode.SetAttribute("port",myPort);
				internetNode.SetAttribute("username",myUserName);
				internetNode.SetAttribute("userpwd",myUserPwd);
				internetNode.SetAttribute("requiredomain",myRequireDomain);
				internetNode.SetAttribute("domain",myDomain);
				internetNode.SetAttribute("uss",myUss);
			
			}
			catch(System.Exception err)
			{
				throw new System.Exception("保存internet网络连接设置到internetsetting节点的过程中出现异常->" + err.Message);
			}

		}


		/// <summary>
		/// 保存configSetting节点的值
		/// </summary>
		private void SetValueToLocalNode(XmlElement localNode,string myCss,string myRequireAuth,string myUserName,string myUserPwd)
		{
			try
			{
				localNode.SetAttribute("css",myCss);
				localNode.SetAttribute("requireauth",myRequireAuth);
				localNode.SetAttribute("username",myUserName);
				localNode.SetAttribute("userpwd",myUserPwd);
			}
			catch(System.Exception err)
			{
				throw new System.Exception("保存本地设置到localsetting节点的过程中出现异常->" + err.Message);
			}

		}

		/// <summary>
		/// 控制radioFtp、radioHttp的Checked结果必须为一个为真、一个为逻辑
		/// </summary>
		private void radioFtp_CheckedChanged(object sender, System.EventArgs e)
		{
			try
			{
				// When FTP is cleared, HTTP is forced on, so the two buttons never end up both
				// unchecked.
				if(((RadioButton)sender).Checked == true)
				{
				}
				else 
				{
					this.radioHttp.Checked = true;
				}
			}
			catch(System.Exception err)
			{
				MessageBox.Show("运行异常！异常信息：" + err.Message,theCaption,MessageBoxButtons.OK,MessageBoxIcon.Warning);				
			}

		}
	}
}
