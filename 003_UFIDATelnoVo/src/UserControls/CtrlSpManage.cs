/*
 * Lets the user browse, inspect and delete published patch packages. On load, and whenever a
 * date-filter radio button becomes checked, DisplaySpList asks SPHandle for the published list and
 * refills the checked list box. Selecting an entry shows its publish description. The select-all
 * and clear-all buttons tick or untick every entry, and the delete button sends the ticked names
 * to SPHandle as one quoted, comma-separated string before reloading the list. All database access
 * goes through a new SPHandle made for each call.
 */
namespace UFIDA.TelnoVo.UserControls
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Data;
	using System.Windows.Forms;
	using System.Data.OleDb;
	
	/// <summary>
	/// CtrlSpManage。
	/// </summary>
	public class CtrlSpManage : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button btDelete;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton radioThreeMonth;
		private System.Windows.Forms.RadioButton radioWeek;
		private System.Windows.Forms.RadioButton radioAll;
		private System.Windows.Forms.CheckedListBox lstFile;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RichTextBox txtSpInfo;
		private System.Windows.Forms.Button SelectAllbutton;
		private System.Windows.Forms.Button buttonUnChecked;
		/// <summary>
		/// Stays null here; Dispose checks for that before disposing it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CtrlSpManage()
		{
			// 该调用是 Windows.Forms 窗体设计器所必需的。
			InitializeComponent();
		}

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region 组件设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlSpManage));
			this.label2 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.btDelete = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.lstFile = new System.Windows.Forms.CheckedListBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioThreeMonth = new System.Windows.Forms.RadioButton();
			this.radioWeek = new System.Windows.Forms.RadioButton();
			this.radioAll = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.txtSpInfo = new System.Windows.Forms.RichTextBox();
			this.SelectAllbutton = new System.Windows.Forms.Button();
			this.buttonUnChecked = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.label2.ForeColor = System.Drawing.Color.Gray;
			this.label2.Image = ((System.Drawing.Image)(resources.GetObject("label2.Image")));
			this.label2.Location = new System.Drawing.Point(75, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(300, 24);
			this.label2.TabIndex = 5;
			this.label2.Text = "下载管理—>补丁管理";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(600, 24);
			this.pictureBox1.TabIndex = 4;
			this.pictureBox1.TabStop = false;
			// 
			// btDelete
			// 
			this.btDelete.BackColor = System.Drawing.SystemColors.Control;
			this.btDelete.Location = new System.Drawing.Point(536, 152);
			this.btDelete.Name = "btDelete";
			this.btDelete.Size = new System.Drawing.Size(48, 24);
			this.btDelete.TabIndex = 82;
			this.btDelete.Text = "删除";
			this.btDelete.UseVisualStyleBackColor = false;
			this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.lstFile);
			this.groupBox3.Location = new System.Drawing.Point(0, 24);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(432, 159);
			this.groupBox3.TabIndex = 81;
			this.groupBox3.TabStop = false;
			// 
			// lstFile
			// 
			this.lstFile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lstFile.HorizontalScrollbar = true;
			this.lstFile.Location = new System.Drawing.Point(2, 8);
			this.lstFile.Name = "lstFile";
			this.lstFile.Size = new System.Drawing.Size(430, 146);
			this.lstFile.TabIndex = 0;
			this.lstFile.SelectedIndexChanged += new System.EventHandler(this.lstFile_SelectedIndexChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioThreeMonth);
			this.groupBox1.Controls.Add(this.radioWeek);
			this.groupBox1.Controls.Add(this.radioAll);
			this.groupBox1.ForeColor = System.Drawing.SystemColors.Desktop;
			this.groupBox1.Location = new System.Drawing.Point(440, 32);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(144, 107);
			this.groupBox1.TabIndex = 78;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "根据补丁发布日期过滤";
			// 
			// radioThreeMonth
			// 
			this.radioThreeMonth.Location = new System.Drawing.Point(15, 45);
			this.radioThreeMonth.Name = "radioThreeMonth";
			this.radioThreeMonth.Size = new System.Drawing.Size(112, 24);
			this.radioThreeMonth.TabIndex = 2;
			this.radioThreeMonth.Text = "三个月之内";
			this.radioThreeMonth.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// radioWeek
			// 
			this.radioWeek.Location = new System.Drawing.Point(15, 71);
			this.radioWeek.Name = "radioWeek";
			this.radioWeek.Size = new System.Drawing.Size(112, 24);
			this.radioWeek.TabIndex = 1;
			this.radioWeek.Text = "一星期之内";
			this.radioWeek.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// radioAll
			// 
			this.radioAll.Checked = true;
			this.radioAll.Location = new System.Drawing.Point(16, 19);
			this.radioAll.Name = "radioAll";
			this.radioAll.Size = new System.Drawing.Size(112, 24);
			this.radioAll.TabIndex = 0;
			this.radioAll.TabStop = true;
			this.radioAll.Text = "所有";
			this.radioAll.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.txtSpInfo);
			this.groupBox2.Location = new System.Drawing.Point(1, 184);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(591, 144);
			this.groupBox2.TabIndex = 83;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "补丁详细信息";
			// 
			// txtSpInfo
			// 
			this.txtSpInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtSpInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtSpInfo.Location = new System.Drawing.Point(3, 17);
			this.txtSpInfo.Name = "txtSpInfo";
			this.txtSpInfo.Size = new System.Drawing.Size(585, 124);
			this.txtSpInfo.TabIndex = 0;
			this.txtSpInfo.Text = "";
			// 
			// SelectAllbutton
			// 
			this.SelectAllbutton.BackColor = System.Drawing.SystemColors.Control;
			this.SelectAllbutton.Location = new System.Drawing.Point(440, 152);
			this.SelectAllbutton.Name = "SelectAllbutton";
			this.SelectAllbutton.Size = new System.Drawing.Size(40, 23);
			this.SelectAllbutton.TabIndex = 84;
			this.SelectAllbutton.Text = "全选";
			this.SelectAllbutton.UseVisualStyleBackColor = false;
			this.SelectAllbutton.Click += new System.EventHandler(this.SelectAllbutton_Click);
			// 
			// buttonUnChecked
			// 
			this.buttonUnChecked.BackColor = System.Drawing.SystemColors.Control;
			this.buttonUnChecked.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonUnChecked.Location = new System.Drawing.Point(480, 152);
			this.buttonUnChecked.Name = "buttonUnChecked";
			this.buttonUnChecked.Size = new System.Drawing.Size(56, 23);
			this.buttonUnChecked.TabIndex = 85;
			this.buttonUnChecked.Text = "全不选";
			this.buttonUnChecked.UseVisualStyleBackColor = false;
			this.buttonUnChecked.Click += new System.EventHandler(this.buttonUnChecked_Click);
			// 
			// CtrlSpManage
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonUnChecked);
			this.Controls.Add(this.SelectAllbutton);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.btDelete);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.pictureBox1);
			this.Name = "CtrlSpManage";
			this.Size = new System.Drawing.Size(600, 330);
			this.Load += new System.EventHandler(this.CtrlSpManage_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.groupBox3.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        private void CtrlSpManage_Load(object sender, System.EventArgs e)
        {
            // Load failures are reported in a warning box, so the control still appears with an
            // empty list.
            try
            {
                this.DisplaySpList();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("运行异常！异常信息：" + ex.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
		}

		/// <summary>
		/// 显示补丁列表
		/// </summary>
		private void DisplaySpList()
		{
			// Stays empty when the "all" button is checked, so no cutoff date is passed to the
			// query.
			string strWhere = "";

			if(this.radioThreeMonth.Checked == true)
			{
				// The cutoff date is formatted with the current culture's short date pattern, so
				// the string the query receives depends on the machine's regional settings.
				strWhere = DateTime.Now.AddMonths(-3).ToShortDateString(); 
			}
			if(this.radioWeek.Checked == true)
			{
				strWhere = DateTime.Now.AddDays(-7).ToShortDateString(); 
			}

			UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle opSpHandle=new UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle();
			ArrayList ULsg_resultlist=opSpHandle.GetPublishedSpList(true,true,strWhere,"");
			// The list is cleared before refilling, so stale entries and their ticks are dropped
			// on every reload.
			this.lstFile.Items.Clear();
			for(int i=0;i<ULsg_resultlist.Count;i++)
			{
				this.lstFile.Items.Add(ULsg_resultlist[i].ToString().Trim());
			}
			// The description box is cleared because the entry it described may no longer be
			// listed.
			this.txtSpInfo.Text = "";
		}

		private void radio_CheckedChanged(object sender, System.EventArgs e)
		{
            try
            {
                RadioButton radio = (RadioButton)sender;
                // CheckedChanged fires both on the button being unchecked and on the newly checked
                // one; reloading only for the checked one gives one reload per switch.
                if (radio.Checked == true)
                {
                    this.DisplaySpList();
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("运行异常！异常信息：" + ex.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
		}

		private void btDelete_Click(object sender, System.EventArgs e)
		{
            try
            {
                if (this.lstFile.CheckedItems.Count > 0)
                {
                    if (System.Windows.Forms.MessageBox.Show("确认要删除所选择的补丁包", "自动更新服务端", MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
                    {
                        string sp = "";
                        string[] spnameStrList = new string[this.lstFile.CheckedItems.Count];
                        int i = 0;
                        foreach (object oj in this.lstFile.CheckedItems)
                        {
                            // Each name is wrapped in single quotes with embedded quotes doubled,
                            // so the ticked items A and O'B build ",'A','O''B'".
                            sp += ",'" + oj.ToString().Replace("'", "''") + "'";
                            spnameStrList[i] = this.lstFile.CheckedItems[i].ToString();
                            i++;
                        }
                        // Drops the leading comma, giving "'A','O''B'" for the example above.
                        sp = sp.Substring(1);
                        UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle objSpHandle = new UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle();
                        if (objSpHandle.DeleteSpInfo(sp) == true)
                        {
                            System.Windows.Forms.MessageBox.Show("删除所选补丁包成功！", "自动更新服务端", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                            // Reloading after a successful delete removes the deleted entries and
                            // clears their ticks.
                            this.DisplaySpList();
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show("删除所选补丁包失败，请重试！", "自动更新服务端", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        }
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("请选择要删除的补丁包！", "自动更新服务端", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("运行异常！异常信息：" + ex.Message, "自动更新服务端", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
		}

		private void lstFile_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
                // The box is cleared first, so a failed lookup leaves it empty instead of showing
                // the previous entry's text.
                this.txtSpInfo.Text = "";
                string SpName = this.lstFile.SelectedItem.ToString();
				UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle objSpHandle = new UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle();
				// The single name is quoted and escaped the same way as in the delete list.
				System.Data.DataSet objDs = objSpHandle.GetSpPublishInfo("'" + SpName.Replace("'", "''") + "'");
				// Assumes at least one row; a missing row, or no selected item when the list is
				// cleared, throws and is swallowed by the empty catch, leaving the box empty.
				this.txtSpInfo.Text = objDs.Tables[0].Rows[0]["publishdesc"].ToString().Trim();
			}
			catch{}
		}

		private void SelectAllbutton_Click(object sender, System.EventArgs e)
		{
			SetAllItemsState(true);
		}
		//设置所有物件的状态
		private void SetAllItemsState(bool myState)
		{
			try
			{
				// Ticking an item does not add or remove items, so the count taken once stays
				// valid for the whole loop.
				int count=this.lstFile.Items.Count;
				for(int Li=0;Li<count;Li++)
				{
					this.lstFile.SetItemChecked(Li,myState);
				}
			}
			catch(System.Exception e)
			{
				// The rethrown exception keeps only the original message, not the original
				// exception, and the button handlers that call this have no catch of their own.
				throw new System.Exception("把所有的元素设为选中不选中的过程中出现异常->"+e.Message);
			}
		}

		private void buttonUnChecked_Click(object sender, System.EventArgs e)
		{
			SetAllItemsState(false);
		}
	}
}
