/*
 * Draws an optional icon inset two pixels from each edge over a white background, and redraws
 * whenever the icon is replaced. Double buffering cuts flicker; PerformClick raises Click from
 * code.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace UFIDA.TelnoVo.DemoOutLookBar
{
	public class CustomButton : System.Windows.Forms.UserControl
	{
		private Icon m_Icon;
		private System.ComponentModel.Container components = null;
		
		public CustomButton()
		{
			InitializeComponent();

			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			UpdateStyles();
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing == true)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.BackColor = Color.White;
			this.Name = "CustomButton";
			this.Size = new System.Drawing.Size(96, 96);
		}

		public void PerformClick(EventArgs e)
		{
			OnClick(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if(m_Icon != null)
			{
				// At the default 96x96 size, the icon fills a 92x92 rectangle starting at (2,2).
				e.Graphics.DrawIcon(m_Icon, new Rectangle(2, 2, ClientRectangle.Width - 4, ClientRectangle.Height - 4));
			}

			base.OnPaint (e);
		}

		public Icon Icon
		{
			get { return m_Icon;}
			// Invalidate queues a repaint so OnPaint shows the new icon.
			set	{m_Icon = value; Invalidate();}
		}
	}
}
