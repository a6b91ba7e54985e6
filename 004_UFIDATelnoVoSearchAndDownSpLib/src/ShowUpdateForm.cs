/*
 * Lists the patches held in the SpInfoXml string and lets the user narrow the list by module tree,
 * problem number or keyword. It ticks patches together with their dependencies and hands the
 * ticked ones to a download window. SpInfoXml must be set before Load, which parses it into
 * myFilesDom, fills lstSpFileList in sequence order and builds the module tree from the product
 * info file. Each filter clears the list and refills it from myFilesDom, pulling in dependencies
 * through AddDepSp. Tick changes pass through lstSpFileList_ItemCheck, and NeedTreateRely marks
 * programmatic ticks that must skip dependency handling.
 */
namespace UFIDA.TelnoVo.SearchAndDownSpLib
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Xml;

	/// <summary>
	/// 新补丁列表窗体。
	/// </summary>
	public class ShowUpdateForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Raw patch-list XML whose root holds one element per patch. LoadAllSp reparses it into a
        /// fresh myFilesDom on every call, so a value set after Load only shows up the next time a
        /// filter falls back to the full list.
        /// </summary>
        public string SpInfoXml
        {
            get
            {
                return m_SpInfoXml;
            }
            set
            {
                m_SpInfoXml = value;
            }
        }

        /// <summary>
        /// 存储产品的值，标识产品
        /// </summary>
        private string productValue;
        /// <summary>
        /// 存储版本的值，确定使用的版本
        /// </summary>
        private string versionValue;
        /// <summary>
        /// 存储版本的显示值，方便其他的用户识别
        /// </summary>
        private string versionDisplay;
        private System.Windows.Forms.Button btCancel;
        /// <summary>
        /// Values of the ticked leaf modules, each followed by '|'; two ticked leaves X and Y give
        /// "X|Y|". GetTreeLeafValue only appends, so btnFind_TabModules_Click and
        /// productmodulebutton_Click empty it before each walk of the tree.
        /// </summary>
        private string moduleCodes=string.Empty ;
        /// <summary>
        /// Lower-cased product line of the patch last shown by ShowTheMessage (after its
        /// remapping), kept with version below so ShowSpInfo.ModulesShow can render that patch's
        /// module list.
        /// </summary>
        private string product;
        private string version;
        private System.Windows.Forms.RichTextBox txtDisplay;
        private System.Windows.Forms.Button btDownLoad;
        private System.Windows.Forms.HelpProvider spusHelp;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btSelectNone;
        private System.Windows.Forms.Button btSelectAll;
        private System.Windows.Forms.CheckedListBox lstSpFileList;

        /// <summary>
        /// One ToolTip shared by the whole list; ShowTip replaces its text whenever a single-module
        /// patch is selected.
        /// </summary>
        private System.Windows.Forms.ToolTip tip = new ToolTip();
        private System.ComponentModel.Container components = null;
        private string m_SpInfoXml;
        private System.Collections.ArrayList myArray = null;
        private System.Collections.ArrayList moduleArray=null;
        /// <summary>
        /// When false, lstSpFileList_ItemCheck lets the check change through untouched and does no
        /// dependency work. The programmatic ticks in this form set it false around SetItemChecked
        /// or Items.Add and back to true afterwards, so only user clicks trigger dependency
        /// resolution.
        /// </summary>
        private bool NeedTreateRely = true;
        /// <summary>
        /// Full issuedesc text of the patch last shown, kept so HistoryShowcheckBox_CheckedChanged
        /// can switch between the last three entries and the whole history without another lookup.
        /// </summary>
        private string m_allmyPublishdesc = string.Empty;
        /// <summary>
        /// Parsed patch list, recreated by LoadAllSp. The filters, detail display and download all
        /// look patches up here by spname, so LoadAllSp has to run before any of them.
        /// </summary>
        private XmlDocument myFilesDom = null;
        /// <summary>
        /// True means closing this form ends the application through ShowUpdateForm_Closed;
        /// btDownLoad_Click sets it false before Close so the download window keeps running.
        /// </summary>
        private bool IsClosed = true;
        /// <summary>
        /// bwidth/bheight hold the form size at the last resize and ewidth/eheight the new size;
        /// their ratio scales the controls in ShowUpdateForm_Resize.
        /// </summary>
        private double bwidth;
        private double bheight;
        private double ewidth;
        private double eheight;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.RadioButton radioDate;
        private System.Windows.Forms.RadioButton radioOrder;
        private System.Windows.Forms.Label labelcount;
        private System.Windows.Forms.Label labellstspfilelistCount;
        private CheckBox HistoryShowcheckBox;
        private Button productmodulebutton;
        private Button KeyWordbutton;
        private Button ProblemIdbutton;
        private TreeView triView;
        private TextBox TextBoxkeyproblem;


		public ShowUpdateForm()
		{
            // If building the controls throws, the error is shown and CommonClass.AppExit(0) is
            // called rather than letting the exception reach the code that creates the form.
            try
            {
                //
                // Windows 窗体设计器支持所必需的
                //
                InitializeComponent();
            }
            catch (Exception ee)
            {
                System.Windows.Forms.MessageBox.Show("初始化补丁列表窗体的过程中出现异常，请重新启动服务！异常信息：" + ee.Message, "自动更新服务端", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                CommonClass.AppExit(0);
            }
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // Uses the same report-then-AppExit pattern as the constructor if disposing the
            // designer components or the base form throws.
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
            catch (Exception ee)
            {
                System.Windows.Forms.MessageBox.Show("关闭补丁列表窗体的过程中出现异常！异常信息：" + ee.Message, "自动更新服务端", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShowUpdateForm));
            this.btCancel = new System.Windows.Forms.Button();
            this.btDownLoad = new System.Windows.Forms.Button();
            this.txtDisplay = new System.Windows.Forms.RichTextBox();
            this.spusHelp = new System.Windows.Forms.HelpProvider();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelcount = new System.Windows.Forms.Label();
            this.labellstspfilelistCount = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.radioOrder = new System.Windows.Forms.RadioButton();
            this.radioDate = new System.Windows.Forms.RadioButton();
            this.btSelectNone = new System.Windows.Forms.Button();
            this.btSelectAll = new System.Windows.Forms.Button();
            this.lstSpFileList = new System.Windows.Forms.CheckedListBox();
            this.HistoryShowcheckBox = new System.Windows.Forms.CheckBox();
            this.productmodulebutton = new System.Windows.Forms.Button();
            this.KeyWordbutton = new System.Windows.Forms.Button();
            this.ProblemIdbutton = new System.Windows.Forms.Button();
            this.triView = new System.Windows.Forms.TreeView();
            this.TextBoxkeyproblem = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // btCancel
            // 
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btCancel.BackColor = System.Drawing.SystemColors.Control;
            this.btCancel.Image = ((System.Drawing.Image)(resources.GetObject("btCancel.Image")));
            this.btCancel.Location = new System.Drawing.Point(1060, 56);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(64, 24);
            this.btCancel.TabIndex = 51;
            this.btCancel.Text = "关闭";
            this.btCancel.UseVisualStyleBackColor = false;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btDownLoad
            // 
            this.btDownLoad.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btDownLoad.BackColor = System.Drawing.SystemColors.Control;
            this.btDownLoad.Font = new System.Drawing.Font("宋体", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btDownLoad.Image = ((System.Drawing.Image)(resources.GetObject("btDownLoad.Image")));
            this.btDownLoad.Location = new System.Drawing.Point(796, 56);
            this.btDownLoad.Name = "btDownLoad";
            this.btDownLoad.Size = new System.Drawing.Size(64, 24);
            this.btDownLoad.TabIndex = 50;
            this.btDownLoad.Text = "下载";
            this.btDownLoad.UseVisualStyleBackColor = false;
            this.btDownLoad.Click += new System.EventHandler(this.btDownLoad_Click);
            // 
            // txtDisplay
            // 
            this.txtDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDisplay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDisplay.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDisplay.Location = new System.Drawing.Point(720, 128);
            this.txtDisplay.Name = "txtDisplay";
            this.txtDisplay.ReadOnly = true;
            this.txtDisplay.Size = new System.Drawing.Size(428, 620);
            this.txtDisplay.TabIndex = 54;
            this.txtDisplay.Text = "";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBox1.BackgroundImage")));
            this.groupBox1.Controls.Add(this.labelcount);
            this.groupBox1.Controls.Add(this.labellstspfilelistCount);
            this.groupBox1.Controls.Add(this.panel3);
            this.groupBox1.Controls.Add(this.btSelectNone);
            this.groupBox1.Controls.Add(this.btSelectAll);
            this.groupBox1.Controls.Add(this.lstSpFileList);
            this.groupBox1.Location = new System.Drawing.Point(224, 88);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(496, 660);
            this.groupBox1.TabIndex = 55;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "补丁列表";
            this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
            // 
            // labelcount
            // 
            this.labelcount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelcount.Image = ((System.Drawing.Image)(resources.GetObject("labelcount.Image")));
            this.labelcount.Location = new System.Drawing.Point(192, 620);
            this.labelcount.Name = "labelcount";
            this.labelcount.Size = new System.Drawing.Size(100, 23);
            this.labelcount.TabIndex = 101;
            this.labelcount.Visible = false;
            // 
            // labellstspfilelistCount
            // 
            this.labellstspfilelistCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labellstspfilelistCount.Image = ((System.Drawing.Image)(resources.GetObject("labellstspfilelistCount.Image")));
            this.labellstspfilelistCount.Location = new System.Drawing.Point(16, 620);
            this.labellstspfilelistCount.Name = "labellstspfilelistCount";
            this.labellstspfilelistCount.Size = new System.Drawing.Size(168, 23);
            this.labellstspfilelistCount.TabIndex = 100;
            this.labellstspfilelistCount.Text = "服务端共获取补丁的个数是：";
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.Transparent;
            this.panel3.Controls.Add(this.radioOrder);
            this.panel3.Controls.Add(this.radioDate);
            this.panel3.Location = new System.Drawing.Point(9, 14);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(479, 34);
            this.panel3.TabIndex = 99;
            // 
            // radioOrder
            // 
            this.radioOrder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.radioOrder.Image = ((System.Drawing.Image)(resources.GetObject("radioOrder.Image")));
            this.radioOrder.Location = new System.Drawing.Point(344, 8);
            this.radioOrder.Name = "radioOrder";
            this.radioOrder.Size = new System.Drawing.Size(112, 18);
            this.radioOrder.TabIndex = 0;
            this.radioOrder.Text = "按补丁编号排序";
            this.radioOrder.CheckedChanged += new System.EventHandler(this.radioOrder_CheckedChanged);
            // 
            // radioDate
            // 
            this.radioDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.radioDate.Checked = true;
            this.radioDate.Location = new System.Drawing.Point(24, 8);
            this.radioDate.Name = "radioDate";
            this.radioDate.Size = new System.Drawing.Size(157, 18);
            this.radioDate.TabIndex = 0;
            this.radioDate.TabStop = true;
            this.radioDate.Text = "按发布时间排序";
            this.radioDate.CheckedChanged += new System.EventHandler(this.radioDate_CheckedChanged);
            // 
            // btSelectNone
            // 
            this.btSelectNone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btSelectNone.Image = ((System.Drawing.Image)(resources.GetObject("btSelectNone.Image")));
            this.btSelectNone.Location = new System.Drawing.Point(432, 612);
            this.btSelectNone.Name = "btSelectNone";
            this.btSelectNone.Size = new System.Drawing.Size(56, 23);
            this.btSelectNone.TabIndex = 85;
            this.btSelectNone.Text = "全不选";
            this.btSelectNone.Click += new System.EventHandler(this.btSelectNone_Click);
            // 
            // btSelectAll
            // 
            this.btSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btSelectAll.Image = ((System.Drawing.Image)(resources.GetObject("btSelectAll.Image")));
            this.btSelectAll.Location = new System.Drawing.Point(368, 612);
            this.btSelectAll.Name = "btSelectAll";
            this.btSelectAll.Size = new System.Drawing.Size(56, 23);
            this.btSelectAll.TabIndex = 84;
            this.btSelectAll.Text = "全选";
            this.btSelectAll.Click += new System.EventHandler(this.btSelectAll_Click);
            // 
            // lstSpFileList
            // 
            this.lstSpFileList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstSpFileList.BackColor = System.Drawing.Color.White;
            this.lstSpFileList.Font = new System.Drawing.Font("宋体", 10F);
            this.lstSpFileList.HorizontalScrollbar = true;
            this.lstSpFileList.Location = new System.Drawing.Point(9, 64);
            this.lstSpFileList.Name = "lstSpFileList";
            this.lstSpFileList.Size = new System.Drawing.Size(480, 508);
            this.lstSpFileList.TabIndex = 83;
            this.lstSpFileList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstSpFileList_ItemCheck);
            this.lstSpFileList.SelectedIndexChanged += new System.EventHandler(this.lstSpFileList_SelectedIndexChanged);
            // 
            // HistoryShowcheckBox
            // 
            this.HistoryShowcheckBox.Image = ((System.Drawing.Image)(resources.GetObject("HistoryShowcheckBox.Image")));
            this.HistoryShowcheckBox.Location = new System.Drawing.Point(720, 104);
            this.HistoryShowcheckBox.Name = "HistoryShowcheckBox";
            this.HistoryShowcheckBox.Size = new System.Drawing.Size(104, 24);
            this.HistoryShowcheckBox.TabIndex = 93;
            this.HistoryShowcheckBox.Text = "显示历史";
            this.HistoryShowcheckBox.CheckedChanged += new System.EventHandler(this.HistoryShowcheckBox_CheckedChanged);
            // 
            // productmodulebutton
            // 
            this.productmodulebutton.Image = ((System.Drawing.Image)(resources.GetObject("productmodulebutton.Image")));
            this.productmodulebutton.Location = new System.Drawing.Point(224, 56);
            this.productmodulebutton.Name = "productmodulebutton";
            this.productmodulebutton.Size = new System.Drawing.Size(88, 23);
            this.productmodulebutton.TabIndex = 94;
            this.productmodulebutton.Text = "产品模块过滤";
            this.productmodulebutton.Click += new System.EventHandler(this.productmodulebutton_Click);
            // 
            // KeyWordbutton
            // 
            this.KeyWordbutton.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.KeyWordbutton.Image = ((System.Drawing.Image)(resources.GetObject("KeyWordbutton.Image")));
            this.KeyWordbutton.Location = new System.Drawing.Point(398, 56);
            this.KeyWordbutton.Name = "KeyWordbutton";
            this.KeyWordbutton.Size = new System.Drawing.Size(80, 23);
            this.KeyWordbutton.TabIndex = 95;
            this.KeyWordbutton.Text = "关键字过滤";
            this.KeyWordbutton.Click += new System.EventHandler(this.KeyWordbutton_Click);
            // 
            // ProblemIdbutton
            // 
            this.ProblemIdbutton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ProblemIdbutton.Image = ((System.Drawing.Image)(resources.GetObject("ProblemIdbutton.Image")));
            this.ProblemIdbutton.Location = new System.Drawing.Point(564, 56);
            this.ProblemIdbutton.Name = "ProblemIdbutton";
            this.ProblemIdbutton.Size = new System.Drawing.Size(75, 23);
            this.ProblemIdbutton.TabIndex = 96;
            this.ProblemIdbutton.Text = "问题号过滤";
            this.ProblemIdbutton.Click += new System.EventHandler(this.ProblemIdbutton_Click);
            // 
            // triView
            // 
            this.triView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.triView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.triView.CheckBoxes = true;
            this.triView.ItemHeight = 14;
            this.triView.Location = new System.Drawing.Point(0, 0);
            this.triView.Name = "triView";
            this.triView.Size = new System.Drawing.Size(216, 748);
            this.triView.TabIndex = 0;
            this.triView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.triView_AfterCheck);
            // 
            // TextBoxkeyproblem
            // 
            this.TextBoxkeyproblem.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TextBoxkeyproblem.Location = new System.Drawing.Point(224, 16);
            this.TextBoxkeyproblem.Name = "TextBoxkeyproblem";
            this.TextBoxkeyproblem.Size = new System.Drawing.Size(412, 21);
            this.TextBoxkeyproblem.TabIndex = 97;
            // 
            // ShowUpdateForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(1156, 753);
            this.Controls.Add(this.TextBoxkeyproblem);
            this.Controls.Add(this.ProblemIdbutton);
            this.Controls.Add(this.KeyWordbutton);
            this.Controls.Add(this.productmodulebutton);
            this.Controls.Add(this.HistoryShowcheckBox);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.txtDisplay);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btDownLoad);
            this.Controls.Add(this.triView);
            this.spusHelp.SetHelpKeyword(this, "用友U8自动更新/U8TelnoVo.htm");
            this.spusHelp.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
            this.Name = "ShowUpdateForm";
            this.spusHelp.SetShowHelp(this, true);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "新补丁列表";
            this.Closed += new System.EventHandler(this.ShowUpdateForm_Closed);
            this.Load += new System.EventHandler(this.ShowUpdateForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        /// <summary>
        /// First pushes this node's new state down to its whole subtree, then recolours the parent.
        /// Setting Checked on a child inside SelectNodes raises AfterCheck again for that child, so
        /// each level of the tree runs this handler in turn.
        /// </summary>
        private void triView_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            SelectNodes(e.Node);

            if (e.Node.Parent != null)
            {
                // A ticked child always turns its parent green; an unticked one only turns it
                // white when no sibling is still ticked.
                if (e.Node.Checked)
                {
                    e.Node.Parent.BackColor = System.Drawing.Color.LightGreen;
                }
                else
                {
                    if (e.Node.Parent.Nodes.Count > 0)
                    {
                        // i counts unticked siblings. With three siblings all unticked, i reaches
                        // 3 on the last one and the parent turns white; if one of them is still
                        // ticked, i stops at 2 and the parent stays green.
                        int i = 0;
                        foreach (TreeNode node in e.Node.Parent.Nodes)
                        {
                            if (node.Checked)
                            {
                                e.Node.Parent.BackColor = System.Drawing.Color.LightGreen;
                            }
                            else
                            {
                                i++;
                            }

                            if (i >= e.Node.Parent.Nodes.Count)
                            {
                                e.Node.Parent.BackColor = System.Drawing.Color.White;
                            }
                        }
                    }
                    else
                    {
                        if (e.Node.Checked)
                        {
                            e.Node.Parent.BackColor = System.Drawing.Color.LightGreen;
                        }
                        else
                        {
                            e.Node.Parent.BackColor = System.Drawing.Color.White;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Copies the node's tick state to every descendant, depth first. Ticked children are
        /// painted green after their own subtree is done, and unticked leaves turn white through
        /// the leaf branch of the recursive call.
        /// </summary>
        private void SelectNodes(TreeNode node)
        {

            if (node.Nodes.Count > 0)//有子张项
            {
                if (node.Checked)
                {
                    foreach (TreeNode childnode in node.Nodes)
                    {
                        childnode.Checked = true;
                        SelectNodes(childnode);
                        childnode.BackColor = System.Drawing.Color.LightGreen;
                    }
                }
                else
                {
                    foreach (TreeNode childnode in node.Nodes)
                    {
                        childnode.Checked = false;
                        SelectNodes(childnode);
                    }
                }

            }
            else  //没子张项
            {
                if (node.Checked)
                {
                    node.BackColor = System.Drawing.Color.LightGreen;
                }
                else
                {
                    node.BackColor = System.Drawing.Color.White;
                }
            }
        }

        private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// 重置产品树，把所有的项取消
        /// </summary>
        /// <param name="root"></param>
        private void ResetTree(TreeNode root)
        {
            // Unticks root and every node below it and collapses all nodes under root. Each
            // Checked change raises triView_AfterCheck, which recolours the nodes as it would for
            // a manual untick.
            root.Checked = false;
            foreach( TreeNode child in root.Nodes)
            {
                child.Collapse();

                child.Checked = false;

                ResetTree(child);
            }
        }

        /// <summary>
        /// 初始化产品树
        /// </summary>
        private void InitProductTree()
        {
            // Joins the modules attribute of every patch element except UnRead into one
            // pipe-separated, upper-cased string, then builds the tree from it. Patches with "A|b"
            // and "c" give "A|B|C|". A patch element without a modules attribute throws, and the
            // error is rethrown with a prefix.
            try
            {
                string module = "";

                int j = myFilesDom.DocumentElement.ChildNodes.Count; //节点个数
                for (int i = 0; i < j; i++)
                {
                    if (myFilesDom.DocumentElement.ChildNodes[i].NodeType == XmlNodeType.Element)
                    {
                        if (myFilesDom.DocumentElement.ChildNodes[i].Name == "UnRead")
                        {
                            continue;
                        }
                        XmlElement xmlSpNode = (XmlElement)myFilesDom.DocumentElement.ChildNodes[i];
                        module = module + xmlSpNode.Attributes.GetNamedItem("modules").Value.Trim() + "|";
                    }
                }

                //把模块都换成大写
                module = module.ToUpper();

                this.SetValue(module);

            }
            catch (System.Exception ex)
            {
                throw new System.Exception("填充u8产品树过程中出现异常->" + ex.Message);
            }

        }

        private void SetValue(string module)
        {
            // Builds a three-level tree (version, groups, modules) from the product info file for
            // the subscribed product and version. A module is kept only when its value matches one
            // of the given names ignoring case, and groups left without modules are removed.
            try
            {
                XmlDocument xmlDom = new XmlDocument();
                //从配置文件里面获取用户使用的产品以及版本，读取配置文件里面的内容。
                xmlDom.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\UFIDASPUS\\css\\UfProductInfo.xml");

                //读取模块列表，如果有多个，用|隔开
                string[] moduleArray = module.Split('|');//分离得到的结果是模块名的数组，每个元素即为一个单一的模块名

                // Split always returns at least one element, so the tree is always rebuilt. The
                // trailing '|' from InitProductTree leaves an empty last name, which matches only
                // a module whose value is empty.
                int j = moduleArray.Length;
                if (j > 0)
                {
                    triView.Nodes.Clear();
                    
                    XmlElement Root = xmlDom.DocumentElement; //根节点

                    // productValue and versionValue come lower-cased from the configuration in
                    // ShowUpdateForm_Load, so they must already be set. If no product/version pair
                    // matches, stdcode is null, the next line throws and the catch below rethrows.
                    XmlElement stdcode =
                        (XmlElement)Root.SelectSingleNode("/ufproductinfo/product[@standardcode='"
                        + this.productValue
                        + "']/version[@value='"
                        + this.versionValue + "']/standardcode");//取得相应产品、相应版本下的分组

                    int i = stdcode.ChildNodes.Count; //分组数目

                    // The root shows the version's display text and carries its value; every group
                    // is added beneath it.
                    MyTreeNode node = new MyTreeNode(this.versionDisplay, this.versionValue); //版本树节点
                    triView.Nodes.Add(node); //把版本树放入产品树

                    for (int t = 0; t < i; ++t)
                    {
                        if (stdcode.ChildNodes[t].NodeType == XmlNodeType.Element)
                        {

                            MyTreeNode groupNode = new MyTreeNode(stdcode.ChildNodes[t].Attributes["display"].Value, stdcode.ChildNodes[t].Attributes["value"].Value);//分组树节点
                            // Adding through SelectedNode is the same as adding to node directly;
                            // the selection ends on the last group or module added.
                            triView.SelectedNode = node;
                            triView.SelectedNode.Nodes.Add(groupNode);//在版本下挂相关的分组                                

                            XmlElement module1 =
                                (XmlElement)Root.SelectSingleNode("/ufproductinfo/product[@standardcode='"
                                + this.productValue 
                                + "']/version[@value='"
                                + this.versionValue 
                                + "']/standardcode/group[@value='"
                                + groupNode.Value
                                + "']");//取得相应产品、相应版本、相应分组下的模块

                            // Only element children count, so comments or whitespace inside a
                            // group are skipped.
                            int k = module1.ChildNodes.Count;//模块数目
                            for (int j1 = 0; j1 < k; ++j1)
                            {
                                //判断从补丁中获得的模块是否在模块里面出现过
                                if (module1.ChildNodes[j1].NodeType == XmlNodeType.Element)
                                {
                                    // Compared through IsInStringArray, so a module value "gl" in
                                    // the product info file matches "GL" taken from the patches.
                                    if (this.IsInStringArray(module1.ChildNodes[j1].Attributes["value"].Value, moduleArray))
                                    {
                                        //若出现过，显示
                                        MyTreeNode node1= new MyTreeNode(module1.ChildNodes[j1].Attributes["display"].Value, module1.ChildNodes[j1].Attributes["value"].Value); //模块树节点
                                        triView.SelectedNode = groupNode;
                                        triView.SelectedNode.Nodes.Add(node1); //把模块树放入相应的分组
                                    }
                                    else //没出现过
                                    {
                                        continue;
                                    }
                                }
                            }

                            // A group whose modules match no patch is removed, so the tree only
                            // offers groups that can filter something.
                            if (groupNode.Nodes.Count == 0)
                            {
                                node.Nodes.Remove(groupNode);
                            }
                            module1 = null;

                        }                        
                    }

                    stdcode = null;
                    // Expands only the version level; groups stay collapsed.
                    node.Expand();
                }
            }
            catch (Exception ey)
            {
                throw new Exception("初始化一个产品树过程中出现异常->" + ey.Message);
            }
        }

        /// <summary>
        /// 判断结点值在字符串数组中是否存在
        /// </summary>
        /// <param name="strValue"></param>
        /// <param name="MyString"></param>
        /// <returns></returns>
        private bool IsInStringArray(string strValue, string[] MyString)
        {
            // Linear search that upper-cases both sides and stops at the first match. An empty
            // array gives false.
            try
            {
                int j = MyString.Length;

                bool theResult = false;
                if (j > 0)
                {
                    for (int i = 0; i < j; i++)
                    {
                        if (strValue.ToUpper() == MyString[i].ToUpper())
                        {
                            theResult = true;
                            break;
                        }
                    }
                }

                return theResult;
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("判断给定的strValue是否在字符串数组中过程中出现异常->" + ex.Message);
            }
        }

        /// <summary>
        /// 按问题号搜索补丁
        /// </summary>
        private void FiltrateByQuestID(string problem)
        {
            // An empty input reloads the whole list instead. Otherwise each patch whose problemid
            // attribute equals the input, ignoring case and surrounding spaces, is added once by
            // name in sequence order, followed by its dependencies.
            string questID = problem;



            if (questID.Length == 0)
            {
                LoadAllSp();
                return;
            }
            int j = myFilesDom.DocumentElement.ChildNodes.Count;
            for (int i = 0; i < j - 1; i++)
            {
                if (myFilesDom.DocumentElement.ChildNodes[i].NodeType == XmlNodeType.Element)
                {
                    XmlNode theNode = myFilesDom.DocumentElement.ChildNodes.Item(i);




                    if (theNode.Attributes.GetNamedItem("problemid").Value.Trim().ToUpper() == questID.ToUpper())
                    {
                        //判断是否已经插入到队列中
                        int i1 = lstSpFileList.Items.Count;
                        bool isIn = false;
                        for (int i2 = 0; i2 < i1; i2++)
                        {
                            // A patch may already be listed because AddDepSp pulled it in as a
                            // dependency of an earlier match, so names are compared first,
                            // ignoring case.
                            if (((MySpItem)lstSpFileList.Items[i2]).Name.ToUpper() == theNode.Attributes.GetNamedItem("spname").Value.Trim().ToUpper())
                            {
                                isIn = true;
                                break;
                            }
                        }

                        if (!isIn)
                        {
                            // MySpItem keeps the element's OuterXml, which GetElement later
                            // reparses for the dependency checks.
                            MySpItem item = new MySpItem(theNode.Attributes.GetNamedItem("spname").Value.Trim(), theNode.OuterXml);
                            InserBySequence(item);
                            string strRelySp = theNode.Attributes.GetNamedItem("relysp").Value.Trim();

                            AddDepSp(strRelySp);
                        }

                    }
                }
            }
            // Shows the first item's details. Setting SelectedIndex also raises
            // lstSpFileList_SelectedIndexChanged, which shows the same details and the tooltip.
            if (lstSpFileList.Items.Count > 0)
            {
                lstSpFileList.SelectedIndex = 0;
                XmlElement theSpInfoNode =
                    (XmlElement)myFilesDom.DocumentElement.SelectSingleNode("/splist/spinfo[@spname='" + ((MySpItem)lstSpFileList.SelectedItem).Name + "']");

                this.ShowTheMessage(theSpInfoNode);
            }
        }
        /// <summary>
        /// 按关键字搜索补丁
        /// </summary>
        private void FiletrateByKeword(string key)
        {
            // Same flow as FiltrateByQuestID, but a patch matches when the text occurs anywhere in
            // its issuedesc or problemdesc attribute. This is a case-sensitive substring test, so
            // a key that is part of a longer description word still matches.
            string questID = key;
            if (questID.Length == 0)
            {
                LoadAllSp();
                return;
            }
            int j = myFilesDom.DocumentElement.ChildNodes.Count;
            for (int i = 0; i < j - 1; i++)
            {
                if (myFilesDom.DocumentElement.ChildNodes[i].NodeType == XmlNodeType.Element)
                {
                    XmlNode theNode = myFilesDom.DocumentElement.ChildNodes.Item(i);
                    if (theNode.Attributes.GetNamedItem("issuedesc").Value.Trim().IndexOf(questID) >= 0
                        || theNode.Attributes.GetNamedItem("problemdesc").Value.Trim().IndexOf(questID) >= 0)
                    {
                        //判断是否已经插入到队列中
                        int i1 = lstSpFileList.Items.Count;
                        bool isIn = false;
                        for (int i2 = 0; i2 < i1; i2++)
                        {
                            if (((MySpItem)lstSpFileList.Items[i2]).Name.ToUpper() == theNode.Attributes.GetNamedItem("spname").Value.Trim().ToUpper())
                            {
                                isIn = true;
                                break;
                            }
                        }

                        if (!isIn)
                        {
                            MySpItem item = new MySpItem(theNode.Attributes.GetNamedItem("spname").Value.Trim(), theNode.OuterXml);
                            InserBySequence(item);

                            string strRelySp = theNode.Attributes.GetNamedItem("relysp").Value.Trim();

                            AddDepSp(strRelySp);
                        }

                    }
                }
            }
            if (lstSpFileList.Items.Count > 0)
            {
                lstSpFileList.SelectedIndex = 0;
                XmlElement theSpInfoNode =
                    (XmlElement)myFilesDom.DocumentElement.SelectSingleNode("/splist/spinfo[@spname='" + ((MySpItem)lstSpFileList.SelectedItem).Name + "']");

                this.ShowTheMessage(theSpInfoNode);
            }

        }

        private void ShowUpdateForm_Load(object sender, System.EventArgs e)
        {
            // The order matters. The list is filled and sorted first, the subscription is read
            // next, and the tree is built last, because SetValue needs productValue, versionValue
            // and versionDisplay. Any failure is shown and ends with CommonClass.AppExit(0).
            try
            {
                //将帮助文件的路径付给HelpProvider
                spusHelp.HelpNamespace = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + "\\Spus.chm";

                LoadAllSp();/*列出所有新补丁*/          
                // Sorts by the checked radio button; the designer checks radioDate, so the first
                // view is ordered by publish time.
                OrderSp();

                // Starts with nothing ticked. SetAllItemsState suppresses dependency handling, so
                // no prompts appear.
                SetAllItemsState(false);               

                XmlDocument xmlDom = new XmlDocument();
                XmlDocument productXmlDom = new XmlDocument();
                productXmlDom.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\UFIDASPUS\\css\\UfProductInfo.xml");
                xmlDom.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\UFIDASPUS\\css\\SpusConfig.xml");

                // Only the first sub element with enabled='y' is used. If there is none, the next
                // line throws and the catch closes the application.
                XmlElement xmlSubscribInfo  = (XmlElement)xmlDom.DocumentElement.SelectSingleNode("/configuration/css/subscribinfo/sub[@enabled='y']");
                this.productValue = xmlSubscribInfo.GetAttribute("product").Trim().ToLower();
                this.versionValue = xmlSubscribInfo.GetAttribute("version").Trim().ToLower();


                // Looks up the display text of the subscribed version, which becomes the label of
                // the tree's root node.
                XmlElement xmlProductValue = (XmlElement)productXmlDom.DocumentElement.SelectSingleNode("/ufproductinfo/product[@standardcode='" + this.productValue + "']/version[@value='" + this.versionValue + "']");
                this.versionDisplay = xmlProductValue.GetAttribute("display").Trim().ToLower();


                /*根据用户本机安装的U8模块显示补丁树*/
                this.InitProductTree();

                // Baseline size for ShowUpdateForm_Resize, taken once layout and data are in
                // place.
                bwidth = this.Width;
                bheight = this.Height;


                this.labellstspfilelistCount.Visible = false;
                this.labelcount.Visible = false;

                this.labelcount.Text = "";
                // The count label shows how many patches are currently listed, e.g. "12个".
                this.labelcount.Text = this.lstSpFileList.Items.Count.ToString() + "个";

                this.labelcount.Visible = true;
                this.labellstspfilelistCount.Visible = true;
            }
            catch (System.Exception e1)
            {
                System.Windows.Forms.MessageBox.Show("在显示文件信息的过程中出现了错误！异常信息：" + e1.Message, "自动更新服务端", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                CommonClass.AppExit(0);
            }
        }

        private void ShowTheMessage(XmlElement theNode)
        {
            // Reads the listed attributes from the patch element; a missing one gives a null
            // reference that is rethrown with a prefix. Most raw values pass through a ShowSpInfo
            // method before display, and the product and version are stored in fields for
            // ModulesShow.
            try
            {
                ShowSpInfo spInfo = new ShowSpInfo();

                string pName = theNode.Attributes.GetNamedItem("spname").Value.Trim();//补丁名称

                string prod = theNode.Attributes.GetNamedItem("productline").Value.Trim();//对应产品
                product = prod.ToLower();
                // The value is lower-cased first and upper-cased for the test, so any letter case
                // matches. Only the code passed to ModulesShow is remapped; the text box still
                // shows the raw prod.
                if (product.ToUpper() == "U8")
                {
                    //若是U8则特殊标识一下
                    product = "v8";
                }
                string vers = theNode.Attributes.GetNamedItem("version").Value.Trim();//版本号
                version = vers.ToLower();
                string time = theNode.Attributes.GetNamedItem("issuetime").Value.Trim();//发布时间
                string problemId = theNode.Attributes.GetNamedItem("problemid").Value.Trim();/*问题号Id*/

                string site = theNode.Attributes.GetNamedItem("installsite").Value.Trim();//安装位置
                site = spInfo.SiteShow(site);

                string lang = theNode.Attributes.GetNamedItem("lang").Value.Trim();//语言
                lang = spInfo.LanguageShow(lang);

                string modules = theNode.Attributes.GetNamedItem("modules").Value.Trim();

                modules = spInfo.ModulesShow(modules, product, version);//模块信息

                string type = theNode.Attributes.GetNamedItem("sptype").Value.Trim();//补丁类型
                type = spInfo.SpTypeShow(type);

                string suggest = theNode.Attributes.GetNamedItem("installtype").Value.Trim();//安装级别
                suggest = spInfo.InstallSuggestShow(suggest);

                string state = theNode.Attributes.GetNamedItem("spstate").Value.Trim();//补丁状态
                state = spInfo.SpStateShow(state);

                string desc = theNode.Attributes.GetNamedItem("issuedesc").Value.Trim();//描述信息
                // The full description is saved before trimming so the history checkbox can
                // restore it. The text built below ends with the '描述信息：' label followed by the
                // description, and HistoryShowcheckBox_CheckedChanged finds that label to swap
                // only the tail, so it must stay the last section.
                m_allmyPublishdesc = desc;                
                desc = this.GetAheadThirdPublishdesc(desc);                

                /*依赖补丁*/
                string thereOne = theNode.Attributes.GetNamedItem("relysp").Value.Trim(); ;

                
                //显示补丁信息                
                txtDisplay.Text = "补丁名称：" + pName +
                                "\r\n对应产品：" + prod +
                                "\r\n  版本号：" + vers +
                                "\r\n依赖补丁：" + thereOne +
                                "\r\n发布时间：" + time +
                                "\r\n安装位置：" + site +
                                "\r\n  问题号：" + problemId +
                                "\r\n    语言：" + lang +
                                "\r\n涉及模块：" + modules +
                                "\r\n补丁类别：" + type +
                                "\r\n安装级别：" + suggest +
                                "\r\n补丁状态：" + state +
                                "\r\n描述信息：\r\n" + desc;
            }
            catch (System.Exception e1)
            {
                throw new System.Exception("把节点的内容显示在文本框中的过程中出现异常->" + e1.Message);
            }
        }


        /// <summary>
        /// 返回前三条发布记录
        /// </summary>
        /// <param name="myPublishdesc"></param>
        /// <returns></returns>
        public string GetAheadThirdPublishdesc(string myPublishdesc)
        {
            // Splits the history on the blank-line-plus-问题号 separator. With more than three pieces
            // it returns the last three in reverse order, each given its label back. For pieces
            // [A, B, C, D] it returns 问题号：D, then C, then B, each followed by a blank line. Three
            // pieces or fewer return the text unchanged.
            string sep = "\r\n\r\n问题号：";
            string returnstr = "";
            string[] stringArr = System.Text.RegularExpressions.Regex.Split(myPublishdesc, sep, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (stringArr.Length > 3)
            {
                for (int i = stringArr.Length - 1; i > stringArr.Length - 4; i--)
                {
                    returnstr = returnstr + "问题号：" + stringArr[i] + "\r\n\r\n";
                }
            }
            else
            {
                returnstr = myPublishdesc;
            }
            return returnstr;
        }
        /// <summary>
        /// 返回全部发布记录
        /// </summary>
        /// <param name="myPublishdesc"></param>
        /// <returns></returns>
        public string GetAllPublishdescReverse(string myPublishdesc)
        {
            // Returns every piece of the history in reverse order, each prefixed with the label
            // and followed by a blank line; pieces [A, B] give 问题号：B then 问题号：A.
            string sep = "\r\n\r\n问题号：";
            string returnstr = "";
            string[] stringArr = System.Text.RegularExpressions.Regex.Split(myPublishdesc, sep, System.Text.RegularExpressions.RegexOptions.IgnoreCase);


            for (int i = stringArr.Length - 1; i >= 0; i--)
            {
                returnstr = returnstr + "问题号：" + stringArr[i] + "\r\n\r\n";
            }

            return returnstr;
        }

        private void lstSpFileList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Shows the selected patch's details and tooltip. The filter buttons call this
            // directly with null arguments after refilling the list; neither argument is read, and
            // an empty selection just clears the text box.
            try
            {
                if (lstSpFileList.SelectedItem == null)
                {
                    txtDisplay.Text = string.Empty;
                    return;
                }

                MySpItem item = ((MySpItem)lstSpFileList.SelectedItem);
                string spName = item.Name.Trim();//补丁名称
                // Finds the patch in myFilesDom by its exact spname. If no element has that name,
                // theNode is null and ShowTheMessage throws, which ends in the catch below.
                XmlElement theNode =
                    (XmlElement)myFilesDom.DocumentElement.SelectSingleNode("/splist/spinfo[@spname='" + spName + "']"); ;
                this.ShowTheMessage(theNode);

                //显示工具提示
                this.ShowTip(item);
            }
            catch (System.Exception e1)
            {
                System.Windows.Forms.MessageBox.Show("运行异常！异常信息：" + e1.Message, "自动更新服务端", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                CommonClass.AppExit(0);
            }
        }

        private void btSelectAll_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Ticks every listed patch without resolving dependencies, because
                // SetAllItemsState turns NeedTreateRely off first.
                SetAllItemsState(true);

            }
            catch (System.Exception e1)
            {
                System.Windows.Forms.MessageBox.Show("运行异常！异常信息：" + e1.Message, "自动更新服务端", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                CommonClass.AppExit(0);
            }
        }

        private void SetAllItemsState(bool myState)
        {
            // Sets every item to myState with ItemCheck's dependency handling off, then turns it
            // back on.
            try
            {
                this.NeedTreateRely = false;

                int j = lstSpFileList.Items.Count;
                for (int i = 0; i < j; ++i)
                {
                    lstSpFileList.SetItemChecked(i, myState);
                }

                this.NeedTreateRely = true;
            }
            catch (Exception ee)
            {
                throw new Exception("把所有的元素设为选中不选中的过程中出现异常->" + ee.Message);
            }
        }

        private void btSelectNone_Click(object sender, System.EventArgs e)
        {
            try
            {
                SetAllItemsState(false);
            }
            catch (System.Exception e1)
            {
                System.Windows.Forms.MessageBox.Show("运行异常！异常信息：" + e1.Message, "自动更新服务端", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                CommonClass.AppExit(0);
            }
        }

        private void btDownLoad_Click(object sender, System.EventArgs e)
        {
            // The button is disabled at once so a second click cannot start another batch; the
            // error paths and the empty-selection path enable it again.
            try
            {

                btDownLoad.Enabled = false;
                System.Collections.ArrayList fileList = new System.Collections.ArrayList();

                int j = lstSpFileList.CheckedItems.Count;
                int j1 = lstSpFileList.Items.Count;
                string method;
                string localPath;
                string provideType;
                int threadnum;

                // Reads the connection method ("ftp" or "http"), the local folder, the provide
                // type and the thread count before any items are processed.
                this.GetDownInfoFromConfig(out method, out localPath, out provideType, out threadnum);

                if (j > 0)
                {
                    // Walks every index and keeps the checked ones, so the download list follows
                    // the order shown in the list.
                    for (int i = 0; i < j1; i++)
                    {
                        if (lstSpFileList.GetItemCheckState(i) == CheckState.Checked)
                        {
                            string spName = ((MySpItem)lstSpFileList.Items[i]).Name.Trim();
                            XmlElement theNode =
                                (XmlElement)myFilesDom.DocumentElement.SelectSingleNode("/splist/spinfo[@spname='" + spName + "']");
                            string theUrl1 = theNode.Attributes.GetNamedItem("spurl").Value.Trim();
                            string[] arrUrl;
                            string myUrl;
                            string[] arrFilePath;
                            switch (method.ToUpper())
                            {
                                case "FTP":
                                    arrUrl = theUrl1.Split('|');
                                    myUrl = arrUrl[1];
                                    break;
                                default:
                                    arrUrl = theUrl1.Split('|');
                                    myUrl = arrUrl[0];
                                    break;
                            }

                            arrFilePath = myUrl.Split('/');

                            string myFilePath;
                            // An FTP provide type saves into the configured local folder; any
                            // other value saves into the folder returned by
                            // SPHandle.GetSpStoragePath().
                            switch (provideType.ToUpper())
                            {
                                case "FTP":
                                    myFilePath = localPath + "\\" + arrFilePath[arrFilePath.Length - 1];
                                    break;
                                default:
                                    TelnoVoDbAccess.SPHandle backUpSP = new TelnoVoDbAccess.SPHandle();
                                    myFilePath = backUpSP.GetSpStoragePath() + "\\" + arrFilePath[arrFilePath.Length - 1];
                                    break;
                            }
                            DownFileInfo myDownLoadFile = new DownFileInfo(spName, myFilePath, myUrl, theNode.OuterXml);
                            fileList.Add(myDownLoadFile);

                        }
                    }
                    // The progress window gets the thread count and the prepared list before it is
                    // shown.
                    DownProgress theProcess = new DownProgress();
                    theProcess.ThreadNum = threadnum;
                    theProcess.FileList = fileList;
                    theProcess.Show();

                    // IsClosed is cleared before Close so ShowUpdateForm_Closed does not end the
                    // application while the download window is open.
                    this.IsClosed = false;
                    this.Close();
                }
                else
                {
                    // Nothing ticked: the button is enabled again and the user is told to choose a
                    // patch.
                    btDownLoad.Enabled = true;
                    System.Windows.Forms.MessageBox.Show("您没有选择任何补丁！", "SPUS");
                }
            }
            catch (System.Exception e1)
            {
                btDownLoad.Enabled = true;
                System.Windows.Forms.MessageBox.Show("取得文件信息的过程中出现异常！异常信息：" + e1.Message, "自动更新服务端", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                CommonClass.AppExit(0);
            }
        }
        /// <summary>
        /// 从配置文件中获取下载用到的信息
        /// </summary>
        /// <param name="myMethod"></param>
        /// <param name="myLocalPath"></param>
        /// <param name="provideType"></param>
        /// <param name="myThreadNum"></param>
        private void GetDownInfoFromConfig(out string myMethod, out string myLocalPath, out string provideType, out int myThreadNum)
        {
            // Collects the download settings from the configuration file; a load failure is shown
            // and ends the application through CommonClass.AppExit(0).
            try
            {
                XmlDocument xmlDom = null;

                #region 读配置文件


                xmlDom = new XmlDocument();
                try
                {
                    xmlDom.Load(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + "\\ufidaspus\\css\\SpusConfig.xml");
                }
                catch (System.Exception ex1)
                {
                    System.Windows.Forms.MessageBox.Show(ex1.Message, "SPUS", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    CommonClass.AppExit(0);
                }

                // The localpath element carries both the provide type and the folder; if it is
                // missing, the next line throws and the outer catch rethrows.
                XmlElement theNode = (XmlElement)xmlDom.DocumentElement.SelectSingleNode("/configuration/css/othersetting/localpath");
                XmlElement threadNum = (XmlElement)xmlDom.DocumentElement.SelectSingleNode("/configuration/css/othersetting/threadnum");
                provideType = theNode.Attributes.GetNamedItem("providetype").Value.Trim();
                myLocalPath = theNode.Attributes.GetNamedItem("value").Value.Trim();
                // An empty folder falls back to a downloads folder on the system drive; a system
                // directory of C:\Windows\system32 gives C:\downloads.
                if (myLocalPath.Trim().Length == 0 || myLocalPath == null)
                {
                    string[] localPath = System.Environment.SystemDirectory.Split('\\');
                    myLocalPath = localPath[0] + "\\downloads";
                }

                try
                {
                    // Any failure here, whether a missing element, a missing attribute or
                    // non-numeric text, falls to the catch and gives 5, as does a value of zero or
                    // less.
                    myThreadNum = Convert.ToInt32(threadNum.Attributes.GetNamedItem("value").Value.Trim());
                    if (myThreadNum <= 0)
                    {
                        myThreadNum = 5;
                    }
                }
                catch
                {
                    myThreadNum = 5;
                }
                finally
                {
                    theNode = null;
                    threadNum = null;

                }

                theNode = (XmlElement)xmlDom.DocumentElement.SelectSingleNode("/configuration/css/netsetting");
                myMethod = theNode.Attributes.GetNamedItem("connectmethod").Value.Trim();
                theNode = null;

                // The comparison is exact, so only lower-case "ftp" is kept; "FTP" or any other
                // value becomes "http".
                if (myMethod != "ftp")
                {
                    myMethod = "http";
                }

                #endregion

            }
            catch (System.Exception e1)
            {
                throw new System.Exception("从配置文件中获取下载需要用到的信息的过程中出现异常->" + e1.Message);
            }


        }

        private void btCancel_Click(object sender, System.EventArgs e)
        {
            // Asks the whole application to exit rather than only closing this form.
            try
            {
                System.Windows.Forms.Application.Exit();
            }
            catch (System.Exception e1)
            {
                System.Windows.Forms.MessageBox.Show("运行异常！异常信息：" + e1.Message, "自动更新服务端", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                CommonClass.AppExit(0);
            }
        }

        private XmlElement GetElement(string xml)
        {
            // Parses one patch element's XML into its own document and returns its root, so each
            // call reparses the stored text.
            XmlDocument tempDom = new XmlDocument();
            tempDom.LoadXml(xml);
            XmlElement theNode = tempDom.DocumentElement;

            return theNode;
        }

        private bool TreatRelyOnChecked(int index)
        {

            // Resolves the dependencies of item index before it is ticked. Each name in the
            // pipe-separated relysp is looked up in the list; listed but unticked ones are ticked
            // and resolved recursively. Unlisted ones are accepted when IsInReg returns true. The
            // result is false when any dependency is neither listed nor found.
            try
            {

                bool theReturnVal = true;
                /*依赖补丁*/
                System.Xml.XmlElement theNode = this.GetElement(((MySpItem)lstSpFileList.Items[index]).SpXml);

                if (theNode.Attributes.GetNamedItem("relysp").Value.Trim().Length > 0)
                {
                    string[] reliedSp = theNode.Attributes.GetNamedItem("relysp").Value.Trim().Split('|');

                    int i1 = reliedSp.Length;
                    if (i1 > 0)
                    {
                        // -1 marks a dependency that is not in the current list.
                        int[] indexArr = new int[i1];
                        for (int ik = 0; ik < i1; ik++)
                        {
                            indexArr[ik] = -1;
                        }

                        for (int ik = 0; ik < i1; ik++)
                        {
                            for (int ij = lstSpFileList.Items.Count, i = 0; i < ij; ++i)
                            {


                                // Names are compared exactly, with case and after trimming; if two
                                // items share a name, the last index found wins.
                                if (GetElement(((MySpItem)lstSpFileList.Items[i]).SpXml).Attributes.GetNamedItem("spname").Value.Trim() == reliedSp[ik].Trim())
                                {
                                    indexArr[ik] = i;
                                }

                            }
                        }

                        for (int ik = 0; ik < i1; ik++)
                        {
                            if (indexArr[ik] != -1)
                            {
                                // Already ticked dependencies are left alone, which also ends
                                // cycles. If A needs B and B needs A, ticking A ticks B; B's pass
                                // ticks A and recurses into A, which finds B ticked and stops.
                                if (!lstSpFileList.CheckedItems.Contains(lstSpFileList.Items[indexArr[ik]]))
                                {

                                    // ItemCheck is kept out while the dependency is ticked, so the
                                    // dependency counts as ticked when the explicit call below
                                    // resolves its own dependencies. A false from an earlier
                                    // dependency stays false.
                                    this.NeedTreateRely = false;
                                    lstSpFileList.SetItemChecked(indexArr[ik], true);
                                    this.NeedTreateRely = true;
                                    theReturnVal = this.TreatRelyOnChecked(indexArr[ik]) && theReturnVal;

                                }

                            }
                            else   //说明没有依赖的补丁，需要在数据库查找  2005-08-01
                            {
                                // IsInReg asks SPHandle.IsInDb, so a dependency outside the list
                                // is accepted when that check reports it present.
                                if (!this.IsInReg(reliedSp[ik]))
                                {
                                    // The message names both the dependant and the missing
                                    // dependency, once for each missing name.
                                    System.Windows.Forms.MessageBox.Show(((MySpItem)lstSpFileList.Items[index]).Name + "所依赖补丁" + reliedSp[ik] + "不存在!", "SPUS");

                                    // When this method is reached through recursion, the item is
                                    // already ticked, so it is unticked here and its dependants
                                    // are cleared. When it is reached from ItemCheck, the item is
                                    // not ticked yet, and returning false lets the handler keep it
                                    // unticked. Either way false is returned, so the patch that
                                    // depends on this one is not ticked either.
                                    if (lstSpFileList.CheckedItems.Contains(lstSpFileList.Items[index]))
                                    {
                                        this.NeedTreateRely = false;
                                        lstSpFileList.SetItemChecked(index, false);
                                        this.NeedTreateRely = true;
                                        this.TreatRelyOnUnchecked(index);
                                    }
                                    theReturnVal = false;

                                }

                            }
                        }
                    }
                }

                // True only if no dependency along the way was missing.
                return theReturnVal;
            }
            catch (Exception e1)
            {
                throw new Exception("选中的时候处理依赖信息的过程中出现异常->" + e1.Message);
            }

        }

        /// <summary>
        /// 判断指定的补丁是否在数据库中存在
        /// </summary>
        /// <param name="spName"></param>
        /// <returns></returns>
        private bool IsInReg(string spName)
        {
            // Creates a new SPHandle on every call and returns its IsInDb answer for the given
            // name.
            try
            {
                /*这里修改程序，判断补丁是否在数据库中存在
                 *2005-8-1 */
                TelnoVoDbAccess.SPHandle theReg = new TelnoVoDbAccess.SPHandle();

                return theReg.IsInDb(spName);
            }
            catch (System.Exception e1)
            {
                throw new System.Exception(" 判断补丁是否在数据库中存在的过程中出现异常->" + e1.Message);
            }
        }

        private void TreatRelyOnUnchecked(int index)
        {

            // Unticks every ticked patch that lists item index among its dependencies, then does
            // the same for each of those. If C needs B and B needs A, unticking A unticks B, and
            // B's pass unticks C.
            try
            {
                int j = lstSpFileList.Items.Count;
                // An empty list has nothing to cascade.
                if (j > 0)
                {
                    //取消选中的是所选项的补丁名称
                    string spName = ((MySpItem)lstSpFileList.Items[index]).Name;

                    // 1 marks an item whose relysp names the unticked patch; -1 marks all others.
                    int[] theFlag = new int[j];
                    for (int i = 0; i < j; ++i)
                    {
                        theFlag[i] = -1;
                    }

                    for (int i = 0; i < j; ++i)
                    {
                        System.Xml.XmlElement theNode = this.GetElement(((MySpItem)lstSpFileList.Items[i]).SpXml);

                        if (theNode.Attributes.GetNamedItem("relysp").Value.Trim().Length > 0)
                        {
                            string[] reliedSp = theNode.Attributes.GetNamedItem("relysp").Value.Trim().Split('|');
                            int k = reliedSp.Length;
                            if (k > 0)
                            {
                                // Split parts are compared with the name ignoring case but without
                                // trimming, and one match is enough to mark the item.
                                for (int j1 = 0; j1 < k; j1++)
                                {
                                    //有相同的补丁名称，即说明这个补丁依赖于被取消选定的补丁
                                    if (reliedSp[j1].ToUpper() == spName.ToUpper())
                                    {
                                        theFlag[i] = 1;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    //处理依赖于此的补丁
                    for (int i = 0; i < j; ++i)
                    {
                        // Only dependants still ticked are unticked, with ItemCheck kept out, so
                        // patches that depend on each other are each unticked once.
                        if (theFlag[i] == 1 && lstSpFileList.GetItemChecked(i))
                        {
                            this.NeedTreateRely = false;
                            lstSpFileList.SetItemChecked(i, false);
                            this.NeedTreateRely = true;
                            this.TreatRelyOnUnchecked(i);
                        }
                    }

                }

            }
            catch (Exception e3)
            {
                throw new Exception("取消选中的时候处理依赖信息的过程中出现异常->" + e3.Message);
            }
        }

        private void lstSpFileList_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            try
            {

                // ItemCheck fires before the state changes, so e.CurrentValue is the old state and
                // setting e.NewValue decides the result.
                if (this.NeedTreateRely)
                {

                    // From unticked to ticked: the tick is kept only when every dependency
                    // resolved; otherwise the item stays unticked.
                    if (e.CurrentValue == System.Windows.Forms.CheckState.Unchecked)
                    {
                        if (TreatRelyOnChecked(e.Index))
                        {
                            e.NewValue = System.Windows.Forms.CheckState.Checked;
                        }
                        else
                        {
                            e.NewValue = System.Windows.Forms.CheckState.Unchecked;
                        }
                    }
                    else
                    {

                        // From ticked to anything else: the change goes through and every ticked
                        // dependant is unticked.
                        TreatRelyOnUnchecked(e.Index);


                    }
                }

            }
            catch (Exception e2)
            {
                System.Windows.Forms.MessageBox.Show("处理补丁依赖信息的过程中遇到错误！异常信息：" + e2.Message, "自动更新服务端", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                CommonClass.AppExit(0);
            }
        }


        /// <summary>
        /// 判断补丁是否已经插入到ArrayList里面
        /// </summary>
        /// <param name="strSpName"></param>
        /// <returns></returns>
        private bool IsInArray(string strSpName)
        {
            try
            {
                // Searches the myArray field for strSpName by Key, ignoring case; an empty list
                // gives false.
                int j = myArray.Count;
                bool IsIn = false;
                if (j > 0)
                {
                    for (int i = 0; i < j; ++i)
                    {
                        if (((MyItem)myArray[i]).Key.ToUpper() == strSpName.ToUpper())
                        {
                            IsIn = true;
                            break;
                        }
                    }
                }

                return IsIn;
            }
            catch (System.Exception ey)
            {
                throw new System.Exception("判断补丁" + strSpName + "是否在myArray中的过程中出现异常->" + ey.Message);
            }
        }

        /// <summary>
        /// 递归把当前选中结点依赖补丁插入数组
        /// </summary>
        /// <param name="mySpName"></param>
        /// <param name="myArray"></param>
        /// <param name="Index"></param>
        private void InsertToArray(string mySpName, System.Collections.ArrayList myArray, string Index)
        {
            // Builds a dependency-first order: each dependency is added before the patch that
            // needs it. If C needs B and B needs A, inserting C adds A, then B, then C. A name
            // already present stops the walk.
            try
            {

                System.Xml.XmlElement theNode;

                int j = myArray.Count;
                bool IsIn = false;
                for (int i = 0; i < j; ++i)
                {

                    if (((MyItem)myArray[i]).Key.ToUpper() == mySpName.ToUpper())
                    {
                        IsIn = true;
                        break;
                    }
                }
                if (!IsIn)
                {
                    // Index is a list position passed as a string and converted back here.
                    theNode = this.GetElement(((MySpItem)lstSpFileList.Items[System.Convert.ToInt32(Index)]).SpXml);

                    if (theNode.Attributes.GetNamedItem("relysp").Value.Trim().Length > 0)
                    {

                        string[] reliedSp = theNode.Attributes.GetNamedItem("relysp").Value.Trim().Split('|');
                        int k = reliedSp.Length;
                        for (int i = 0; i < k; ++i)
                        {
                            int i2 = lstSpFileList.Items.Count;
                            int i3 = 0;
                            for (int i4 = 0; i4 < i2; i4++)
                            {
                                if (((MySpItem)lstSpFileList.Items[i4]).Name.ToUpper() == reliedSp[i].ToUpper())
                                {
                                    i3 = i4;
                                    break;
                                }
                            }

                            // Each dependency's list position is found by name, ignoring case,
                            // before recursing.
                            this.InsertToArray(reliedSp[i], myArray, Convert.ToString(i3));
                        }

                        //自己的父亲都已经插入了数组了，所以自己可以插入
                        string strSpName = ((MySpItem)lstSpFileList.Items[System.Convert.ToInt32(Index)]).Name;

                        if (!this.IsInArray(strSpName))
                        {
                            MyItem item = new MyItem(strSpName, Convert.ToString(Index));

                            myArray.Add(item);
                        }

                    }
                    else
                    {
                        // A patch without dependencies is added at once under its given name.
                        MyItem item = new MyItem(mySpName, Convert.ToString(Index));

                        myArray.Add(item);
                    }

                }
            }
            catch (System.Exception e1)
            {
                throw new System.Exception("判断节点所依赖的补丁是否已经加入ArrayList的过程中出现异常->" + e1.Message);
            }
        }




        /// <summary>
        /// 列出所有的补丁
        /// </summary>
        private void LoadAllSp()
        {
            // Reparses SpInfoXml, then adds every patch element except UnRead in sequence order.
            // The list is not cleared here, so callers that refill it clear it first. The first
            // item is then selected and shown.
            try
            {
                myFilesDom = new XmlDocument();
                myFilesDom.LoadXml(m_SpInfoXml);

                int j = myFilesDom.DocumentElement.ChildNodes.Count;

                for (int i = 0; i < j; i++)
                {
                    if (myFilesDom.DocumentElement.ChildNodes[i].NodeType == XmlNodeType.Element)
                    {
                        // UnRead elements are skipped because they are not patches.
                        if (myFilesDom.DocumentElement.ChildNodes[i].Name == "UnRead")
                        {
                            continue;
                        }

                        XmlElement xmlSpNode = (XmlElement)myFilesDom.DocumentElement.ChildNodes[i];
                        MySpItem myItem = new MySpItem(xmlSpNode.Attributes.GetNamedItem("spname").Value.Trim(), xmlSpNode.OuterXml);
                        InserBySequence(myItem);
                    }
                }//for

                if (lstSpFileList.Items.Count > 0)
                {
                    lstSpFileList.SelectedIndex = 0;
                    XmlElement theNode =
                        (XmlElement)myFilesDom.DocumentElement.SelectSingleNode("/splist/spinfo[@spname='" + ((MySpItem)lstSpFileList.SelectedItem).Name + "']");
                    this.ShowTheMessage(theNode);
                }

            }
            catch (System.Exception e1)
            {
                throw new System.Exception("列出所有补丁的过程中出现异常->" + e1.Message);
            }
        }

        private void OrderSp()
        {
            // Rebuilds the list in ascending publish time or sequence, depending on radioDate.
            // Each item gets a unique key in a Hashtable, the keys are sorted, and the items are
            // re-added in key order.
            try{
                    if (this.lstSpFileList.Items.Count <1)
                    {
                        return;
                    }

                    Hashtable myHash = new Hashtable();
                    System.Collections.ArrayList myAL =new System.Collections.ArrayList();
            
                    for (int i=0;i<lstSpFileList.Items.Count;i++)
                    {
                        MySpItem item1 =(MySpItem)lstSpFileList.Items[i];
                        if (this.radioDate.Checked)
                        {
                            DateTime publishTime=item1.PublishTime;
                            // Equal publish times are spread out by 5 ms steps; two patches both
                            // at 10:00:00 get keys 10:00:00 and 10:00:00.005, in list order.
                            while (myAL.Contains(publishTime))
                            {
                                publishTime=publishTime.AddMilliseconds(5);
                            }
                            myHash.Add(publishTime,item1);
                            myAL.Add(publishTime);
                        }
                        else
                        {
                            // A taken sequence is bumped at most five times. Sequences 3, 3, 3
                            // give 3, 4, 5, and a later 4 then becomes 6. A sixth clash makes
                            // Hashtable.Add throw, and the catch reports it.
                            int iSequence = item1.Sequence;
                            if (IsmyALContainRepeat(iSequence,myAL)=="true")
                            {
                                iSequence++;
                                if (IsmyALContainRepeat(iSequence,myAL)=="true")
                                {
                                    iSequence++;
                                    if (IsmyALContainRepeat(iSequence,myAL)=="true")
                                    {
                                        iSequence++;
                                        if (IsmyALContainRepeat(iSequence,myAL)=="true")
                                        {
                                            iSequence++;
                                            if (IsmyALContainRepeat(iSequence,myAL)=="true")
                                            {
                                                iSequence++;
                                            }
                                        }
                                    }
                                }
                            }
                            myHash.Add(iSequence,item1);
                            myAL.Add(iSequence);                        
                        }
                    }
                    // All keys in one pass are of one type, either all DateTime or all int, so
                    // Sort compares them consistently: earliest or lowest first.
                    myAL.Sort();
                    // The list is cleared only after every key has been computed, so any failure
                    // above leaves the list unchanged. Ticked patches are ticked again.
                    System.Collections.ArrayList ticked = new System.Collections.ArrayList(lstSpFileList.CheckedItems);
                    lstSpFileList.Items.Clear();
                    this.NeedTreateRely = false;
                    for (int i=0;i<myAL.Count;i++)
                    {
                        lstSpFileList.Items.Add((MySpItem)myHash[myAL[i]], ticked.Contains(myHash[myAL[i]]));
                    }
                    this.NeedTreateRely = true;
                }
                catch (Exception e1)
                {
                    System.Windows.Forms.MessageBox.Show("排序过程中发生异常："+e1.Message,"自动更新客户端",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Error);
                }
        }
        /// <summary>
        /// 取得以Iseuence开头并且不再myAL里面出现的递增一的整数值（递归迭代方法）
        /// </summary>
        /// <param name="iSequence"></param>
        /// <param name="myAL"></param>
        /// <returns></returns>
        private int IncrementOne(int iSequence,System.Collections.ArrayList myAL)
        {
            if (IsmyALContainRepeat(iSequence,myAL)=="true")
            {
                iSequence++;
                IncrementOne(iSequence,myAL);
            }
            else
            {
                return iSequence;
            }
            return iSequence;
        }
        /// <summary>
        /// 判断选择的补丁是否有重复Sequence(非递归)
        /// </summary>
        /// <param name="iSequence"></param>
        /// <param name="myAL"></param>
        /// <returns></returns>
        private string IsmyALContainRepeat(int iSequence,System.Collections.ArrayList myAL)
        {
            // Returns the text "true" or "false" rather than a bool; keys are compared through
            // int.Parse, so it only suits the integer sequence keys.
            string returnString="false" ;
            for (int i=0;i<myAL.Count;i++)
            {
                if (iSequence==int.Parse(myAL[i].ToString()))
                {
                    returnString="true";
                    return returnString;
                }
            }
            return returnString;
        }

        private void radioModule_Click(object sender, System.EventArgs e)
        {
            // Filters by the module codes ticked in the tree, falling back to the full list when
            // none is ticked. Unlike the button handlers, it matches a code anywhere inside the
            // modules attribute, case-sensitively, so code "A" matches "AB|C".
            lstSpFileList.Items.Clear();

            GetTreeLeafValue(this.triView.Nodes[0]);

            if (moduleCodes.Length == 0)
            {
                LoadAllSp();
                return;
            }
            string[] theModules = moduleCodes.Split('|');

            int j = theModules.Length;
            string temMoudle = "";

            try
            {
                // The last split part is skipped because moduleCodes ends with '|', which leaves
                // an empty final element.
                for (int i = 0; i < j - 1; i++)
                {
                    temMoudle = theModules[i];
                    if (temMoudle.Length > 0)
                    {
                        int j1 = myFilesDom.DocumentElement.ChildNodes.Count;
                        for (int i1 = 0; i1 < j1; i1++)
                        {
                            if (myFilesDom.DocumentElement.ChildNodes[i1].NodeType == XmlNodeType.Element)
                            {
                                XmlNode theNode = myFilesDom.DocumentElement.ChildNodes.Item(i1);

                                if (theNode.Attributes.GetNamedItem("modules").Value.Trim().IndexOf(temMoudle) >= 0)
                                {
                                    //是否已经插入到队列中
                                    int i2 = lstSpFileList.Items.Count;
                                    bool isIn = false;
                                    for (int j2 = 0; j2 < i2; ++j2)
                                    {
                                        if (((MySpItem)lstSpFileList.Items[j2]).Name.ToUpper()
                                            == theNode.Attributes.GetNamedItem("spname").Value.Trim().ToUpper())
                                        {
                                            isIn = true;
                                            break;
                                        }
                                    }

                                    if (!isIn)
                                    {
                                        MySpItem item = new MySpItem(theNode.Attributes.GetNamedItem("spname").Value.Trim(), theNode.OuterXml);
                                        InserBySequence(item);

                                        string strRelySp = theNode.Attributes.GetNamedItem("relysp").Value.Trim();

                                        this.AddDepSp(strRelySp);
                                    }

                                }
                            }
                        }
                    }

                }

            }
            catch (Exception e1)
            {
                System.Windows.Forms.MessageBox.Show("过滤补丁的过程中出现错误！异常信息：" + e1.Message, "自动更新客户端", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                CommonClass.AppExit(0);
            }

            if (lstSpFileList.Items.Count > 0)
            {
                lstSpFileList.SelectedIndex = 0;
                XmlElement theSpInfoNode =
                    (XmlElement)myFilesDom.DocumentElement.SelectSingleNode("/splist/spinfo[@spname='" + ((MySpItem)lstSpFileList.SelectedItem).Name + "']");

                this.ShowTheMessage(theSpInfoNode);
            }
        }
        
        /// <summary>
        /// 获得树上被勾选的所有叶子节点的值
        /// </summary>
        /// <param name="node"></param>
        private void GetTreeLeafValue(TreeNode node)
        {
            // Appends the value of each ticked leaf and recurses through every inner node whatever
            // its own state. Under a group with leaves X ticked and Y unticked, it adds "X|".
            // Every node built by SetValue is a MyTreeNode, which the cast relies on.
            if (node.Nodes.Count == 0 && node.Checked)
            {
                MyTreeNode nodeTemp = (MyTreeNode)node;

                moduleCodes = moduleCodes + nodeTemp.Value + "|";

            }
            else
            {
                foreach (TreeNode n in node.Nodes)
                {
                    GetTreeLeafValue(n);
                }
            }
        }

        private void btFind_Click(object sender, System.EventArgs e)
        {
        }


        private void AddDepSp(string relySp)
        {
            // Adds each pipe-separated dependency that is not yet listed, then its own
            // dependencies recursively. A patch is inserted before its dependencies are walked, so
            // for A needing B and B needing A, the walk from B finds A already listed and stops.
            try
            {
                if (relySp == String.Empty) return;
                string[] relyArr = relySp.Split('|');
                int j = relyArr.Length;
                if (j > 0)
                {
                    for (int i = 0; i < j; i++)
                    {
                        //判断是否已经插入到队列中
                        bool isIn = false;

                        for (int i1 = 0; i1 < lstSpFileList.Items.Count; i1++)
                        {
                            if (((MySpItem)lstSpFileList.Items[i1]).Name.ToUpper() == relyArr[i].ToUpper())
                            {
                                isIn = true;
                                break;
                            }
                        }

                        // Only unlisted names are searched in myFilesDom; a name found nowhere is
                        // silently ignored.
                        if (!isIn)
                        {

                            int j1 = myFilesDom.DocumentElement.ChildNodes.Count - 1;

                            for (int i1 = 0; i1 < j1; i1++)
                            {
                                if (myFilesDom.DocumentElement.ChildNodes[i1].NodeType == XmlNodeType.Element)
                                {
                                    XmlElement theNode = (XmlElement)myFilesDom.DocumentElement.ChildNodes[i1];
                                    if (theNode.Attributes.GetNamedItem("spname").Value.Trim().ToUpper() == relyArr[i].ToUpper())
                                    {
                                        MySpItem item = new MySpItem(theNode.Attributes.GetNamedItem("spname").Value.Trim(), theNode.OuterXml);
                                        InserBySequence(item);

                                        string strRelySp = theNode.Attributes.GetNamedItem("relysp").Value.Trim();

                                        AddDepSp(strRelySp);
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception e1)
            {
                throw new Exception("往列表中增加该补丁的依赖补丁的过程中出现异常->" + e1.Message);
            }
        }

        private void InserBySequence(MySpItem item1)
        {
            // Places the patch by the sequence that SequenceHandle reports for its name. -1
            // appends it at the end; otherwise it goes before the first listed item whose sequence
            // is equal or higher. With listed sequences [2, -1, 5], a new 4 lands before 5, giving
            // [2, -1, 4, 5].
            try
            {

                TelnoVoDbAccess.SequenceHandle data = new TelnoVoDbAccess.SequenceHandle();
                int seq1 = data.GetSequenceFromName(item1.Name);

                //没有指定sequence,插入到最后
                if (seq1 == -1)
                {
                    lstSpFileList.Items.Add(item1);
                }
                else
                {
                    int j = lstSpFileList.Items.Count;
                    bool isInsert = false;
                    if (j>0)
                    {
                        for (int i = 0; i < j ; i++)
                        {
                            int seq2 = data.GetSequenceFromName(((MySpItem)lstSpFileList.Items[i]).Name);
                            // The sequence of every listed item is queried again for each insert.
                            if (seq2 >= seq1)
                            {
                                lstSpFileList.Items.Insert(i, item1);
                                isInsert = true;
                                break;
                            }
                        }
                        if (!isInsert)
                        {
                            lstSpFileList.Items.Add(item1);
                        }
                        
                    }
                    else
                    {
                        lstSpFileList.Items.Add(item1);
                    }

                }
            }
            catch (Exception e1)
            {
                throw new Exception("在对补丁列表进行排序的过程中出现异常->" + e1.Message);

            }
        }

        private void cmbData_DropDownHided(object sender, EventArgs e)
        {
            btFind_Click(sender, e);
        }

        #region 自动调整窗体大小

        private void ShowUpdateForm_Resize(object sender, System.EventArgs e)
        {

            // Keeps the form at least 720 by 566, otherwise scales each listed control by the
            // ratio of new to previous size.
            this.ewidth = this.Width;
            this.eheight = this.Height;

            // A smaller size is pushed back to the minimum instead of shrinking the controls.
            if (this.ewidth < 720.00 || this.eheight < 566.00)
            {
                this.Width = 720;
                this.Height = 566;
            }
            else
            {
                // Each position and size is multiplied by the ratio and truncated; with a previous
                // width of 1000 and a new one of 1250, a Left of 720 becomes 900.
                txtDisplay.Left = (int)(txtDisplay.Left * (this.ewidth / this.bwidth));
                txtDisplay.Width = (int)(txtDisplay.Width * (this.ewidth / this.bwidth));
                txtDisplay.Top = (int)(txtDisplay.Top * (this.eheight / this.bheight));
                txtDisplay.Height = (int)(txtDisplay.Height * (this.eheight / this.bheight));
                this.groupBox1.Left = (int)(groupBox1.Left * (this.ewidth / this.bwidth));
                this.groupBox1.Width = (int)(groupBox1.Width * (this.ewidth / this.bwidth));
                this.groupBox1.Top = (int)(groupBox1.Top * (this.eheight / this.bheight));
                this.groupBox1.Height = (int)(groupBox1.Height * (this.eheight / this.bheight));
                this.btDownLoad.Left = (int)(btDownLoad.Left * (this.ewidth / this.bwidth));
                this.btDownLoad.Top = (int)(btDownLoad.Top * (this.eheight / this.bheight));
                this.btCancel.Left = (int)(btCancel.Left * (this.ewidth / this.bwidth));
                this.btCancel.Top = (int)(btCancel.Top * (this.eheight / this.bheight));
                this.lstSpFileList.Left = (int)(lstSpFileList.Left * (this.ewidth / this.bwidth));
                this.lstSpFileList.Width = (int)(lstSpFileList.Width * (this.ewidth / this.bwidth));
                this.lstSpFileList.Height = (int)(lstSpFileList.Height * (this.eheight / this.bheight));
                this.lstSpFileList.Top = (int)(lstSpFileList.Top * (this.eheight / this.bheight));
                this.btSelectAll.Left = (int)(btSelectAll.Left * (this.ewidth / this.bwidth));
                this.btSelectAll.Top = (int)(btSelectAll.Top * (this.eheight / this.bheight));
                this.btSelectNone.Left = (int)(btSelectNone.Left * (this.ewidth / this.bwidth));
                this.btSelectNone.Top = (int)(btSelectNone.Top * (this.eheight / this.bheight));
                this.triView.Left = (int)(triView.Left * (this.ewidth / this.bwidth));
                this.triView.Top = (int)(triView.Top * (this.eheight / this.bheight));
                this.triView.Height = (int)(triView.Height * (this.eheight / this.bheight));
                this.triView.Width = (int)(triView.Width * (this.ewidth / this.bwidth));

                // The new size becomes the baseline, so the next resize scales relative to this
                // one.
                this.bwidth = this.Width;
                this.bheight = this.Height;
            }
        }

        #endregion

        private void ShowUpdateForm_Closed(object sender, System.EventArgs e)
        {
            // Closing for any reason other than starting a download ends the application.
            if (this.IsClosed)
            {
                CommonClass.AppExit(0);
            }
        }

        private void radioOrder_CheckedChanged(object sender, System.EventArgs e)
        {
            // Toggling either radio button changes radioOrder's state, so this one handler
            // re-sorts for both choices.
            OrderSp();
        }

        #region 模块树的检索按钮点击事件 2006-02-08
        private void btnFind_TabModules_Click(object sender, System.EventArgs e)
        {
            // Filters by the ticked tree leaves. A patch matches when one of its modules, split on
            // '|' and upper-cased, equals a ticked code exactly: code "ab" matches "X|AB" but not
            // "ABC". Matches are added with their dependencies, and the count label is refreshed.
            lstSpFileList.Items.Clear();
            moduleCodes=string.Empty;
            GetTreeLeafValue(this.triView.Nodes[0]);

            if (moduleCodes.Length == 0)
            {
                LoadAllSp();
                return;
            }

            string[] theModules = moduleCodes.Split('|');

            int j = theModules.Length;
            string modultestr = "";

            try
            {
                // Stops one short because moduleCodes ends with '|', leaving an empty last
                // element.
                for (int i = 0; i < j - 1; i++)
                {
                    modultestr = theModules[i];//形如modult.Mdannostd = "GL"
                    if (modultestr.Length > 0)
                    {
                        int j1 = myFilesDom.DocumentElement.ChildNodes.Count ; 
                        for (int i1 = 0; i1 < j1; i1++)
                        {
                            if (myFilesDom.DocumentElement.ChildNodes[i1].NodeType == XmlNodeType.Element)
                            {
                                System.Xml.XmlNode theNode = myFilesDom.DocumentElement.ChildNodes.Item(i1);
                                //查询面板上的补丁是否和该模块相关
                                string spnodemodule = (theNode.Attributes.GetNamedItem("modules").Value.Trim()).ToString().ToUpper();//把节点的modules值都换成大写
                                string[] moudulesNames = spnodemodule.ToUpper().Split('|');
                                if (IsModuleInDownload(modultestr.ToUpper(), moudulesNames))
                                {                                       
                                    int i2 = lstSpFileList.Items.Count;
                                    bool isIn = false;
                                    for (int j2 = 0; j2 < i2; ++j2)
                                    {
                                        if (((MySpItem)lstSpFileList.Items[j2]).Name.ToUpper()
                                            == theNode.Attributes.GetNamedItem("spname").Value.Trim().ToUpper())
                                        {
                                            isIn = true;
                                            break;
                                        }
                                    }

                                    if (!isIn)
                                    {
                                        MySpItem item = new MySpItem(theNode.Attributes.GetNamedItem("spname").Value.Trim(), theNode.OuterXml);
                                        InserBySequence(item);

                                        string strRelySp = theNode.Attributes.GetNamedItem("relysp").Value.Trim();

                                        this.AddDepSp(strRelySp);
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                System.Windows.Forms.MessageBox.Show("过滤补丁的过程中出现错误！异常信息：" + e1.Message, "自动更新客户端", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                CommonClass.AppExit(0);
            }

            //显示过滤后得到的补丁
            if (lstSpFileList.Items.Count > 0)
            {
                lstSpFileList.SelectedIndex = 0;
                //由lstSpFileList.SelectedItem.ToString()得到补丁的名字
                System.Xml.XmlElement theSpInfoNode =
                    (XmlElement)myFilesDom.DocumentElement.SelectSingleNode("/splist/spinfo[@spname='" + ((MySpItem)lstSpFileList.SelectedItem).Name + "']");

                this.ShowTheMessage(theSpInfoNode);
            }
            // The count label is rewritten to reflect the filtered list.
            this.labellstspfilelistCount.Visible = false;
            this.labelcount.Visible = false;

            this.labelcount.Text = "";
            this.labelcount.Text = this.lstSpFileList.Items.Count.ToString() + "个";

            this.labelcount.Visible = true;
            this.labellstspfilelistCount.Visible = true;
        }

        /// <summary>
        /// 模块是否符合待更新模块的值集
        /// </summary>
        /// <param name="module"></param>
        /// <param name="arrModules"></param>
        /// <returns></returns>
        private bool IsModuleInDownload(string module, string[] arrModules)
        {
            // Exact, case-sensitive comparison; the callers upper-case both sides first.
            foreach(string modu in arrModules)
            {
                if ( modu == module ) return true;
            }

            return false;
        }

        /// <summary>
        /// 工具类，判断补丁列表中取出的模块值是否满足产品的模块值
        /// </summary>
        /// <param name="spnodemodule">补丁列表中取出的模块值</param>
        /// <param name="standardName">本机产品的模块值</param>
        /// <returns></returns>
        private bool ModulesAdjust(string spnodemodule,string standardName)
		{
            // True when standardName occurs anywhere inside spnodemodule, including inside a
            // longer code.
            if (spnodemodule.IndexOf(standardName) >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
		}
        #endregion

        private void btnFind_TabKey_Click(object sender, System.EventArgs e)
        {}



        /// <summary>
        /// 显示工具提示
        /// </summary>
        /// <param name="item"></param>
        private void ShowTip( MySpItem item)
        {
            // Shows the module's display name as a tooltip on the list for a patch that names one
            // module. The patch XML's root element supplies its module and version attributes.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml( item.SpXml);

            XmlNode node = doc.FirstChild;

            string module = node.Attributes[ "modules"].Value;
            string version = node.Attributes[ "version"].Value;

            // A '|' means several modules, for which no tooltip text is set.
            if( module.IndexOf( "|") >= 0)
                return;  //不显示多个模块的提示信息

            // The same XmlDocument is reloaded with the product info file, replacing the patch XML
            // already read.
            doc.Load( Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\UFIDASPUS\\css\\UfProductInfo.xml");

            // Matches the version through its standardcode attribute and the module through its
            // value, across all products and groups.
            node = doc.DocumentElement.SelectSingleNode( "/ufproductinfo/product/version[@standardcode='" + version +  "']/standardcode/group/module[@value='" + module + "']");

            if( node != null)
            {
                this.tip.SetToolTip( this.lstSpFileList, node.Attributes[ "display"].Value );
                this.tip.InitialDelay = 1000;
                this.tip.ReshowDelay = 500;
                this.tip.AutoPopDelay = 5000;
                this.tip.ShowAlways = true;
            }
        }

        private void radioDate_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void productmodulebutton_Click(object sender, EventArgs e)
        {

            // Same filter as btnFind_TabModules_Click: ticked codes are matched exactly against
            // each patch's split module list, and the count label is updated afterwards.
            lstSpFileList.Items.Clear();
            moduleCodes = string.Empty;
            GetTreeLeafValue(this.triView.Nodes[0]);

            if (moduleCodes.Length == 0)
            {
                LoadAllSp();
                return;
            }

            string[] theModules = moduleCodes.Split('|');

            int j = theModules.Length;
            string modultestr = "";

            try
            {
                for (int i = 0; i < j - 1; i++)
                {
                    modultestr = theModules[i];//形如modult.Mdannostd = "GL"
                    if (modultestr.Length > 0)
                    {
                        int j1 = myFilesDom.DocumentElement.ChildNodes.Count;
                        for (int i1 = 0; i1 < j1; i1++)
                        {
                            if (myFilesDom.DocumentElement.ChildNodes[i1].NodeType == XmlNodeType.Element)
                            {
                                System.Xml.XmlNode theNode = myFilesDom.DocumentElement.ChildNodes.Item(i1);
                                //查询面板上的补丁是否和该模块相关
                                string spnodemodule = (theNode.Attributes.GetNamedItem("modules").Value.Trim()).ToString().ToUpper();//把节点的modules值都换成大写
                                string[] moudulesNames = spnodemodule.ToUpper().Split('|');
                                if (IsModuleInDownload(modultestr.ToUpper(), moudulesNames))
                                {
                                    int i2 = lstSpFileList.Items.Count;
                                    bool isIn = false;
                                    for (int j2 = 0; j2 < i2; ++j2)
                                    {
                                        if (((MySpItem)lstSpFileList.Items[j2]).Name.ToUpper()
                                            == theNode.Attributes.GetNamedItem("spname").Value.Trim().ToUpper())
                                        {
                                            isIn = true;
                                            break;
                                        }
                                    }

                                    if (!isIn)
                                    {
                                        MySpItem item = new MySpItem(theNode.Attributes.GetNamedItem("spname").Value.Trim(), theNode.OuterXml);
                                        InserBySequence(item);

                                        string strRelySp = theNode.Attributes.GetNamedItem("relysp").Value.Trim();

                                        this.AddDepSp(strRelySp);
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                System.Windows.Forms.MessageBox.Show("过滤补丁的过程中出现错误！异常信息：" + e1.Message, "自动更新客户端", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                CommonClass.AppExit(0);
            }

            //显示过滤后得到的补丁
            if (lstSpFileList.Items.Count > 0)
            {
                lstSpFileList.SelectedIndex = 0;
                //由lstSpFileList.SelectedItem.ToString()得到补丁的名字
                System.Xml.XmlElement theSpInfoNode =
                    (XmlElement)myFilesDom.DocumentElement.SelectSingleNode("/splist/spinfo[@spname='" + ((MySpItem)lstSpFileList.SelectedItem).Name + "']");

                this.ShowTheMessage(theSpInfoNode);
            }
            this.labellstspfilelistCount.Visible = false;
            this.labelcount.Visible = false;

            this.labelcount.Text = "";
            this.labelcount.Text = this.lstSpFileList.Items.Count.ToString() + "个";

            this.labelcount.Visible = true;
            this.labellstspfilelistCount.Visible = true;
        }

        private void ProblemIdbutton_Click(object sender, EventArgs e)
        {
            // Filters by problem number, refreshes the details through the selection handler, and
            // re-sorts by the chosen order.
            try
            {
                lstSpFileList.Items.Clear();
                this.FiltrateByQuestID(this.TextBoxkeyproblem.Text.Trim());
                // The handler reads neither argument, so null works; it shows the selection set by
                // the filter or clears the text box.
                lstSpFileList_SelectedIndexChanged(null,null);
                OrderSp();
            }
            catch (Exception e1)
            {
                System.Windows.Forms.MessageBox.Show("过滤补丁的过程中出现错误！异常信息：" + e1.Message, "自动更新服务端", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                CommonClass.AppExit(0);
            }
            // If no patch has that problem number, the same text is tried as a keyword. An empty
            // text loads every patch, so this retry only runs when nothing at all is listed.
            if (lstSpFileList.Items.Count == 0)
            {
                lstSpFileList.Items.Clear();
                try
                {
                    this.FiletrateByKeword(this.TextBoxkeyproblem.Text.Trim());
                    lstSpFileList_SelectedIndexChanged(null, null);
                    OrderSp();
                }
                catch (Exception ee)
                {
                    System.Windows.Forms.MessageBox.Show("过滤补丁的过程中出现错误！异常信息：" + ee.Message, "自动更新客户端", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    CommonClass.AppExit(0);
                }
            }
        }

        private void KeyWordbutton_Click(object sender, EventArgs e)
        {
            // Clears the list, filters by the keyword text and re-sorts; an empty text restores
            // every patch.
            lstSpFileList.Items.Clear();
            try
            {
                this.FiletrateByKeword(this.TextBoxkeyproblem.Text.Trim());
                lstSpFileList_SelectedIndexChanged(null, null);
                OrderSp();
            }
            catch (Exception ee)
            {
                System.Windows.Forms.MessageBox.Show("过滤补丁的过程中出现错误！异常信息：" + ee.Message, "自动更新客户端", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                CommonClass.AppExit(0);
            }

        }
        /// <summary>
        /// 增加历史记录显示3条和全部的转换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HistoryShowcheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Replaces everything after the '描述信息：' label with either the whole history, newest
            // first, or only the last three entries. If the label is absent because nothing is
            // shown, the text box is left alone.
            string desc="";           
            int descIndex = txtDisplay.Text.IndexOf("描述信息：");
            if (descIndex < 0)
            {
                return;
            }
            // Both branches rebuild from m_allmyPublishdesc, the full text of the patch last
            // passed to ShowTheMessage.
            if (HistoryShowcheckBox.CheckState == CheckState.Checked)
            {
                desc = this.m_allmyPublishdesc;
                desc = this.GetAllPublishdescReverse(desc);
                string descstr =txtDisplay.Text.Substring(0,descIndex);
                txtDisplay.Text = descstr+"描述信息：\r\n" + desc;
            }
            else if (HistoryShowcheckBox.CheckState == CheckState.Unchecked)
            {
                desc = this.m_allmyPublishdesc;
                desc = this.GetAheadThirdPublishdesc(desc);
                string descstr = txtDisplay.Text.Substring(0, descIndex);
                txtDisplay.Text = descstr + "描述信息：\r\n" + desc;
            }
        }

        private void groupBox1_Enter(object sender, EventArgs e)
        {

        }
        }
}
