/*
 * Settings page that exports the backup archives to a chosen folder or imports them from one.
 * Export first has BackupHelper build fresh backups. It then copies spbackup.zip and dbbackup.zip
 * from the backup subfolder of SPHandle's backup path, overwriting files of the same name. Import
 * hands the folder to BackupHelper.Restore. Both stop with a warning when no folder is entered and
 * show any exception message instead of throwing.
 */
namespace UFIDA.TelnoVo.UserControls
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;

	/// <summary>
	/// 补丁导入导出：把补丁仓库和配置数据库的备份（spbackup.zip、dbbackup.zip）导出到文件夹，或从文件夹导入
	/// </summary>
	public class CtrlExport : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblFolder;
		private System.Windows.Forms.TextBox txtFolder;
		private System.Windows.Forms.Button btBrowse;
		private System.Windows.Forms.Button btExport;
		private System.Windows.Forms.Button btImport;
		private System.Windows.Forms.FolderBrowserDialog findFolder;

		public CtrlExport()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label2 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblFolder = new System.Windows.Forms.Label();
			this.txtFolder = new System.Windows.Forms.TextBox();
			this.btBrowse = new System.Windows.Forms.Button();
			this.btExport = new System.Windows.Forms.Button();
			this.btImport = new System.Windows.Forms.Button();
			this.findFolder = new System.Windows.Forms.FolderBrowserDialog();
			this.SuspendLayout();
			this.label2.ForeColor = System.Drawing.Color.Gray;
			this.label2.Location = new System.Drawing.Point(75, 0);
			this.label2.Size = new System.Drawing.Size(300, 24);
			this.label2.Text = "下载管理—>补丁导入导出";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Size = new System.Drawing.Size(600, 24);
			this.lblFolder.Location = new System.Drawing.Point(16, 48);
			this.lblFolder.Size = new System.Drawing.Size(96, 20);
			this.lblFolder.Text = "备份文件夹：";
			this.txtFolder.Location = new System.Drawing.Point(112, 46);
			this.txtFolder.Size = new System.Drawing.Size(400, 21);
			this.btBrowse.Location = new System.Drawing.Point(520, 44);
			this.btBrowse.Size = new System.Drawing.Size(60, 24);
			this.btBrowse.Text = "浏览...";
			this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
			this.btExport.Location = new System.Drawing.Point(112, 88);
			this.btExport.Size = new System.Drawing.Size(60, 24);
			this.btExport.Text = "导出";
			this.btExport.Click += new System.EventHandler(this.btExport_Click);
			this.btImport.Location = new System.Drawing.Point(184, 88);
			this.btImport.Size = new System.Drawing.Size(60, 24);
			this.btImport.Text = "导入";
			this.btImport.Click += new System.EventHandler(this.btImport_Click);
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.lblFolder);
			this.Controls.Add(this.txtFolder);
			this.Controls.Add(this.btBrowse);
			this.Controls.Add(this.btExport);
			this.Controls.Add(this.btImport);
			this.Name = "CtrlExport";
			this.Size = new System.Drawing.Size(600, 330);
			this.ResumeLayout(false);
		}

		private void btBrowse_Click(object sender, System.EventArgs e)
		{
			if (this.findFolder.ShowDialog() == DialogResult.OK)
				this.txtFolder.Text = this.findFolder.SelectedPath;
		}

		private bool FolderChosen()
		{
			// Input made only of whitespace counts as empty.
			if (this.txtFolder.Text.Trim().Length == 0)
			{
				MessageBox.Show("请选择备份文件夹！", "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		private void btExport_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (!FolderChosen())
					return;
				BackupHelper backupHelper = new BackupHelper();
				// The archives are rebuilt before copying; otherwise the copy would take whatever
				// files were already there, or throw if there were none.
				backupHelper.BackupNewNew();
				string backupPath = Path.Combine(new UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle().GetSpBackupPath(), "backup");
				// CreateDirectory does nothing for a folder that exists, so a new path typed by
				// hand also works.
				Directory.CreateDirectory(this.txtFolder.Text.Trim());
				foreach (string zip in new string[] { "spbackup.zip", "dbbackup.zip" })
					File.Copy(Path.Combine(backupPath, zip), Path.Combine(this.txtFolder.Text.Trim(), zip), true);
				MessageBox.Show("导出成功！", "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception ex)
			{
				MessageBox.Show("导出失败！异常信息：" + ex.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void btImport_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (!FolderChosen())
					return;
				new BackupHelper().Restore(this.txtFolder.Text.Trim());
				MessageBox.Show("导入成功！", "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
}
