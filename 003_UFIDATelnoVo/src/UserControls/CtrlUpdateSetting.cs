/*
 * Loads the update-check options from the shared configuration XML in GloableVariables.ConfigDom,
 * and the patch-distribution flags from the database through SPHandle, then writes both back. On
 * Load, InitCmbType fills the schedule combo with MyItem entries valued "1" to "4", and
 * InitSetting reads the attributes. When timed checks are on, InitSetting calls InitOnTime, which
 * picks the combo entry and shows the matching schedule control in pnlTime. SaveValue writes the
 * options into the same in-memory DOM, registers or switches off a scheduled trigger through
 * TaskManager, and stores three database settings. HasChanged compares the in-memory updatesetting
 * element with the copy on disk.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.ServiceProcess;

namespace UFIDA.TelnoVo.UserControls
{
	/// <summary>
	/// Update 的摘要说明。
	/// </summary>
	public class CtrlUpdateSetting : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblCaption;
        private System.Windows.Forms.PictureBox picCaption;
        private System.Windows.Forms.PictureBox picBox;
        private System.Windows.Forms.CheckBox chkOpenWindow;
        private System.Windows.Forms.CheckBox chkOnTime;
        private System.Windows.Forms.Label lblSelect;
        private System.Windows.Forms.ComboBox cmbType;
        /// <summary>
        /// The four schedule controls stay null until they are first needed. InitOnTime or
        /// cmbType_SelectedIndexChanged creates each one, and it is then reused for the life of
        /// this control. At most one of them sits in pnlTime at a time.
        /// </summary>
        private CtrlByDay ctrlByDay = null;
        private CtrlByWeek ctrlByWeek = null;
        private CtrlByMonth ctrlByMonth = null;
        private CtrlByTime ctrlByTime = null;
        private System.Windows.Forms.Panel pnlTime;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.Label lblOther;
        private System.Windows.Forms.CheckBox chkUpdateDB;
        private System.Windows.Forms.Panel pnDb;
        private System.Windows.Forms.CheckBox chkAutoDownLoad;
        private System.Windows.Forms.RadioButton rbtClient;
        private System.Windows.Forms.RadioButton rbtAll;
        private System.Windows.Forms.Label label2;
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;

		/// <summary>
		/// A failure inside InitializeComponent is shown in a message box instead of propagating,
		/// so construction still completes.
		/// </summary>
		public CtrlUpdateSetting()
		{
			//该调用是 Windows.Forms 窗体设计器所必需的。
			
            try
            {
                InitializeComponent();
            }
            catch(System.Exception ex)
            {
                MessageBox.Show("初始化UpdateSetting的过程中出现异常，请重新启动服务！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
            }
		}

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Errors while releasing resources are reported in a message box and not rethrown, so
			// the caller's dispose sequence carries on.
			try
			{
                if(disposing)
                {
                    if (components != null) 
                    {
                        components.Dispose();
                    }
                    // The schedule controls not on the panel at this moment are disposed too.
                    foreach (Control schedule in new Control[] { ctrlByDay, ctrlByWeek, ctrlByMonth, ctrlByTime })
                        if (schedule != null) schedule.Dispose();
                }
                base.Dispose( disposing );
			}
            catch(System.Exception ex)
            {
                MessageBox.Show("关闭UpdateSetting组件的过程中出现异常！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
            }
		}

		#region 组件设计器生成的代码
		/// <summary> 
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlUpdateSetting));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblCaption = new System.Windows.Forms.Label();
			this.picCaption = new System.Windows.Forms.PictureBox();
			this.picBox = new System.Windows.Forms.PictureBox();
			this.chkOpenWindow = new System.Windows.Forms.CheckBox();
			this.chkOnTime = new System.Windows.Forms.CheckBox();
			this.lblSelect = new System.Windows.Forms.Label();
			this.cmbType = new System.Windows.Forms.ComboBox();
			this.pnlTime = new System.Windows.Forms.Panel();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.lblOther = new System.Windows.Forms.Label();
			this.chkUpdateDB = new System.Windows.Forms.CheckBox();
			this.pnDb = new System.Windows.Forms.Panel();
			this.rbtClient = new System.Windows.Forms.RadioButton();
			this.rbtAll = new System.Windows.Forms.RadioButton();
			this.chkAutoDownLoad = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picCaption)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			this.pnDb.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(616, 24);
			this.pictureBox1.TabIndex = 4;
			this.pictureBox1.TabStop = false;
			// 
			// lblCaption
			// 
			this.lblCaption.Location = new System.Drawing.Point(10, 36);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(80, 12);
			this.lblCaption.TabIndex = 6;
			this.lblCaption.Text = "更新频率设置";
			// 
			// picCaption
			// 
			this.picCaption.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("picCaption.BackgroundImage")));
			this.picCaption.Location = new System.Drawing.Point(93, 38);
			this.picCaption.Name = "picCaption";
			this.picCaption.Size = new System.Drawing.Size(523, 8);
			this.picCaption.TabIndex = 7;
			this.picCaption.TabStop = false;
			// 
			// picBox
			// 
			this.picBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("picBox.BackgroundImage")));
			this.picBox.Location = new System.Drawing.Point(13, 50);
			this.picBox.Name = "picBox";
			this.picBox.Size = new System.Drawing.Size(40, 32);
			this.picBox.TabIndex = 8;
			this.picBox.TabStop = false;
			// 
			// chkOpenWindow
			// 
			this.chkOpenWindow.Location = new System.Drawing.Point(70, 59);
			this.chkOpenWindow.Name = "chkOpenWindow";
			this.chkOpenWindow.Size = new System.Drawing.Size(216, 21);
			this.chkOpenWindow.TabIndex = 9;
			this.chkOpenWindow.Text = "开机时检测更新";
			// 
			// chkOnTime
			// 
			this.chkOnTime.Location = new System.Drawing.Point(70, 83);
			this.chkOnTime.Name = "chkOnTime";
			this.chkOnTime.Size = new System.Drawing.Size(106, 21);
			this.chkOnTime.TabIndex = 11;
			this.chkOnTime.Text = "定时检测更新";
			// 
			// lblSelect
			// 
			this.lblSelect.Location = new System.Drawing.Point(174, 125);
			this.lblSelect.Name = "lblSelect";
			this.lblSelect.Size = new System.Drawing.Size(72, 16);
			this.lblSelect.TabIndex = 13;
			this.lblSelect.Text = "选择频率：";
			// 
			// cmbType
			// 
			this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbType.Items.AddRange(new object[] {
                                                         "每月",
                                                         "每周",
                                                         "每日",
                                                         "固定间隔"});
			this.cmbType.Location = new System.Drawing.Point(240, 83);
			this.cmbType.Name = "cmbType";
			this.cmbType.Size = new System.Drawing.Size(352, 20);
			this.cmbType.TabIndex = 15;
			this.cmbType.SelectedIndexChanged += new System.EventHandler(this.cmbType_SelectedIndexChanged);
			// 
			// pnlTime
			// 
			this.pnlTime.Location = new System.Drawing.Point(69, 115);
			this.pnlTime.Name = "pnlTime";
			this.pnlTime.Size = new System.Drawing.Size(523, 30);
			this.pnlTime.TabIndex = 31;
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox2.BackgroundImage")));
			this.pictureBox2.Location = new System.Drawing.Point(16, 176);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(36, 40);
			this.pictureBox2.TabIndex = 34;
			this.pictureBox2.TabStop = false;
			// 
			// pictureBox3
			// 
			this.pictureBox3.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox3.BackgroundImage")));
			this.pictureBox3.Location = new System.Drawing.Point(96, 160);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(520, 8);
			this.pictureBox3.TabIndex = 33;
			this.pictureBox3.TabStop = false;
			// 
			// lblOther
			// 
			this.lblOther.Location = new System.Drawing.Point(12, 159);
			this.lblOther.Name = "lblOther";
			this.lblOther.Size = new System.Drawing.Size(84, 12);
			this.lblOther.TabIndex = 32;
			this.lblOther.Text = "其它相关参数";
			// 
			// chkUpdateDB
			// 
			this.chkUpdateDB.Location = new System.Drawing.Point(70, 278);
			this.chkUpdateDB.Name = "chkUpdateDB";
			this.chkUpdateDB.Size = new System.Drawing.Size(216, 21);
			this.chkUpdateDB.TabIndex = 35;
			this.chkUpdateDB.Text = "我要从本机升级数据库服务器";
			this.chkUpdateDB.Visible = false;
			// 
			// pnDb
			// 
			this.pnDb.Controls.Add(this.rbtClient);
			this.pnDb.Controls.Add(this.rbtAll);
			this.pnDb.Location = new System.Drawing.Point(72, 208);
			this.pnDb.Name = "pnDb";
			this.pnDb.Size = new System.Drawing.Size(208, 56);
			this.pnDb.TabIndex = 36;
			this.pnDb.Visible = false;
			// 
			// rbtClient
			// 
			this.rbtClient.Location = new System.Drawing.Point(23, 24);
			this.rbtClient.Name = "rbtClient";
			this.rbtClient.Size = new System.Drawing.Size(129, 24);
			this.rbtClient.TabIndex = 1;
			this.rbtClient.TabStop = true;
			this.rbtClient.Text = "按客户端订阅分发";
			// 
			// rbtAll
			// 
			this.rbtAll.Checked = true;
			this.rbtAll.Location = new System.Drawing.Point(23, 3);
			this.rbtAll.Name = "rbtAll";
			this.rbtAll.Size = new System.Drawing.Size(97, 24);
			this.rbtAll.TabIndex = 0;
			this.rbtAll.TabStop = true;
			this.rbtAll.Text = "所有补丁分发";
			// 
			// chkAutoDownLoad
			// 
			this.chkAutoDownLoad.Location = new System.Drawing.Point(70, 176);
			this.chkAutoDownLoad.Name = "chkAutoDownLoad";
			this.chkAutoDownLoad.Size = new System.Drawing.Size(210, 24);
			this.chkAutoDownLoad.TabIndex = 37;
			this.chkAutoDownLoad.Text = "客户端补丁自动安装";
			this.chkAutoDownLoad.CheckedChanged += new System.EventHandler(this.chkAutoDownLoad_CheckedChanged);
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.label2.ForeColor = System.Drawing.Color.Gray;
			this.label2.Image = ((System.Drawing.Image)(resources.GetObject("label2.Image")));
			this.label2.Location = new System.Drawing.Point(75, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(160, 24);
			this.label2.TabIndex = 5;
			this.label2.Text = "基本配置—>智能更新设置";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// CtrlUpdateSetting
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.chkUpdateDB);
			this.Controls.Add(this.chkAutoDownLoad);
			this.Controls.Add(this.pnDb);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.pictureBox3);
			this.Controls.Add(this.lblOther);
			this.Controls.Add(this.pnlTime);
			this.Controls.Add(this.cmbType);
			this.Controls.Add(this.lblSelect);
			this.Controls.Add(this.chkOnTime);
			this.Controls.Add(this.chkOpenWindow);
			this.Controls.Add(this.picBox);
			this.Controls.Add(this.picCaption);
			this.Controls.Add(this.lblCaption);
			this.Controls.Add(this.pictureBox1);
			this.Name = "CtrlUpdateSetting";
			this.Size = new System.Drawing.Size(600, 330);
			this.Load += new System.EventHandler(this.CtrlUpdateSetting_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picCaption)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			this.pnDb.ResumeLayout(false);
			this.ResumeLayout(false);

		}
        #endregion

        #region Form事件
        /// <summary>
        /// 初始化该窗口事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtrlUpdateSetting_Load(object sender, System.EventArgs e)
        {
            // InitCmbType must run before InitSetting. InitOnTime sets SelectedIndex against the
            // items InitCmbType adds, and the change handler casts each item to MyItem. Exceptions
            // from both calls are rethrown with prefixed messages and end up in this one message
            // box.
            try
            {
                this.InitCmbType();
                this.InitSetting();
            }
            catch(System.Exception ex)
            {
                MessageBox.Show("加载更新窗体出现异常！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
            }
        }
        #endregion

        #region 公共方法
        //初始化类别
        private void InitCmbType()
        {
            try
            {
                // The designer's plain string items are replaced here with MyItem entries.
                // cmbType_SelectedIndexChanged and SaveTimeSetting read a Value from MyItem, and
                // the entries are added in the order that InitOnTime's indexes 0 to 3 expect.
                this.cmbType.Items.Clear();
                MyItem myitemDayly = new MyItem("每日更新","1");
                MyItem myitemWeekly = new MyItem("每周更新","2");
                MyItem myitemMonthly = new MyItem("每月更新","3");
                MyItem myitemInterval = new MyItem("固定间隔","4");
                this.cmbType.Items.Add(myitemDayly);
                this.cmbType.Items.Add(myitemWeekly);
                this.cmbType.Items.Add(myitemMonthly);
                this.cmbType.Items.Add(myitemInterval);
                // After Clear the index is -1, so moving it to 0 raises SelectedIndexChanged. That
                // handler creates ctrlByDay and puts it in pnlTime, so a schedule control is
                // present even when timed checks are off.
                this.cmbType.SelectedIndex = 0;
            }
            catch(System.Exception ex)
            {
                throw new System.Exception("初始化cmbType过程中出现异常->" + ex.Message);
            }
        }

        /// <summary>
        /// 从配置文件中获取相应信息
        /// </summary>
        private void InitSetting()
        {
            try
            {
                // The XPath is absolute, so starting from DocumentElement still resolves from the
                // document root. If the element or an attribute is missing, the null dereference
                // below throws and is reported through Load's message box.
                XmlElement updateSettingNode = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/updatesetting");
                // The comparison is case-insensitive, so "Y" turns the option on as well. Any
                // other value, including an empty one, leaves it off.
                if(updateSettingNode.Attributes.GetNamedItem("updateonreset").Value.ToLower() == "y")
                {
                    this.chkOpenWindow.Checked = true;
                }
                else
                {
                    this.chkOpenWindow.Checked = false;
                }
                if(updateSettingNode.Attributes.GetNamedItem("updateattime").Value.ToLower() == "y")
                {
                    this.chkOnTime.Checked = true;
                    // InitOnTime runs only when timed checks are enabled. Otherwise the combo
                    // stays on the daily entry chosen by InitCmbType.
                    this.InitOnTime();
                }
                else
                {
                    this.chkOnTime.Checked = false;
                }
                //开始从数据表里获取打补丁的分发方式；
                UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle myHandle = new UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle();
                // The three settings are read from the database by name. The distribution mode is
                // applied only when ClientAutoDownload is exactly "1".
                string setting = myHandle.GetSettingInfo("AllSpInstall");
                string settingCHoose = myHandle.GetSettingInfo("ClientChoose");
                string strFlag= myHandle.GetSettingInfo("ClientAutoDownload");
                if (strFlag != "" && strFlag == "1")
                {
                    // Setting Checked raises CheckedChanged, which makes pnDb with the two radio
                    // buttons visible.
                    chkAutoDownLoad.Checked = true;
                    // "1" selects all-patch distribution and "0" selects per-client distribution.
                    // Any other value leaves the designer default, with rbtAll checked.
                    if (setting == "1")
                    {
                        this.rbtAll.Checked=true;
                        this.rbtClient.Checked=false;
                    }
                    else if (setting == "0")
                    {
                        this.rbtAll.Checked=false;
                        this.rbtClient.Checked=true;
                    }
                }
                else
                {
                    this.chkAutoDownLoad.Checked=false;
                }

                updateSettingNode = null;
            }
            catch(System.Exception ex)
            {
                throw new System.Exception("从配置文件中获取相应信息过程中出现异常->" + ex.Message);
            }
        }

        /// <summary>
        /// 根据配置文件中的方法和值来填充数据
        /// </summary>
        private void InitOnTime()
        {
            try
            {
                // All six attributes are read before the switch. A node missing any one of them
                // throws even if the chosen method does not use it, which is why
                // SetValueToTimeNode always writes all six.
                XmlElement timeNode = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/updatesetting/updatemethod");
                string myHour = timeNode.Attributes.GetNamedItem("hour").Value.Trim();
                string myMinute = timeNode.Attributes.GetNamedItem("minute").Value.Trim();
                string myWeekDay = timeNode.Attributes.GetNamedItem("weekday").Value.Trim();
                string myDay = timeNode.Attributes.GetNamedItem("day").Value.Trim();
                string myInterval = timeNode.Attributes.GetNamedItem("interval").Value.Trim();
                // The method value is trimmed and lowercased. "1" to "4" map to combo indexes 0 to
                // 3. For example, "3" selects index 2 and fills ctrlByMonth with the day, hour and
                // minute. Any other value leaves the current selection and panel unchanged.
                string method = timeNode.Attributes.GetNamedItem("method").Value.Trim().ToLower();
                timeNode = null;
                //根据方法设置combobox的选项设置相应的画面
                switch(method)
                {
                    case "1":
                        // Setting SelectedIndex to the value it already holds raises no change
                        // event. The explicit lazy creation and Clear/Add below therefore keep the
                        // right control in the panel in every case, before SetValue fills it.
                        this.cmbType.SelectedIndex = 0;
                        if(this.ctrlByDay == null)
                        {
                            this.ctrlByDay = new CtrlByDay();
                        }
                        this.pnlTime.Controls.Clear();
                        this.pnlTime.Controls.Add(this.ctrlByDay);
                        this.ctrlByDay.SetValue(myHour,myMinute);
                        break;
                    case "2":
                        this.cmbType.SelectedIndex = 1;
                        if(this.ctrlByWeek == null)
                        {
                            this.ctrlByWeek = new CtrlByWeek();
                        }
                        this.pnlTime.Controls.Clear();
                        this.pnlTime.Controls.Add(this.ctrlByWeek);
                        this.ctrlByWeek.SetValue(myWeekDay,myHour,myMinute);
                        break;
                    case "3":
                        this.cmbType.SelectedIndex = 2;
                        if(this.ctrlByMonth == null)
                        {
                            this.ctrlByMonth = new CtrlByMonth();
                        }
                        this.pnlTime.Controls.Clear();
                        this.pnlTime.Controls.Add(this.ctrlByMonth);
                        this.ctrlByMonth.SetValue(myDay,myHour,myMinute);
                        break;
                    case "4":
                        this.cmbType.SelectedIndex = 3;
                        if(this.ctrlByTime == null)
                        {
                            this.ctrlByTime = new CtrlByTime();
                        }
                        this.pnlTime.Controls.Clear();
                        this.pnlTime.Controls.Add(this.ctrlByTime);
                        this.ctrlByTime.SetValue(myInterval);
                        break;
                    default:
                        break;
                }
            }
            catch(System.Exception ex)
            {
                throw new System.Exception("填充时间点出现异常->" + ex.Message);
            }
        }
        #endregion

        #region 事件处理
        #region 下拉列表事件处理
        //下拉列表选择改变事件
        private void cmbType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // The cast relies on InitCmbType having filled the combo with MyItem entries. Any
                // failure is shown in a message box rather than thrown.
                string type = ((MyItem)this.cmbType.SelectedItem).Value ;
                switch(type)
                {
                    case "1":
                        // Each schedule control is created once and reused, so values entered by
                        // the user survive switching between types. Clear only detaches the old
                        // control; Dispose releases them all.
                        if(this.ctrlByDay == null)
                        {
                            this.ctrlByDay = new CtrlByDay();
                        }
                        this.pnlTime.Controls.Clear();
                        this.pnlTime.Controls.Add(this.ctrlByDay);
                        break;
                    case "2":
                        if(this.ctrlByWeek == null)
                        {
                            this.ctrlByWeek = new CtrlByWeek();
                        }
                        this.pnlTime.Controls.Clear();
                        this.pnlTime.Controls.Add(this.ctrlByWeek);
                        break;
                    case "3":
                        if(this.ctrlByMonth == null)
                        {
                            this.ctrlByMonth = new CtrlByMonth();
                        }
                        this.pnlTime.Controls.Clear();
                        this.pnlTime.Controls.Add(this.ctrlByMonth);
                        break;
                    case "4":
                        if(this.ctrlByTime == null)
                        {
                            this.ctrlByTime = new CtrlByTime();
                        }
                        this.pnlTime.Controls.Clear();
                        this.pnlTime.Controls.Add(this.ctrlByTime);
                        break;
                    default:
                        // An unrecognised value leaves the panel empty.
                        this.pnlTime.Controls.Clear();
                        break;
                }
            }
            catch(System.Exception ex)
            {
                MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Only the in-memory ConfigDom is changed here; nothing in this method writes it to disk.
        /// Msg and a true result come back only if all three database saves succeed. Any exception,
        /// including the one thrown for a failed save, is turned into false with the reason in Msg.
        /// XML and trigger changes made before a failing step are not undone.
        /// </summary>
        public bool SaveValue(out string Msg)
        {
            try
            {
                XmlElement updateSettingNode = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/updatesetting");
                if(this.chkOpenWindow.Checked)
                {
                    updateSettingNode.SetAttribute("updateonreset","y");
                }
                else
                {
                    updateSettingNode.SetAttribute("updateonreset","n");
                }
                // The updatemethod node is looked up on both branches, because each branch writes
                // to it.
                XmlElement timeNode = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/updatesetting/updatemethod");
                if(this.chkOnTime.Checked)
                {
                    updateSettingNode.SetAttribute("updateattime","y");
                    //设置并打开定时更新程序

                    this.SaveTimeSetting(timeNode);
                }
                else
                {
                    updateSettingNode.SetAttribute("updateattime","n");
                    // When timed checks are off, every updatemethod attribute is cleared to an
                    // empty string, method included. A later load finds updateattime "n" and never
                    // reads these values, so the cleared node stays consistent. The scheduled
                    // search is switched off as well.
                    this.SetValueToTimeNode(timeNode,"","","","","","");
                    new UFIDA.TelnoVo.TaskManage.TaskManager().SetTriggerState("TelnoVoMessager.exe","1","1","n","","","");
                }

                string settingName="AllSpInstall";
                string setValue=string.Empty;
                string settingChooseName="ClientChoose";
                string settingChooseValue=string.Empty;
                string autoDownSettingName="ClientAutoDownload";
                string autoDownValue="";
                // With auto-install on, ClientChoose is always the opposite of AllSpInstall: 1/0
                // for all patches and 0/1 for per-client. With auto-install off, both are stored
                // as 0, whatever the hidden radio buttons show.
                if(this.chkAutoDownLoad.Checked)
                {
                    autoDownValue="1";
                    if(this.rbtAll.Checked)
                    {
                        setValue="1";
                        settingChooseValue="0";
                    }
                    else
                    {
                        setValue="0";
                        settingChooseValue="1";
                    }
                }
                else
                {
                    autoDownValue="0";
                    setValue = settingChooseValue="0";
                }
                UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle mySpHandle = new UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle();
                // The && chain saves in the order ClientAutoDownload, AllSpInstall, ClientChoose,
                // and it stops at the first false. Settings saved before that point stay saved.
                if(mySpHandle.SaveSettingInfo(autoDownSettingName,autoDownValue)&&mySpHandle.SaveSettingInfo(settingName,setValue)&&mySpHandle.SaveSettingInfo(settingChooseName,settingChooseValue))
                {
                    Msg = "保存成功！";
                    return true;
                }
                else
                {
                    throw new System.Exception("将客户端是否自动下载的信息保存到数据库时发生错误");
                }

            }
            catch(System.Exception ex)
            {
                Msg = "更新设置保存失败！" + ex.Message;
                return false;
            }

        }

        /// <summary>
        /// Only the updatesetting element is compared, as whole upper-cased OuterXml strings. For
        /// example, an in-memory updateonreset="n" still matches "N" on disk, but a difference in
        /// attribute order counts as a change. A missing or unreadable file throws to the caller,
        /// since nothing here catches it.
        /// </summary>
        public bool HasChanged()
        {
            XmlElement updateSettingNode = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/updatesetting");
            XmlDocument orgDom = new XmlDocument();
            orgDom.Load(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\ufidaspus\\css\\SpusConfig.xml");
            XmlElement orgSettingElement = (XmlElement)orgDom.DocumentElement.SelectSingleNode("/configuration/css/updatesetting");
            if(updateSettingNode.OuterXml.ToUpper() == orgSettingElement.OuterXml.ToUpper())
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        //保存设置的值到timeNode上面
        private void SaveTimeSetting(XmlElement timeNode)
        {
            // Values are read from the schedule control of the selected type. That control is
            // non-null because selecting the type already created it through
            // cmbType_SelectedIndexChanged or InitOnTime.
            try
            {
                UFIDA.TelnoVo.TaskManage.TaskManager myTaskManager = new UFIDA.TelnoVo.TaskManage.TaskManager();                
                string type = ((MyItem)this.cmbType.SelectedItem).Value.Trim() ;
                switch(type)
                {
                    case "1":
                        string myHour = this.ctrlByDay.GetHour();
                        string myMinute = this.ctrlByDay.GetMinute();
                        //将方法 时间值保存
                        this.SetValueToTimeNode(timeNode,"1",myHour,myMinute,"","","");
						// Every trigger is registered for TelnoVoMessager.exe with "1" and "y".
						// The third argument picks the trigger kind: "3" for daily, "4" for
						// weekly, "5" for monthly and "1" for a fixed interval. The last three
						// arguments follow that kind. For an interval the interval value goes in
						// the hour slot and the rest are empty.
						myTaskManager.SetTriggerState("TelnoVoMessager.exe","1","3","y",myHour,myMinute,"");
                        break;
                    case "2":
                        myHour = this.ctrlByWeek.GetHour();
                        myMinute = this.ctrlByWeek.GetMinute();
                        string myWeeks = this.ctrlByWeek.GetWeekDayValue();
                        //将方法 时间值保存
                        this.SetValueToTimeNode(timeNode,"2",myHour,myMinute,myWeeks,"","");						
                        myTaskManager.SetTriggerState("TelnoVoMessager.exe","1","4","y",myHour,myMinute,myWeeks);
                        break;
                    case "3":
                        myHour = this.ctrlByMonth.GetHour();
                        myMinute = this.ctrlByMonth.GetMinute();
                        string myDay = this.ctrlByMonth.GetDayValue();
                        //将方法 时间值保存
                        this.SetValueToTimeNode(timeNode,"3",myHour,myMinute,"",myDay,"");
                        myTaskManager.SetTriggerState("TelnoVoMessager.exe","1","5","y",myHour,myMinute,myDay);
                        break;
                    case "4":
                        string TimeInterval = this.ctrlByTime.GetInterval();
                        //将方法 时间值保存
                        this.SetValueToTimeNode(timeNode,"4","","","","",TimeInterval);
                        myTaskManager.SetTriggerState("TelnoVoMessager.exe","1","1","y",TimeInterval,"","");						
                        break;
                    default:
                        break;
                }
            }
            catch(System.Exception ex)
            {
                throw new System.Exception("保存时间点过程中出现异常->" + ex.Message);
            }
        }

        //将定时选择控件的值设置到timeNode节点中属性里
        private void SetValueToTimeNode(XmlElement timeNode, string myMethod,string myHour,string myMinute,string myWeekDay,string myDay,string myInterval)
        {
            // All six attributes are written on every call, with unused ones set to empty strings.
            // SetAttribute creates any attribute that is missing, so the node always carries
            // everything InitOnTime reads.
            try
            {
                timeNode.SetAttribute("method",myMethod);
                timeNode.SetAttribute("hour",myHour);
                timeNode.SetAttribute("minute",myMinute);
                timeNode.SetAttribute("weekday",myWeekDay);
                timeNode.SetAttribute("day",myDay);
                timeNode.SetAttribute("interval",myInterval);
            }
            catch(System.Exception ex)
            {
                throw new System.Exception("存储updatemethod节点过程中出现异常->" + ex.Message);
            }
        }

        //将数据库选项保存到配置文件中
        private void SetValueToDbNode(XmlElement dbNode,string myDbServer,string myDataBase,string myAuthMethod,string myUserName,string myUserPwd)
        {
            try
            {
                dbNode.SetAttribute("dbserver",myDbServer);
                dbNode.SetAttribute("database",myDataBase);
                dbNode.SetAttribute("authmethod",myAuthMethod);
                dbNode.SetAttribute("username",myUserName);
                dbNode.SetAttribute("userpwd",myUserPwd);
            }
            catch(System.Exception ex)
            {
                throw new System.Exception("存储dbauthinfo节点过程中出现异常->" + ex.Message);
            }
        }

        private void chkAutoDownLoad_CheckedChanged(object sender, System.EventArgs e)
        {
            // pnDb keeps its radio-button state while hidden. SaveValue reads the radio buttons
            // only when this box is checked.
            if(this.chkAutoDownLoad.Checked)
            {
                this.pnDb.Visible=true;
            }
            else
            {
                this.pnDb.Visible=false;
            }
        }
    }
}
