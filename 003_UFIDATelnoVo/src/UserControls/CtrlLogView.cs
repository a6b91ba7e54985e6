/*
 * Shows the log file in a read-only text box with the newest line first, either in full or limited
 * to entries from the last N days. Load, both radio buttons and the view button all call ViewLog.
 * They pass flag 3 with the day count from numericUpDown1 to apply the day filter, or flag 2 to
 * apply no filter. ViewLog reads the whole file each time and replaces the text box contents; a
 * missing folder or file is reported as text in the box. Errors from ViewLog are rethrown with a
 * prefix, and each caller shows them in a message box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace UFIDA.TelnoVo.UserControls
{
	/// <summary>
	/// CtrlLogView 的摘要说明。
	/// </summary>
	public class CtrlLogView : System.Windows.Forms.UserControl
	{
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.RadioButton radioButtonAll;
        private System.Windows.Forms.RadioButton radioButtonDay;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonView;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox textBox1;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
        
		public CtrlLogView()
		{
            // A failure in InitializeComponent is shown to the user instead of being thrown, so
            // the control is still constructed.
            try
            {
                // 该调用是 Windows.Forms 窗体设计器所必需的。
                InitializeComponent();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("初始化日志查看的过程中出现异常，请重新启动服务！异常信息：" + ex.Message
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
                MessageBox.Show("关闭日志查看组件的过程中出现异常！异常信息：" + ex.Message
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlLogView));
            this.label2 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.radioButtonDay = new System.Windows.Forms.RadioButton();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonView = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
            this.label2.ForeColor = System.Drawing.Color.Gray;
            this.label2.Image = ((System.Drawing.Image)(resources.GetObject("label2.Image")));
            this.label2.Location = new System.Drawing.Point(75, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(150, 24);
            this.label2.TabIndex = 8;
            this.label2.Text = "下载管理—>日志查看";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(600, 24);
            this.pictureBox1.TabIndex = 7;
            this.pictureBox1.TabStop = false;
            // 
            // radioButtonAll
            // 
            this.radioButtonAll.Location = new System.Drawing.Point(24, 32);
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.Size = new System.Drawing.Size(48, 24);
            this.radioButtonAll.TabIndex = 10;
            this.radioButtonAll.Text = "所有";
            this.radioButtonAll.CheckedChanged += new System.EventHandler(this.radioButtonAll_CheckedChanged);
            // 
            // radioButtonDay
            // 
            this.radioButtonDay.Checked = true;
            this.radioButtonDay.Location = new System.Drawing.Point(88, 32);
            this.radioButtonDay.Name = "radioButtonDay";
            this.radioButtonDay.Size = new System.Drawing.Size(48, 24);
            this.radioButtonDay.TabIndex = 11;
            this.radioButtonDay.TabStop = true;
            this.radioButtonDay.Text = "最近";
            this.radioButtonDay.CheckedChanged += new System.EventHandler(this.radioButtonDay_CheckedChanged);
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Location = new System.Drawing.Point(168, 32);
            this.numericUpDown1.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(40, 21);
            this.numericUpDown1.TabIndex = 12;
            this.numericUpDown1.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown1.TextChanged += new System.EventHandler(this.numericUpDown1_TextChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(208, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 16);
            this.label1.TabIndex = 13;
            this.label1.Text = "天";
            // 
            // buttonView
            // 
            this.buttonView.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonView.BackgroundImage")));
            this.buttonView.Location = new System.Drawing.Point(528, 32);
            this.buttonView.Name = "buttonView";
            this.buttonView.Size = new System.Drawing.Size(48, 23);
            this.buttonView.TabIndex = 14;
            this.buttonView.Text = "查看";
            this.buttonView.Click += new System.EventHandler(this.buttonView_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.textBox1);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(9, 63);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(575, 264);
            this.groupBox1.TabIndex = 15;
            this.groupBox1.TabStop = false;
            // 
            // textBox1
            // 
            this.textBox1.AcceptsReturn = true;
            this.textBox1.BackColor = System.Drawing.Color.White;
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.ForeColor = System.Drawing.Color.Black;
            this.textBox1.Location = new System.Drawing.Point(2, 7);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox1.Size = new System.Drawing.Size(574, 255);
            this.textBox1.TabIndex = 11;
            this.textBox1.WordWrap = false;
            // 
            // CtrlLogView
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonView);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.numericUpDown1);
            this.Controls.Add(this.radioButtonDay);
            this.Controls.Add(this.radioButtonAll);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.pictureBox1);
            this.Name = "CtrlLogView";
            this.Size = new System.Drawing.Size(600, 330);
            this.Load += new System.EventHandler(this.CtrlLogView_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

        private void CtrlLogView_Load(object sender, System.EventArgs e)
        {
            try
            {
                #region 执行初始化
                textBox1.BackColor = Color.White;
                
                // The designer leaves radioButtonDay checked and the count at its minimum of 1, so
                // the first view shows the last day's entries.
                ViewLog(3,(int)numericUpDown1.Value);
                #endregion
            }
            catch (Exception ex)
            {
                MessageBox.Show("运行异常！异常信息：" + ex.Message
                    , "自动更新服务端"
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning);
            }
        }

        //查看日志
        private void ViewLog(int flag,int day)
        {
            try
            {
                #region 文件夹及文件处理
                // The log is expected at <Common Program
                // Files>\UFIDASPUS\css\SpusLog\TelnoVoLog.log. A missing folder or file is
                // reported in the text box, not thrown.
                string spusLogDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\UFIDASPUS\css\SpusLog";
                string spusLogFileName = "TelnoVoLog.Log";
                string spusLogPath = spusLogDir + @"\" + spusLogFileName;
                // were caps the number of shown lines at 1000, but the cap is checked only when
                // flag is 1.
                int were = 1000;
                if (!System.IO.Directory.Exists(spusLogDir))
                {
                    textBox1.Text = "未找到日志文件目录" + spusLogDir;
                    return;
                }
                if (!System.IO.File.Exists(spusLogPath))
                {
                    textBox1.Text = "未找到日志文件" + spusLogPath;
                    return;
                }
                #endregion
                #region 查看日志
                
                // Counts only lines kept after blank-line skipping and the day filter.
                int myCount = 0;
                //倒序读取日志
                System.Text.StringBuilder strSql = new System.Text.StringBuilder();
                using (System.IO.StreamReader sr = System.IO.File.OpenText(spusLogPath))
                {
                    string strLine = "";
                    while ((strLine = sr.ReadLine()) != null)
                    {
                        // Blank or whitespace-only lines are neither shown nor counted.
                        if (strLine.Trim().Length != 0)
                        {
                            if (flag == 3)
                            {
                                try
                                {
                                    // The timestamp is the text before the first '|'. A line
                                    // without '|' makes Substring throw, and a prefix that is not
                                    // a date makes Parse throw; both are caught, so such a line is
                                    // kept even under the day filter.
                                    DateTime logDate = DateTime.Parse(strLine.Substring(0, strLine.IndexOf("|")));
                                    // A line is dropped when it is older than day whole days from
                                    // now. For example, with day 1, an entry logged 30 hours ago
                                    // is skipped, while one from 20 hours ago is shown.
                                    if ((DateTime.Now - logDate) > new TimeSpan(day, 0, 0, 0))
                                    {
                                        continue;
                                    }
                                }
                                catch (Exception)
                                {
                                    //忽略无时间的行
                                }
                            }

                            // Inserting at position 0 reverses the file order, so the last line
                            // written appears at the top; each line ends with a tab followed by CR
                            // LF.
                            strSql.Insert(0, strLine + "\t\r\n");
                            myCount++;
                            if (flag == 1)//只看最近
                            {
                                if (myCount >= were)
                                {
                                    break;
                                }
                            }

                        }

                    }
                }
                textBox1.Text = strSql.ToString();
                #endregion
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("显示日志的过程中出现异常->" + ex.Message);
            }
        }

        private void buttonView_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (radioButtonAll.Checked == true)
                {
                    // Flag 2 applies neither the day filter nor the line cap, so the whole file is
                    // loaded.
                    ViewLog(2, 0);
                }
                else
                {
                    ViewLog(3, (int)numericUpDown1.Value);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("运行异常！异常信息：" + ex.Message
                    , "自动更新服务端"
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning);
            }

        }

        /// <summary>
        /// Switching options raises CheckedChanged on both radio buttons. Each handler picks the
        /// mode from its own checked state, so both produce the view for the newly checked option.
        /// </summary>
        private void radioButtonAll_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (this.radioButtonAll.Checked == true)
                {
                    ViewLog(2, 0);
                }
                else
                {
                    ViewLog(3, (int)numericUpDown1.Value);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("运行异常！异常信息：" + ex.Message
                    , "自动更新服务端"
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning);
            }

        }

        private void numericUpDown1_TextChanged(object sender, System.EventArgs e)
        {
            try
            {
                // An empty or non-numeric entry resets the value to Minimum (1 as designed) and
                // selects its text for retyping.
                if ((GloableVariables.IsNumber(numericUpDown1.Text.Trim()) == false) | (numericUpDown1.Text.Trim().Length == 0))
                {
                    numericUpDown1.Focus();
                    numericUpDown1.Value = numericUpDown1.Minimum;
                    numericUpDown1.Select(0, numericUpDown1.Value.ToString().Length);
                }
                if ((Convert.ToInt32(numericUpDown1.Value) > numericUpDown1.Maximum) || (Convert.ToInt32(numericUpDown1.Value) < numericUpDown1.Minimum))
                {
                    numericUpDown1.Focus();
                    numericUpDown1.Select(0, numericUpDown1.Value.ToString().Length);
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

        private void radioButtonDay_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (this.radioButtonDay.Checked == true)
                {
                    ViewLog(3, (int)numericUpDown1.Value);
                }
                else
                {
                    ViewLog(2, 0);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("运行异常！异常信息：" + ex.Message
                    , "自动更新服务端"
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning);
            }

        }

    }
}
