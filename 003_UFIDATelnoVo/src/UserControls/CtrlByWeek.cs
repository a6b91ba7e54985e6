/*
 * Lets the user pick a weekly run time: a weekday from a drop-down list, an hour (0–23) and a
 * minute (0–59). On Load, InitCmbWeek replaces the designer's list with items running Monday to
 * Sunday, each carrying a weekday code, and selects Monday. SetValue maps a code to a list
 * position and sets the two boxes. GetWeekDayValue returns the selected item's code, and GetHour
 * and GetMinute return the boxes as text. Because Load rebuilds the list and resets the selection,
 * SetValue and GetWeekDayValue rely on being called after Load. Handler errors go to a message
 * box; public methods rethrow them with a prefixed message.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace UFIDA.TelnoVo.UserControls
{
    /// <summary>
    /// 每周自动运行方式设置控件
    /// </summary>
    public class CtrlByWeek : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label lblByWeek;
        /// <summary>
        /// DropDownList style, so only list entries can be chosen and no free text can be typed.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbWeekByWeek;
        private System.Windows.Forms.Label lblHourByWeek;
        private System.Windows.Forms.Label lblMinByWeek;
        /// <summary>
        /// Hour box: maximum 23, minimum left at the NumericUpDown default of 0.
        /// </summary>
        private System.Windows.Forms.NumericUpDown txtHour;
        private System.Windows.Forms.NumericUpDown txtMin;
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CtrlByWeek()
        {
            // A failed InitializeComponent is reported only in a message box, and construction
            // still returns.
            try
            {
                // 该调用是 Windows.Forms 窗体设计器所必需的。
                InitializeComponent();
            }
            catch(System.Exception ex)
            {
                MessageBox.Show("初始化ByWeek组件的过程中出现异常，请重新启动服务！异常信息："+ex.Message.ToString(),"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                return;
            }
        }
        
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            try
            {
                // Designer components are released only on an explicit Dispose.
                if( disposing )
                {
                    if(components != null)
                    {
                        components.Dispose();
                    }
                }
                base.Dispose( disposing );
            }
            catch(System.Exception ex)
            {
                MessageBox.Show("关闭ByWeek组件的过程中出现异常！异常信息："+ex.Message.ToString(),"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                return ;
            }
        }

        #region 组件设计器生成的代码
        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.lblByWeek = new System.Windows.Forms.Label();
            this.cmbWeekByWeek = new System.Windows.Forms.ComboBox();
            this.lblHourByWeek = new System.Windows.Forms.Label();
            this.lblMinByWeek = new System.Windows.Forms.Label();
            this.txtHour = new System.Windows.Forms.NumericUpDown();
            this.txtMin = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.txtHour)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMin)).BeginInit();
            this.SuspendLayout();
            // 
            // lblByWeek
            // 
            this.lblByWeek.Location = new System.Drawing.Point(0, 8);
            this.lblByWeek.Name = "lblByWeek";
            this.lblByWeek.Size = new System.Drawing.Size(24, 16);
            this.lblByWeek.TabIndex = 0;
            this.lblByWeek.Text = "每";
            // 
            // cmbWeekByWeek
            // 
            this.cmbWeekByWeek.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWeekByWeek.Items.AddRange(new object[] {
                                                               "星期日",
                                                               "星期一",
                                                               "星期二",
                                                               "星期三",
                                                               "星期四",
                                                               "星期五",
                                                               "星期六"});
            this.cmbWeekByWeek.Location = new System.Drawing.Point(24, 4);
            this.cmbWeekByWeek.Name = "cmbWeekByWeek";
            this.cmbWeekByWeek.Size = new System.Drawing.Size(64, 20);
            this.cmbWeekByWeek.TabIndex = 1;
            // 
            // lblHourByWeek
            // 
            this.lblHourByWeek.Location = new System.Drawing.Point(144, 8);
            this.lblHourByWeek.Name = "lblHourByWeek";
            this.lblHourByWeek.Size = new System.Drawing.Size(24, 16);
            this.lblHourByWeek.TabIndex = 3;
            this.lblHourByWeek.Text = "时";
            // 
            // lblMinByWeek
            // 
            this.lblMinByWeek.Location = new System.Drawing.Point(201, 8);
            this.lblMinByWeek.Name = "lblMinByWeek";
            this.lblMinByWeek.Size = new System.Drawing.Size(24, 16);
            this.lblMinByWeek.TabIndex = 5;
            this.lblMinByWeek.Text = "分";
            // 
            // txtHour
            // 
            this.txtHour.Location = new System.Drawing.Point(98, 4);
            this.txtHour.Maximum = new System.Decimal(new int[] {
                                                                    23,
                                                                    0,
                                                                    0,
                                                                    0});
            this.txtHour.Name = "txtHour";
            this.txtHour.Size = new System.Drawing.Size(40, 21);
            this.txtHour.TabIndex = 6;
            this.txtHour.TextChanged += new System.EventHandler(this.txtHour_TextChanged);
            // 
            // txtMin
            // 
            this.txtMin.Location = new System.Drawing.Point(160, 5);
            this.txtMin.Maximum = new System.Decimal(new int[] {
                                                                   59,
                                                                   0,
                                                                   0,
                                                                   0});
            this.txtMin.Name = "txtMin";
            this.txtMin.Size = new System.Drawing.Size(40, 21);
            this.txtMin.TabIndex = 7;
            this.txtMin.TextChanged += new System.EventHandler(this.txtMin_TextChanged);
            // 
            // CtrlByWeek
            // 
            this.Controls.Add(this.txtMin);
            this.Controls.Add(this.txtHour);
            this.Controls.Add(this.lblMinByWeek);
            this.Controls.Add(this.lblHourByWeek);
            this.Controls.Add(this.cmbWeekByWeek);
            this.Controls.Add(this.lblByWeek);
            this.Name = "CtrlByWeek";
            this.Size = new System.Drawing.Size(250, 30);
            this.Load += new System.EventHandler(this.CtrlByWeek_Load);
            ((System.ComponentModel.ISupportInitialize)(this.txtHour)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMin)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region 控件的事件
        /// <summary>
        /// The list is rebuilt here, when the control is loaded. Any weekday selected before that
        /// point is replaced by the default Monday selection.
        /// </summary>
        private void CtrlByWeek_Load(object sender, System.EventArgs e)
        {
            try
            {
                //初始化下拉列表的日期
                InitCmbWeek();
            }
            catch(System.Exception ex)
            {
                MessageBox.Show("运行异常！异常信息："+ex.Message.ToString(),"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                return;
            }
        }
        #endregion

        #region 控件的方法
        /// <summary>
        /// 初始化星期
        /// </summary>
        private void InitCmbWeek()
        {
            // The order of the items matters. SetValue's mapping relies on Monday at index 0
            // through Saturday at index 5, with Sunday at index 6.
            try
            {
                // Drops the designer's plain-string entries, which begin with Sunday and are not
                // MyItem, so that the cast in GetWeekDayValue can succeed.
                this.cmbWeekByWeek.Items.Clear();
                MyItem mi = new MyItem("周一","1");
                MyItem mi1 = new MyItem("周二","2");
                MyItem mi2 = new MyItem("周三","3");
                MyItem mi3 = new MyItem("周四","4");
                MyItem mi4 = new MyItem("周五","5");
                MyItem mi5 = new MyItem("周六","6");
                // Sunday carries "0" but is added last, so it is the only item whose code does not
                // equal its index plus one.
                MyItem mi6 = new MyItem("周日","0");

                this.cmbWeekByWeek.Items.Add(mi);
                this.cmbWeekByWeek.Items.Add(mi1);
                this.cmbWeekByWeek.Items.Add(mi2);
                this.cmbWeekByWeek.Items.Add(mi3);
                this.cmbWeekByWeek.Items.Add(mi4);
                this.cmbWeekByWeek.Items.Add(mi5);
                this.cmbWeekByWeek.Items.Add(mi6);

                //选择默认的项
                this.cmbWeekByWeek.SelectedIndex = 0;
            }
            catch(System.Exception ex)
            {
                throw new System.Exception("初始化星期的过程中出现异常->"+ex.Message.ToString());
            }
        }
        #endregion

        #region public方法
        /// <summary>
        /// 设置控件的值
        /// </summary>
        /// <param name="valueWeekDay">要设置的星期数</param>
        /// <param name="valueHour">要设置的小时数</param>
        /// <param name="valueMinute">要设置的分钟数</param>
        public void SetValue(string valueWeekDay,string valueHour,string valueMinute)
        {
            try
            {
                // Example: "3" selects index 2 (Wednesday), and "0" selects Count - 1 = 6
                // (Sunday). A code such as "8" gives index 7, which makes SelectedIndex throw
                // ArgumentOutOfRangeException. Text that is not an integer gives a
                // FormatException. Both are rethrown with the prefix.
                int iWeekDay = Convert.ToInt32(valueWeekDay);
                //周日的值为0，位于列表的最后一项
                this.cmbWeekByWeek.SelectedIndex = iWeekDay == 0 ? this.cmbWeekByWeek.Items.Count - 1 : iWeekDay - 1;
                // Hour and minute are set after the weekday, so a bad hour leaves the new weekday
                // selected.
                this.txtHour.Value = Convert.ToInt16(valueHour);
                this.txtMin.Value = Convert.ToInt16(valueMinute);
            }
            catch(System.Exception ex)
            {
                throw new System.Exception("设置该控件值的过程中出现异常->"+ex.Message.ToString());
            }	
        }

        /// <summary>
        /// 获取星期数日的值
        /// </summary>
        /// <returns>星期数的值</returns>
        public string GetWeekDayValue()
        {
            try
            {
                // With Sunday selected this returns "0", the code that SetValue turns back into
                // the last position. If nothing is selected, or the list still holds the
                // designer's strings, the call fails and the error is rethrown with the prefix.
                return ((MyItem)this.cmbWeekByWeek.SelectedItem).Value;
            }
            catch(System.Exception ex)
            {
                throw new System.Exception("获取日期值的过程中出现异常->"+ex.Message.ToString());
            }

        }

        /// <summary>
        /// 获取每小时数的值
        /// </summary>
        /// <returns>每小时数的值</returns>
        public string GetHour()
        {
            try
            {
                // Whole decimal values print without padding, for example 7 gives "7".
                return this.txtHour.Value.ToString();
            }
            catch(System.Exception ex)
            {
                throw new System.Exception("获取小时数的过程中出现异常->"+ex.Message.ToString());
            }
        }

        /// <summary>
        /// 获取每分钟数的值
        /// </summary>
        /// <returns>每分钟数的值</returns>
        public string GetMinute()
        {
            try
            {
                return this.txtMin.Value.ToString();
            }
            catch(System.Exception ex)
            {
                throw new System.Exception("获取分钟数的过程中出现异常->"+ex.Message.ToString());
            }
        }
        #endregion

        #region 控件的私有方法
        /// <summary>
        /// On empty text, or text that fails GloableVariables.IsNumber, the hour box is focused,
        /// set to 0 and its text is selected for overwriting. A value outside 0..23 is only focused
        /// and selected.
        /// </summary>
        private void txtHour_TextChanged(object sender, System.EventArgs e)
        {
            try
            {
                //判断该文本框值是数字,并且长度不为0
                if(!GloableVariables.IsNumber(this.txtHour.Text.Trim()) || this.txtHour.Text.Trim().Length == 0)
                {
                    this.txtHour.Focus();
                    this.txtHour.Value = this.txtMin.Minimum;
                    this.txtHour.Select(0,this.txtHour.Value.ToString().Length);
                }
                //判断该文本框值在正常范围内
                if( Convert.ToInt32(this.txtHour.Value) > this.txtHour.Maximum ||  Convert.ToInt32(this.txtHour.Value) < this.txtHour.Minimum)
                {
                    this.txtHour.Focus();
                    this.txtHour.Select(0,this.txtHour.Value.ToString().Length);
                }
            }
            catch(System.Exception ex)
            {
                MessageBox.Show("运行异常！异常信息："+ex.Message.ToString(),"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                return;
            }
        }
        /// <summary>
        /// Minute box: the same checks, with bad text reset to its minimum of 0.
        /// </summary>
        private void txtMin_TextChanged(object sender, System.EventArgs e)
        {
            try
            {
                //判断该文本框值是数字,并且长度不为0
                if(!GloableVariables.IsNumber(this.txtMin.Text.Trim()) || this.txtMin.Text.Trim().Length == 0)
                {
                    this.txtMin.Focus();
                    this.txtMin.Value = this.txtMin.Minimum;
                    this.txtMin.Select(0,this.txtMin.Value.ToString().Length);
                }
                //判断该文本框值在正常范围内
                if( Convert.ToInt32(this.txtMin.Value) > this.txtMin.Maximum ||  Convert.ToInt32(this.txtMin.Value) < this.txtMin.Minimum)
                {
                    this.txtMin.Focus();
                    this.txtMin.Select(0,this.txtMin.Value.ToString().Length);
                }
            }
            catch(System.Exception ex)
            {
                // Errors are only shown, so editing can continue.
                MessageBox.Show("运行异常！异常信息："+ex.Message.ToString(),"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                return;
            }
        }
        #endregion
    }
}
