/*
 * Lets the user pick a daily run time as an hour (0–23) and a minute (0–59) in two NumericUpDown
 * boxes. A caller loads saved strings with SetValue and reads the choices back as text with
 * GetHour and GetMinute, so a value read out can be passed straight back in. While the user types,
 * each box's TextChanged handler resets empty or non-numeric text to 0 and selects it so it can be
 * typed over. Errors in construction, disposal and the handlers are shown in a message box, while
 * the public methods rethrow them with a prefixed message.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace UFIDA.TelnoVo.UserControls
{
    /// <summary>
    /// 每日自动运行方式设置控件
    /// </summary>
    public class CtrlByDay : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label lblDay;
        private System.Windows.Forms.Label lblHourByDay;
        private System.Windows.Forms.Label lblMinByDay;
        /// <summary>
        /// Hour box: the designer sets only its maximum of 23, so its minimum stays at the
        /// NumericUpDown default of 0.
        /// </summary>
        private System.Windows.Forms.NumericUpDown txtHour;
        /// <summary>
        /// Minute box: maximum 59, minimum left at the default of 0.
        /// </summary>
        private System.Windows.Forms.NumericUpDown txtMin;
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CtrlByDay()
        {
            // If InitializeComponent throws, the message box is the only report and construction
            // still returns an instance.
            try
            {
                // 该调用是 Windows.Forms 窗体设计器所必需的。
                InitializeComponent();
            }
            catch(System.Exception ex)
            {
                MessageBox.Show("初始化ByDay组件的过程中出现异常，请重新启动服务！异常信息："+ex.Message.ToString(),"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                return ;
            }
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            try
            {
                // Designer-owned components are released only on an explicit Dispose, not on the
                // finalizer path where disposing is false.
                if( disposing )
                {
                    if(components != null)
                    {
                        components.Dispose();
                    }
                }
                // The base UserControl disposes the child controls held in Controls.
                base.Dispose( disposing );
            }
            catch(System.Exception ex)
            {
                MessageBox.Show("关闭ByDay组件的过程中出现异常！异常信息："+ex.Message.ToString(),"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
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
            this.lblDay = new System.Windows.Forms.Label();
            this.lblHourByDay = new System.Windows.Forms.Label();
            this.lblMinByDay = new System.Windows.Forms.Label();
            this.txtHour = new System.Windows.Forms.NumericUpDown();
            this.txtMin = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.txtHour)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMin)).BeginInit();
            this.SuspendLayout();
            // 
            // lblDay
            // 
            this.lblDay.Location = new System.Drawing.Point(0, 8);
            this.lblDay.Name = "lblDay";
            this.lblDay.Size = new System.Drawing.Size(32, 16);
            this.lblDay.TabIndex = 0;
            this.lblDay.Text = "每日";
            // 
            // lblHourByDay
            // 
            this.lblHourByDay.Location = new System.Drawing.Point(71, 8);
            this.lblHourByDay.Name = "lblHourByDay";
            this.lblHourByDay.Size = new System.Drawing.Size(24, 16);
            this.lblHourByDay.TabIndex = 2;
            this.lblHourByDay.Text = "时";
            // 
            // lblMinByDay
            // 
            this.lblMinByDay.Location = new System.Drawing.Point(136, 8);
            this.lblMinByDay.Name = "lblMinByDay";
            this.lblMinByDay.Size = new System.Drawing.Size(24, 16);
            this.lblMinByDay.TabIndex = 4;
            this.lblMinByDay.Text = "分";
            // 
            // txtHour
            // 
            this.txtHour.Location = new System.Drawing.Point(32, 5);
            this.txtHour.Maximum = new System.Decimal(new int[] {
                                                                    23,
                                                                    0,
                                                                    0,
                                                                    0});
            this.txtHour.Name = "txtHour";
            this.txtHour.Size = new System.Drawing.Size(40, 21);
            this.txtHour.TabIndex = 5;
            this.txtHour.TextChanged += new System.EventHandler(this.txtHour_TextChanged);
            // 
            // txtMin
            // 
            this.txtMin.Location = new System.Drawing.Point(90, 5);
            this.txtMin.Maximum = new System.Decimal(new int[] {
                                                                   59,
                                                                   0,
                                                                   0,
                                                                   0});
            this.txtMin.Name = "txtMin";
            this.txtMin.Size = new System.Drawing.Size(40, 21);
            this.txtMin.TabIndex = 6;
            this.txtMin.TextChanged += new System.EventHandler(this.txtMin_TextChanged);
            // 
            // CtrlByDay
            // 
            this.Controls.Add(this.txtMin);
            this.Controls.Add(this.txtHour);
            this.Controls.Add(this.lblMinByDay);
            this.Controls.Add(this.lblHourByDay);
            this.Controls.Add(this.lblDay);
            this.Name = "CtrlByDay";
            this.Size = new System.Drawing.Size(250, 30);
            ((System.ComponentModel.ISupportInitialize)(this.txtHour)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMin)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region 控件事件
        private void textBox2_TextChanged(object sender, System.EventArgs e)
        {
        }
        #endregion

        #region public方法
        /// <summary>
        /// 设置控件的值
        /// </summary>
        /// <param name="valueHour">要设置的小时数</param>
        /// <param name="valueMinute">要设置的分钟数</param>
        public void SetValue(string valueHour,string valueMinute)
        {
            // Convert.ToInt16 turns "abc" into a FormatException and null into 0. A parsed value
            // outside a box's range, such as hour "24", makes the Value setter throw. Any such
            // error is rethrown as a plain Exception with the prefixed message. If the hour
            // succeeds but the minute fails, the hour stays set.
            try
            {
                //设置控件的值
                txtHour.Value = Convert.ToInt16(valueHour);
                txtMin.Value = Convert.ToInt16(valueMinute);
            }
            catch(System.Exception ex)
            {
                throw new System.Exception("设置该控件值的过程中出现异常->"+ex.Message.ToString());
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
                // Value holds a whole decimal here, so 9 comes back as "9" with no padding.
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
        /// Checks the typed text. If the trimmed text fails GloableVariables.IsNumber or is empty,
        /// the box gets focus, its Value becomes 0 and the text is selected so the next keystroke
        /// replaces it.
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
                    // Select(0, length) highlights the whole displayed value, for example one
                    // character for "0".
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
                // Errors are only shown here, so the user can keep typing.
                MessageBox.Show("运行异常！异常信息："+ex.Message.ToString(),"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                return;
            }
        }
        /// <summary>
        /// Same checks for the minute box, which is reset to its own minimum of 0.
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
                MessageBox.Show("运行异常！异常信息："+ex.Message.ToString(),"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                return;
            }
        }
        #endregion
    }
}
