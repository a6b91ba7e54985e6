/*
 * Read-only page that lists, for each patch SPHandle reports as needing verification, which
 * clients have it installed and which clients of the matching type do not. The tree is rebuilt on
 * load and on every refresh. Each patch gets one root node labelled with its sites, as shown by
 * ShowSpInfo, and two child lines. A root turns red when any client is missing the patch. Client
 * lists arrive as '|'-separated strings and are merged and de-duplicated by Split.
 */
namespace UFIDA.TelnoVo.UserControls
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// 安装同步校验：需要在多个位置安装的补丁，哪些客户端已安装，哪些同类客户端尚未安装
	/// </summary>
	public class CtrlSetupVerify : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.TreeView treeVerify;
		private System.Windows.Forms.Button btRefresh;

		public CtrlSetupVerify()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label2 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.treeVerify = new System.Windows.Forms.TreeView();
			this.btRefresh = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.label2.ForeColor = System.Drawing.Color.Gray;
			this.label2.Location = new System.Drawing.Point(75, 0);
			this.label2.Size = new System.Drawing.Size(300, 24);
			this.label2.Text = "客户端查看—>安装同步校验";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Size = new System.Drawing.Size(600, 24);
			this.treeVerify.Location = new System.Drawing.Point(8, 32);
			this.treeVerify.Size = new System.Drawing.Size(504, 290);
			this.btRefresh.Location = new System.Drawing.Point(524, 32);
			this.btRefresh.Size = new System.Drawing.Size(60, 24);
			this.btRefresh.Text = "刷新";
			this.btRefresh.Click += new System.EventHandler(this.btRefresh_Click);
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.treeVerify);
			this.Controls.Add(this.btRefresh);
			this.Name = "CtrlSetupVerify";
			this.Size = new System.Drawing.Size(600, 330);
			this.Load += new System.EventHandler(this.CtrlSetupVerify_Load);
			this.ResumeLayout(false);
		}

		private void CtrlSetupVerify_Load(object sender, System.EventArgs e)
		{
			this.btRefresh_Click(sender, e);
		}

		private void btRefresh_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.treeVerify.Nodes.Clear();
				UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle objSpHandle = new UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle();
				string sites;
				string spList = objSpHandle.GetNeedVerifySP(out sites);
				// An empty list leaves the tree empty and shows no message.
				if (spList.Length == 0)
					return;
				string[] spNames = spList.Split('|');
				// spSites is indexed in step with spNames, so both lists must have the same count
				// and order.
				string[] spSites = sites.Split('|');
				for (int i = 0; i < spNames.Length; i++)
				{
					// KB补丁校验KB客户端，其它补丁校验SP客户端；"A"类客户端两种都要安装
					string flag = spNames[i].ToUpper().StartsWith("KB") ? "KB" : "SP";
					ArrayList installed = Split(objSpHandle.GetClientWithSp(spNames[i], flag) + "|" + objSpHandle.GetClientWithSp(spNames[i], "A"));
					// Expected clients are all clients of the patch's type plus all A clients;
					// removing those that have it installed leaves the missing ones. E.g. expected
					// c1, c2, c3 with c2 installed shows c1 and c3 as missing.
					ArrayList lacking = Split(objSpHandle.GetAllClientByType(flag) + "|" + objSpHandle.GetAllClientByType("A"));
					foreach (string client in installed)
						lacking.Remove(client);

					UFIDA.TelnoVo.SearchAndDownSpLib.ShowSpInfo spInfo = new UFIDA.TelnoVo.SearchAndDownSpLib.ShowSpInfo();
					TreeNode spNode = this.treeVerify.Nodes.Add(spNames[i] + "  (" + spInfo.SiteShow(spSites[i]).Trim() + ")");
					spNode.Nodes.Add("已安装：" + string.Join("，", (string[])installed.ToArray(typeof(string))));
					spNode.Nodes.Add("未安装：" + string.Join("，", (string[])lacking.ToArray(typeof(string))));
					if (lacking.Count > 0)
						spNode.ForeColor = System.Drawing.Color.Red;
					spNode.Expand();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("运行异常！异常信息：" + ex.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		//以|分隔的名称，去掉空的和重复的
		private static ArrayList Split(string list)
		{
			// Joining two lists can leave empty pieces, and these are dropped. First-seen order is
			// kept, so 'a||b|a' gives a, b.
			ArrayList names = new ArrayList();
			foreach (string name in list.Split('|'))
			{
				if (name.Length > 0 && !names.Contains(name))
					names.Add(name);
			}
			return names;
		}
	}
}
