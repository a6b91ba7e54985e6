/*
 * Lets the user set how many minutes pass between update checks, from 1 to 99999, in one
 * NumericUpDown that starts at 1. SetValue loads the interval from a string and GetInterval
 * returns the box's current value as text. The box's TextChanged handler resets empty or
 * non-numeric text to 1 and selects it for retyping. Errors in construction, disposal and the
 * handler appear in a message box, while SetValue and GetInterval rethrow them with a prefixed
 * message.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace UFIDA.TelnoVo.UserControls
{
    /// <summary>
    /// 每隔自动运行方式设置控件
    /// </summary>
    public class CtrlByTime : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label lblByTime;
        private System.Windows.Forms.Label lblMinByTime;
        /// <summary>
        /// The only input of this control; both public methods read or write it.
        /// </summary>
        private System.Windows.Forms.NumericUpDown txtMin;
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CtrlByTime()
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
                MessageBox.Show("初始化ByTime组件的过程中出现异常，请重新启动服务！异常信息："+ex.Message.ToString(),"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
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
                MessageBox.Show("关闭ByTime组件的过程中出现异常！异常信息："+ex.Message.ToString(),"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                return ;
            }
        }

        #region public方法
        /// <summary>
        /// 设置控件的值
        /// </summary>
        /// <param name="interval">间隔的分钟数的字符串</param>
        public void SetValue(string interval)
        {
            // The box allows 1..99999 minutes, and the string is parsed as Int32, so every value
            // the box returns can be set again. "0", and null (which converts to 0), fail on the
            // minimum of 1.
            try
            {
                //初始化该控件的显示的间隔分钟数
                this.txtMin.Value = Convert.ToInt32(interval);
            }
            catch(System.Exception ex)
            {
                // The caught exception's type is not kept; only its message follows the prefix.
                throw new System.Exception("设置间隔的分钟数的过程中出现异常->"+ex.Message.ToString());
            }
        }

        /// <summary>
        /// 获取该控件的值
        /// </summary>
        /// <returns>间隔的分钟数</returns>
        public string GetInterval()
        {
            try
            {
                // A box showing 15 returns "15", which SetValue accepts back unchanged.
                return this.txtMin.Value.ToString();
            }
            catch(System.Exception ex)
            {
                throw new System.Exception("获取间隔的分钟数的过程中出现异常->"+ex.Message.ToString());
            }
        }
        #endregion

        #region 组件设计器生成的代码
        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.lblByTime = new System.Windows.Forms.Label();
            this.lblMinByTime = new System.Windows.Forms.Label();
            this.txtMin = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.txtMin)).BeginInit();
            this.SuspendLayout();
            // 
            // lblByTime
            // 
            this.lblByTime.Location = new System.Drawing.Point(0, 8);
            this.lblByTime.Name = "lblByTime";
            this.lblByTime.Size = new System.Drawing.Size(40, 16);
            this.lblByTime.TabIndex = 0;
            this.lblByTime.Text = "每隔";
            // 
            // lblMinByTime
            // 
            this.lblMinByTime.Location = new System.Drawing.Point(86, 8);
            this.lblMinByTime.Name = "lblMinByTime";
            this.lblMinByTime.Size = new System.Drawing.Size(128, 16);
            this.lblMinByTime.TabIndex = 2;
            this.lblMinByTime.Text = "分钟检测更新一次";
            // 
            // txtMin
            // 
            this.txtMin.Location = new System.Drawing.Point(38, 3);
            this.txtMin.Maximum = new System.Decimal(new int[] {
                                                                   99999,
                                                                   0,
                                                                   0,
                                                                   0});
            this.txtMin.Minimum = new System.Decimal(new int[] {
                                                                   1,
                                                                   0,
                                                                   0,
                                                                   0});
            this.txtMin.Name = "txtMin";
            this.txtMin.Size = new System.Drawing.Size(48, 21);
            this.txtMin.TabIndex = 3;
            this.txtMin.Value = new System.Decimal(new int[] {
                                                                 1,
                                                                 0,
                                                                 0,
                                                                 0});
            this.txtMin.TextChanged += new System.EventHandler(this.txtMin_TextChanged);
            // 
            // CtrlByTime
            // 
            this.Controls.Add(this.txtMin);
            this.Controls.Add(this.lblMinByTime);
            this.Controls.Add(this.lblByTime);
            this.Name = "CtrlByTime";
            this.Size = new System.Drawing.Size(250, 30);
            ((System.ComponentModel.ISupportInitialize)(this.txtMin)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region 控件的事件
        /// <summary>
        /// On empty text, or text that fails GloableVariables.IsNumber, the box is focused, reset
        /// to its minimum of 1 and its text is selected so typing replaces it.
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
                    // A value outside 1..99999 is only focused and selected, not changed.
                    this.txtMin.Focus();
                    this.txtMin.Select(0,this.txtMin.Value.ToString().Length);
                }
            }
            catch(System.Exception ex)
            {
                // Errors are only shown, so the user can keep editing.
                MessageBox.Show("运行异常！异常信息："+ex.Message.ToString(),"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                return ;
            }
        }
        #endregion

    }
}
