/*
 * Lets the user pick an update server from a list and a connection mode, and, when the proxy mode
 * is chosen, enter the proxy host, port, credentials and an optional domain. A host form fills the
 * control through SetValue and reads it back through the Get methods, which return every setting
 * as a string ("1"/"2"/"3" for the mode, "y"/"n" for the domain flag). The Load handler must run
 * before GetMethod is called, because it replaces the combo's designer strings with MyItem entries
 * that GetMethod casts. The test button gathers the same Get values, builds a service client from
 * them, and probes an address read from the shared configuration document.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace UFIDA.TelnoVo.UserControls
{
	/// <summary>
	/// InternetSetting 的摘要说明。
	/// </summary>
	public class CtrlInternetSetting : System.Windows.Forms.UserControl
	{
        private System.Windows.Forms.Label lblNetType;
        private System.Windows.Forms.ComboBox comboConnect;
        /// <summary>
        /// Holds every proxy field; it is shown only while the second entry of comboConnect (the
        /// proxy entry after Load) is selected.
        /// </summary>
        private System.Windows.Forms.Panel pnSet;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtNetPwd;
        private System.Windows.Forms.Label lblNetPwd;
        private System.Windows.Forms.TextBox txtNetName;
        private System.Windows.Forms.Label lblNetName;
        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.TextBox txtHost;
        private System.Windows.Forms.Label lblHost;
        /// <summary>
        /// Enabled only while chkDomain is checked; SetValue and chkDomain_CheckedChanged keep the
        /// two in step.
        /// </summary>
        private System.Windows.Forms.TextBox txtDomain;
        private System.Windows.Forms.CheckBox chkDomain;
        private System.Windows.Forms.Button btTestConnect;
        /// <summary>
        /// Filled by SetValue from a '|'-separated list; its displayed text is what GetUss returns.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbListServer;
        private System.Windows.Forms.Label label4;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CtrlInternetSetting()
		{
            // An exception from InitializeComponent is shown in a message box rather than
            // rethrown, so construction still completes even if later designer steps did not run.
            try
            {
                // 该调用是 Windows.Forms 窗体设计器所必需的。
                InitializeComponent();
                
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("初始化InternetSetting的过程中出现异常，请重新启动服务！异常信息：" + ex.Message
                    , "自动更新服务端"
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning);
            }
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // Errors during disposal are reported in a message box and swallowed, so they never
            // propagate to the code closing the control.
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
            catch (System.Exception ex)
            {
                MessageBox.Show("关闭InternetSetting组件的过程中出现异常！异常信息：" + ex.Message
                    , "自动更新服务端"
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning);
            }
		}

		#region 组件设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlInternetSetting));
            this.comboConnect = new System.Windows.Forms.ComboBox();
            this.lblNetType = new System.Windows.Forms.Label();
            this.pnSet = new System.Windows.Forms.Panel();
            this.chkDomain = new System.Windows.Forms.CheckBox();
            this.txtDomain = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtNetPwd = new System.Windows.Forms.TextBox();
            this.lblNetPwd = new System.Windows.Forms.Label();
            this.txtNetName = new System.Windows.Forms.TextBox();
            this.lblNetName = new System.Windows.Forms.Label();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.txtHost = new System.Windows.Forms.TextBox();
            this.lblHost = new System.Windows.Forms.Label();
            this.btTestConnect = new System.Windows.Forms.Button();
            this.cmbListServer = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.pnSet.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboConnect
            // 
            this.comboConnect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboConnect.Items.AddRange(new object[] {
            "使用代理",
            "不使用代理",
            "使用浏览器设置"});
            this.comboConnect.Location = new System.Drawing.Point(88, 34);
            this.comboConnect.Name = "comboConnect";
            this.comboConnect.Size = new System.Drawing.Size(352, 20);
            this.comboConnect.TabIndex = 44;
            this.comboConnect.SelectedIndexChanged += new System.EventHandler(this.comboConnect_SelectedIndexChanged);
            // 
            // lblNetType
            // 
            this.lblNetType.ForeColor = System.Drawing.Color.Black;
            this.lblNetType.Location = new System.Drawing.Point(15, 39);
            this.lblNetType.Name = "lblNetType";
            this.lblNetType.Size = new System.Drawing.Size(66, 16);
            this.lblNetType.TabIndex = 43;
            this.lblNetType.Text = "连接方式：";
            // 
            // pnSet
            // 
            this.pnSet.Controls.Add(this.chkDomain);
            this.pnSet.Controls.Add(this.txtDomain);
            this.pnSet.Controls.Add(this.label5);
            this.pnSet.Controls.Add(this.txtNetPwd);
            this.pnSet.Controls.Add(this.lblNetPwd);
            this.pnSet.Controls.Add(this.txtNetName);
            this.pnSet.Controls.Add(this.lblNetName);
            this.pnSet.Controls.Add(this.txtPort);
            this.pnSet.Controls.Add(this.lblPort);
            this.pnSet.Controls.Add(this.txtHost);
            this.pnSet.Controls.Add(this.lblHost);
            this.pnSet.Location = new System.Drawing.Point(0, 59);
            this.pnSet.Name = "pnSet";
            this.pnSet.Size = new System.Drawing.Size(504, 105);
            this.pnSet.TabIndex = 57;
            // 
            // chkDomain
            // 
            this.chkDomain.Location = new System.Drawing.Point(24, 72);
            this.chkDomain.Name = "chkDomain";
            this.chkDomain.Size = new System.Drawing.Size(96, 24);
            this.chkDomain.TabIndex = 65;
            this.chkDomain.Text = "需要域信息";
            this.chkDomain.CheckedChanged += new System.EventHandler(this.chkDomain_CheckedChanged);
            // 
            // txtDomain
            // 
            this.txtDomain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDomain.Enabled = false;
            this.txtDomain.Location = new System.Drawing.Point(272, 80);
            this.txtDomain.Name = "txtDomain";
            this.txtDomain.Size = new System.Drawing.Size(168, 21);
            this.txtDomain.TabIndex = 64;
            // 
            // label5
            // 
            this.label5.ForeColor = System.Drawing.Color.Black;
            this.label5.Location = new System.Drawing.Point(224, 80);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(35, 16);
            this.label5.TabIndex = 63;
            this.label5.Text = "域：";
            // 
            // txtNetPwd
            // 
            this.txtNetPwd.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNetPwd.Location = new System.Drawing.Point(272, 48);
            this.txtNetPwd.Name = "txtNetPwd";
            this.txtNetPwd.PasswordChar = '*';
            this.txtNetPwd.Size = new System.Drawing.Size(168, 21);
            this.txtNetPwd.TabIndex = 62;
            // 
            // lblNetPwd
            // 
            this.lblNetPwd.ForeColor = System.Drawing.Color.Black;
            this.lblNetPwd.Location = new System.Drawing.Point(224, 48);
            this.lblNetPwd.Name = "lblNetPwd";
            this.lblNetPwd.Size = new System.Drawing.Size(48, 16);
            this.lblNetPwd.TabIndex = 61;
            this.lblNetPwd.Text = "密码：";
            // 
            // txtNetName
            // 
            this.txtNetName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNetName.Location = new System.Drawing.Point(58, 42);
            this.txtNetName.Name = "txtNetName";
            this.txtNetName.Size = new System.Drawing.Size(150, 21);
            this.txtNetName.TabIndex = 60;
            // 
            // lblNetName
            // 
            this.lblNetName.ForeColor = System.Drawing.Color.Black;
            this.lblNetName.Location = new System.Drawing.Point(18, 48);
            this.lblNetName.Name = "lblNetName";
            this.lblNetName.Size = new System.Drawing.Size(56, 16);
            this.lblNetName.TabIndex = 59;
            this.lblNetName.Text = "用户：";
            // 
            // txtPort
            // 
            this.txtPort.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPort.Location = new System.Drawing.Point(272, 8);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(168, 21);
            this.txtPort.TabIndex = 58;
            this.txtPort.TextChanged += new System.EventHandler(this.txtPort_TextChanged);
            // 
            // lblPort
            // 
            this.lblPort.ForeColor = System.Drawing.Color.Black;
            this.lblPort.Location = new System.Drawing.Point(224, 16);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(48, 16);
            this.lblPort.TabIndex = 57;
            this.lblPort.Text = "端口：";
            // 
            // txtHost
            // 
            this.txtHost.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHost.Location = new System.Drawing.Point(58, 10);
            this.txtHost.Name = "txtHost";
            this.txtHost.Size = new System.Drawing.Size(150, 21);
            this.txtHost.TabIndex = 56;
            // 
            // lblHost
            // 
            this.lblHost.ForeColor = System.Drawing.Color.Black;
            this.lblHost.Location = new System.Drawing.Point(18, 15);
            this.lblHost.Name = "lblHost";
            this.lblHost.Size = new System.Drawing.Size(56, 16);
            this.lblHost.TabIndex = 55;
            this.lblHost.Text = "主机：";
            // 
            // btTestConnect
            // 
            this.btTestConnect.BackColor = System.Drawing.Color.White;
            this.btTestConnect.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btTestConnect.BackgroundImage")));
            this.btTestConnect.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btTestConnect.ForeColor = System.Drawing.Color.Black;
            this.btTestConnect.Location = new System.Drawing.Point(440, 32);
            this.btTestConnect.Name = "btTestConnect";
            this.btTestConnect.Size = new System.Drawing.Size(63, 23);
            this.btTestConnect.TabIndex = 56;
            this.btTestConnect.Text = "测试连接";
            this.btTestConnect.UseVisualStyleBackColor = false;
            this.btTestConnect.Click += new System.EventHandler(this.btTestConnect_Click);
            // 
            // cmbListServer
            // 
            this.cmbListServer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbListServer.Location = new System.Drawing.Point(88, 1);
            this.cmbListServer.Name = "cmbListServer";
            this.cmbListServer.Size = new System.Drawing.Size(352, 20);
            this.cmbListServer.TabIndex = 59;
            this.cmbListServer.SelectedIndexChanged += new System.EventHandler(this.cmbListServer_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(16, 6);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(72, 16);
            this.label4.TabIndex = 58;
            this.label4.Text = "服 务 器：";
            // 
            // CtrlInternetSetting
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.cmbListServer);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.pnSet);
            this.Controls.Add(this.btTestConnect);
            this.Controls.Add(this.comboConnect);
            this.Controls.Add(this.lblNetType);
            this.Name = "CtrlInternetSetting";
            this.Size = new System.Drawing.Size(600, 168);
            this.Load += new System.EventHandler(this.CtrlInternetSetting_Load);
            this.pnSet.ResumeLayout(false);
            this.pnSet.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

        private void CtrlInternetSetting_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Replaces the designer's plain strings in comboConnect with value-carrying
                // entries; any failure arrives here already prefixed and is shown once.
                InitComboConnect();
            }
            catch (Exception ex)
            {
                MessageBox.Show("运行异常！异常信息：" + ex.Message
                    , "自动更新服务端"
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning);
            }
        }

        //初始化连接方式对话框
        private void InitComboConnect()
        {
            try
            {
                // Clearing drops the three designer strings. The new entries come in a different
                // order: index 0 is no proxy with value "1", index 1 is proxy with "2", and index
                // 2 is browser settings with "3".
                comboConnect.Items.Clear();

                MyItem item1 = new MyItem("不使用代理", "1");
                comboConnect.Items.Add(item1);
                MyItem item2 = new MyItem("使用代理", "2");
                comboConnect.Items.Add(item2);
                MyItem item3 = new MyItem("使用浏览器默认设置", "3");
                comboConnect.Items.Add(item3);

                // Selecting index 0 fires comboConnect_SelectedIndexChanged, which hides the proxy
                // panel.
                comboConnect.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                throw new System.Exception("初始化连接方式对话框的过程中出现异常->" + ex.Message);
            }
        }

        //连接方式改变
        private void comboConnect_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Index 1 is the proxy entry once InitComboConnect has run; any other selection,
                // including -1, hides the panel.
                if (comboConnect.SelectedIndex == 1)
                {
                    pnSet.Visible = true;
                    txtHost.Focus();
                }
                else
                {
                    pnSet.Visible = false;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("运行异常！异常信息：" + ex.Message
                    , "自动更新服务端"
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        ///设置服务器列表组件的值
        /// </summary>
        /// <param name="myMethod">连接方式</param>
        /// <param name="myHost">主机</param>
        /// <param name="myPort">端口</param>
        /// <param name="myUserName">用户名</param>
        /// <param name="myUserPwd">用户密码</param>
        /// <param name="myRequireDomain">是否需要域信息</param>
        /// <param name="myDomain">域</param>
        public void SetValue(string myMethod, string myHost,string myPort,string myUserName,string myUserPwd,string myRequireDomain,string myDomain,string uss,string usslist)
        {
            try
            {
                #region "加载服务器列表信息"

                string sztxt = usslist;
                // Each '|'-separated piece becomes one server entry, and the last piece equal to
                // uss is selected. For example, "a|b|c" with uss "b" selects index 1, while uss
                // "d" leaves index 0 selected. An empty usslist yields one empty entry.
                string[] myList = sztxt.Split('|');
                int nliLength = myList.Length;
                int selectIndex = 0;

                cmbListServer.Items.Clear();
                for (int i = 0; i < nliLength; i++)
                {
                    cmbListServer.Items.Add(myList[i]);
                    // Exact, case-sensitive comparison; if a name appears twice, the later
                    // position wins.
                    if (myList[i] == uss)
                    {
                        selectIndex = i;
                    }
                }
                if (selectIndex >= 0)
                {
                    cmbListServer.SelectedIndex = selectIndex;
                }
                #endregion
                // Mode strings map to combo indexes as InitComboConnect laid them out: "2" to 1,
                // "1" to 0, and anything else to 2, so an unknown value falls back to browser
                // settings. Only the proxy branch writes the proxy fields; the other branches
                // leave the boxes as they were.
                if (myMethod == "2")
                {
                    // Selecting index 1 makes the change handler show the proxy panel before its
                    // fields are filled.
                    comboConnect.SelectedIndex = 1;
                    txtHost.Text = myHost;
                    // Setting the port text raises txtPort_TextChanged, so a port string that
                    // fails the number check produces the warning and is cleared.
                    txtPort.Text = myPort;
                    txtNetName.Text = myUserName;
                    txtNetPwd.Text = myUserPwd;
                    // Any case of "y" enables the domain box and fills it; otherwise the stored
                    // domain text is not written.
                    if (myRequireDomain.ToLower() == "y")
                    {
                        chkDomain.Checked = true;
                        txtDomain.Enabled = true;
                        txtDomain.Text = myDomain;
                    }
                    else
                    {
                        chkDomain.Checked = false;
                        txtDomain.Enabled = false;
                    }
                }
                else if (myMethod == "1")
                {
                    comboConnect.SelectedIndex = 0;
                }
                else
                {
                    comboConnect.SelectedIndex = 2;
                }
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("设置用户控件的值的过程中出现异常->" + ex.Message);
            }
        }

        //获取连接方式
        public string GetMethod()
        {
            try
            {
                // Casts the selected entry to MyItem. Before Load has run, or with nothing
                // selected, the cast or member access throws and is rethrown with the prefix.
                return ((MyItem)(comboConnect.SelectedItem)).Value;
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("获取连接方式的过程中出现异常->" + ex.Message);
            }
        }

        //获取代理ip
        public string GetHost()
        { 
            try
            {
                return txtHost.Text.Trim();
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("获取代理ip的过程中出现异常->" + ex.Message);
            }
        }
        //获取选择的服务器
        public string GetUss()
        {
            try
            {
                // Returns the combo's displayed text, which is empty when nothing is selected.
                return cmbListServer.Text;
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("获取用友服务器信息的过程中出现异常->" + ex.Message);
            }
        }
        //获取代理端口
        public string GetPort()
        {
            try
            {
                // A blank or whitespace-only port becomes "80", and that value is also written
                // back into the box, which raises txtPort_TextChanged once.
                if (txtPort.Text.Trim().Length != 0)
                {
                    return txtPort.Text.Trim();
                }
                else
                {
                    txtPort.Text = "80";
                    return "80";
                }
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("获取代理端口的过程中出现异常->" + ex.Message);
            }
        }

        //获取用户名
        public string GetUserName()
        {
            try
            {
                return txtNetName.Text.Trim();
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("获取用户名的过程中出现异常->" + ex.Message);
            }
        }

        //获取用户密码
        public string GetUserPwd()
        {
            try
            {
                // Trimmed like the other fields, so leading or trailing spaces in the password are
                // dropped.
                return txtNetPwd.Text.Trim();
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("获取用户密码的过程中出现异常->" + ex.Message);
            }
        }


        //获取是否需要域信息
        public string GetRequireDomain()
        {
            try
            {
                // Encoded as "y"/"n", the same form SetValue accepts for myRequireDomain.
                if (chkDomain.Checked == true)
                {
                    return "y";
                }
                else
                {
                    return "n";
                }
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("获取是否需要域信息的过程中出现异常->" + ex.Message);
            }
        }

        //获取域名
        public string GetDomain()
        {
            try
            {
                return txtDomain.Text.Trim();
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("获取域名的过程中出现异常->" + ex.Message);
            }
        }

        //是否需要域信息改变
        private void chkDomain_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (chkDomain.Checked == true)
                {
                    txtDomain.Enabled = true;
                }
                else
                {
                    txtDomain.Enabled = false;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("运行异常！异常信息：" + ex.Message
                    , "自动更新服务端"
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning);
            }
        }

        //测试连接
        private void btTestConnect_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The button is disabled and a wait cursor is shown while the blocking test runs;
                // the finally block undoes both.
                btTestConnect.Enabled = false;
                this.Cursor = Cursors.WaitCursor;

                // Mode and port are parsed to integers. A port that int.Parse rejects throws
                // FormatException, which the catch reports as a failed connection.
                int myMethod = int.Parse(GetMethod());
                string myHost = GetHost();
                int myPort = int.Parse(GetPort());
                string myUserName = GetUserName();
                string myUserPwd = GetUserPwd();
                string myRequireDomain = GetRequireDomain();
                string myDomain = GetDomain();

                // The XPath is absolute, so it resolves from the document root whatever node it is
                // called on. If the node is absent, ele is null and GetAttribute throws, which is
                // also reported as a connection failure.
                XmlElement ele = (XmlElement)(GloableVariables.ConfigDom.DocumentElement.SelectSingleNode("/configuration/css/othersetting/ussurl"));
                // The service page name is appended to the base address held in the element's
                // value attribute.
                string myuss = ele.GetAttribute("value") + "/SpusInfoService.asmx";

                LogManager.WriteLogFile(myuss);
                // Built from the same values the Get methods return, so the test probes with
                // exactly the settings currently shown in the control.
                UFIDA.TelnoVo.TelnoVoServiceClient.TelnoVoServiceClient myTelnoVoServiceClient = new UFIDA.TelnoVo.TelnoVoServiceClient.TelnoVoServiceClient(myMethod, myHost, myPort, myUserName, myUserPwd, myRequireDomain, myDomain, 1);
                
                //测试等待时间设置为:60秒
                myTelnoVoServiceClient.TimeOut = 60000;
                // TestLink's boolean picks the success or failure message; an exception from it
                // goes to the catch instead.
                if (myTelnoVoServiceClient.TestLink(myuss) == true)//测试连接
                {
                    MessageBox.Show("测试连接成功！", "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    LogManager.WriteLogFile(" 测试连接成功:自动更新服务端");
                }
                else
                {
                    MessageBox.Show("测试连接失败！", "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    LogManager.WriteLogFile("测试连接失败:自动更新服务端");
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("连接失败！原因：" + ex.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                LogManager.WriteLogFile(ex.Message.ToString());
            }
            finally
            {
                // The finally block restores the default cursor and the button on every path,
                // including when an exception is thrown.
                this.Cursor = Cursors.Default;
                btTestConnect.Enabled = true;
            }
        }

       
        private void txtPort_TextChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Each edit is checked with GloableVariables.IsNumber. On failure the box is
                // cleared and refocused, and the clearing raises this handler again with an empty
                // string.
                if (GloableVariables.IsNumber(txtPort.Text.Trim()) == false)
                {
                    MessageBox.Show("输入非法！", "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    txtPort.Text = "";
                    txtPort.Focus();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("运行异常！异常信息：" + ex.Message
                    , "自动更新服务端"
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning);
            }

        }

        /// <summary>
        /// Selecting a server has no immediate effect; the choice is read later through GetUss.
        /// </summary>
        private void cmbListServer_SelectedIndexChanged(object sender, System.EventArgs e)
        {

        }


	}
}
