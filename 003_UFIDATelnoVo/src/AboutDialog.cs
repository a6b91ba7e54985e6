/*
 * Fixed-size About dialog that shows the product name and the running assembly's version, which is
 * set in the constructor after layout; its OK button closes it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace UFIDA.TelnoVo
{
	/// <summary>
	/// 关于：产品名称和版本
	/// </summary>
	public class AboutDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Button btOK;

		public AboutDialog()
		{
			InitializeComponent();
			this.lblVersion.Text="版本："+Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}

		private void InitializeComponent()
		{
			this.lblProduct = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.btOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblProduct.Location = new System.Drawing.Point(16, 16);
			this.lblProduct.Size = new System.Drawing.Size(264, 24);
			this.lblProduct.Text = "星海U8自动更新服务端";
			this.lblVersion.Location = new System.Drawing.Point(16, 48);
			this.lblVersion.Size = new System.Drawing.Size(264, 24);
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(208, 80);
			this.btOK.Size = new System.Drawing.Size(72, 24);
			this.btOK.Text = "确定";
			this.AcceptButton = this.btOK;
			this.ClientSize = new System.Drawing.Size(296, 116);
			this.Controls.Add(this.lblProduct);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.btOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "关于";
			this.ResumeLayout(false);
		}
	}
}
