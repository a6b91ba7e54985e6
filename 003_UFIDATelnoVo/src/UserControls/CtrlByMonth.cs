/*
 * Lets the user pick a monthly run time as a day of the month (1–31), an hour (0–23) and a minute
 * (0–59) in three NumericUpDown boxes. SetValue loads all three from strings. GetDayValue, GetHour
 * and GetMinute return each box's value as text, so values read out can be fed back unchanged.
 * Each box's TextChanged handler resets empty or non-numeric text to a low value and selects it
 * for retyping. Errors in the constructor, Dispose and the handlers go to a message box, while the
 * public methods rethrow them with a prefixed message.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace UFIDA.TelnoVo.UserControls
{
    /// <summary>
    /// 每月自动运行方式设置控件
    /// </summary>
    public class CtrlByMonth : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label lblByMonth;
        private System.Windows.Forms.Label lblDayByMonth;
        private System.Windows.Forms.Label lblHourByMonth;
        private System.Windows.Forms.Label lblMinByMonth;
        /// <summary>
        /// Day box: unlike the hour and minute boxes, its minimum and starting value are both set
        /// to 1, so 0 is refused.
        /// </summary>
        private System.Windows.Forms.NumericUpDown txtDay;
        /// <summary>
        /// Hour box: maximum 23, minimum left at the NumericUpDown default of 0.
        /// </summary>
        private System.Windows.Forms.NumericUpDown txtHour;
        /// <summary>
        /// Minute box: maximum 59, minimum 0.
        /// </summary>
        private System.Windows.Forms.NumericUpDown txtMin;
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CtrlByMonth()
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
                MessageBox.Show("初始化ByMonth组件的过程中出现异常，请重新启动服务！异常信息："+ex.Message.ToString(),"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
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
                // Designer components are released only on an explicit Dispose; the base class
                // disposes the child controls.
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
                MessageBox.Show("关闭ByMonth组件的过程中出现异常！异常信息："+ex.Message.ToString(),"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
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
            this.lblByMonth = new System.Windows.Forms.Label();
            this.lblDayByMonth = new System.Windows.Forms.Label();
            this.lblHourByMonth = new System.Windows.Forms.Label();
            this.lblMinByMonth = new System.Windows.Forms.Label();
            this.txtDay = new System.Windows.Forms.NumericUpDown();
            this.txtHour = new System.Windows.Forms.NumericUpDown();
            this.txtMin = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.txtDay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtHour)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMin)).BeginInit();
            this.SuspendLayout();
            // 
            // lblByMonth
            // 
            this.lblByMonth.Location = new System.Drawing.Point(0, 8);
            this.lblByMonth.Name = "lblByMonth";
            this.lblByMonth.Size = new System.Drawing.Size(32, 16);
            this.lblByMonth.TabIndex = 0;
            this.lblByMonth.Text = "每月";
            // 
            // lblDayByMonth
            // 
            this.lblDayByMonth.Location = new System.Drawing.Point(72, 8);
            this.lblDayByMonth.Name = "lblDayByMonth";
            this.lblDayByMonth.Size = new System.Drawing.Size(24, 16);
            this.lblDayByMonth.TabIndex = 2;
            this.lblDayByMonth.Text = "日";
            // 
            // lblHourByMonth
            // 
            this.lblHourByMonth.Location = new System.Drawing.Point(128, 8);
            this.lblHourByMonth.Name = "lblHourByMonth";
            this.lblHourByMonth.Size = new System.Drawing.Size(24, 16);
            this.lblHourByMonth.TabIndex = 4;
            this.lblHourByMonth.Text = "时";
            // 
            // lblMinByMonth
            // 
            this.lblMinByMonth.Location = new System.Drawing.Point(181, 8);
            this.lblMinByMonth.Name = "lblMinByMonth";
            this.lblMinByMonth.Size = new System.Drawing.Size(24, 16);
            this.lblMinByMonth.TabIndex = 6;
            this.lblMinByMonth.Text = "分";
            // 
            // txtDay
            // 
            this.txtDay.Location = new System.Drawing.Point(34, 5);
            this.txtDay.Maximum = new System.Decimal(new int[] {
                                                                   31,
                                                                   0,
                                                                   0,
                                                                   0});
            this.txtDay.Minimum = new System.Decimal(new int[] {
                                                                   1,
                                                                   0,
                                                                   0,
                                                                   0});
            this.txtDay.Name = "txtDay";
            this.txtDay.Size = new System.Drawing.Size(36, 21);
            this.txtDay.TabIndex = 7;
            this.txtDay.Value = new System.Decimal(new int[] {
                                                                 1,
                                                                 0,
                                                                 0,
                                                                 0});
            this.txtDay.TextChanged += new System.EventHandler(this.txtDay_TextChanged);
            // 
            // txtHour
            // 
            this.txtHour.Location = new System.Drawing.Point(88, 3);
            this.txtHour.Maximum = new System.Decimal(new int[] {
                                                                    23,
                                                                    0,
                                                                    0,
                                                                    0});
            this.txtHour.Name = "txtHour";
            this.txtHour.Size = new System.Drawing.Size(36, 21);
            this.txtHour.TabIndex = 8;
            this.txtHour.TextChanged += new System.EventHandler(this.txtHour_TextChanged);
            // 
            // txtMin
            // 
            this.txtMin.Location = new System.Drawing.Point(144, 4);
            this.txtMin.Maximum = new System.Decimal(new int[] {
                                                                   59,
                                                                   0,
                                                                   0,
                                                                   0});
            this.txtMin.Name = "txtMin";
            this.txtMin.Size = new System.Drawing.Size(40, 21);
            this.txtMin.TabIndex = 9;
            this.txtMin.TextChanged += new System.EventHandler(this.txtMin_TextChanged);
            // 
            // CtrlByMonth
            // 
            this.Controls.Add(this.txtMin);
            this.Controls.Add(this.txtHour);
            this.Controls.Add(this.txtDay);
            this.Controls.Add(this.lblMinByMonth);
            this.Controls.Add(this.lblHourByMonth);
            this.Controls.Add(this.lblDayByMonth);
            this.Controls.Add(this.lblByMonth);
            this.Name = "CtrlByMonth";
            this.Size = new System.Drawing.Size(250, 30);
            ((System.ComponentModel.ISupportInitialize)(this.txtDay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtHour)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMin)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region public方法
        /// <summary>
        /// 设置控件的值
        /// </summary>
        /// <param name="valueMonthDay">要设置的每月几号</param>
        /// <param name="valueHour">要设置的小时数</param>
        /// <param name="valueMinute">要设置的分钟数</param>
        public void SetValue(string valueMonthDay,string valueHour,string valueMinute)
        {
            // The boxes are set in the order day, hour, minute, so a failure part way leaves the
            // earlier boxes updated. Example: ("31", "23", "59") fits every range. ("0", "8",
            // "30") fails at once because 0 is below the day minimum of 1, and a null day converts
            // to 0 and fails the same way. Text that is not a number gives a FormatException from
            // Convert.ToInt16. All of these are rethrown as Exception with the prefixed message.
            try
            {
                //设置控件的值
                this.txtDay.Value = Convert.ToInt16(valueMonthDay);
                this.txtHour.Value = Convert.ToInt16(valueHour);
                this.txtMin.Value = Convert.ToInt16(valueMinute);
            }
            catch(System.Exception ex)
            {
                throw new System.Exception("设置该控件值的过程中出现异常->"+ex.Message.ToString());
            }
        }

        /// <summary>
        /// 获取该月几号日的值
        /// </summary>
        /// <returns>该月几号日的值</returns>
        public string GetDayValue()
        {
            try
            {
                // Returns "1" until the user or SetValue changes it, because the designer starts
                // the box at 1.
                return this.txtDay.Value.ToString();
            }
            catch(System.Exception ex)
            {
                throw new System.Exception("获取每月的几号的过程中出现异常->"+ex.Message.ToString());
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
                // Whole decimal values print without padding, for example 5 gives "5".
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
        /// On empty text, or text that fails GloableVariables.IsNumber, the day box is focused, set
        /// back to its minimum of 1, and its text is selected for overwriting. A value outside
        /// 1..31 is only focused and selected.
        /// </summary>
        private void txtDay_TextChanged(object sender, System.EventArgs e)
        {
            try
            {
                //判断该文本框值是数字,并且长度不为0
                if(!GloableVariables.IsNumber(this.txtDay.Text.Trim()) || this.txtDay.Text.Trim().Length == 0)
                {
                    this.txtDay.Focus();
                    this.txtDay.Value = this.txtDay.Minimum;
                    this.txtDay.Select(0,this.txtDay.Value.ToString().Length);
                }
                //判断该文本框值在正常范围内
                if( Convert.ToInt32(this.txtDay.Value) > this.txtDay.Maximum ||  Convert.ToInt32(this.txtDay.Value) < this.txtDay.Minimum)
                {
                    this.txtDay.Focus();
                    this.txtDay.Select(0,this.txtDay.Value.ToString().Length);
                }
            }
            catch(System.Exception ex)
            {
                MessageBox.Show("运行异常！异常信息："+ex.Message.ToString(),"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                return;
            }
        }
        /// <summary>
        /// Hour box: the same checks, with bad text reset to 0.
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
