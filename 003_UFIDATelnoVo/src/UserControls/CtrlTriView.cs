/*
 * Builds a three-level checkable tree (a version root, group nodes, then leaf items) from a
 * product-info XML file for a given product code and version code. InitMyTree loads the file and
 * rebuilds the tree. SetValue rebuilds it and then checks the leaves named in a '|'-joined string.
 * GetAllCheckedNode walks the same three levels and returns the checked leaves' text and values
 * joined the same way. The public methods rethrow errors as new exceptions with a message prefix,
 * while constructor failures are shown in a message box.
 */
namespace UFIDA.TelnoVo.UserControls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Management;
    using System.Windows.Forms;
    using System.Xml;
    using UFIDA.TelnoVo.ServicesSetting;

    public class CtrlTriView : UserControl
    {
        private Label HY_Select;
        private TriStateTreeView triView;
        private System.ComponentModel.Container components = null;
        private string m_productvalue;
        private string m_versionvalue;
        /// <summary>
        /// Number of parts in the last string passed to SetValue; for example "a|b|c" gives 3.
        /// </summary>
        private int m_checkcountlength = 0;
        /// <summary>
        /// Set by InitMyTree from the product element's display attribute, trimmed and lower-cased.
        /// </summary>
        private string productDisplay;
        /// <summary>
        /// Holds the XML file loaded by the latest InitMyTree call; it is replaced on each call.
        /// </summary>
        private XmlDocument pinfoDom = null;
        /// <summary>
        /// Lower-cased display text of the version element, used as the root node's text.
        /// </summary>
        private string versionDisplay;

        /// <summary>
        /// Builds the tree at once; if loading fails the exception is shown and the control stays
        /// with an empty or partial tree.
        /// </summary>
        public CtrlTriView(string p, string v)
        {
            try
            {
                this.InitializeComponent();
                this.InitMyTree(p, v);
            }
            catch (Exception exception)
            {
                MessageBox.Show("关闭TriView组件的过程中出现异常！异常信息：" + exception.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        public CtrlTriView()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception exception)
            {
                MessageBox.Show("初始化TriView的过程中出现异常，请重新启动服务！异常信息：" + exception.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void CtrlTriView_Load(object sender, EventArgs e)
        {
        }

        private void CtrlTriView_MouseLeave(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only third-level leaves are collected, in tree order, and text and values are joined
        /// with '|' in step. For example, checked leaves A (value 1) and B (value 2) give myText
        /// "A|B" and myValue "1|2"; with nothing checked both are empty strings.
        /// </summary>
        public void GetAllCheckedNode(out string myValue, out string myText)
        {
            try
            {
                myValue = "";
                myText = "";
                // Every node must be a MyTreeNode, because the foreach cast throws otherwise; that
                // failure reaches the catch below.
                foreach (MyTreeNode node in this.triView.Nodes)
                {
                    foreach (MyTreeNode node2 in node.Nodes)
                    {
                        foreach (MyTreeNode node3 in node2.Nodes)
                        {
                            if (this.triView.GetChecked(node3) == TriStateTreeView.CheckState.Checked)
                            {
                                if (myText.Trim().Length == 0)
                                {
                                    myText = node3.Text;
                                }
                                else
                                {
                                    myText = myText + "|" + node3.Text;
                                }
                                if (myValue.Trim().Length == 0)
                                {
                                    myValue = node3.Value;
                                    // The first value starts the string, and continue skips the
                                    // append so it is not added twice.
                                    continue;
                                }
                                myValue = myValue + "|" + node3.Value;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure is rethrown with a prefix plus the original message only.
                throw new Exception("获得所有选中的值过程中出现异常->" + exception.Message);
            }
        }

        /// <summary>
        /// For each group whose Key occurs anywhere in the fixed name list, all of its leaves are
        /// unchecked. IndexOf is a substring test on the comma-joined text, not a per-name
        /// comparison.
        /// </summary>
        private void HY_Select_TextChanged(object sender, EventArgs e)
        {
            foreach (MyTreeNode node in this.triView.Nodes)
            {
                foreach (MyTreeNode node2 in node.Nodes)
                {
                    if (this.NoSelectAtSelectAllOnfirst().IndexOf(node2.Key) >= 0)
                    {
                        foreach (MyTreeNode node3 in node2.Nodes)
                        {
                            this.triView.SetChecked(node3, TriStateTreeView.CheckState.Unchecked);
                        }
                    }
                }
            }
        }

        public void InitMyTree(string productValue, string versionValue)
        {
            XmlElement node;
            XmlTextReader reader = null;
            try
            {
                this.pinfoDom = new XmlDocument();
                try
                {
                    // The file is read from a fixed relative path under the machine's common
                    // program files folder.
                    reader = new XmlTextReader(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\ufidaspus\css\UfProductInfo.xml");
                    this.pinfoDom.Load(reader);
                    reader.Close();
                }
                catch
                {
                    // The load error is shown, then passed on to the outer handler, so the tree
                    // is not built from an empty document.
                    if (reader != null) reader.Close();
                    MessageBox.Show("读取UfProductInfo.xml文件出现错误！", "SPUS");
                    throw;
                }
                node = (XmlElement) this.pinfoDom.DocumentElement.SelectSingleNode("/ufproductinfo/product[@standardcode='" + productValue + "']");
                this.productDisplay = node.GetAttribute("display").Trim().ToLower();
                node = (XmlElement) this.pinfoDom.DocumentElement.SelectSingleNode(string.Concat(new object[] { "/ufproductinfo/product[@standardcode='", productValue, "']/version[@standardcode='", versionValue, "']" }));
                this.versionDisplay = node.GetAttribute("display").Trim().ToLower();
                node = null;
                // The tree is cleared before rebuilding so that repeated calls do not duplicate
                // nodes.
                this.triView.Nodes.Clear();
                node = (XmlElement) this.pinfoDom.DocumentElement.SelectSingleNode(string.Concat(new object[] { "/ufproductinfo/product[@standardcode='", productValue, "']/version[@standardcode='", versionValue, "']/standardcode" }));
                int count = node.ChildNodes.Count;
                MyTreeNode node2 = new MyTreeNode(this.versionDisplay, versionValue);
                this.triView.Nodes.Add(node2);
                for (int i = 0; i < count; i++)
                {
                    // ChildNodes also counts comments and text, so only elements become group
                    // nodes; each needs display and value attributes.
                    if (node.ChildNodes[i].NodeType == XmlNodeType.Element)
                    {
                        MyTreeNode node3 = new MyTreeNode(node.ChildNodes[i].Attributes["display"].Value, node.ChildNodes[i].Attributes["value"].Value);
                        // Children are added through SelectedNode, so the selection moves as a
                        // side effect and AfterSelect is raised.
                        this.triView.SelectedNode = node2;
                        this.triView.SelectedNode.Nodes.Add(node3);
                        // The group's leaves come from the first group element whose value
                        // attribute equals this group's value.
                        XmlElement element2 = (XmlElement) this.pinfoDom.DocumentElement.SelectSingleNode(string.Concat(new object[] { "/ufproductinfo/product[@standardcode='", productValue, "']/version[@standardcode='", versionValue, "']/standardcode/group[@value='", node3.Value, "']" }));
                        int num3 = element2.ChildNodes.Count;
                        for (int j = 0; j < num3; j++)
                        {
                            if (element2.ChildNodes[j].NodeType == XmlNodeType.Element)
                            {
                                MyTreeNode node4 = new MyTreeNode(element2.ChildNodes[j].Attributes["display"].Value, element2.ChildNodes[j].Attributes["value"].Value);
                                this.triView.SelectedNode = node3;
                                this.triView.SelectedNode.Nodes.Add(node4);
                            }
                        }
                        element2 = null;
                    }
                }
                node = null;
                // Only the root is expanded, so the groups show while their leaves stay collapsed.
                node2.Expand();
            }
            catch (Exception exception)
            {
                throw new Exception("初始化树节点过程中出现异常->" + exception.Message);
            }
        }

        /// <summary>
        /// Lays out the hidden label and the tree and wires the event handlers; the label's text is
        /// set before its TextChanged handler is attached.
        /// </summary>
        private void InitializeComponent()
        {
            this.HY_Select = new Label();
            this.triView = new TriStateTreeView();
            base.SuspendLayout();
            this.HY_Select.Location = new Point(0, 0xe0);
            this.HY_Select.Name = "HY_Select";
            this.HY_Select.Size = new Size(0xe0, 0x10);
            this.HY_Select.TabIndex = 1;
            this.HY_Select.Text = "行业和插件模块默认不选择";
            this.HY_Select.Visible = false;
            this.HY_Select.TextChanged += new EventHandler(this.HY_Select_TextChanged);
            this.triView.ImageIndex = 1;
            this.triView.Location = new Point(0, 0);
            this.triView.Name = "triView";
            this.triView.SelectedImageIndex = 1;
            this.triView.Size = new Size(0x158, 220);
            this.triView.TabIndex = 0;
            this.triView.BeforeCheck += new TreeViewCancelEventHandler(this.triView_BeforeCheck);
            this.triView.AfterCheck += new TreeViewEventHandler(this.triView_AfterCheck);
            this.triView.AfterSelect += new TreeViewEventHandler(this.triView_AfterSelect);
            this.triView.SizeChanged += new EventHandler(this.triView_SizeChanged);
            this.triView.Click += new EventHandler(this.triView_Click);
            this.BackColor = Color.White;
            base.Controls.Add(this.HY_Select);
            base.Controls.Add(this.triView);
            base.Name = "CtrlTriView";
            base.Size = new Size(0x160, 0xf8);
            base.Load += new EventHandler(this.CtrlTriView_Load);
            base.MouseLeave += new EventHandler(this.CtrlTriView_MouseLeave);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Returns one fixed comma-separated string of group names that HY_Select_TextChanged tests
        /// group keys against.
        /// </summary>
        private string NoSelectAtSelectAllOnfirst()
        {
            return "服装行业,电子行业,化工行业,交通运输行业,医药行业,机械行业,行业公共插件,食品行业,即时通讯,AllInOne";
        }

        public void SetValue(string productvalue, string versionvalue, string myValue)
        {
            try
            {
                // Splitting an empty string yields one empty element, so length is never zero.
                string[] strArray = myValue.Split(new char[] { '|' });
                int length = strArray.Length;
                this.m_checkcountlength = length;
                this.m_productvalue = productvalue;
                this.m_versionvalue = versionvalue;
                // Rebuilding first drops any earlier checks, so only the values in myValue end up
                // checked.
                this.InitMyTree(productvalue, versionvalue);
                foreach (MyTreeNode node in this.triView.Nodes)
                {
                    foreach (MyTreeNode node2 in node.Nodes)
                    {
                        foreach (MyTreeNode node3 in node2.Nodes)
                        {
                            // Each leaf is compared with every part, so duplicate parts just check
                            // the same leaf again and unknown parts are ignored.
                            for (int i = 0; i < length; i++)
                            {
                                if (node3.Value == strArray[i])
                                {
                                    this.triView.SetChecked(node3, TriStateTreeView.CheckState.Checked);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                throw new Exception("设置选中的节点过程中出现异常->" + exception.Message);
            }
        }

        /// <summary>
        /// The tree event handlers below are wired in InitializeComponent but do nothing.
        /// </summary>
        private void triView_AfterCheck(object sender, TreeViewEventArgs e)
        {
        }

        private void triView_AfterSelect(object sender, TreeViewEventArgs e)
        {
        }

        private void triView_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
        }

        private void triView_Click(object sender, EventArgs e)
        {
        }

        private void triView_SizeChanged(object sender, EventArgs e)
        {
        }
    }
}
