/*
 * Browse fills the path box from a file dialog. Import checks that the box is not blank, copies
 * the file with overwrite, and reports success or the exception text in a message box rather than
 * throwing.
 */
namespace TelnoVo.UserControls
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;

	/// <summary>
	/// 授权文件导入：把选择的授权文件复制为\ufidaspus\css\spsinfo.dat
	/// </summary>
	public class CtrlSpsImport : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblFile;
		private System.Windows.Forms.TextBox txtFile;
		private System.Windows.Forms.Button btBrowse;
		private System.Windows.Forms.Button btImport;
		private System.Windows.Forms.OpenFileDialog findFile;

		public CtrlSpsImport()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label2 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblFile = new System.Windows.Forms.Label();
			this.txtFile = new System.Windows.Forms.TextBox();
			this.btBrowse = new System.Windows.Forms.Button();
			this.btImport = new System.Windows.Forms.Button();
			this.findFile = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();
			this.label2.ForeColor = System.Drawing.Color.Gray;
			this.label2.Location = new System.Drawing.Point(75, 0);
			this.label2.Size = new System.Drawing.Size(300, 24);
			this.label2.Text = "常规配置—>授权文件导入";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Size = new System.Drawing.Size(600, 24);
			this.lblFile.Location = new System.Drawing.Point(16, 48);
			this.lblFile.Size = new System.Drawing.Size(96, 20);
			this.lblFile.Text = "授权文件：";
			this.txtFile.Location = new System.Drawing.Point(112, 46);
			this.txtFile.Size = new System.Drawing.Size(400, 21);
			this.btBrowse.Location = new System.Drawing.Point(520, 44);
			this.btBrowse.Size = new System.Drawing.Size(60, 24);
			this.btBrowse.Text = "浏览...";
			this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
			this.btImport.Location = new System.Drawing.Point(112, 88);
			this.btImport.Size = new System.Drawing.Size(60, 24);
			this.btImport.Text = "导入";
			this.btImport.Click += new System.EventHandler(this.btImport_Click);
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.lblFile);
			this.Controls.Add(this.txtFile);
			this.Controls.Add(this.btBrowse);
			this.Controls.Add(this.btImport);
			this.Name = "CtrlSpsImport";
			this.Size = new System.Drawing.Size(600, 330);
			this.ResumeLayout(false);
		}

		private void btBrowse_Click(object sender, System.EventArgs e)
		{
			if (this.findFile.ShowDialog() == DialogResult.OK)
				this.txtFile.Text = this.findFile.FileName;
		}

		private void btImport_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (this.txtFile.Text.Trim().Length == 0)
				{
					MessageBox.Show("请选择授权文件！", "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				// The target folder is not created here, so the copy fails with a message if it is
				// missing; the source path is used as typed, after trimming.
				File.Copy(this.txtFile.Text.Trim(), Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\ufidaspus\\css\\spsinfo.dat", true);
				MessageBox.Show("授权文件导入成功！", "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception ex)
			{
				MessageBox.Show("授权文件导入失败！异常信息：" + ex.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
}
