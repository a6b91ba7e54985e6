/*
 * Settings panel for the download thread count, the client download source (an HTTP storage folder
 * or an FTP path), the backup folder and the daily tool-update time. The first three live in the
 * shared in-memory GloableVariables.ConfigDom under /configuration/css/othersetting. Load copies
 * them into the controls and SaveValue writes them back, while the update time goes straight to
 * SpusTask.xml through GetWebUpdateTime and SaveWebUpdateTime. HasChanged compares ConfigDom with
 * SpusConfig.xml on disk and the shown time with SpusTask.xml, so control edits other than the
 * time count as changes only after SaveValue has put them into ConfigDom. Choosing a new HTTP
 * storage folder takes effect at once: btDialog_Click copies patches, retargets the IIS virtual
 * directory and stores the path through SPHandle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;	
using System.DirectoryServices;
using UFIDA.TelnoVo.TelnoVoDbAccess;
using UFIDA.TelnoVo.TaskManage;

namespace UFIDA.TelnoVo.UserControls
{
	public class CtrlBaseSetting : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblLocalPath;
		/// <summary>
		/// FTP path, visible only while the FTP option is checked; Load fills it from localpath
		/// whatever the provide type.
		/// </summary>
		private System.Windows.Forms.TextBox txtLocalPath;
		private System.Windows.Forms.Button btFindDialog;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// One folder dialog shared by the FTP path button and the backup path button.
		/// </summary>
		private System.Windows.Forms.FolderBrowserDialog findFolder;
		private System.Windows.Forms.Label lblShowThread;
		private System.Windows.Forms.RadioButton radioButtonHttp;
		private System.Windows.Forms.RadioButton radioButtonFtp;
		private System.Windows.Forms.Label labelFtpWaring;
		private System.Windows.Forms.Label labelFtpWaring2;
		/// <summary>
		/// The designer limits this to 1 through 30, starting at 1; SaveValue stores its Value as
		/// the threadnum attribute.
		/// </summary>
		private System.Windows.Forms.NumericUpDown txtThreadNumber;
		private System.Windows.Forms.Label lblWebUpdate;
		private UFIDA.TelnoVo.UserControls.CtrlByDay ctrlDayWebUpdate;
		/// <summary>
		/// HTTP storage folder, read-only; it changes only through btDialog_Click, which also
		/// applies the change outside this control.
		/// </summary>
		private System.Windows.Forms.TextBox txtLocal;
		private System.Windows.Forms.Button btDialog;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtBackupPath;
		private System.Windows.Forms.Button btnBrowseDialog;
		/// <summary> 
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CtrlBaseSetting()
		{
			try
			{
				// 该调用是 Windows.Forms 窗体设计器所必需的。
				InitializeComponent();
			}
			catch(Exception ex)
			{
				// If InitializeComponent throws, the message is shown and the control is still
				// created, with fields after the failing step left null.
				MessageBox.Show("初始化BaseSetting组件的过程中出现异常，请重新启动服务！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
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
				// Errors while disposing are shown to the user instead of being passed up.
				MessageBox.Show("关闭BaseSetting组件的过程中出现异常！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		#region 组件设计器生成的代码
		/// <summary> 
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlBaseSetting));
			this.label2 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblLocalPath = new System.Windows.Forms.Label();
			this.txtLocalPath = new System.Windows.Forms.TextBox();
			this.btFindDialog = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.findFolder = new System.Windows.Forms.FolderBrowserDialog();
			this.lblShowThread = new System.Windows.Forms.Label();
			this.radioButtonHttp = new System.Windows.Forms.RadioButton();
			this.radioButtonFtp = new System.Windows.Forms.RadioButton();
			this.labelFtpWaring = new System.Windows.Forms.Label();
			this.labelFtpWaring2 = new System.Windows.Forms.Label();
			this.txtThreadNumber = new System.Windows.Forms.NumericUpDown();
			this.lblWebUpdate = new System.Windows.Forms.Label();
			this.txtLocal = new System.Windows.Forms.TextBox();
			this.btDialog = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.txtBackupPath = new System.Windows.Forms.TextBox();
			this.btnBrowseDialog = new System.Windows.Forms.Button();
			this.ctrlDayWebUpdate = new UFIDA.TelnoVo.UserControls.CtrlByDay();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtThreadNumber)).BeginInit();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.label2.ForeColor = System.Drawing.Color.Gray;
			this.label2.Image = ((System.Drawing.Image)(resources.GetObject("label2.Image")));
			this.label2.Location = new System.Drawing.Point(75, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(128, 24);
			this.label2.TabIndex = 5;
			this.label2.Text = "基本配置—>其它设置";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(600, 24);
			this.pictureBox1.TabIndex = 4;
			this.pictureBox1.TabStop = false;
			// 
			// lblLocalPath
			// 
			this.lblLocalPath.Location = new System.Drawing.Point(16, 116);
			this.lblLocalPath.Name = "lblLocalPath";
			this.lblLocalPath.Size = new System.Drawing.Size(120, 16);
			this.lblLocalPath.TabIndex = 41;
			this.lblLocalPath.Text = "供客户端下载方式：";
			// 
			// txtLocalPath
			// 
			this.txtLocalPath.Location = new System.Drawing.Point(24, 219);
			this.txtLocalPath.Name = "txtLocalPath";
			this.txtLocalPath.Size = new System.Drawing.Size(504, 21);
			this.txtLocalPath.TabIndex = 42;
			this.txtLocalPath.Visible = false;
			// 
			// btFindDialog
			// 
			this.btFindDialog.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btFindDialog.BackgroundImage")));
			this.btFindDialog.Location = new System.Drawing.Point(544, 218);
			this.btFindDialog.Name = "btFindDialog";
			this.btFindDialog.Size = new System.Drawing.Size(31, 21);
			this.btFindDialog.TabIndex = 44;
			this.btFindDialog.Text = "...";
			this.btFindDialog.Visible = false;
			this.btFindDialog.Click += new System.EventHandler(this.btFindDialog_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(116, 17);
			this.label1.TabIndex = 45;
			this.label1.Text = "下载时打开线程数：";
			// 
			// lblShowThread
			// 
			this.lblShowThread.ForeColor = System.Drawing.Color.RoyalBlue;
			this.lblShowThread.Location = new System.Drawing.Point(16, 58);
			this.lblShowThread.Name = "lblShowThread";
			this.lblShowThread.Size = new System.Drawing.Size(160, 22);
			this.lblShowThread.TabIndex = 48;
			this.lblShowThread.Text = "(默认的下载线程数:1 )";
			this.lblShowThread.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// radioButtonHttp
			// 
			this.radioButtonHttp.Checked = true;
			this.radioButtonHttp.Location = new System.Drawing.Point(24, 132);
			this.radioButtonHttp.Name = "radioButtonHttp";
			this.radioButtonHttp.Size = new System.Drawing.Size(240, 24);
			this.radioButtonHttp.TabIndex = 49;
			this.radioButtonHttp.TabStop = true;
			this.radioButtonHttp.Text = "缺省（供客户端HTTP协议下载  推荐）";
			// 
			// radioButtonFtp
			// 
			this.radioButtonFtp.Location = new System.Drawing.Point(24, 191);
			this.radioButtonFtp.Name = "radioButtonFtp";
			this.radioButtonFtp.Size = new System.Drawing.Size(256, 24);
			this.radioButtonFtp.TabIndex = 50;
			this.radioButtonFtp.Text = "公司FTP地址（供客户端FTP协议下载）";
			this.radioButtonFtp.CheckedChanged += new System.EventHandler(this.radioButtonFtp_CheckedChanged);
			// 
			// labelFtpWaring
			// 
			this.labelFtpWaring.ForeColor = System.Drawing.Color.Red;
			this.labelFtpWaring.Location = new System.Drawing.Point(24, 248);
			this.labelFtpWaring.Name = "labelFtpWaring";
			this.labelFtpWaring.Size = new System.Drawing.Size(240, 16);
			this.labelFtpWaring.TabIndex = 51;
			this.labelFtpWaring.Text = "注意：选定地址的FTP访问路径必须为";
			this.labelFtpWaring.Visible = false;
			// 
			// labelFtpWaring2
			// 
			this.labelFtpWaring2.ForeColor = System.Drawing.Color.Red;
			this.labelFtpWaring2.Location = new System.Drawing.Point(232, 248);
			this.labelFtpWaring2.Name = "labelFtpWaring2";
			this.labelFtpWaring2.Size = new System.Drawing.Size(216, 16);
			this.labelFtpWaring2.TabIndex = 52;
			this.labelFtpWaring2.Text = "ftp://(主机名)/UfidaSpusWarehouse";
			this.labelFtpWaring2.Visible = false;
			// 
			// txtThreadNumber
			// 
			this.txtThreadNumber.Location = new System.Drawing.Point(480, 32);
			this.txtThreadNumber.Maximum = new System.Decimal(new int[] {
			30,
			0,
			0,
			0});
			this.txtThreadNumber.Minimum = new System.Decimal(new int[] {
			1,
			0,
			0,
			0});
			this.txtThreadNumber.Name = "txtThreadNumber";
			this.txtThreadNumber.Size = new System.Drawing.Size(96, 21);
			this.txtThreadNumber.TabIndex = 53;
			this.txtThreadNumber.Value = new System.Decimal(new int[] {
			1,
			0,
			0,
			0});
			this.txtThreadNumber.TextChanged += new System.EventHandler(this.txtThreadNumber_TextChanged);
			// 
			// lblWebUpdate
			// 
			this.lblWebUpdate.Location = new System.Drawing.Point(16, 86);
			this.lblWebUpdate.Name = "lblWebUpdate";
			this.lblWebUpdate.Size = new System.Drawing.Size(116, 19);
			this.lblWebUpdate.TabIndex = 54;
			this.lblWebUpdate.Text = "工具升级检测时刻：";
			// 
			// ctrlDayWebUpdate
			// 
			this.ctrlDayWebUpdate.Location = new System.Drawing.Point(424, 80);
			this.ctrlDayWebUpdate.Name = "ctrlDayWebUpdate";
			this.ctrlDayWebUpdate.Size = new System.Drawing.Size(152, 30);
			this.ctrlDayWebUpdate.TabIndex = 55;
			// 
			// txtLocal
			// 
			this.txtLocal.BackColor = System.Drawing.SystemColors.HighlightText;
			this.txtLocal.Location = new System.Drawing.Point(24, 164);
			this.txtLocal.Name = "txtLocal";
			this.txtLocal.ReadOnly = true;
			this.txtLocal.Size = new System.Drawing.Size(504, 21);
			this.txtLocal.TabIndex = 57;
			// 
			// btDialog
			// 
			this.btDialog.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btDialog.BackgroundImage")));
			this.btDialog.Location = new System.Drawing.Point(544, 164);
			this.btDialog.Name = "btDialog";
			this.btDialog.Size = new System.Drawing.Size(31, 21);
			this.btDialog.TabIndex = 44;
			this.btDialog.Text = "...";
			this.btDialog.Click += new System.EventHandler(this.btDialog_Click);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(16, 276);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(161, 12);
			this.label3.TabIndex = 58;
			this.label3.Text = "导出或备份文件的存放路径：";
			// 
			// txtBackupPath
			// 
			this.txtBackupPath.BackColor = System.Drawing.SystemColors.HighlightText;
			this.txtBackupPath.Location = new System.Drawing.Point(26, 301);
			this.txtBackupPath.Name = "txtBackupPath";
			this.txtBackupPath.ReadOnly = true;
			this.txtBackupPath.Size = new System.Drawing.Size(504, 21);
			this.txtBackupPath.TabIndex = 59;
			// 
			// btnBrowseDialog
			// 
			this.btnBrowseDialog.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnBrowseDialog.BackgroundImage")));
			this.btnBrowseDialog.Location = new System.Drawing.Point(545, 300);
			this.btnBrowseDialog.Name = "btnBrowseDialog";
			this.btnBrowseDialog.Size = new System.Drawing.Size(31, 21);
			this.btnBrowseDialog.TabIndex = 60;
			this.btnBrowseDialog.Text = "...";
			this.btnBrowseDialog.Click += new System.EventHandler(this.btnBrowseDialog_Click);
			// 
			// CtrlBaseSetting
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.btnBrowseDialog);
			this.Controls.Add(this.txtBackupPath);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtLocal);
			this.Controls.Add(this.ctrlDayWebUpdate);
			this.Controls.Add(this.lblWebUpdate);
			this.Controls.Add(this.txtThreadNumber);
			this.Controls.Add(this.labelFtpWaring2);
			this.Controls.Add(this.labelFtpWaring);
			this.Controls.Add(this.radioButtonFtp);
			this.Controls.Add(this.radioButtonHttp);
			this.Controls.Add(this.lblShowThread);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btFindDialog);
			this.Controls.Add(this.txtLocalPath);
			this.Controls.Add(this.lblLocalPath);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.btDialog);
			this.Name = "CtrlBaseSetting";
			this.Size = new System.Drawing.Size(600, 330);
			this.Load += new System.EventHandler(this.CtrlBaseSetting_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtThreadNumber)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Copies the controls into ConfigDom only and writes nothing to disk. It returns true with
		/// a success message, or false with the exception text in Msg.
		/// </summary>
		public bool SaveValue(out string Msg)
		{
			try
			{
				// A missing localpath or threadnum node gives null here, and the
				// NullReferenceException that follows becomes a false return.
				XmlElement objElLocal = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/othersetting/localpath");
				XmlElement objElBackup = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/othersetting/backuppath");
				XmlElement objElThread = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/othersetting/threadnum");

				if(radioButtonHttp.Checked == true)
				{
					// Paths are trimmed and lower-cased before storing, e.g. " D:\Patches "
					// becomes "d:\patches".
					objElLocal.SetAttribute("value",txtLocal.Text.Trim().ToLower());
					objElLocal.SetAttribute("providetype","http");
				}
				else
				{
					objElLocal.SetAttribute("value",txtLocalPath.Text.Trim().ToLower());
					objElLocal.SetAttribute("providetype","ftp");
				}
				objElThread.SetAttribute("value",txtThreadNumber.Value.ToString().Trim());


				// When the config has no backuppath, the element is created and appended under
				// othersetting; that parent must exist or the save fails.
				if(objElBackup == null)
				{
					objElBackup = GloableVariables.ConfigDom.CreateElement("backuppath");
					objElBackup.SetAttribute("value",txtBackupPath.Text.Trim().ToLower());
					GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/othersetting").AppendChild(objElBackup);
					// Folder creation and rights run on every save, after ConfigDom is already
					// updated, so a cacls failure returns false while the new values stay in
					// memory.
					CaclsBackupFolder(objElBackup.GetAttribute("value"));
				}
				else
				{
					objElBackup.SetAttribute("value",txtBackupPath.Text.Trim().ToLower());
					CaclsBackupFolder(txtBackupPath.Text.Trim().ToLower());
				}

				Msg = "保存成功!";
				return true;
			}
			catch(Exception e)
			{
				Msg = "其他配置保存失败：" + e.Message;
				return false;
			}

		}

		/// <summary>
		/// Creates the backup folder if it is missing and adds change rights for the web server's
		/// accounts (IIS_IUSRS) with cacls, keeping the folder's other entries. A failure is passed
		/// on, so saving reports it.
		/// </summary>
		private void CaclsBackupFolder(string StrBackupPath)
		{
			try
			{
				// An empty path makes Directory.Exists false and CreateDirectory throw, so a blank
				// backup path fails the save.
				if(!Directory.Exists(StrBackupPath))
				{ 
					Directory.CreateDirectory(StrBackupPath); 
				}

				//修改备份帐套目录属性.  
				Command.Execute("cacls", "\"" + StrBackupPath + "\" /E /G IIS_IUSRS:C", "y");
				
				// The backup subfolder is created and opened the same way under the chosen folder,
				// so both levels get the same rights.
				StrBackupPath = StrBackupPath + "\\backup";
				if(!Directory.Exists(StrBackupPath))
				{ 
					Directory.CreateDirectory(StrBackupPath); 
				}

				//修改备份帐套目录属性.  
				Command.Execute("cacls", "\"" + StrBackupPath + "\" /E /G IIS_IUSRS:C", "y"); 
			}
			catch(Exception e)
			{
				throw new Exception("设置备份目录的过程中出现异常->" + e.Message);
			}
		}

		/// <summary>
		/// Fills the controls in a fixed order, and any exception shows a message and skips every
		/// later step. For example, a stored threadnum of 40 exceeds the 1 to 30 range, the Value
		/// assignment throws, and the download mode, paths and time keep their designer defaults.
		/// </summary>
		private void CtrlBaseSetting_Load(object sender, System.EventArgs e)
		{
			try
			{
				XmlElement objEl = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/othersetting/localpath");
				XmlElement objEl1 = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/othersetting/threadnum");
					
				// A missing localpath or threadnum node, or a missing attribute on either, throws
				// here before any control is filled.
				string strValue = objEl.Attributes.GetNamedItem("value").Value.Trim();
				string strProvideType = objEl.Attributes.GetNamedItem("providetype").Value.Trim();
				string strThreads = objEl1.Attributes.GetNamedItem("value").Value.Trim();

				objEl = null;
				objEl1 = null;

				txtLocalPath.Text = strValue;
				txtThreadNumber.Value = Convert.ToInt32(strThreads);

				// The compare ignores case because SaveValue stores "ftp" lower-case. Checking
				// radioButtonFtp fires radioButtonFtp_CheckedChanged, which also hides the HTTP
				// folder box and its button.
				if(strProvideType.ToUpper() == "FTP")
				{
					txtLocalPath.Visible = true;
					btFindDialog.Visible = true;
					labelFtpWaring.Visible = true;
					labelFtpWaring2.Visible = true;
					radioButtonFtp.Checked = true;
				}
				else
				{
					txtLocalPath.Visible = false;
					btFindDialog.Visible = false;
					labelFtpWaring.Visible = false;
					labelFtpWaring2.Visible = false;
					radioButtonFtp.Checked = false;
				}


				string strSystemDirectory = System.Environment.SystemDirectory;
				string[] strDriver= strSystemDirectory.Split('\\');  
				// The HTTP folder and backup folder shown come from SPHandle, not from the
				// localpath and backuppath attributes in ConfigDom.
				SPHandle objSPHandle = new SPHandle();
				txtLocal.Text = objSPHandle.GetSpStoragePath();
				txtBackupPath.Text = objSPHandle.GetSpBackupPath();

				lblShowThread.Text = "(默认的下载线程数:1 )";

				
				string strHour, strMin;
				// Throws when SpusTask.xml or its update task is missing, which leaves the time
				// control unset.
				GetWebUpdateTime(out strHour,out strMin);
				ctrlDayWebUpdate.SetValue(strHour,strMin);

			}
			catch(Exception ex)
			{
				MessageBox.Show("运行异常！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Finds the task whose parameters attribute equals the key exactly, trailing bar included,
		/// and returns its trigger's hour and minute strings unchanged.
		/// </summary>
		private void GetWebUpdateTime( out string strHour,out string strMin)
		{
			try
			{
				XmlDocument objXmlDoc = new XmlDocument();
				string StrWebUpdatePara = "UFIDA.TelnoVo.TaskManage.TaskOperator|ExecUpdateClient|";
				objXmlDoc.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\UFIDASPUS\\css\\SpusTask.xml");
				XmlElement objELTrigger = (XmlElement)objXmlDoc.DocumentElement.SelectSingleNode("/spustasklist/css/task[@parameters='" + StrWebUpdatePara + "']/trigger");
				strHour = objELTrigger.Attributes.GetNamedItem("starthour").Value;
				strMin = objELTrigger.Attributes.GetNamedItem("startminute").Value;
			}
			catch(Exception e)
			{
				throw new Exception("从SpusTask.xml中获取工具自动升级时刻的过程中出现异常--〉" + e.Message);
			}
		}

		/// <summary>
		/// Unlike SaveValue, this writes straight to SpusTask.xml, and it calls
		/// TaskManager.CalculateRunTime only after the file is saved.
		/// </summary>
		public void SaveWebUpdateTime()
		{
			try
			{
				XmlDocument objXmlDoc = new XmlDocument();
				string StrWebUpdatePara = "UFIDA.TelnoVo.TaskManage.TaskOperator|ExecUpdateClient|{0}";
				// Replacing {0} with an empty string gives
				// "UFIDA.TelnoVo.TaskManage.TaskOperator|ExecUpdateClient|", the same key
				// GetWebUpdateTime searches for.
				StrWebUpdatePara = StrWebUpdatePara.Replace("{0}","");

				objXmlDoc.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\UFIDASPUS\\css\\SpusTask.xml");
				XmlElement objELTrigger = (XmlElement)objXmlDoc.DocumentElement.SelectSingleNode("/spustasklist/css/task[@parameters='" + StrWebUpdatePara + "']/trigger");

                // A second lookup by task name. Both triggers get the same hour and minute, and if
                // either is missing the method throws before the file is saved.
                XmlElement objELTrigger5 = (XmlElement)objXmlDoc.DocumentElement.SelectSingleNode("/spustasklist/css/task[@name='ExecUpdateClient']/trigger");

				objELTrigger.Attributes.GetNamedItem("starthour").Value = ctrlDayWebUpdate.GetHour();
				objELTrigger.Attributes.GetNamedItem("startminute").Value = ctrlDayWebUpdate.GetMinute();
                objELTrigger5.Attributes.GetNamedItem("starthour").Value = ctrlDayWebUpdate.GetHour();
                objELTrigger5.Attributes.GetNamedItem("startminute").Value = ctrlDayWebUpdate.GetMinute();
				objXmlDoc.Save(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\UFIDASPUS\\css\\SpusTask.xml");

				TaskManager objTaskManager = new TaskManager();
				int nCode = 0;
				objTaskManager.CalculateRunTime(ref nCode);
			}
			catch(Exception e)
			{
				throw new Exception("其它配置中，保存工具升级时刻的过程中发生异常--〉" + e.Message);
			}
		}

		/// <summary>
		/// There is no try/catch here, so a missing SpusConfig.xml, SpusTask.xml or othersetting
		/// node throws to the caller.
		/// </summary>
		public bool HasChanged()
		{
			//判断是否有了改变
			XmlElement objEltmp = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/othersetting");
			XmlDocument objConfigxDoc = new XmlDocument();
			objConfigxDoc.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\ufidaspus\\css\\SpusConfig.xml");
			XmlElement objEltmp1 = (XmlElement)objConfigxDoc.DocumentElement.SelectSingleNode("/configuration/css/othersetting");

			// Upper-casing both sides makes the compare ignore case, matching the lower-cased
			// paths SaveValue writes. Any other difference, including attribute order, counts as a
			// change.
			if(objEltmp.OuterXml.ToUpper() == objEltmp1.OuterXml.ToUpper())
			{
				string strHour, strMin;
				this.GetWebUpdateTime(out strHour,out strMin);

				// The time strings are compared exactly, so "8" and "08" would count as different.
				if(strHour == ctrlDayWebUpdate.GetHour() && strMin == ctrlDayWebUpdate.GetMinute())
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Only puts the chosen FTP path into the text box; it reaches ConfigDom when SaveValue
		/// runs.
		/// </summary>
		private void btFindDialog_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(findFolder.ShowDialog() == DialogResult.OK)
				{
					txtLocalPath.Text = findFolder.SelectedPath;
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show("运行异常！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Shows either the FTP path controls or the HTTP folder box and button. The handler runs
		/// both when the user clicks and when Load checks the FTP option.
		/// </summary>
		private void radioButtonFtp_CheckedChanged(object sender, System.EventArgs e)
		{
			try
			{
				if(((RadioButton)sender).Checked == true)
				{
					txtLocalPath.Visible = true;
					btFindDialog.Visible = true;
					labelFtpWaring.Visible = true;
					labelFtpWaring2.Visible = true;
					radioButtonHttp.Checked = false;

					txtLocal.Visible = false;
					btDialog.Visible = false;
				}
				else
				{
					txtLocalPath.Visible = false;
					btFindDialog.Visible = false;
					labelFtpWaring.Visible = false;
					labelFtpWaring2.Visible = false;
					radioButtonHttp.Checked = true;
					txtLocal.Visible = true;
					btDialog.Visible = true;
				}							
			}
			catch(Exception ex)
			{
				MessageBox.Show("运行异常！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// If the text is empty or not a number, the value is reset to the minimum of 1 and
		/// selected for retyping. A value outside 1 to 30 only gets focus and selection.
		/// </summary>
		private void txtThreadNumber_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				if(GloableVariables.IsNumber(txtThreadNumber.Text.Trim()) == false || txtThreadNumber.Text.Trim().Length == 0)
				{
					txtThreadNumber.Focus();
					txtThreadNumber.Value = txtThreadNumber.Minimum;
					txtThreadNumber.Select(0,txtThreadNumber.Value.ToString().Length);
				}

				if(Convert.ToInt32(txtThreadNumber.Value) > txtThreadNumber.Maximum || Convert.ToInt32(txtThreadNumber.Value) < txtThreadNumber.Minimum)
				{
					txtThreadNumber.Focus();
					txtThreadNumber.Select(0,txtThreadNumber.Value.ToString().Length);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show("运行异常！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Unlike the other folder pickers, this one applies its change at once instead of waiting
		/// for SaveValue.
		/// </summary>
		private void btDialog_Click(object sender, System.EventArgs e)
		{
			string str = txtLocal.Text;
			string strNew = "";
			FolderBrowserDialog dialog = new FolderBrowserDialog();			
			if(dialog.ShowDialog() == DialogResult.OK)
			{
				strNew = dialog.SelectedPath;
				// Picking the current folder again, ignoring case and outer spaces, does nothing.
				if(strNew.ToUpper().Trim() == str.ToUpper().Trim())
				{
					return;
				}

				DirectoryEntry entry = null;
				try
				{
					string strServer = "localhost";   
					// Walks the local IIS metabase through ADSI, going through each site and then
					// each site's root virtual directory, looking for a child named
					// UfidaSpusWarehouse. Any error in the walk leaves entry null, which leads to
					// the failure message.
					DirectoryEntry rootEntry = 
							  new DirectoryEntry("IIS://"+strServer+"/W3SVC");
					{   
						foreach(DirectoryEntry serverEntry in
									rootEntry.Children)
						{
							if(serverEntry.SchemaClassName == "IIsWebServer")
							{
								foreach(DirectoryEntry rootVDir in
											serverEntry.Children)
								{
									if(rootVDir.SchemaClassName =="IIsWebVirtualDir")
									{
										// Each match overwrites the last one, so the virtual
										// directory from the last site that has one is used; a
										// site root without one is skipped.
										try
										{
											entry = rootVDir.Children.Find("UfidaSpusWarehouse","IIsWebVirtualDir");
										}
										catch
										{}
									}
								}
							}
						}
					}
				}
				catch
				{
					entry = null;
				}

				if(entry != null)
				{
					formCopySp fCopy = new formCopySp();
					fCopy.SourceDirectory = str;
					fCopy.DestDirectory = strNew;
					// Centers the copy dialog over the parent form with a small offset. For
					// example, Top 100, Height 400 and a dialog height of 200 give 100 + 200 - 100
					// + 25 = 225.
					fCopy.top = this.ParentForm.Top + this.ParentForm.Height/2 - fCopy.Height/2 + 25;
					fCopy.left = this.ParentForm.Left + this.ParentForm.Width/2 - fCopy.Width/2 + 30;
					fCopy.ShowDialog();
					// The copy form's Tag holds a count that is read after the form closes; above
					// zero, the message asks for the remaining patches to be copied by hand. The
					// IIS path and the stored path change whether or not every copy succeeded.
					int nCount = int.Parse(fCopy.Tag.ToString());
					entry.Properties["path"].Value = strNew;
					entry.CommitChanges();
					txtLocal.Text = strNew;
					SPHandle objSPHandle = new SPHandle();
					objSPHandle.SetSpStoragePath(strNew);

					if(nCount > 0 )
					{
						MessageBox.Show("设置补丁存储位置已成功，但有部分补丁没复制到新的存储位置。\n请手工将 " + str + " 目录下的补丁\n复制到 " + strNew + " 目录下。","自动更新服务端",
							MessageBoxButtons.OK,MessageBoxIcon.Information);
					}
					else
					{
						MessageBox.Show("设置补丁存储位置成功!","自动更新服务端",
							MessageBoxButtons.OK,MessageBoxIcon.Information);
					}
				}
				else
				{
					MessageBox.Show("设置补丁存储位置失败，请确认本机UfidaSpusWarehouse虚拟目录是否存在！","自动更新服务端",
						MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				}
			}
		}

		/// <summary>
		/// Only fills the text box; the folder is created and given rights when SaveValue runs.
		/// </summary>
		private void btnBrowseDialog_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(findFolder.ShowDialog() == DialogResult.OK)
				{
					txtBackupPath.Text = findFolder.SelectedPath;
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show("运行异常！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}



	}
}
