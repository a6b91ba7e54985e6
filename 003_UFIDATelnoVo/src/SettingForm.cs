/*
 * Builds a settings window with a left-hand OutLookBar menu. Each menu row swaps one lazily
 * created page control into pnlMain. On load, the shared SpusConfig.xml is read into
 * GloableVariables.ConfigDom. Saving asks each opened page to commit through SaveValue, then
 * writes ConfigDom back to the same file, stores registered servers through SPHandle and
 * reprograms StartForm.timerInterval. Closing repeats the commit step and asks about unsaved
 * changes found through HasChanged; ExitNoSave then resets the shared flags and drops most cached
 * pages. GloableVariables.isFirst gates three of the pages, so the order of steps in the Load
 * handler matters.
 */
namespace UFIDA.TelnoVo 
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using UFIDA.TelnoVo.DemoOutLookBar;
	using UFIDA.TelnoVo.UserControls;

	public class SettingForm : System.Windows.Forms.Form
	{
		#region Windows Form Designer generated code
		public OutLookBar menuBar;
		public System.Windows.Forms.Button btOK;
		public System.Windows.Forms.Button btCancel;
		public System.Windows.Forms.Panel pnlMain;
		public System.Windows.Forms.Button btHelp;
		public System.Windows.Forms.HelpProvider spusHelp;
		public System.ComponentModel.Container components = null;
		//获取页面自定义控件的变量
		public CtrlUpdateSetting ctrlUpdateSetting = null;
		/// <summary>
		/// Each page field, including the one above, stays null until its menu row is first
		/// clicked. The save and change checks skip any page that is still null, so only pages the
		/// user has opened are validated, saved or compared.
		/// </summary>
		public CtrlNetSetting ctrlNetSetting = null;
		public CtrlSubSetting ctrlSubSetting=null;
		public CtrlBaseSetting ctrlBaseSetting=null;
		public CtrlLogView ctrlLogView=null;
		public CtrlViewClientSp ctrlViewClientSp=null;
		public CtrlSetupVerify ctrlSetupVerify=null;
		public CtrlSpManage ctrlSpManage=null;
		public CtrlRegServer ctrlRegServer=null;
		public CtrlExport ctrlExport=null;
		public global::TelnoVo.UserControls.CtrlSpsImport ctrlSpsImport=null;

		#endregion
		/// <summary>
		/// A failure in InitializeComponent is shown to the user rather than thrown, so the
		/// constructor still returns, possibly with controls only partly set up.
		/// </summary>
		public SettingForm()
		{
			try
			{
				InitializeComponent();
			}
			catch(Exception err)
			{
				MessageBox.Show("初始化配置窗体的过程中出现异常，请重新启动服务！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		/// <summary>
		/// Any exception raised while disposing is reported in a message box instead of propagating
		/// to the caller.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				// Nothing is saved here: the Closing handler has already asked the user, and
				// writes only when the answer is yes.
				if( disposing ) 
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
				base.Dispose( disposing );
			}
			catch(Exception err)
			{
				MessageBox.Show("关闭配置窗体的过程中出现异常！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingForm));
            this.menuBar = new UFIDA.TelnoVo.DemoOutLookBar.OutLookBar();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.btHelp = new System.Windows.Forms.Button();
            this.spusHelp = new System.Windows.Forms.HelpProvider();
            this.SuspendLayout();
            // 
            // menuBar
            // 
            this.menuBar.BackColor = System.Drawing.Color.White;
            this.menuBar.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.menuBar.Location = new System.Drawing.Point(7, 8);
            this.menuBar.Name = "menuBar";
            this.menuBar.Size = new System.Drawing.Size(113, 328);
            this.menuBar.TabIndex = 0;
            // 
            // btOK
            // 
            this.btOK.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btOK.BackgroundImage")));
            this.btOK.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btOK.Location = new System.Drawing.Point(472, 344);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(60, 23);
            this.btOK.TabIndex = 1;
            this.btOK.Text = "保存(&S)";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btCancel.BackgroundImage")));
            this.btCancel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btCancel.Location = new System.Drawing.Point(568, 344);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(60, 24);
            this.btCancel.TabIndex = 2;
            this.btCancel.Text = "关闭";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // pnlMain
            // 
            this.pnlMain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlMain.Location = new System.Drawing.Point(128, 8);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(600, 330);
            this.pnlMain.TabIndex = 3;
            this.pnlMain.Leave += new System.EventHandler(this.pnlMain_Leave);
            // 
            // btHelp
            // 
            this.btHelp.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btHelp.BackgroundImage")));
            this.btHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btHelp.Location = new System.Drawing.Point(664, 345);
            this.btHelp.Name = "btHelp";
            this.btHelp.Size = new System.Drawing.Size(60, 23);
            this.btHelp.TabIndex = 4;
            this.btHelp.Text = "帮助";
            this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
            // 
            // SettingForm
            // 
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(738, 375);
            this.Controls.Add(this.btHelp);
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.menuBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.spusHelp.SetHelpKeyword(this, "");
            this.spusHelp.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "SettingForm";
            this.spusHelp.SetShowHelp(this, true);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "示例U8自动更新服务端";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SettingForm_Closing);
            this.Closed += new System.EventHandler(this.SettingForm_Closed);
            this.Load += new System.EventHandler(this.SetingForm_Load);
            this.Click += new System.EventHandler(this.SettingForm_Click);
            this.ResumeLayout(false);

		}
		/// <summary>
		/// Builds the menu, loads the configuration document and shows the update settings page.
		/// Any failure is reported in one message box, and isActive then stays unset.
		/// </summary>
		private void SetingForm_Load(object sender, System.EventArgs e)
		{
			try
			{
				InitOutlookToolBar();
				// isFirst must be cleared before Item1_1_Click runs, because that method shows its
				// page only when isFirst is false.
				GloableVariables.isFirst = false;
				spusHelp.HelpNamespace  =System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + "\\Spus.chm";
				// A fresh XmlDocument replaces ConfigDom on every load. SaveToDisk later writes
				// this same object back to the same CommonProgramFiles path.
				GloableVariables.ConfigDom = new System.Xml.XmlDocument();
				GloableVariables.ConfigDom.Load (System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + @"\ufidaspus\css\SpusConfig.xml");
				this.Item1_1_Click();
				// Set last, so isActive becomes true only when every step above has succeeded.
				GloableVariables.isActive = true;
			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show("加载配置页面出错！异常信息："+err.Message,"自动更新服务端",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Exclamation);
			}
		}
		/// <summary>
		/// Adds three sections in order: general settings (five rows), client view (two rows) and
		/// download management (four rows). Each row carries an icon, a caption and a ButtonClicked
		/// delegate pointing to one of the Item handlers.
		/// </summary>
		private void InitOutlookToolBar()
		{
			try
			{
				System.Reflection.Assembly assem = System.Reflection.Assembly.GetExecutingAssembly();
				System.Drawing.Icon icon = null;
				OutLookWrapper sectionWrapper1 = new OutLookWrapper();
				sectionWrapper1.Text = "常规配置";
				OutLookRow rowA = new OutLookRow();
				// Icons are read from manifest resources of the executing assembly. If a resource
				// name is not found, no stream is available, the Icon constructor fails, and the
				// catch below rethrows the error.
				icon = new System.Drawing.Icon(assem.GetManifestResourceStream("TelnoVo.images.1.ico"));
				rowA.Icon = icon;
				rowA.Text = "更新设置";
				rowA.SetAction(new ButtonClicked(Item1_1_Click));
				sectionWrapper1.AddRow(rowA);
				OutLookRow rowB = new OutLookRow();
				icon = new System.Drawing.Icon(assem.GetManifestResourceStream("TelnoVo.images.2.ico"));
				rowB.Icon = icon;
				rowB.Text = "网络设置";
				rowB.SetAction(new ButtonClicked(Item1_2_Click));
				sectionWrapper1.AddRow(rowB);
				OutLookRow rowG = new OutLookRow();
				icon = new System.Drawing.Icon(assem.GetManifestResourceStream("TelnoVo.images.3.ico"));
				rowG.Icon = icon;
				rowG.Text = "补丁订阅";
				rowG.SetAction(new ButtonClicked(Item1_3_Click));
				sectionWrapper1.AddRow(rowG);
				//***************基础设置**********************************
				OutLookRow rowF = new OutLookRow();
				icon = new System.Drawing.Icon(assem.GetManifestResourceStream("TelnoVo.images.4.ico"));
				rowF.Icon = icon;
				rowF.Text = "其它设置  ";
				rowF.SetAction(new ButtonClicked(Item1_4_Click));
				sectionWrapper1.AddRow(rowF);
				//***************更改界面模式********************************
				sectionWrapper1.Mode = ViewMode.SmallText;	//界面模式为单列文本菜单
				//***************授权文件导入**********************************
				OutLookRow row7 = new OutLookRow();
				icon = new System.Drawing.Icon(assem.GetManifestResourceStream("TelnoVo.images.5.ico"));
				row7.Icon = icon;
				row7.Text = "授权文件导入";
				row7.SetAction(new ButtonClicked(Item3_5_Click));
				sectionWrapper1.AddRow(row7);
				menuBar.AddRow(sectionWrapper1);
				OutLookWrapper sectionWrapper2 = new OutLookWrapper();
				sectionWrapper2.Text = "客户端查看";
				OutLookRow rowC = new OutLookRow();
				icon = new System.Drawing.Icon(assem.GetManifestResourceStream("TelnoVo.images.6.ico"));
				rowC.Icon = icon;
				rowC.Text = "补丁安装情况";
				rowC.SetAction(new ButtonClicked(Item2_1_Click));
				sectionWrapper2.AddRow(rowC);
				OutLookRow row2 = new OutLookRow();
				icon = new System.Drawing.Icon(assem.GetManifestResourceStream("TelnoVo.images.5.ico"));
				row2.Icon = icon;
				row2.Text = "安装同步校验";
				row2.SetAction(new ButtonClicked(Item2_2_Click));
				sectionWrapper2.AddRow(row2);
				sectionWrapper2.Mode = ViewMode.SmallText;	//界面模式为单列文本菜单
				menuBar.AddRow(sectionWrapper2);
				OutLookWrapper sectionWrapper3 = new OutLookWrapper();
				sectionWrapper3.Text = "下载管理";
				OutLookRow rowD = new OutLookRow();
				icon = new System.Drawing.Icon(assem.GetManifestResourceStream("TelnoVo.images.8.ico"));
				rowD.Icon = icon;
				rowD.Text = "日志查看";
				rowD.SetAction(new ButtonClicked(Item3_1_Click));
				sectionWrapper3.AddRow(rowD);
				OutLookRow rowH = new OutLookRow();
				icon = new System.Drawing.Icon(assem.GetManifestResourceStream("TelnoVo.images.6.ico"));
				rowH.Icon = icon;
				rowH.Text = "补丁管理";
				rowH.SetAction(new ButtonClicked(Item3_2_Click));
				sectionWrapper3.AddRow(rowH);
				//*****************注册服务器****************************
				OutLookRow row10 = new OutLookRow();
				icon = new System.Drawing.Icon(assem.GetManifestResourceStream("TelnoVo.images.4.ico"));
				row10.Icon = icon;
				row10.Text = "注册服务器";
				row10.SetAction(new ButtonClicked(Item3_3_Click));
				sectionWrapper3.AddRow(row10);
				//*****************导入导出*************************
				OutLookRow row11 = new OutLookRow();
				icon = new System.Drawing.Icon(assem.GetManifestResourceStream("TelnoVo.images.5.ico"));
				row11.Icon = icon;
				row11.Text = "补丁导入导出";
				row11.SetAction(new ButtonClicked(Item3_4_Click));
				sectionWrapper3.AddRow(row11);
				sectionWrapper3.Mode = ViewMode.SmallText;	//界面模式为单列文本菜单
				menuBar.AddRow(sectionWrapper3);
				((System.Windows.Forms.Button)menuBar.Controls[0].Controls[0].Controls[0]).PerformClick();
			}
			catch(Exception err)
			{
				// Every failure is wrapped with a prefix, including the cast of the first nested
				// control of menuBar to Button before its PerformClick. SetingForm_Load catches
				// the wrapped exception and shows it.
				throw new Exception("初始化菜单过程中出现异常->"+err.Message);
			}
		}
		#region 常规设置
		/// <summary>
		/// Each Item handler follows one pattern: create the page once, cache it in its field, then
		/// make it the only child of pnlMain. Because the instance is cached, values typed into it
		/// survive switching to another page and back.
		/// </summary>
		private void Item1_1_Click()
		{
			try
			{
				// While isFirst is true, which ExitNoSave sets, this click does nothing, and the
				// panel keeps whatever page it held.
				if(!GloableVariables.isFirst)
				{
					if(null == ctrlUpdateSetting)ctrlUpdateSetting = new CtrlUpdateSetting();
					// Controls.Clear only detaches the current page and does not dispose it, so
					// the cached instance can be added again later.
					this.pnlMain.Controls.Clear();
					this.pnlMain.Controls.Add(ctrlUpdateSetting);
				}
			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show("运行出错！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		private void Item1_2_Click()
		{
			try
			{
				if(null == ctrlNetSetting)ctrlNetSetting = new CtrlNetSetting();
				this.pnlMain.Controls.Clear();
				this.pnlMain.Controls.Add(ctrlNetSetting);
			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show("运行出错！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		private void Item1_3_Click()
		{
			try
			{
				if(null == this.ctrlSubSetting)ctrlSubSetting = new CtrlSubSetting();
				this.pnlMain.Controls.Clear();
				this.pnlMain.Controls.Add(ctrlSubSetting);
			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show("运行出错！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		private void Item1_4_Click()
		{
			try
			{
				if(null == ctrlBaseSetting)ctrlBaseSetting = new CtrlBaseSetting();
				this.pnlMain.Controls.Clear();
				this.pnlMain.Controls.Add(ctrlBaseSetting);
			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show("运行出错！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		#endregion
		#region 客户端查看
		private void Item2_1_Click()
		{
			try
			{
				// Gated by isFirst in the same way as the update settings page.
				if(!GloableVariables.isFirst)
				{
					if(null == ctrlViewClientSp)ctrlViewClientSp = new CtrlViewClientSp();
					this.pnlMain.Controls.Clear();
					this.pnlMain.Controls.Add(ctrlViewClientSp);
				}
			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show("运行出错！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		private void Item2_2_Click()
		{
			try
			{
				if(null == ctrlSetupVerify)ctrlSetupVerify = new CtrlSetupVerify();
				this.pnlMain.Controls.Clear();
				this.pnlMain.Controls.Add(this.ctrlSetupVerify);
			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show("运行出错！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		#endregion
		#region 下载管理
		private void Item3_1_Click()
		{
			try
			{
				if(!GloableVariables.isFirst)
				{
					if(null == ctrlLogView)ctrlLogView = new CtrlLogView();
					this.pnlMain.Controls.Clear();
					this.pnlMain.Controls.Add(ctrlLogView);
				}
			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show("运行出错！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		private void Item3_2_Click()
		{
			try
			{
				if(null == ctrlSpManage)ctrlSpManage = new CtrlSpManage();
				this.pnlMain.Controls.Clear();
				this.pnlMain.Controls.Add(ctrlSpManage);
			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show("运行出错！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		private void Item3_3_Click()
		{
			try
			{
				if(null == ctrlRegServer)ctrlRegServer = new CtrlRegServer();
				this.pnlMain.Controls.Clear();
				this.pnlMain.Controls.Add(ctrlRegServer);
			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show("运行出错！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		private void Item3_4_Click()
		{
			try
			{
				if(null == ctrlExport)ctrlExport = new CtrlExport();
				this.pnlMain.Controls.Clear();
				this.pnlMain.Controls.Add(ctrlExport);
			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show("运行出错！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		private void Item3_5_Click()
		{
			try
			{
				if(null == ctrlSpsImport)ctrlSpsImport = new global::TelnoVo.UserControls.CtrlSpsImport();
				this.pnlMain.Controls.Clear();
				this.pnlMain.Controls.Add(ctrlSpsImport);
			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show("运行出错！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		#endregion
		/// <summary>
		/// Shows a fixed notice and leaves pnlMain unchanged.
		/// </summary>
		private void ClickedCalendar()
		{
			System.Windows.Forms.MessageBox.Show("还没有添加相应的操作界面!","自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
		}
		/// <summary>
		/// Saving happens in two stages. First every opened page must accept its values; only then
		/// is anything written out, and the success message appears only if SaveToDisk returns
		/// without throwing.
		/// </summary>
		private void btOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(!SaveToMemory())
				{
					return;
				}		
				SaveToDisk();
				System.Windows.Forms.MessageBox.Show("保存成功！","自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show("保存失败！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		/// <summary>
		/// Runs the same checks, in the same order, as SaveToMemory, but returns the failure text
		/// through Msg instead of showing it, so the Closing handler can show it and cancel. On
		/// failure, the first page that rejects its values is shown again.
		/// </summary>
		private bool SaveToMemoryOnExit(out string Msg)
		{
			try
			{
				Msg="";
				//如果"常规配置"页面不为空
				if(null != ctrlUpdateSetting)
				{
					if(!ctrlUpdateSetting.SaveValue(out Msg))
					{
						Item1_1_Click();
						return false;
					}
				}
				//如果"补丁订阅"页面不为空
				if(null != ctrlSubSetting)
				{
					if(!ctrlSubSetting.SaveValue(out Msg))
					{
						this.Item1_3_Click();
						// On failure, the subscription page is reopened at its second tab.
						ctrlSubSetting.tabControl1.SelectedIndex = 1;
						return false;
					}
					// On success, the page's check boxes are cleared and it returns to its first
					// tab. This also happens on every successful save through the OK button.
					ctrlSubSetting.ClearAllCheckBox();
					ctrlSubSetting.tabControl1.SelectedIndex = 0;
				}
				//如果"网络设置"页面不为空
				if(null != ctrlNetSetting)
				{
					if(!ctrlNetSetting.SaveValue(out Msg))
					{
						Item1_2_Click();
						return false;
					}
				}
				if(null != ctrlBaseSetting)
				{
					if(!ctrlBaseSetting.SaveValue(out Msg))
					{
						this.Item1_4_Click();
						return false;
					}
				}
				// Msg receives a success text here even though the Closing handler reads Msg only
				// when this method returns false.
				Msg = "保存成功！";
				return true;
			}
			catch(Exception err)
			{
				throw new Exception("保存的时候出现异常-->"+err.Message);
			}
		}
		/// <summary>
		/// Checks the opened pages in a fixed order: update, subscription, network, other settings.
		/// The first SaveValue that returns false shows its message, switches pnlMain to that page
		/// and stops, so later pages are not committed.
		/// </summary>
		private bool SaveToMemory()
		{
			try
			{
				string strMessage="";
				//如果"常规配置"页面不为空
				if(null != ctrlUpdateSetting)
				{
					if(!ctrlUpdateSetting.SaveValue(out strMessage))
					{
						System.Windows.Forms.MessageBox.Show(strMessage,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
						Item1_1_Click();
						return false;
					}
				}
				//如果"补丁订阅"页面不为空
				if(null != ctrlSubSetting)
				{
					if(!ctrlSubSetting.SaveValue(out strMessage))
					{
						MessageBox.Show(strMessage,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
						this.Item1_3_Click();
						ctrlSubSetting.tabControl1.SelectedIndex = 1;
						return false;
					}
					ctrlSubSetting.ClearAllCheckBox();
					ctrlSubSetting.tabControl1.SelectedIndex = 0;
				}
				//如果"网络设置"页面不为空
				if(null != ctrlNetSetting)
				{
					if(!ctrlNetSetting.SaveValue(out strMessage))
					{
						MessageBox.Show(strMessage,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
						Item1_2_Click();
						return false;
					}
				}
				if(null  != ctrlBaseSetting)
				{
					if(!ctrlBaseSetting.SaveValue(out strMessage))
					{
						MessageBox.Show(strMessage,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
						Item1_4_Click();
						return false;
					}
				}
				return true;
			}
			catch(Exception err)
			{
				// Rethrown as a plain Exception that carries only the message; btOK_Click shows
				// that message.
				throw new Exception(err.Message);
			}
		}
		/// <summary>
		/// The steps run in a fixed order: XML file, server registration in the database, web
		/// update time, timer. If one step throws, the later steps are skipped, although the XML
		/// file may already have been written.
		/// </summary>
		private void SaveToDisk()
		{
			try
			{
				// The server registration step is attempted only when its page has been opened. A
				// false result from SaveRegServerInfo becomes an exception.
				GloableVariables.ConfigDom.Save (System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + @"\ufidaspus\css\SpusConfig.xml");
				//Spus数据库更新
				if(null != ctrlRegServer && !SaveRegServerInfo())
				{
					throw new Exception("注册服务器信息保存到数据库失败！");
				}
				if(null != ctrlBaseSetting)
				{
					ctrlBaseSetting.SaveWebUpdateTime();
				}
				// CalculateRunTime fills m_interval by reference and is treated as a count of
				// minutes. A positive value restarts the shared timer; zero or a negative value
				// stops it.
				UFIDA.TelnoVo.TaskManage.TaskManager taskManager = new UFIDA.TelnoVo.TaskManage.TaskManager();
				int m_interval = 0;
				taskManager.CalculateRunTime(ref m_interval);
				if (m_interval > 0)
				{
					// Converts minutes to milliseconds. For example, 15 minutes becomes 15 × 60000
					// = 900000 ms.
					StartForm.timerInterval.Interval=  m_interval*60000;
					StartForm.timerInterval.Start();
				}
				else
				{
					StartForm.timerInterval.Stop();
				}
			}
			catch(Exception err)
			{
				throw new Exception(err.Message);
			}
		}
		/// <summary>
		/// Close raises the Closing event, so the commit and save prompt in SettingForm_Closing run
		/// from this button as well.
		/// </summary>
		private void btCancel_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.Close();
			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show("退出失败！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		private void btHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Opens Spus.chm from the entry assembly's folder, the same file that
				// SetingForm_Load gives to spusHelp for F1 help.
				System.Windows.Forms.Help.ShowHelp(this,System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + "\\Spus.chm");
			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show("加载帮助文档失败！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		/// <summary>
		/// Bound to the Closed event in InitializeComponent; it takes no action.
		/// </summary>
		private void SettingForm_Closed(object sender, System.EventArgs e)
		{
		}
		/// <summary>
		/// Any opened page that rejects its values cancels the close. Otherwise, if any page
		/// reports a change, Yes saves and resets, No only resets, and Cancel keeps the form open.
		/// With no changes, the form is reset directly.
		/// </summary>
		private void SettingForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				string Msg = "";
				if(!this.SaveToMemoryOnExit(out Msg))
				{
					System.Windows.Forms.MessageBox.Show(Msg,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
					e.Cancel = true;
					return;
				}
				bool IsModified = false;
				IsModified = this.NeedToSave();
				if(IsModified)
				{
					switch(MessageBox.Show("退出前保存您的设置么？","自动更新服务端",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question))
					{
						case DialogResult.Yes:
							// If SaveToDisk throws, the catch below shows the error. e.Cancel
							// stays false, so the close goes ahead without ExitNoSave running.
							this.SaveToDisk();
							MessageBox.Show("保存成功！","自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Information);
							ExitNoSave();
							break;
						case DialogResult.No:
							ExitNoSave();
							break;
						case DialogResult.Cancel:
							e.Cancel = true;
							break;
					}//switch
				}
				else
				{
					ExitNoSave();
				}
			}
			catch(Exception err)
			{
				MessageBox.Show("运行异常！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		/// <summary>
		/// Asks the opened pages in the order subscription, update, other settings, network, server
		/// registration, and returns at the first page reporting a change. The log, client view,
		/// setup check, patch management, export and import pages are never asked.
		/// </summary>
		private bool NeedToSave()
		{
			try
			{
				if(null != ctrlSubSetting)
				{
					if(ctrlSubSetting.HasChanged())return true;
				}
				if(null != ctrlUpdateSetting)
				{
					if(ctrlUpdateSetting.HasChanged())return true;
				}
				if(null != ctrlBaseSetting)
				{
					if(ctrlBaseSetting.HasChanged())return true;
				}
				if(null != ctrlNetSetting)
				{
					if(ctrlNetSetting.HasChanged())return true;
				}
				if(null != ctrlRegServer)
				{
					if(ctrlRegServer.HasChanged())return true;
				}
				return false;
			}
			catch(Exception err)
			{
				throw new Exception(err.Message);
			}
		}
		/// <summary>
		/// Resets the form for its next opening: state flags are reset and the cached pages are
		/// dropped, so they are rebuilt from the configuration. The setup check, client view, patch
		/// management, export, import and server registration pages are kept.
		/// </summary>
		private void ExitNoSave()
		{
			try
			{
				GloableVariables.isActive = false;
				GloableVariables.isFirst = true;
				this.Top =1000;
				this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
				ctrlBaseSetting = null;
				ctrlLogView = null;
				ctrlUpdateSetting = null;
				ctrlSubSetting = null;
				ctrlNetSetting = null;
			}
			catch(Exception err)
			{
				throw new Exception(err.Message);
			}
		}
		/// <summary>
		/// Turns the server page's entries into parallel name and type arrays for SPHandle. The
		/// page is told its data is saved only after the database call succeeds.
		/// </summary>
		private bool SaveRegServerInfo()
		{
			if(null != ctrlRegServer)
			{
				TelnoVoDbAccess.SPHandle objSPHandle=new UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle();
				string[] Arrin = ctrlRegServer.RegServerInfo;
				// An empty list means deleting all stored server information, and the result of
				// that deletion is returned.
				if(Arrin.Length<1) return objSPHandle.DeleteServerInfo();
				string[] ArrName = new string[Arrin.Length];
				string[] ArrType = new string[Arrin.Length];
				string[] strTemp;
				for(int i =0; i <Arrin.Length;i++)
				{
					// Each entry is split as name|type. For example, "srv01|APP&DB" gives the name
					// "srv01" and the type code "3". An entry without a '|' has no second part, so
					// reading strTemp[1] throws.
					strTemp = Arrin[i].Split('|');
					ArrName[i] = strTemp[0];
					// Type texts map to codes: APP gives "1", DB gives "2" and APP&DB gives "3".
					// The comparison is exact and case-sensitive.
					if(strTemp[1] == "APP")
					{
						ArrType[i] = "1";
					}
					else
					{
						if(strTemp[1] == "DB")
						{
							ArrType[i] = "2";
						}
						else
						{
							if(strTemp[1] == "APP&DB")
							{
								ArrType[i] = "3";
							}
							else
							{
								// Any other type text throws and aborts the whole save, so nothing
								// is sent to the database.
								throw new Exception("服务器["+strTemp[0]+"]类型信息错误！");
							}
						}
					}
				}
				if(objSPHandle.SaveServerInfo(ArrName,ArrType))
				{
					ctrlRegServer.SavedServerInfo();
					return true;
				}
				else
				{
					return false;
				}
			}
			else return false;
		}
		/// <summary>
		/// A click on the form's own surface calls ShrinkShow on the subscription page, but only if
		/// that page has been created.
		/// </summary>
		private void SettingForm_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(null != ctrlSubSetting)ctrlSubSetting.ShrinkShow();
			}
			catch(Exception err)
			{
				MessageBox.Show("运行异常！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		/// <summary>
		/// Bound to pnlMain.Leave in InitializeComponent; it takes no action.
		/// </summary>
		private void pnlMain_Leave(object sender, System.EventArgs e)
		{
		}
	}
}
