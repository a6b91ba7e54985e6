/*
 * Windows Forms user control for editing patch subscriptions, which are stored as sub elements
 * under /configuration/css/subscribinfo in the shared in-memory document
 * GloableVariables.ConfigDom. Tab 0 lists the subscriptions in a checked list with a detail box.
 * Tab 1 is a form whose checkbox groups SaveToXmlFile turns into |-joined code masks (language,
 * sptype, installsite, sppriority), called from btEdit_Click or SaveValue. The caption of btEdit
 * is the mode flag: "增加" adds a sub with a fresh Guid subid, and "确定" rewrites the sub whose subid
 * btToModify_Click put in EditSubId. Loading reads product information from a file under the
 * common program files folder and queues InitMyTree through BeginInvoke; the product and version
 * combos then feed each new CtrlTriView, which supplies the module attribute. The methods here
 * change ConfigDom in memory and write no file, and HasChanged compares it with SpusConfig.xml on
 * disk.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Xml;

using System.ServiceProcess;
namespace UFIDA.TelnoVo.UserControls
{
	/// <summary>
	/// CtrlSubSetting 的摘要说明。
	/// </summary>
	public class CtrlSubSetting : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pictureBox1;
		/// <summary>
		/// Tab 0 is tabView (the subscription list) and tab 1 is tabSub (the edit form), in the
		/// order they are added. Several handlers switch tabs by setting SelectedIndex, which runs
		/// tabControl1_SelectedIndexChanged.
		/// </summary>
		public System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabSub;
		private System.Windows.Forms.TabPage tabView;
		private System.Windows.Forms.Button btCancel;
		/// <summary>
		/// Its caption is the form's mode flag, read by SaveValue, HasChanged, btEdit_Click and
		/// SaveToXmlFile: "增加" means adding a new subscription and "确定" means editing the one whose
		/// subid is in EditSubId. btToModify_Click sets "确定". A successful edit, SetDefaultCheck
		/// and SaveValue's edit path set it back to "增加".
		/// </summary>
		private System.Windows.Forms.Button btEdit;
		private System.Windows.Forms.CheckBox chkP3;
		private System.Windows.Forms.CheckBox chkP2;
		private System.Windows.Forms.CheckBox chkP1;
		private System.Windows.Forms.Label lblPriority;
		private System.Windows.Forms.CheckBox chkType2;
		private System.Windows.Forms.CheckBox chkType3;
		private System.Windows.Forms.CheckBox chkType1;
		private System.Windows.Forms.Label lblCategary;
		private System.Windows.Forms.CheckBox chkUs;
		private System.Windows.Forms.CheckBox chkTw;
		private System.Windows.Forms.CheckBox chkCn;
		private System.Windows.Forms.Label lblLanguage;
		private System.Windows.Forms.ComboBox comboVersion;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.ComboBox comboPruduct;
		private System.Windows.Forms.Label lblPruduct;
		private System.Windows.Forms.CheckBox chkNoCommon;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.Label lblOther;
		private System.Windows.Forms.TextBox txtCompanyName;
		private System.Windows.Forms.Label lblCompanyName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtSubObject;
		
		private System.Windows.Forms.ToolTip toolTip1;
		/// <summary>
		/// Module tree for the selected product and version: GetAllCheckedNode supplies the module
		/// attribute on save, and SetValue loads a stored one. It is null until first created.
		/// comboVersion_SelectedIndexChanged, SetDefaultCheck, ClearAllCheckBox and
		/// btToModify_Click each replace it with a new instance.
		/// </summary>
		private CtrlTriView ctrlTriView=null;
		private string SelectedSubid="";
		/// <summary>
		/// subid of the subscription loaded by btToModify_Click. In "确定" mode the save paths use it
		/// to find the element to rewrite and to exclude that element from the duplicate-topic
		/// check.
		/// </summary>
		private string EditSubId="";
		private XmlDocument pinfoDom=null;				//记录产品信息的文件句柄
		private XmlDocument setupDom=null;				//记录补丁怎么安装的文件句柄
		
		
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblCount;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btToAdd;

		private System.Windows.Forms.Button btToModify;
		private System.Windows.Forms.Button btToDelete;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.RichTextBox txtDisplay;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label lblSubModule;
		private System.Windows.Forms.Button btShow;
		private System.Windows.Forms.TextBox textBox1;
		/// <summary>
		/// Drop-down host for ctrlTriView under textBox1. It is 5 pixels high and hidden when
		/// collapsed, and 300 pixels when opened by btShow_Click; ShrinkShow and btShow_Click tell
		/// the two states apart by comparing Height with 10.
		/// </summary>
		private System.Windows.Forms.Panel pnTest;
		/// <summary>
		/// Each item is a MyItem whose Value is a sub element's subid, and its check mark mirrors
		/// that element's enabled attribute.
		/// </summary>
		private System.Windows.Forms.CheckedListBox lstSubNodeList;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.CheckBox chkAppServer;
		private System.Windows.Forms.CheckBox chkDbServer;
		private System.Windows.Forms.CheckBox chkClient;

		
		
		private System.ComponentModel.IContainer components;

		public CtrlSubSetting()
		{
			//
			// Windows 窗体设计器支持所必需的
			//

            try
            {
                // If designer initialization throws, the warning is shown and construction still
                // completes, so the control can be left with only some of its child controls
                // created.
                InitializeComponent();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("初始化订阅组件的过程中出现异常，请重新启动服务！异常信息："
                    + ex.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
		}

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // Exceptions from disposing the components container or the base control are swallowed
            // here.
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                base.Dispose(disposing);
            }
            catch (System.Exception)
            {
            }
		}

		#region 组件设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlSubSetting));
			this.label2 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabView = new System.Windows.Forms.TabPage();
			this.label5 = new System.Windows.Forms.Label();
			this.panel3 = new System.Windows.Forms.Panel();
			this.txtDisplay = new System.Windows.Forms.RichTextBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.lstSubNodeList = new System.Windows.Forms.CheckedListBox();
			this.btToDelete = new System.Windows.Forms.Button();
			this.btToModify = new System.Windows.Forms.Button();
			this.btToAdd = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.lblCount = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.tabSub = new System.Windows.Forms.TabPage();
			this.label6 = new System.Windows.Forms.Label();
			this.btShow = new System.Windows.Forms.Button();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.pnTest = new System.Windows.Forms.Panel();
			this.txtSubObject = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtCompanyName = new System.Windows.Forms.TextBox();
			this.lblCompanyName = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.lblOther = new System.Windows.Forms.Label();
			this.chkNoCommon = new System.Windows.Forms.CheckBox();
			this.btCancel = new System.Windows.Forms.Button();
			this.btEdit = new System.Windows.Forms.Button();
			this.chkP3 = new System.Windows.Forms.CheckBox();
			this.chkP2 = new System.Windows.Forms.CheckBox();
			this.chkP1 = new System.Windows.Forms.CheckBox();
			this.lblPriority = new System.Windows.Forms.Label();
			this.chkType2 = new System.Windows.Forms.CheckBox();
			this.chkType3 = new System.Windows.Forms.CheckBox();
			this.chkType1 = new System.Windows.Forms.CheckBox();
			this.lblCategary = new System.Windows.Forms.Label();
			this.lblSubModule = new System.Windows.Forms.Label();
			this.chkUs = new System.Windows.Forms.CheckBox();
			this.chkTw = new System.Windows.Forms.CheckBox();
			this.chkCn = new System.Windows.Forms.CheckBox();
			this.lblLanguage = new System.Windows.Forms.Label();
			this.comboVersion = new System.Windows.Forms.ComboBox();
			this.lblVersion = new System.Windows.Forms.Label();
			this.comboPruduct = new System.Windows.Forms.ComboBox();
			this.lblPruduct = new System.Windows.Forms.Label();
			this.chkClient = new System.Windows.Forms.CheckBox();
			this.chkAppServer = new System.Windows.Forms.CheckBox();
			this.chkDbServer = new System.Windows.Forms.CheckBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.tabControl1.SuspendLayout();
			this.tabView.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel2.SuspendLayout();
			this.tabSub.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.label2.ForeColor = System.Drawing.Color.Gray;
			this.label2.Image = ((System.Drawing.Image)(resources.GetObject("label2.Image")));
			this.label2.Location = new System.Drawing.Point(75, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(128, 24);
			this.label2.TabIndex = 5;
			this.label2.Text = "基本配置—>补丁订阅";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.label2.Click += new System.EventHandler(label2_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(608, 24);
			this.pictureBox1.TabIndex = 4;
			this.pictureBox1.TabStop = false;
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabView);
			this.tabControl1.Controls.Add(this.tabSub);
			this.tabControl1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.tabControl1.Location = new System.Drawing.Point(0, 24);
			this.tabControl1.Multiline = true;
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.Padding = new System.Drawing.Point(0, 0);
			this.tabControl1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(600, 306);
			this.tabControl1.TabIndex = 6;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabView
			// 
			this.tabView.BackColor = System.Drawing.Color.White;
			this.tabView.Controls.Add(this.label5);
			this.tabView.Controls.Add(this.panel3);
			this.tabView.Controls.Add(this.panel2);
			this.tabView.Controls.Add(this.btToDelete);
			this.tabView.Controls.Add(this.btToModify);
			this.tabView.Controls.Add(this.btToAdd);
			this.tabView.Controls.Add(this.label4);
			this.tabView.Controls.Add(this.lblCount);
			this.tabView.Controls.Add(this.label3);
			this.tabView.Location = new System.Drawing.Point(4, 22);
			this.tabView.Name = "tabView";
			this.tabView.Size = new System.Drawing.Size(592, 280);
			this.tabView.TabIndex = 1;
			this.tabView.Text = "已有订阅";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 136);
			this.label5.Name = "label5";
			this.label5.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.label5.Size = new System.Drawing.Size(88, 16);
			this.label5.TabIndex = 66;
			this.label5.Text = "详细信息：";
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.Color.Transparent;
			this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel3.Controls.Add(this.txtDisplay);
			this.panel3.Location = new System.Drawing.Point(16, 160);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(568, 112);
			this.panel3.TabIndex = 57;
			// 
			// txtDisplay
			// 
			this.txtDisplay.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtDisplay.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtDisplay.Location = new System.Drawing.Point(4, 6);
			this.txtDisplay.Name = "txtDisplay";
			this.txtDisplay.ReadOnly = true;
			this.txtDisplay.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.txtDisplay.Size = new System.Drawing.Size(564, 96);
			this.txtDisplay.TabIndex = 56;
			this.txtDisplay.Text = "";
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.Transparent;
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.lstSubNodeList);
			this.panel2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.panel2.Location = new System.Drawing.Point(16, 28);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(504, 96);
			this.panel2.TabIndex = 56;
			// 
			// lstSubNodeList
			// 
			this.lstSubNodeList.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lstSubNodeList.Location = new System.Drawing.Point(-1, 0);
			this.lstSubNodeList.Name = "lstSubNodeList";
			this.lstSubNodeList.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lstSubNodeList.Size = new System.Drawing.Size(505, 96);
			this.lstSubNodeList.TabIndex = 0;
			this.lstSubNodeList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstSubNodeList_ItemCheck);
			this.lstSubNodeList.SelectedIndexChanged += new System.EventHandler(this.lstSubNodeList_SelectedIndexChanged);
			// 
			// btToDelete
			// 
			this.btToDelete.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btToDelete.BackgroundImage")));
			this.btToDelete.Location = new System.Drawing.Point(536, 104);
			this.btToDelete.Name = "btToDelete";
			this.btToDelete.Size = new System.Drawing.Size(40, 22);
			this.btToDelete.TabIndex = 6;
			this.btToDelete.Text = "删除";
			this.btToDelete.Click += new System.EventHandler(this.btToDelete_Click);
			// 
			// btToModify
			// 
			this.btToModify.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btToModify.BackgroundImage")));
			this.btToModify.Location = new System.Drawing.Point(536, 72);
			this.btToModify.Name = "btToModify";
			this.btToModify.Size = new System.Drawing.Size(40, 22);
			this.btToModify.TabIndex = 5;
			this.btToModify.Text = "修改";
			this.btToModify.Click += new System.EventHandler(this.btToModify_Click);
			// 
			// btToAdd
			// 
			this.btToAdd.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btToAdd.BackgroundImage")));
			this.btToAdd.Location = new System.Drawing.Point(536, 32);
			this.btToAdd.Name = "btToAdd";
			this.btToAdd.Size = new System.Drawing.Size(40, 22);
			this.btToAdd.TabIndex = 4;
			this.btToAdd.Text = "增加";
			this.btToAdd.Click += new System.EventHandler(this.btToAdd_Click);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(95, 11);
			this.label4.Name = "label4";
			this.label4.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.label4.Size = new System.Drawing.Size(80, 16);
			this.label4.TabIndex = 3;
			this.label4.Text = "个订阅主题";
			// 
			// lblCount
			// 
			this.lblCount.ForeColor = System.Drawing.Color.Blue;
			this.lblCount.Location = new System.Drawing.Point(55, 10);
			this.lblCount.Name = "lblCount";
			this.lblCount.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblCount.Size = new System.Drawing.Size(40, 16);
			this.lblCount.TabIndex = 2;
			this.lblCount.Text = "0";
			this.lblCount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(15, 11);
			this.label3.Name = "label3";
			this.label3.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.label3.Size = new System.Drawing.Size(45, 16);
			this.label3.TabIndex = 1;
			this.label3.Text = "您共有";
			// 
			// tabSub
			// 
			this.tabSub.BackColor = System.Drawing.Color.White;
			this.tabSub.Controls.Add(this.label6);
			this.tabSub.Controls.Add(this.btShow);
			this.tabSub.Controls.Add(this.textBox1);
			this.tabSub.Controls.Add(this.pnTest);
			this.tabSub.Controls.Add(this.txtSubObject);
			this.tabSub.Controls.Add(this.label1);
			this.tabSub.Controls.Add(this.txtCompanyName);
			this.tabSub.Controls.Add(this.lblCompanyName);
			this.tabSub.Controls.Add(this.pictureBox2);
			this.tabSub.Controls.Add(this.pictureBox3);
			this.tabSub.Controls.Add(this.lblOther);
			this.tabSub.Controls.Add(this.chkNoCommon);
			this.tabSub.Controls.Add(this.btCancel);
			this.tabSub.Controls.Add(this.btEdit);
			this.tabSub.Controls.Add(this.chkP3);
			this.tabSub.Controls.Add(this.chkP2);
			this.tabSub.Controls.Add(this.chkP1);
			this.tabSub.Controls.Add(this.lblPriority);
			this.tabSub.Controls.Add(this.chkType2);
			this.tabSub.Controls.Add(this.chkType3);
			this.tabSub.Controls.Add(this.chkType1);
			this.tabSub.Controls.Add(this.lblCategary);
			this.tabSub.Controls.Add(this.lblSubModule);
			this.tabSub.Controls.Add(this.chkUs);
			this.tabSub.Controls.Add(this.chkTw);
			this.tabSub.Controls.Add(this.chkCn);
			this.tabSub.Controls.Add(this.lblLanguage);
			this.tabSub.Controls.Add(this.comboVersion);
			this.tabSub.Controls.Add(this.lblVersion);
			this.tabSub.Controls.Add(this.comboPruduct);
			this.tabSub.Controls.Add(this.lblPruduct);
			this.tabSub.Controls.Add(this.chkClient);
			this.tabSub.Controls.Add(this.chkAppServer);
			this.tabSub.Controls.Add(this.chkDbServer);
			this.tabSub.Location = new System.Drawing.Point(4, 22);
			this.tabSub.Name = "tabSub";
			this.tabSub.Size = new System.Drawing.Size(592, 280);
			this.tabSub.TabIndex = 0;
			this.tabSub.Text = "订阅";
			this.tabSub.Click += new System.EventHandler(this.tabSub_Click);
			this.tabSub.Leave += new System.EventHandler(this.tabSub_Leave);
			// 
			// label6
			// 
			this.label6.BackColor = System.Drawing.Color.White;
			this.label6.Location = new System.Drawing.Point(16, 76);
			this.label6.Name = "label6";
			this.label6.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.label6.Size = new System.Drawing.Size(66, 19);
			this.label6.TabIndex = 64;
			this.label6.Text = "安装位置：";
			this.toolTip1.SetToolTip(this.label6, "选择要订阅哪部分的补丁");
			this.label6.Click += new System.EventHandler(this.label6_Click);
			// 
			// btShow
			// 
			this.btShow.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btShow.BackgroundImage")));
			this.btShow.Location = new System.Drawing.Point(564, 38);
			this.btShow.Name = "btShow";
			this.btShow.Size = new System.Drawing.Size(15, 22);
			this.btShow.TabIndex = 56;
			this.btShow.Click += new System.EventHandler(this.btShow_Click);
			// 
			// textBox1
			// 
			this.textBox1.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.textBox1.Location = new System.Drawing.Point(240, 40);
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.textBox1.Size = new System.Drawing.Size(339, 21);
			this.textBox1.TabIndex = 55;
			this.textBox1.Text = "选择功能模块";
			this.textBox1.MultilineChanged += new System.EventHandler(this.textBox1_MultilineChanged);
			this.textBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.textBox1_MouseDown);
			// 
			// pnTest
			// 
			this.pnTest.Location = new System.Drawing.Point(241, 65);
			this.pnTest.Name = "pnTest";
			this.pnTest.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.pnTest.Size = new System.Drawing.Size(339, 5);
			this.pnTest.TabIndex = 54;
			this.pnTest.MouseLeave += new System.EventHandler(this.pnTest_MouseLeave);
			// 
			// txtSubObject
			// 
			this.txtSubObject.Location = new System.Drawing.Point(88, 8);
			this.txtSubObject.Name = "txtSubObject";
			this.txtSubObject.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.txtSubObject.Size = new System.Drawing.Size(108, 21);
			this.txtSubObject.TabIndex = 41;
			this.txtSubObject.MouseDown += new System.Windows.Forms.MouseEventHandler(this.txtSubObject_MouseDown);
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.White;
			this.label1.ForeColor = System.Drawing.SystemColors.Desktop;
			this.label1.Location = new System.Drawing.Point(16, 12);
			this.label1.Name = "label1";
			this.label1.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.label1.Size = new System.Drawing.Size(67, 13);
			this.label1.TabIndex = 40;
			this.label1.Text = "订阅主题：";
			this.toolTip1.SetToolTip(this.label1, "给您的本次订阅起一个好记的名字吧");
			this.label1.Click += new System.EventHandler(this.label1_Click);
			// 
			// txtCompanyName
			// 
			this.txtCompanyName.Location = new System.Drawing.Point(153, 248);
			this.txtCompanyName.Name = "txtCompanyName";
			this.txtCompanyName.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.txtCompanyName.Size = new System.Drawing.Size(430, 21);
			this.txtCompanyName.TabIndex = 39;
			this.txtCompanyName.Visible = false;
			this.txtCompanyName.MouseDown += new System.Windows.Forms.MouseEventHandler(this.txtCompanyName_MouseDown);
			// 
			// lblCompanyName
			// 
			this.lblCompanyName.BackColor = System.Drawing.Color.White;
			this.lblCompanyName.ForeColor = System.Drawing.Color.Black;
			this.lblCompanyName.Location = new System.Drawing.Point(78, 256);
			this.lblCompanyName.Name = "lblCompanyName";
			this.lblCompanyName.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblCompanyName.Size = new System.Drawing.Size(72, 14);
			this.lblCompanyName.TabIndex = 38;
			this.lblCompanyName.Text = "公司全称：";
			this.lblCompanyName.Visible = false;
			this.lblCompanyName.Click += new System.EventHandler(this.lblCompanyName_Click);
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox2.BackgroundImage")));
			this.pictureBox2.Location = new System.Drawing.Point(12, 228);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(44, 27);
			this.pictureBox2.TabIndex = 37;
			this.pictureBox2.TabStop = false;
			this.pictureBox2.Click += new System.EventHandler(this.pictureBox2_Click);
			// 
			// pictureBox3
			// 
			this.pictureBox3.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox3.BackgroundImage")));
			this.pictureBox3.Location = new System.Drawing.Point(86, 208);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(502, 8);
			this.pictureBox3.TabIndex = 36;
			this.pictureBox3.TabStop = false;
			this.pictureBox3.Click += new System.EventHandler(this.pictureBox3_Click);
			// 
			// lblOther
			// 
			this.lblOther.ForeColor = System.Drawing.Color.Red;
			this.lblOther.Location = new System.Drawing.Point(2, 204);
			this.lblOther.Name = "lblOther";
			this.lblOther.Size = new System.Drawing.Size(84, 12);
			this.lblOther.TabIndex = 35;
			this.lblOther.Text = "专版用户必选";
			this.lblOther.Click += new System.EventHandler(this.lblOther_Click);
			// 
			// chkNoCommon
			// 
			this.chkNoCommon.BackColor = System.Drawing.Color.White;
			this.chkNoCommon.Location = new System.Drawing.Point(82, 224);
			this.chkNoCommon.Name = "chkNoCommon";
			this.chkNoCommon.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.chkNoCommon.Size = new System.Drawing.Size(124, 19);
			this.chkNoCommon.TabIndex = 25;
			this.chkNoCommon.Text = "我是专版用户";
			this.chkNoCommon.UseVisualStyleBackColor = false;
			this.chkNoCommon.CheckedChanged += new System.EventHandler(this.chkNoCommon_CheckedChanged);
			this.chkNoCommon.Click += new System.EventHandler(this.chkNoCommon_Click);
			// 
			// btCancel
			// 
			this.btCancel.BackColor = System.Drawing.Color.White;
			this.btCancel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btCancel.BackgroundImage")));
			this.btCancel.Location = new System.Drawing.Point(498, 179);
			this.btCancel.Name = "btCancel";
			this.btCancel.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.btCancel.Size = new System.Drawing.Size(61, 22);
			this.btCancel.TabIndex = 23;
			this.btCancel.Text = "取消";
			this.btCancel.UseVisualStyleBackColor = false;
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// btEdit
			// 
			this.btEdit.BackColor = System.Drawing.Color.White;
			this.btEdit.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btEdit.BackgroundImage")));
			this.btEdit.Location = new System.Drawing.Point(86, 180);
			this.btEdit.Name = "btEdit";
			this.btEdit.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.btEdit.Size = new System.Drawing.Size(61, 22);
			this.btEdit.TabIndex = 22;
			this.btEdit.Text = "增加";
			this.btEdit.UseVisualStyleBackColor = false;
			this.btEdit.Click += new System.EventHandler(this.btEdit_Click);
			// 
			// chkP3
			// 
			this.chkP3.BackColor = System.Drawing.Color.White;
			this.chkP3.Checked = true;
			this.chkP3.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkP3.Location = new System.Drawing.Point(496, 150);
			this.chkP3.Name = "chkP3";
			this.chkP3.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.chkP3.Size = new System.Drawing.Size(80, 19);
			this.chkP3.TabIndex = 21;
			this.chkP3.Text = "选择安装";
			this.chkP3.UseVisualStyleBackColor = false;
			// 
			// chkP2
			// 
			this.chkP2.BackColor = System.Drawing.Color.White;
			this.chkP2.Checked = true;
			this.chkP2.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkP2.Location = new System.Drawing.Point(259, 156);
			this.chkP2.Name = "chkP2";
			this.chkP2.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.chkP2.Size = new System.Drawing.Size(79, 19);
			this.chkP2.TabIndex = 20;
			this.chkP2.Text = "建议安装";
			this.chkP2.UseVisualStyleBackColor = false;
			// 
			// chkP1
			// 
			this.chkP1.BackColor = System.Drawing.Color.White;
			this.chkP1.Checked = true;
			this.chkP1.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkP1.Location = new System.Drawing.Point(85, 156);
			this.chkP1.Name = "chkP1";
			this.chkP1.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.chkP1.Size = new System.Drawing.Size(77, 19);
			this.chkP1.TabIndex = 19;
			this.chkP1.Text = "必须安装";
			this.chkP1.UseVisualStyleBackColor = false;
			// 
			// lblPriority
			// 
			this.lblPriority.BackColor = System.Drawing.Color.White;
			this.lblPriority.Location = new System.Drawing.Point(14, 156);
			this.lblPriority.Name = "lblPriority";
			this.lblPriority.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblPriority.Size = new System.Drawing.Size(68, 19);
			this.lblPriority.TabIndex = 18;
			this.lblPriority.Text = "重要级别：";
			this.lblPriority.Click += new System.EventHandler(this.lblPriority_Click);
			// 
			// chkType2
			// 
			this.chkType2.BackColor = System.Drawing.Color.White;
			this.chkType2.Checked = true;
			this.chkType2.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkType2.Location = new System.Drawing.Point(258, 123);
			this.chkType2.Name = "chkType2";
			this.chkType2.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.chkType2.Size = new System.Drawing.Size(75, 19);
			this.chkType2.TabIndex = 16;
			this.chkType2.Text = "脚本错误";
			this.chkType2.UseVisualStyleBackColor = false;
			// 
			// chkType3
			// 
			this.chkType3.BackColor = System.Drawing.Color.White;
			this.chkType3.Checked = true;
			this.chkType3.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkType3.Location = new System.Drawing.Point(496, 123);
			this.chkType3.Name = "chkType3";
			this.chkType3.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.chkType3.Size = new System.Drawing.Size(85, 23);
			this.chkType3.TabIndex = 15;
			this.chkType3.Text = "需求变动";
			this.chkType3.UseVisualStyleBackColor = false;
			// 
			// chkType1
			// 
			this.chkType1.BackColor = System.Drawing.Color.White;
			this.chkType1.Checked = true;
			this.chkType1.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkType1.Location = new System.Drawing.Point(86, 128);
			this.chkType1.Name = "chkType1";
			this.chkType1.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.chkType1.Size = new System.Drawing.Size(82, 19);
			this.chkType1.TabIndex = 14;
			this.chkType1.Text = "系统Bug";
			this.chkType1.UseVisualStyleBackColor = false;
			// 
			// lblCategary
			// 
			this.lblCategary.BackColor = System.Drawing.Color.White;
			this.lblCategary.Location = new System.Drawing.Point(15, 128);
			this.lblCategary.Name = "lblCategary";
			this.lblCategary.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblCategary.Size = new System.Drawing.Size(76, 19);
			this.lblCategary.TabIndex = 13;
			this.lblCategary.Text = "补丁类型：";
			this.lblCategary.Click += new System.EventHandler(this.lblCategary_Click);
			// 
			// lblSubModule
			// 
			this.lblSubModule.BackColor = System.Drawing.Color.White;
			this.lblSubModule.Location = new System.Drawing.Point(160, 43);
			this.lblSubModule.Name = "lblSubModule";
			this.lblSubModule.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblSubModule.Size = new System.Drawing.Size(71, 19);
			this.lblSubModule.TabIndex = 8;
			this.lblSubModule.Text = "订阅模块：";
			this.toolTip1.SetToolTip(this.lblSubModule, "功能模块只对客户端补丁有效，应用服务器补丁和数据库服务器补丁与功能模块无关！");
			this.lblSubModule.Click += new System.EventHandler(this.lblSubModule_Click);
			// 
			// chkUs
			// 
			this.chkUs.BackColor = System.Drawing.Color.White;
			this.chkUs.Checked = true;
			this.chkUs.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkUs.Location = new System.Drawing.Point(496, 99);
			this.chkUs.Name = "chkUs";
			this.chkUs.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.chkUs.Size = new System.Drawing.Size(56, 19);
			this.chkUs.TabIndex = 7;
			this.chkUs.Text = "英文";
			this.chkUs.UseVisualStyleBackColor = false;
			// 
			// chkTw
			// 
			this.chkTw.BackColor = System.Drawing.Color.White;
			this.chkTw.Checked = true;
			this.chkTw.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkTw.Location = new System.Drawing.Point(259, 97);
			this.chkTw.Name = "chkTw";
			this.chkTw.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.chkTw.Size = new System.Drawing.Size(79, 19);
			this.chkTw.TabIndex = 6;
			this.chkTw.Text = "繁体中文";
			this.chkTw.UseVisualStyleBackColor = false;
			// 
			// chkCn
			// 
			this.chkCn.BackColor = System.Drawing.Color.White;
			this.chkCn.Checked = true;
			this.chkCn.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkCn.Location = new System.Drawing.Point(87, 98);
			this.chkCn.Name = "chkCn";
			this.chkCn.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.chkCn.Size = new System.Drawing.Size(77, 19);
			this.chkCn.TabIndex = 5;
			this.chkCn.Text = "简体中文";
			this.chkCn.UseVisualStyleBackColor = false;
			// 
			// lblLanguage
			// 
			this.lblLanguage.BackColor = System.Drawing.Color.White;
			this.lblLanguage.Location = new System.Drawing.Point(40, 102);
			this.lblLanguage.Name = "lblLanguage";
			this.lblLanguage.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblLanguage.Size = new System.Drawing.Size(44, 16);
			this.lblLanguage.TabIndex = 4;
			this.lblLanguage.Text = "语言：";
			this.toolTip1.SetToolTip(this.lblLanguage, "语言指的是哪个语言版本的U8产品");
			this.lblLanguage.Click += new System.EventHandler(this.lblLanguage_Click);
			// 
			// comboVersion
			// 
			this.comboVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboVersion.ItemHeight = 12;
			this.comboVersion.Location = new System.Drawing.Point(63, 40);
			this.comboVersion.Name = "comboVersion";
			this.comboVersion.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.comboVersion.Size = new System.Drawing.Size(87, 20);
			this.comboVersion.TabIndex = 3;
			this.comboVersion.SelectedIndexChanged += new System.EventHandler(this.comboVersion_SelectedIndexChanged);
			this.comboVersion.MouseDown += new System.Windows.Forms.MouseEventHandler(this.comboVersion_MouseDown);
			// 
			// lblVersion
			// 
			this.lblVersion.BackColor = System.Drawing.Color.White;
			this.lblVersion.Location = new System.Drawing.Point(18, 45);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblVersion.Size = new System.Drawing.Size(43, 16);
			this.lblVersion.TabIndex = 2;
			this.lblVersion.Text = "版本：";
			this.lblVersion.Click += new System.EventHandler(this.lblVersion_Click);
			// 
			// comboPruduct
			// 
			this.comboPruduct.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboPruduct.ItemHeight = 12;
			this.comboPruduct.Location = new System.Drawing.Point(356, 8);
			this.comboPruduct.Name = "comboPruduct";
			this.comboPruduct.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.comboPruduct.Size = new System.Drawing.Size(224, 20);
			this.comboPruduct.TabIndex = 1;
			this.comboPruduct.MouseDown += new System.Windows.Forms.MouseEventHandler(this.comboPruduct_MouseDown);
			// 
			// lblPruduct
			// 
			this.lblPruduct.BackColor = System.Drawing.Color.White;
			this.lblPruduct.Location = new System.Drawing.Point(289, 13);
			this.lblPruduct.Name = "lblPruduct";
			this.lblPruduct.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblPruduct.Size = new System.Drawing.Size(42, 13);
			this.lblPruduct.TabIndex = 0;
			this.lblPruduct.Text = "产品：";
			this.lblPruduct.Click += new System.EventHandler(this.lblPruduct_Click);
			// 
			// chkClient
			// 
			this.chkClient.BackColor = System.Drawing.Color.White;
			this.chkClient.Checked = true;
			this.chkClient.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkClient.Location = new System.Drawing.Point(86, 72);
			this.chkClient.Name = "chkClient";
			this.chkClient.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.chkClient.Size = new System.Drawing.Size(61, 19);
			this.chkClient.TabIndex = 65;
			this.chkClient.Text = "客户端";
			this.chkClient.UseVisualStyleBackColor = false;
			// 
			// chkAppServer
			// 
			this.chkAppServer.BackColor = System.Drawing.Color.White;
			this.chkAppServer.Checked = true;
			this.chkAppServer.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAppServer.Location = new System.Drawing.Point(495, 74);
			this.chkAppServer.Name = "chkAppServer";
			this.chkAppServer.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.chkAppServer.Size = new System.Drawing.Size(87, 19);
			this.chkAppServer.TabIndex = 66;
			this.chkAppServer.Text = "应用服务器";
			this.chkAppServer.UseVisualStyleBackColor = false;
			// 
			// chkDbServer
			// 
			this.chkDbServer.BackColor = System.Drawing.Color.White;
			this.chkDbServer.Checked = true;
			this.chkDbServer.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkDbServer.Location = new System.Drawing.Point(261, 72);
			this.chkDbServer.Name = "chkDbServer";
			this.chkDbServer.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.chkDbServer.Size = new System.Drawing.Size(100, 19);
			this.chkDbServer.TabIndex = 67;
			this.chkDbServer.Text = "数据库服务器";
			this.chkDbServer.UseVisualStyleBackColor = false;
			// 
			// toolTip1
			// 
			this.toolTip1.AutomaticDelay = 100;
			this.toolTip1.AutoPopDelay = 6000;
			this.toolTip1.InitialDelay = 100;
			this.toolTip1.ReshowDelay = 20;
			// 
			// CtrlSubSetting
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.pictureBox1);
			this.Name = "CtrlSubSetting";
			this.Size = new System.Drawing.Size(600, 330);
			this.Load += new System.EventHandler(this.CtrlSubSetting_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.tabControl1.ResumeLayout(false);
			this.tabView.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.tabSub.ResumeLayout(false);
			this.tabSub.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

#region 初始化过程处理过程
		
		
		
		private void CtrlSubSetting_Load(object sender, System.EventArgs e)
		{
			textBox1.BackColor=Color.White;
			pinfoDom=new XmlDocument();
			try
			{
				// Both documents load from the ufidaspus\css folder under the common program files
				// path. A failed load is reported in a message box and Load carries on with the
				// next step.
				pinfoDom.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)+"\\ufidaspus\\css\\UfProductInfo.xml");
			}
			catch(System.Exception ex)//No produce info!Anyway,we continue down
			{
				MessageBox.Show("读取UfProductInfo.xml文件出现错误！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
            setupDom = new XmlDocument();
            try
            {
                setupDom.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\ufidaspus\\css\\TelnoVoInfo.xml");
            }
            catch (System.Exception ex)//No configure file!Anyway,we continue down
            {
                MessageBox.Show("读取TelnoVoInfo.xml文件出现错误！异常信息：" + ex.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
			try
			{
				// Filling the list and combos is queued to the UI thread. InitMyTree reports its
				// own exceptions, which this try block does not see.
				ThreadStart th=new ThreadStart(InitMyTree);
				BeginInvoke(th);
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("获取安装产品信息的过程中出现错误！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		//初始化树形菜单的主过程模块
		private void InitMyTree()
		{
			// Order matters here. FillLst fills the list first, then FillTheProductBox fills and
			// selects the product and version combos, and only after that can the SelectedItem
			// casts give the arguments for the new CtrlTriView. If no version was added,
			// SelectedItem is null and the Value access throws into the catch below.
			try
			{
				FillLst();

				FillTheProductBox(); //Fill the combo of product type
				ctrlTriView=new CtrlTriView(((MyItem)comboPruduct.SelectedItem).Value,((MyItem)comboVersion.SelectedItem).Value); //初始化CtrlTriView控件
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("初始化模块树的过程中出现异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		
		//结合产品信息初始化产品列表
		private void FillTheProductBox()
		{
			try
			{
                // The product combo gets a single fixed "u8" entry, selected at once; later code
                // that selects index 0 of this combo relies on this entry.
                MyItem myitem = new MyItem("u8", "u8");
                comboPruduct.Items.Add(myitem);
                comboPruduct.SelectedIndex = 0;
				
				//插入U8产品的各版本信息到产品版本下拉列表框中
				XmlElement eUE=(XmlElement)pinfoDom.DocumentElement.SelectSingleNode("/ufproductinfo/product[@standardcode='u8']");
				// Versions come from the element children of the product node whose standardcode
				// is u8, each read as display text and standardcode value. A missing product node
				// leaves eUE null and throws here, and a child lacking either attribute throws at
				// GetNamedItem(...).Value.
				int I=eUE.ChildNodes.Count;
				
				if(I>0)
				{
					for(int k=0;k<I;k++)
					{
						if(eUE.ChildNodes[k].NodeType==XmlNodeType.Element)
						{
							MyItem mi=new MyItem(eUE.ChildNodes[k].Attributes.GetNamedItem("display").Value.Trim(),eUE.ChildNodes[k].Attributes.GetNamedItem("standardcode").Value.Trim());
							comboVersion.Items.Add(mi);
						}
					}
				}
				eUE=null;
				
				// The first version is auto-selected whenever there is one.
				if(comboVersion.Items.Count>=1)
				{
					// Selecting the first version raises comboVersion_SelectedIndexChanged, which
					// builds a CtrlTriView for that version.
					comboVersion.SelectedIndex=0;
				}
				
				FillSpecialInfo();
			}
			catch(System.Exception ex)
			{
				throw new Exception("初始化产品信息的过程中出现异常->"+ex.Message);
			}
		}

        //专版用户判断
        public void FillSpecialInfo()
        {
            try
            {
                // Reads the special and companyname attributes of subscribinfo. special is
                // compared after trimming and lower-casing, so "Y" or " y " also count, and
                // companyname is read only in that case. A missing node or attribute throws and is
                // rethrown with a prefix.
                XmlElement subinfonode = (XmlElement)GloableVariables.ConfigDom.SelectSingleNode("/configuration/css/subscribinfo");
                if (subinfonode.Attributes.GetNamedItem("special").Value.Trim().ToLower() == "y")
                {
                    // Setting Checked raises chkNoCommon_CheckedChanged when the value changes.
                    // That handler shows or hides the company fields, writes special back to
                    // subscribinfo, and fills the company box from the same attribute that is
                    // assigned on the next line.
                    chkNoCommon.Checked = true;
                    txtCompanyName.Text = subinfonode.Attributes.GetNamedItem("companyname").Value.Trim();
                }
                else
                {
                    chkNoCommon.Checked = false;
                }
            }
            catch (System.Exception ex)
            {
                throw new Exception("填充是否专版信息的过程中出现异常->" + ex.Message);
            }
        }

        #endregion
        #region 属性列表
		/// <summary>
		/// Saves the form into ConfigDom like btEdit_Click, but without message boxes: it returns
		/// false with the reason in Msg, and it neither switches tab nor clears the form. In "增加"
		/// mode with an empty topic, and in any other mode, it falls through and returns true with
		/// an empty Msg. In "确定" mode the duplicate-topic check runs before the empty-topic check.
		/// </summary>
		public bool SaveValue(out string Msg)
		{
			try
			{
				if(btEdit.Text.Trim()=="增加" && txtSubObject.Text.Trim().Length!=0)//点击确定按钮的时候储存节点
				{
					try
					{
						//计算该产品的guid
						string subid=System.Guid.NewGuid().ToString();
						//判断该订阅主题是否有存在，如果有则弹出提示，如果无则增加订阅
						if(IsExistSubObj(txtSubObject.Text.Trim(),subid))
						{
							Msg="该订阅主题已经存在！";
							txtSubObject.Focus();
							return false;
						}
						//找到subscribinfo节点，获得其句柄
						XmlElement eSUB=(XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/subscribinfo");
						//创建新产品的节点，并赋值
						XmlElement newProNode=(XmlElement)GloableVariables.ConfigDom.CreateNode(XmlNodeType.Element,"sub",null);
						// The fresh Guid is set before SaveToXmlFile, and the node is appended
						// only after it passes validation, so a rejected add leaves subscribinfo
						// without the new sub.
						newProNode.SetAttribute("subid",subid);
						newProNode=SaveToXmlFile(newProNode, out Msg);
						if(newProNode==null)
						{
							return false;
						}
						eSUB.AppendChild(newProNode);
						GloableVariables.ConfigDom.PreserveWhitespace=true;
						return true;//增加订阅信息成功，跳转到已有订阅界面
					}
					catch(System.Exception ex)
					{
						throw new Exception(ex.Message);
					}
				}
				if(btEdit.Text.Trim()=="确定")
				{
					try
					{
						//判断该订阅主题是否有存在，如果有则弹出提示，如果无则增加订阅
						if(IsExistSubObj(txtSubObject.Text.Trim(),EditSubId))
						{
							Msg="该订阅主题已经存在！";
							txtSubObject.Focus();
							return false;
						}
						//修改订阅
						if(txtSubObject.Text.Trim().Length==0)
						{
							Msg="订阅主题不能为空！";
							txtSubObject.Focus();
							return false;
						}
						//Xml元素
						XmlElement editSubNode=(XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/subscribinfo/sub[@subid='"+EditSubId+"']");
						// When editing, SaveToXmlFile writes into the live element, so the
						// attributes it set before a validation return stay changed on it. An
						// EditSubId that matches no element gives null here, SetAttribute then
						// throws, and the exception is rethrown.
						editSubNode=SaveToXmlFile(editSubNode, out Msg);
						if(editSubNode==null)
						{
							return false;
						}
						GloableVariables.ConfigDom.PreserveWhitespace=true;
						// Back to add mode after a successful edit.
						btEdit.Text="增加";
						return true;//修改订阅信息成功,跳转到已有订阅界面
					}
					catch(System.Exception ex)
					{
						throw new Exception(ex.Message);
					}
				}
				Msg="";
				return true;
			}
			catch(System.Exception ex)
			{
				throw new Exception(ex.Message);
			}
		}
		
		//判断控件是否有内容发生改变
		public bool HasChanged()
		{
			// Reports unsaved work: true while the add form has a topic or while edit mode is
			// active. Otherwise the in-memory subscribinfo is compared with the one in
			// SpusConfig.xml on disk by upper-cased OuterXml, so a difference in letter case alone
			// does not count. Loading the file is not guarded here, so a missing or unreadable
			// file throws to the caller.
			if(txtSubObject.Text.Trim().Length!=0 && btEdit.Text.Trim()=="增加")
			{
				return true;//如果订阅主题有内容，并且也没有点击确定时，就认为内容发生了改变
			}
			if(btEdit.Text.Trim()=="确定")
			{
				return true;
			}
			else
			{
				XmlElement SubsNode=(XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/subscribinfo");
				XmlDocument cDom=new XmlDocument();
				cDom.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)+"\\ufidaspus\\css\\SpusConfig.xml");
				XmlElement OSubsNode=(XmlElement)cDom.DocumentElement.SelectSingleNode("/configuration/css/subscribinfo");
				if(SubsNode.OuterXml.ToUpper()==OSubsNode.OuterXml.ToUpper())
				{
					return false;
				}
				else
				{
					return true;
				}

			}
		}

		//在配置文件中增加或者修改订阅
		private void btEdit_Click(object sender, System.EventArgs e)
		{
            try
            {
                // Each save starts by collapsing the module drop-down. The empty-topic check here
                // covers both modes before either branch runs.
                ShrinkShow();
                if (txtSubObject.Text.Trim().Length == 0)
                {
                    MessageBox.Show("订阅主题不能为空！", "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    txtSubObject.Focus();
                    return;
                }
                // The add branch is tested first, and the edit branch resets the caption only at
                // its own end, so at most one branch runs per click.
                if (btEdit.Text.Trim() == "增加")
                {
                    try
                    {
                        //计算该产品的guid
                        string subid = System.Guid.NewGuid().ToString();
                        //判断该订阅主题是否有存在，如果有则弹出提示，如果无则增加订阅
                        if (IsExistSubObj(txtSubObject.Text.Trim(), subid))
                        {
                            MessageBox.Show("该订阅主题已经存在！", "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            txtSubObject.Focus();
                            return;
                        }
                        string Msg = "";
                        //找到subscribinfo节点，获得其句柄
                        XmlElement eSUB = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/subscribinfo");
                        //创建新产品的节点，并赋值
                        XmlElement newProNode = (XmlElement)GloableVariables.ConfigDom.CreateNode(XmlNodeType.Element, "sub", null);
                        newProNode.SetAttribute("subid", subid);
                        // Same validation and append order as in SaveValue; on rejection Msg holds
                        // the reason and is shown.
                        newProNode = SaveToXmlFile(newProNode, out Msg);
                        if (newProNode == null)
                        {
                            MessageBox.Show(Msg, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return;
                        }
                        // Appending only after validation keeps a rejected add out of
                        // subscribinfo.
                        eSUB.AppendChild(newProNode);
                        GloableVariables.ConfigDom.PreserveWhitespace = true;
                        MessageBox.Show("增加订阅信息成功！", "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // Moving to tab 0 fires tabControl1_SelectedIndexChanged, which reloads
                        // the list on the UI thread.
                        tabControl1.SelectedIndex = 0;
                        //增加订阅信息成功，跳转到已有订阅界面
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show("增加订阅失败！异常信息：" + ex.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
                if (btEdit.Text.Trim() == "确定")
                {
                    try
                    {
                        //判断该订阅主题是否有存在，如果有则弹出提示，如果无则增加订阅
                        if (IsExistSubObj(txtSubObject.Text.Trim(), EditSubId))
                        {
                            MessageBox.Show("该订阅主题已经存在！", "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            txtSubObject.Focus();
                            return;
                        }
                        //修改订阅
                        string Msg = "";
                        //Xml元素
                        XmlElement editSubNode = (XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/subscribinfo/sub[@subid='" + EditSubId + "']");
                        // A subid with no matching element gives null here, and SaveToXmlFile then
                        // throws; the catch below shows a generic failure without the exception
                        // text.
                        editSubNode = SaveToXmlFile(editSubNode, out Msg);
                        if (editSubNode == null)
                        {
                            MessageBox.Show(Msg, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return;
                        }
                        GloableVariables.ConfigDom.PreserveWhitespace = true;
                        MessageBox.Show("修改订阅信息成功!", "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        btEdit.Text = "增加";
                        tabControl1.SelectedIndex = 0;
                        //修改订阅信息成功,跳转到已有订阅界面
                    }
                    catch (System.Exception)
                    {
                        MessageBox.Show("修改订阅失败！", "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
                // Reached after either branch finishes or catches, but not after the early returns
                // above, so a rejected entry stays on the form for correction. The clear unchecks
                // every box, which leaves the form empty rather than at the all-checked defaults
                // that SetDefaultCheck sets.
                ClearAllCheckBox();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("把用户提交的信息保存到xml文件中的过程中出现错误！异常信息：" + ex.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        #endregion
		//判断订阅主题是否已经存在
		private bool IsExistSubObj(string mySubObj,string subid)
		{
			// Returns true when another sub, one whose subid differs from the given one, already
			// has the same topic; both comparisons ignore letter case, and stored values are
			// trimmed. For example, with subs {a,"Daily"} and {b,"Weekly"}, checking "daily" for
			// subid a gives false and for subid b gives true. A new Guid matches no stored subid,
			// so in add mode any equal topic counts.
			try
			{
				bool IsExist=false;
				XmlElement eUS=(XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/subscribinfo");
				int I=eUS.ChildNodes.Count;
				for(int k=0;k<I;k++)
				{
					// Every element child of subscribinfo is read with its subid and subobject
					// attributes; comments and other non-element children are skipped. An element
					// without them makes this throw, and the exception is rethrown with a prefix.
					if(eUS.ChildNodes[k].NodeType!=XmlNodeType.Element) continue;
					string myid=eUS.ChildNodes[k].Attributes.GetNamedItem("subid").Value.Trim();
					string mysubobject=eUS.ChildNodes[k].Attributes.GetNamedItem("subobject").Value.Trim();
					if(myid.ToUpper()!=subid.ToUpper() && mysubobject.ToUpper()==mySubObj.ToUpper())
					{
						IsExist=true;
						break;
					}
				}
				return IsExist;
			}
			catch(System.Exception ex)
			{
				throw new Exception("判断订阅主题是否已经存在的过程中出现异常->"+ex.Message);
			}
		}
		
		//将用户增加或者修改的节点保存到xml文件中
		private XmlElement SaveToXmlFile(XmlElement subNode, out string Msg)
		{
			// Copies the edit form into subNode as attributes and returns the node, or returns
			// null with Msg set to the first rule that failed. It writes no file, only the element
			// and, for special users, the subscribinfo parent. Attributes are written as each part
			// passes its check, so topic, isdefault, enabled, product and version are already set
			// when a later check fails.
			try
			{
				//增加或者修改订阅属性
				subNode.SetAttribute("subobject",txtSubObject.Text.Trim());
				// New subs start with isdefault and enabled set to n. In edit mode the existing
				// values are read back and rewritten, which throws if either attribute is missing.
				if(btEdit.Text.Trim()=="增加")
				{
					subNode.SetAttribute("isdefault","n");
					subNode.SetAttribute("enabled","n");
				}
				else
				{
					subNode.SetAttribute("isdefault",subNode.Attributes.GetNamedItem("isdefault").Value.Trim());
					subNode.SetAttribute("enabled",subNode.Attributes.GetNamedItem("enabled").Value.Trim());
				}
				subNode.SetAttribute("product",((MyItem)comboPruduct.SelectedItem).Value);
				subNode.SetAttribute("version",((MyItem)comboVersion.SelectedItem).Value);
				
				
				// Each checkbox group below becomes a |-joined mask in a fixed order, with no
				// separator before the first entry. For example, checking only chkTw and chkUs
				// gives "zh-tw|en-us", all three give "zh-cn|zh-tw|en-us", and none rejects the
				// save.
				string langmask="";
				//获得语言类型
				if(chkCn.Checked)
				{
					langmask="zh-cn";
				}
				if(chkTw.Checked)
				{
					if(langmask.Trim().Length==0)
					{
						langmask="zh-tw";
					}
					else
					{
						langmask=langmask+"|zh-tw";
					}
				}
				if(chkUs.Checked)
				{
					if(langmask.Trim().Length==0)
					{
						langmask="en-us";
					}
					else
					{
						langmask=langmask+"|en-us";
					}
				}
				if(langmask.Trim().Length==0)
				{
					Msg="最少选择一种语言!";
					return null;
				}
				subNode.SetAttribute("language",langmask);
				//获得functionmodule节点
				string myFunctionModule="";
				string myFunctionModule_x86="";
				// Without a tree view the module attribute is saved as an empty string.
				if(ctrlTriView!=null)
				{
					ctrlTriView.GetAllCheckedNode(out myFunctionModule,out myFunctionModule_x86);
				}
				subNode.SetAttribute("module",myFunctionModule);
                //获得补丁类型
                string sptypemask = "";
                // Patch types map chkType1, chkType2 and chkType3 to codes 1, 2 and 3; for
                // example, types 1 and 3 give "1|3".
                if (chkType1.Checked)
                {
                    sptypemask="1";
                }
                if (chkType2.Checked)
                {
                    if(sptypemask.Trim().Length==0)
                    {
                        sptypemask="2";
                    }
                    else
                    {
                        sptypemask=sptypemask+"|2";
                    }
                }
                if (chkType3.Checked)
                {
                    if(sptypemask.Trim().Length==0)
                    {
                        sptypemask="3";
                    }
                    else
                    {
                        sptypemask=sptypemask+"|3";
                    }
                }
                if(sptypemask.Trim().Length==0)
                {
                    Msg="最少选择一种补丁类型!";
                    return null;
                }
                subNode.SetAttribute("sptype",sptypemask);
				//获得installsite
				string installsite="";
                // Install sites map chkClient to 1, chkDbServer to 2 and chkAppServer to 3, in
                // that order; for example, client plus application server gives "1|3".
                // btToModify_Click reads the codes back with the same mapping.
                if (chkClient.Checked)
                {
                    installsite="1";
                }
                if (chkDbServer.Checked)
                {
                    if(installsite.Trim().Length==0)
                    {
                        installsite="2";
                    }
                    else
                    {
                        installsite=installsite+"|2";
                    }
                }
                if (chkAppServer.Checked)
                {
                    if(installsite.Trim().Length==0)
                    {
                        installsite="3";
                    }
                    else
                    {
                        installsite=installsite+"|3";
                    }
                }
                if(installsite.Trim().Length==0)
                {
                    Msg="最少选择一种安装位置!";
                    return null;
                }
                subNode.SetAttribute("installsite",installsite);
				//获得补丁优先级
				string priority="";
                // Priorities map chkP1, chkP2 and chkP3 to 1, 2 and 3 in the same way.
                if (chkP1.Checked)
                {
                    priority="1";
                }
                if (chkP2.Checked)
                {
                    if(priority.Trim().Length==0)
                    {
                        priority="2";
                    }
                    else
                    {
                        priority=priority+"|2";
                    }
                }
                if (chkP3.Checked)
                {
                    if(priority.Trim().Length==0)
                    {
                        priority="3";
                    }
                    else
                    {
                        priority=priority+"|3";
                    }
                }
                if(priority.Trim().Length==0)
                {
                    Msg="最少选择一种补丁优先级!";
                    return null;
                }
                subNode.SetAttribute("sppriority",priority);
                XmlElement eSQL = (XmlElement)GloableVariables.ConfigDom.SelectSingleNode("/configuration/css/subscribinfo");
                // The special-user setting lives on subscribinfo, not on the sub, and is written
                // only once all other checks have passed. An unchecked box leaves special as
                // chkNoCommon_CheckedChanged last set it.
                if (chkNoCommon.Checked)
                {
                    if (txtCompanyName.Text.Trim().Length == 0)
                    {
                        Msg = "专版用户必须填写公司名称！";
                        return null;
                    }
                    eSQL.SetAttribute("special", "y");
                    eSQL.SetAttribute("companyname", txtCompanyName.Text.Trim());
                }
				// Callers test the returned element for null, not the text of Msg.
				Msg= "OK";
				return subNode;
			}
			catch(System.Exception ex)
			{
				throw new Exception("把增加或者修改的节点保存在xml文件中的过程中出现异常->"+ex.Message);
			}
		}
		//判断是否专版用户
		private void chkNoCommon_CheckedChanged(object sender, System.EventArgs e)
		{
			try
			{
				// Toggling the box edits subscribinfo in ConfigDom at once, before any save. When
				// the box is checked, the company name box is reloaded from the companyname
				// attribute, replacing any typed text; a missing attribute throws and is shown.
				XmlElement subinfonode=(XmlElement)GloableVariables.ConfigDom.SelectSingleNode("/configuration/css/subscribinfo");
				if(chkNoCommon.Checked)
				{
					lblCompanyName.Visible=true;
					txtCompanyName.Visible=true;
					subinfonode.SetAttribute("special","y");
					txtCompanyName.Text=subinfonode.Attributes.GetNamedItem("companyname").Value.Trim();
				}
				else
				{
					lblCompanyName.Visible=false;
					txtCompanyName.Visible=false;
					subinfonode.SetAttribute("special","n");
				}
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("填充是否专版信息的过程中出现错误！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//取消编辑，恢复默认状态并返回已有订阅界面
		private void btCancel_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Resetting to defaults before switching back to the list also leaves the caption
				// at "增加", which ends edit mode.
				SetDefaultCheck();
				tabControl1.SelectedIndex=0;
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("取消的过程中出现错误！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//当点击功能模块弹出功能模块树形控件
		private void btShow_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Opens the drop-down when it is collapsed (height under 10) and collapses it
				// otherwise, creating the tree view if there is none yet. The panel is cleared and
				// the current ctrlTriView re-added each time, so a tree view replaced by a version
				// change or a form reset is the one shown.
				if(pnTest.Height<10)
				{
					pnTest.Visible=true;
					pnTest.Height=300;
					if(ctrlTriView==null)
					{
						ctrlTriView=new CtrlTriView(((MyItem)comboPruduct.SelectedItem).Value,((MyItem)comboVersion.SelectedItem).Value);
					}

					pnTest.Controls.Clear();
					pnTest.Controls.Add(ctrlTriView);
					pnTest.Focus();
				}
				else
				{
					ShrinkShow();
				}
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//把节点内容显示在文本框中
		private void textBox1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				// Clicking the read-only module box behaves like the arrow button.
				btShow_Click(sender,e);
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		//当点击订阅的tabpage的时候，判断是否要收起功能模块树形控件
		private void tabSub_Click(object sender, System.EventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		/// <summary>
		/// Fills txtDisplay with a seven-line summary of a sub element: topic, version, install
		/// sites, languages, modules, patch types and priorities. The raw masks are handed to
		/// ShowSpInfo to get display text, and the module lookup also receives the product and the
		/// lower-cased version. A null node or a missing attribute throws, and the exception is
		/// rethrown with a prefix.
		/// </summary>
		private void ShowTheMessage(XmlElement theNode)
		{
			try
			{
				UFIDA.TelnoVo.SearchAndDownSpLib.ShowSpInfo myss=new UFIDA.TelnoVo.SearchAndDownSpLib.ShowSpInfo();

				string mysubobject=theNode.Attributes.GetNamedItem("subobject").Value.Trim();
				//ProductInfo
				string productname=theNode.Attributes.GetNamedItem("product").Value.Trim();
				// Lower-casing first means "U8" and "u8" both become "v8"; any other product name
				// is passed on lower-cased.
				string pruduct=productname.ToLower();
				if(pruduct.ToUpper()=="U8")
				{
					pruduct="v8";
				}
				string version=theNode.Attributes.GetNamedItem("version").Value.Trim();
				string vercode=version.ToLower();
				//InstallSite
				string installsite=theNode.Attributes.GetNamedItem("installsite").Value.Trim();
				installsite=myss.SiteShow(installsite);
				
				//Language
				string lang=theNode.Attributes.GetNamedItem("language").Value.Trim();
				lang=myss.LanguageShow(lang);

				//Functionmodule
				string functionmodule=theNode.Attributes.GetNamedItem("module").Value.Trim();
				functionmodule=myss.ModulesShow(functionmodule,pruduct,vercode);

				//Category,1|2|3
				string category=theNode.Attributes.GetNamedItem("sptype").Value.Trim();
				category=myss.SpTypeShow(category);
				
				//Priority,1|2|3
				string priority=theNode.Attributes.GetNamedItem("sppriority").Value.Trim();
				priority=myss.InstallSuggestShow(priority);
                
                txtDisplay.Text = "  订阅主题："+ mysubobject + "\r\n产品版本号："+ version + 
					"\r\n  安装位置："+ installsite + "\r\n      语言："+ lang+
					"\r\n  涉及模块："+functionmodule+
					"\r\n  补丁类别："+category+"\r\n  安装级别："+priority;
					
			}
			catch(System.Exception ex)
			{
				throw new Exception("把节点的内容显示在文本框中的过程中出现异常->"+ex.Message);
			}
		}
		//切换Tab页时刷新订阅列表或载入所选订阅
		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Returning to the list tab reloads the list from ConfigDom, so adds, edits and
			// deletes show up. Entering the edit tab while some item is checked loads the
			// currently selected item through btToModify_Click, so code that switches to tab 1 and
			// wants a blank form must reset it afterwards, as btToAdd_Click does.
			try
			{
				ShrinkShow();
				if(tabControl1.SelectedIndex==0)
				{
					// FillLst is queued to the UI thread on each return to the list tab.
					ThreadStart th=new ThreadStart(FillLst);
					BeginInvoke(th);
				}
				else
				{
					if(tabControl1.SelectedIndex==1 && lstSubNodeList.CheckedItems.Count>0)
					{
						btToModify_Click(null,null);
					}
				}
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("在显示订阅信息的过程中出现了错误！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		
		/// <summary>
		/// Rebuilds the list from the element children of subscribinfo. The count label shows how
		/// many there are, each becomes a MyItem of topic and subid, and enabled="Y" in any case
		/// checks it. The first item is then selected and its details shown. Every exception is
		/// swallowed, so with no subs the selection of index 0 throws and leaves the list empty and
		/// txtDisplay unchanged.
		/// </summary>
		private void FillLst()
		{
			try
			{
				XmlElement eDom=(XmlElement)GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/subscribinfo");
				int I=eDom.ChildNodes.Count;
				lblCount.Text=eDom.SelectNodes("*").Count.ToString();
				lstSubNodeList.Items.Clear();
				int k;
				for(k=0;k<I;k++)
				{
					if(eDom.ChildNodes[k].NodeType==XmlNodeType.Element)
					{
						XmlElement TempNode=(XmlElement)eDom.ChildNodes[k];
						MyItem mi=new MyItem(TempNode.Attributes.GetNamedItem("subobject").Value.Trim(),TempNode.Attributes.GetNamedItem("subid").Value.Trim());
						lstSubNodeList.Items.Add(mi);
						string myEnabled=eDom.ChildNodes[k].Attributes.GetNamedItem("enabled").Value.Trim();
						if(myEnabled.ToUpper()=="Y")
						{
							// SetItemChecked raises lstSubNodeList_ItemCheck, which marks this sub
							// enabled and unchecks the items added before it. If several subs are
							// stored as enabled, the last one stays checked.
							lstSubNodeList.SetItemChecked(lstSubNodeList.Items.Count-1,true);
						}
					}
				}
				// After Items.Clear the selection is -1, so selecting index 0 raises
				// lstSubNodeList_SelectedIndexChanged, which also sets the delete and modify
				// buttons for the first item.
				lstSubNodeList.SelectedIndex=0;
				//在txtDisplay文本框中显示被选中的节点信息
				XmlElement theNode=(XmlElement)eDom.SelectSingleNode("/configuration/css/subscribinfo/sub[@subid='"+((MyItem)lstSubNodeList.SelectedItem).Value+"']");
				ShowTheMessage(theNode);
				eDom=null;
				theNode=null;
			}
			catch(System.Exception)
			{
			}
		}
		//选择项被改变的时候把参数赋值给设置子项的界面
		private void lstSubNodeList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Shows the selected sub's details and enables modify. Delete is disabled for a sub
			// with isdefault Y, and otherwise enabled with its caption reset to "删除". A null
			// SelectedItem throws and is shown.
			try
			{
				//被选中的次级主题的ID
				MyItem mi=(MyItem)lstSubNodeList.SelectedItem;
				string mySubId=mi.Value.Trim();
				XmlElement theNode=(XmlElement)GloableVariables.ConfigDom.SelectSingleNode("/configuration/css/subscribinfo/sub[@subid='"+mySubId+"']");
				ShowTheMessage(theNode);
				//如果被选中的是默认配置 则无法删除
				if(theNode.Attributes.GetNamedItem("isdefault").Value.Trim().ToUpper()=="Y")
				{
					btToDelete.Enabled=false;
					btToModify.Enabled=true;
				}
				else
				{
					btToModify.Enabled=true;
					btToDelete.Enabled=true;
					btToDelete.Text="删除";
				}
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("显示订阅信息的过程中出现错误："+ex.Message,"SPUS",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//设置主题中除被选中的item之外的其他主题都是不可用状态
		private void SetUncheckedExceptFor(int Index)
		{
			// Clears the check mark and sets enabled="n" on every sub except the one at Index, so
			// at most one stays enabled; with three items and Index 1, items 0 and 2 are cleared.
			// A list item whose subid has no element throws here, and the exception is rethrown
			// with a prefix.
			try
			{
				int I=lstSubNodeList.Items.Count;
				for(int k=0;k<I;k++)
				{
					if(k!=Index)
					{
						lstSubNodeList.SetItemChecked(k,false);
						XmlElement theNode=(XmlElement)GloableVariables.ConfigDom.SelectSingleNode("/configuration/css/subscribinfo/sub[@subid='"+((MyItem)lstSubNodeList.Items[k]).Value+"']");
						theNode.SetAttribute("enabled","n");
					}
				}
			}
			catch(System.Exception ex)
			{
				throw new Exception("把该item之外的所有节点置为不选中状态的过程中出现异常->"+ex.Message);
			}
		}

		/// <summary>
		/// Moves the selection up one item; at the first item, or with no selection (index -1),
		/// nothing changes.
		/// </summary>
		private void btUp_Click(object sender, System.EventArgs e)
		{
			try
			{
				int Index=lstSubNodeList.SelectedIndex;
				if(Index>0)
				{
					lstSubNodeList.SelectedIndex=Index-1;
				}
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Moves the selection down one item. With no selection (-1) it moves to the first item,
		/// and at the last item nothing changes: with three items, index 2 stays put because 2 &lt;
		/// 2 fails.
		/// </summary>
		private void btDown_Click(object sender, System.EventArgs e)
		{
			try
			{
				int Index=lstSubNodeList.SelectedIndex;
				if(Index<lstSubNodeList.Items.Count-1)
				{
					lstSubNodeList.SelectedIndex=Index+1;
				}
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//将订阅信息设置为默认状态
		private void SetDefaultCheck()
		{
			// Resets the edit form to a blank topic, the first product and version, a fresh tree
			// view and every checkbox checked, and returns to add mode. When setting comboVersion
			// to index 0 changes the index, comboVersion_SelectedIndexChanged builds a tree view
			// too, and the one built here replaces it. With no versions loaded, index 0 throws and
			// the exception is rethrown.
			try
			{
				ShrinkShow();
				txtSubObject.Text="";
				txtSubObject.Enabled=true;

				comboPruduct.SelectedIndex=0;
				comboVersion.SelectedIndex=0;
				ctrlTriView=new CtrlTriView(((MyItem)comboPruduct.SelectedItem).Value,((MyItem)comboVersion.SelectedItem).Value);

                chkClient.Checked=true;
                chkAppServer.Checked = true;
                chkDbServer.Checked = true;

				chkCn.Checked=true;
				chkTw.Checked=true;
				chkUs.Checked=true;

				chkP1.Checked=true;
				chkP2.Checked=true;
				chkP3.Checked=true;

				chkType1.Checked=true;
				chkType2.Checked=true;
				chkType3.Checked=true;

				btEdit.Text="增加";

				comboPruduct.Enabled=true;
				comboVersion.Enabled=true;
			}
			catch(System.Exception ex)
			{
				throw new Exception(ex.Message);
			}
		}
		//增加订阅信息
		private void btToAdd_Click(object sender, System.EventArgs e)
		{
			// The tab switch comes first because entering tab 1 can load the selected sub through
			// btToModify_Click and set edit mode. SetDefaultCheck then overwrites that and returns
			// the form to add mode.
			try
			{
				ShrinkShow();
                //切换到Tab标签为1的page中；
				tabControl1.SelectedIndex=1;
				//将所有的东西设置为默认状态；
				SetDefaultCheck();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//此函数将控件设置为默认状态
		public void ClearAllCheckBox()
		{
			// Unchecks every checkbox on the edit form, clears and enables the topic, and builds a
			// new tree view. It leaves the product, the version, the special-user fields and the
			// button caption as they are.
			try
			{
				chkP1.Checked=false;
				chkP2.Checked=false;
				chkP3.Checked=false;

				chkTw.Checked=false;
				chkCn.Checked=false;
				chkUs.Checked=false;

				chkType1.Checked=false;
				chkType2.Checked=false;
				chkType3.Checked=false;

				chkDbServer.Checked=false;
				
				chkClient.Checked=false;
				chkAppServer.Checked=false;

				txtSubObject.Text="";
				txtSubObject.Enabled=true;
				ctrlTriView=new CtrlTriView(((MyItem)comboPruduct.SelectedItem).Value,((MyItem)comboVersion.SelectedItem).Value);
			}
			catch(System.Exception ex)
			{
				throw new Exception("把控件设为默认状态的过程中出现异常->"+ex.Message);
			}
		}
		
		//把控件设置为修改状态，并且把相应的信息赋值给修改的控件，以便于用户进行修改
		private void btToModify_Click(object sender, System.EventArgs e)
		{
            // Loads the selected sub into the edit form and enters edit mode. With nothing
            // selected, the cast gives null and the lookup throws, which is shown. Switching to
            // tab 1 from the list can run this handler once more, nested, through
            // tabControl1_SelectedIndexChanged; both runs load the same selected sub.
            try
            {
                ShrinkShow();
                XmlElement nodeSubObj = (XmlElement)GloableVariables.ConfigDom.SelectSingleNode("/configuration/css/subscribinfo/sub[@subid='" + ((MyItem)lstSubNodeList.SelectedItem).Value + "']");
                tabControl1.SelectedIndex = 1;
                // Clearing first means only the codes present in the stored masks end up checked.
                ClearAllCheckBox();	//清除所有的CheckBox
                ctrlTriView = new CtrlTriView(((MyItem)comboPruduct.SelectedItem).Value, ((MyItem)comboVersion.SelectedItem).Value);
                //调整ComboBox为合适的选项
                ///用于在下面保存时修改对应的记录
                EditSubId = nodeSubObj.Attributes.GetNamedItem("subid").Value.Trim();
                //产品
                string pruduct = nodeSubObj.Attributes.GetNamedItem("product").Value;
                //版本号
                string version = nodeSubObj.Attributes.GetNamedItem("version").Value;

                // The product combo holds one entry, so index 0 is selected. The version is
                // matched case-insensitively against the items' values and stays as it was if none
                // match. A version change replaces ctrlTriView through
                // comboVersion_SelectedIndexChanged, so SetValue is called on the current instance
                // only at the end.
                comboPruduct.SelectedIndex = 0;
                for (int k = 0; k < comboVersion.Items.Count; k++)
                {
                    //版本号与下拉列表中的版本编码相等时选中该项
                    if (((MyItem)comboVersion.Items[k]).Value.ToUpper() == version.ToUpper())
                    {
                        comboVersion.SelectedIndex = k;
                        break;
                    }
                }

                //订阅主题
                txtSubObject.Text = nodeSubObj.Attributes.GetNamedItem("subobject").Value;
                //是否默认订阅
                if (txtSubObject.Text.Trim() == "默认订阅") txtSubObject.Enabled = false;
                else txtSubObject.Enabled = true;

                //客户端
                string installsite = nodeSubObj.Attributes.GetNamedItem("installsite").Value.Trim();
                // Each mask is split on '|' and every recognised code checks its box; for example,
                // installsite "1|3" checks chkClient and chkAppServer and leaves chkDbServer
                // clear. Unknown codes are ignored, and language codes are compared without regard
                // to case.
                string[] mySpInstall = installsite.Split('|');
                int myLen = mySpInstall.Length;
                for (int i = 0; i < myLen; i++)
                {
                    if (mySpInstall[i] == "1") chkClient.Checked = true;
                    if (mySpInstall[i] == "2") chkDbServer.Checked = true;
                    if (mySpInstall[i] == "3") chkAppServer.Checked = true;
                }

                string langs = nodeSubObj.Attributes.GetNamedItem("language").Value.Trim();
                string[] langValues = langs.Split('|');
                myLen = langValues.Length;
                for (int i = 0; i < myLen; i++)
                {
                    if (langValues[i].ToUpper() == "zh-cn".ToUpper()) chkCn.Checked = true;
                    if (langValues[i].ToUpper() == "zh-tw".ToUpper()) chkTw.Checked = true;
                    if (langValues[i].ToUpper() == "en-us".ToUpper()) chkUs.Checked = true;
                }

                string spstr = nodeSubObj.Attributes.GetNamedItem("sptype").Value.Trim();
                string[] spstrValues = spstr.Split('|');
                myLen = spstrValues.Length;
                for (int i = 0; i < myLen; i++)
                {
                    if (spstrValues[i] == "1") chkType1.Checked = true;
                    if (spstrValues[i] == "2") chkType2.Checked = true;
                    if (spstrValues[i] == "3") chkType3.Checked = true;
                }

                string pris = nodeSubObj.Attributes.GetNamedItem("sppriority").Value.Trim();
                string[] priValues = pris.Split('|');
                myLen = priValues.Length;
                for (int i = 0; i < myLen; i++)
                {
                    if (priValues[i] == "1") chkP1.Checked = true;
                    if (priValues[i] == "2") chkP2.Checked = true;
                    if (priValues[i] == "3") chkP3.Checked = true;
                }
                // SetValue receives the stored module string together with the now-selected
                // product and version.
                ctrlTriView.SetValue(((MyItem)comboPruduct.SelectedItem).Value, ((MyItem)comboVersion.SelectedItem).Value, nodeSubObj.Attributes.GetNamedItem("module").Value.Trim());
                // Restores the special-user checkbox and company name from subscribinfo; its
                // exception reaches the catch below.
                FillSpecialInfo();
                // From here btEdit_Click and SaveValue take the edit branch and rewrite the
                // element named by EditSubId.
                btEdit.Text = "确定";
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("加载信息的过程中出现错误！异常信息：" + ex.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

		/// <summary>
		/// After an OK confirmation, removes the selected sub from ConfigDom unless its isdefault
		/// is Y, then reloads the list. The removal happens in memory and is reported by HasChanged
		/// until the file matches.
		/// </summary>
		private void btToDelete_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(btToDelete.Text=="删除")
				{
					DialogResult er=MessageBox.Show("您确认要删除该订阅么？","自动更新服务端",MessageBoxButtons.OKCancel,MessageBoxIcon.Question);
					switch(er)
					{
						case DialogResult.Cancel:
						{
							break;
						}
						case DialogResult.OK:
						{
							XmlElement SubsNode=(XmlElement)GloableVariables.ConfigDom.SelectSingleNode("/configuration/css/subscribinfo");
							XmlElement iSubNode=(XmlElement)GloableVariables.ConfigDom.SelectSingleNode("/configuration/css/subscribinfo/sub[@subid='"+((MyItem)lstSubNodeList.SelectedItem).Value+"']");
							//如果用户选择的是删除操作，则执行删除，否则弹出提示
							if(iSubNode.Attributes.GetNamedItem("isdefault").Value.Trim().ToUpper()!="Y")
							{
								// The selection moves to the previous item (or stays on the first)
								// before the node is removed, and FillLst then reloads the list and
								// selects index 0.
								lstSubNodeList.SelectedIndex = Math.Max(lstSubNodeList.SelectedIndex - 1, 0);
								SubsNode.RemoveChild(iSubNode);
								FillLst();
							}
							else
							{
								MessageBox.Show("默认订阅无法删除！","自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
							}
							break;
						}
						default:
							break;
					}
				}
				if(btToDelete.Text=="恢复")
				{
					DialogResult er=MessageBox.Show("您确认要恢复默认订阅么？","自动更新服务端",MessageBoxButtons.OKCancel,MessageBoxIcon.Question);
					switch(er)
					{
						case DialogResult.Cancel:
						{
							break;
						}
						case DialogResult.OK:
						{
							SetDefault();
							break;
						}
						default:
							break;
					}
				}
				// Whichever path was taken, the handler ends by collapsing the module drop-down.
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("操作订阅过程中出现错误！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		
		//收缩显示的编辑框
		public void ShrinkShow()
		{
			// Collapses the module drop-down to its hidden 5-pixel state when it is open, and does
			// nothing when it is already collapsed. Many handlers call it first so the drop-down
			// closes when another part of the form is used.
			try
			{
				if(pnTest.Height>10)
				{
					pnTest.Height=5;
					pnTest.Visible=false;
				}
			}
			catch(System.Exception ex)
			{
				throw new Exception("判断订阅模块树形控件是否在展现状态，如果是则把它收回的过程中出现错误！异常信息："+ex.Message);
			}
		}

		//如果删除的是默认配置则进行恢复
		private void SetDefault()
		{
		
		}
		//如果点击订阅主题，则收缩订阅模块树形控件
		private void label1_Click(object sender, System.EventArgs e)
		{
			// This handler and the other click and mouse-down handlers below that only call
			// ShrinkShow collapse the module drop-down when another part of the form is clicked,
			// showing any exception from it instead of passing it on.
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//如果点击产品，则收缩订阅模块树形控件
		private void lblPruduct_Click(object sender, System.EventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//如果点击版本，则收缩订阅模块树形控件
		private void lblVersion_Click(object sender, System.EventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//如果点击订阅模块，则收缩订阅模块树形控件
		private void lblSubModule_Click(object sender, System.EventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//如果点击安装位置，则收缩订阅模块树形控件
		private void label6_Click(object sender, System.EventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//如果点击语言，则收缩订阅模块树形控件
		private void lblLanguage_Click(object sender, System.EventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息：" + ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//如果点击补丁类型，则收缩订阅模块树形控件
		private void lblCategary_Click(object sender, System.EventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//如果点击补丁优先级，则收缩订阅模块树形控件
		private void lblPriority_Click(object sender, System.EventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//如果点击专版用户必填，则收缩订阅模块树形控件
		private void lblOther_Click(object sender, System.EventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//如果点击图标，则收缩订阅模块树形控件
		private void pictureBox2_Click(object sender, System.EventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//如果点击专版用户填写公司信息处，则收缩订阅模块树形控件
		private void lblCompanyName_Click(object sender, System.EventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Each version change replaces the tree view with a new one built for the current product
		/// and version, so module checks made in the old one are no longer read, and then collapses
		/// the drop-down. It also fires when FillTheProductBox, SetDefaultCheck or btToModify_Click
		/// set the version from code.
		/// </summary>
		private void comboVersion_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				ctrlTriView=new CtrlTriView(((MyItem)comboPruduct.SelectedItem).Value,((MyItem)comboVersion.SelectedItem).Value);
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// e.CurrentValue is the state before the change, so Unchecked means the item is being
		/// checked. In that case its sub becomes enabled="y" and every other item is cleared and
		/// set to enabled="n", leaving one active subscription; unchecking sets enabled="n". The
		/// item's details are shown first, and the changes go into ConfigDom at once.
		/// </summary>
		private void lstSubNodeList_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			try
			{
				//被选中的次级主题的ID
				MyItem mi=(MyItem)lstSubNodeList.Items[e.Index];
				string mySubId=mi.Value.Trim();
				XmlElement theNode=(XmlElement)GloableVariables.ConfigDom.SelectSingleNode("/configuration/css/subscribinfo/sub[@subid='"+mySubId+"']");

				ShowTheMessage(theNode);

				//记录当前被选中的Item的值
				SelectedSubid=mySubId;

				//如果以前是未选择，现在也是未选择，则把此次操作忽略，如果以前是已经选择现在未选择，则进行恢复操作
				if(e.CurrentValue==CheckState.Unchecked)
				{
					theNode.SetAttribute("enabled","y");
					SetUncheckedExceptFor(e.Index);
				}
				else
				{
					theNode.SetAttribute("enabled","n");
				}
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("显示订阅信息的过程中出现错误！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//Tab占的过程中收缩功能模块树形控件
		private void tabSub_Leave(object sender, System.EventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//如果点击补丁类型和安装位置中间的图标，则收缩订阅模块树形控件
		private void pictureBox3_Click(object sender, System.EventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//如果点击专版用户后的CheckBox，则收缩订阅模块树形控件
		private void chkNoCommon_Click(object sender, System.EventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		//如果点击专版用户后的文本框，则收缩订阅模块树形控件
		private void txtCompanyName_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		//如果点击版本号信息，则收缩订阅模块树形控件
		private void comboVersion_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		//如果点击订阅主题，则收缩订阅模块树形控件
		private void txtSubObject_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		//如果点击产品，则收缩订阅模块树形控件
		private void comboPruduct_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				ShrinkShow();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("运行异常！异常信息："+ex.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		private void textBox1_MultilineChanged(object sender, System.EventArgs e)
		{
		}

		private void pnTest_MouseLeave(object sender, System.EventArgs e)
		{
		}

		private void label2_Click(object sender, System.EventArgs e)
		{
		}
	}
}
