/*
 * Progress dialog that the caller sets up through its public fields and then shows. Once visible,
 * it copies the top-level files of SourceDirectory into DestDirectory, overwriting existing ones,
 * and closes itself with the failure count in Tag.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace UFIDA.TelnoVo
{
	/// <summary>
	/// 把补丁仓库复制到新的存储位置，Tag中返回没能复制的文件数
	/// </summary>
	public class formCopySp : System.Windows.Forms.Form
	{
		public string SourceDirectory="";
		public string DestDirectory="";
		public int top;
		public int left;
		private System.Windows.Forms.Label lblFile;
		private System.Windows.Forms.ProgressBar pgCopy;

		public formCopySp()
		{
			InitializeComponent();
			this.Tag=0;
		}

		private void InitializeComponent()
		{
			this.lblFile = new System.Windows.Forms.Label();
			this.pgCopy = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			this.lblFile.Location = new System.Drawing.Point(12, 12);
			this.lblFile.Size = new System.Drawing.Size(336, 20);
			this.lblFile.Text = "正在复制补丁...";
			this.pgCopy.Location = new System.Drawing.Point(12, 40);
			this.pgCopy.Size = new System.Drawing.Size(336, 18);
			this.ClientSize = new System.Drawing.Size(360, 72);
			this.Controls.Add(this.lblFile);
			this.Controls.Add(this.pgCopy);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Name = "formCopySp";
			this.Text = "复制补丁";
			this.Load += new System.EventHandler(this.formCopySp_Load);
			this.Shown += new System.EventHandler(this.formCopySp_Shown);
			this.ResumeLayout(false);
		}

		private void formCopySp_Load(object sender, System.EventArgs e)
		{
			// The manual start position is what lets left and top take effect here.
			this.Location=new System.Drawing.Point(left,top);
		}

		private void formCopySp_Shown(object sender, System.EventArgs e)
		{
			int failed=0;
			// Subfolders are not copied, and a missing source folder gives zero files and Tag 0.
			string[] files=Directory.Exists(SourceDirectory)?Directory.GetFiles(SourceDirectory):new string[0];
			// The Maximum is kept at 1 or more, so an empty folder still gives the bar a valid
			// range.
			pgCopy.Maximum=Math.Max(files.Length,1);
			Directory.CreateDirectory(DestDirectory);
			foreach(string file in files)
			{
				lblFile.Text="正在复制 "+Path.GetFileName(file);
				// The copy runs on the UI thread, so DoEvents lets the label and bar repaint
				// between files.
				Application.DoEvents();
				try
				{
					File.Copy(file,Path.Combine(DestDirectory,Path.GetFileName(file)),true);
				}
				catch
				{
					// A file that fails is counted and skipped, and the loop goes on to the next
					// one.
					failed++;
				}
				pgCopy.Value++;
			}
			this.Tag=failed;
			this.Close();
		}
	}
}
