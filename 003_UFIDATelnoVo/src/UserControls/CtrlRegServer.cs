/*
 * Settings page that edits the registered servers, each kept in the list box as 'name|type' with
 * type APP, DB or APP&DB. The constructor loads SPHandle's entries, converts them from the stored
 * 'name(type)' form and records them as the saved baseline. Add, modify and delete change only the
 * list box. RegServerInfo exposes the current items, and HasChanged compares them with the
 * baseline last recorded by SavedServerInfo.
 */
namespace UFIDA.TelnoVo.UserControls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// 注册服务器：登记应用服务器和数据库服务器，项目形如"name|APP"、"name|DB"、"name|APP&DB"
	/// </summary>
	public class CtrlRegServer : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.ListBox lstServer;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox txtServerName;
		private System.Windows.Forms.Label lblType;
		private System.Windows.Forms.ComboBox cmbType;
		private System.Windows.Forms.Button btAdd;
		private System.Windows.Forms.Button btModify;
		private System.Windows.Forms.Button btDelete;
		private string[] m_SavedInfo = new string[0];

		public CtrlRegServer()
		{
			InitializeComponent();
			try
			{
				UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle objSPHandle = new UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle();
				foreach (string server in objSPHandle.GetServerListInfo())
				{
					// "name(APP)" -> "name|APP"
					if (server.EndsWith(")") && server.IndexOf("(") > 0)
						this.lstServer.Items.Add(server.Substring(0, server.LastIndexOf("(")) + "|" + server.Substring(server.LastIndexOf("(") + 1).TrimEnd(')'));
				}
				// Loaded entries become the baseline, so HasChanged is false until the user edits
				// the list.
				this.SavedServerInfo();
			}
			catch (Exception ex)
			{
				MessageBox.Show("运行异常！异常信息：" + ex.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void InitializeComponent()
		{
			this.label2 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lstServer = new System.Windows.Forms.ListBox();
			this.lblName = new System.Windows.Forms.Label();
			this.txtServerName = new System.Windows.Forms.TextBox();
			this.lblType = new System.Windows.Forms.Label();
			this.cmbType = new System.Windows.Forms.ComboBox();
			this.btAdd = new System.Windows.Forms.Button();
			this.btModify = new System.Windows.Forms.Button();
			this.btDelete = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.label2.ForeColor = System.Drawing.Color.Gray;
			this.label2.Location = new System.Drawing.Point(75, 0);
			this.label2.Size = new System.Drawing.Size(300, 24);
			this.label2.Text = "下载管理—>注册服务器";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Size = new System.Drawing.Size(600, 24);
			this.lstServer.Location = new System.Drawing.Point(8, 32);
			this.lstServer.Size = new System.Drawing.Size(360, 290);
			this.lstServer.SelectedIndexChanged += new System.EventHandler(this.lstServer_SelectedIndexChanged);
			this.lblName.Location = new System.Drawing.Point(384, 36);
			this.lblName.Size = new System.Drawing.Size(80, 20);
			this.lblName.Text = "服务器名称：";
			this.txtServerName.Location = new System.Drawing.Point(384, 58);
			this.txtServerName.Size = new System.Drawing.Size(200, 21);
			this.lblType.Location = new System.Drawing.Point(384, 90);
			this.lblType.Size = new System.Drawing.Size(80, 20);
			this.lblType.Text = "服务器类型：";
			this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbType.Items.AddRange(new object[] { "APP", "DB", "APP&DB" });
			this.cmbType.Location = new System.Drawing.Point(384, 112);
			this.cmbType.Size = new System.Drawing.Size(200, 20);
			this.cmbType.SelectedIndex = 0;
			this.btAdd.Location = new System.Drawing.Point(384, 152);
			this.btAdd.Size = new System.Drawing.Size(60, 24);
			this.btAdd.Text = "添加";
			this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
			this.btModify.Location = new System.Drawing.Point(454, 152);
			this.btModify.Size = new System.Drawing.Size(60, 24);
			this.btModify.Text = "修改";
			this.btModify.Click += new System.EventHandler(this.btModify_Click);
			this.btDelete.Location = new System.Drawing.Point(524, 152);
			this.btDelete.Size = new System.Drawing.Size(60, 24);
			this.btDelete.Text = "删除";
			this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.lstServer);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.txtServerName);
			this.Controls.Add(this.lblType);
			this.Controls.Add(this.cmbType);
			this.Controls.Add(this.btAdd);
			this.Controls.Add(this.btModify);
			this.Controls.Add(this.btDelete);
			this.Name = "CtrlRegServer";
			this.Size = new System.Drawing.Size(600, 330);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// 已注册的服务器
		/// </summary>
		public string[] RegServerInfo
		{
			get
			{
				string[] info = new string[this.lstServer.Items.Count];
				// A new array is returned, so changing it does not alter the list box.
				this.lstServer.Items.CopyTo(info, 0);
				return info;
			}
		}

		/// <summary>
		/// 保存成功后，当前的服务器列表成为比较的基准
		/// </summary>
		public void SavedServerInfo()
		{
			m_SavedInfo = this.RegServerInfo;
		}

		public bool HasChanged()
		{
			// Joining with newlines compares order as well as content: the same servers in a
			// different order count as a change.
			return string.Join("\n", m_SavedInfo) != string.Join("\n", this.RegServerInfo);
		}

		//输入的服务器信息，名称为空时提示并返回null
		private string InputServer()
		{
			if (this.txtServerName.Text.Trim().Length == 0)
			{
				MessageBox.Show("服务器名称不能为空！", "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.txtServerName.Focus();
				return null;
			}
			return this.txtServerName.Text.Trim() + "|" + this.cmbType.SelectedItem.ToString();
		}

		private void btAdd_Click(object sender, System.EventArgs e)
		{
			string server = InputServer();
			// Duplicates are not checked, so the same entry can be added twice.
			if (server != null)
				this.lstServer.Items.Add(server);
		}

		private void btModify_Click(object sender, System.EventArgs e)
		{
			if (this.lstServer.SelectedIndex < 0)
			{
				MessageBox.Show("请选择要修改的服务器！", "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			string server = InputServer();
			if (server != null)
				this.lstServer.Items[this.lstServer.SelectedIndex] = server;
		}

		private void btDelete_Click(object sender, System.EventArgs e)
		{
			if (this.lstServer.SelectedIndex < 0)
			{
				MessageBox.Show("请选择要删除的服务器！", "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			this.lstServer.Items.RemoveAt(this.lstServer.SelectedIndex);
		}

		private void lstServer_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// With no selection the input fields are left as they are.
			if (this.lstServer.SelectedIndex < 0)
				return;
			string[] server = this.lstServer.SelectedItem.ToString().Split('|');
			this.txtServerName.Text = server[0];
			// server[1] exists because every entry gets a '|' when it is loaded or added.
			this.cmbType.SelectedItem = server[1];
		}
	}
}
