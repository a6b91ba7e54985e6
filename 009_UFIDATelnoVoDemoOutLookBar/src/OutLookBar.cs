/*
 * Builds an Outlook-style menu bar. An OutLookBar panel stacks OutLookWrapper groups, and each
 * group is a header button over a white container of OutLookRow buttons. Adding groups through the
 * bar makes the first one added the open group. Clicking a group's header asks its parent bar to
 * Activate it, and ArrangeSections then gives every group a header-high strip except the open one,
 * which takes the remaining height. Rows run their ButtonClicked action after the normal click
 * handling.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UFIDA.TelnoVo.DemoOutLookBar
{
	/// <summary>
	/// 菜单行被点击时执行的操作
	/// </summary>
	public delegate void ButtonClicked();

	/// <summary>
	/// 分组中菜单行的显示方式
	/// </summary>
	public enum ViewMode
	{
		SmallText
	}

	/// <summary>
	/// Outlook样式的菜单条：若干分组，每次展开一个分组的菜单行
	/// </summary>
	public class OutLookBar : System.Windows.Forms.Panel
	{
		private OutLookWrapper m_Active;

		public OutLookBar()
		{
			this.BorderStyle = BorderStyle.FixedSingle;
		}

		public void AddRow(OutLookWrapper wrapper)
		{
			this.Controls.Add(wrapper);
			// Only the first group added opens here; later groups stay collapsed until their
			// header is clicked.
			if (m_Active == null)
				m_Active = wrapper;
			ArrangeSections();
		}

		//展开分组
		internal void Activate(OutLookWrapper wrapper)
		{
			m_Active = wrapper;
			ArrangeSections();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeSections();
		}

		private void ArrangeSections()
		{
			int top = 0;
			// Space taken by all headers, the open group's own header included.
			int headers = this.Controls.Count * OutLookWrapper.HeaderHeight;
			// Groups are laid out top-down in Controls order, which is the order they were added.
			foreach (Control section in this.Controls)
			{
				// The open group gets the client height minus the other groups' headers, and never
				// less than one header. Example: 3 groups in a 200-pixel client give headers = 72,
				// so the open group gets 200 - 72 + 24 = 152 and the other two get 24 each, 200 in
				// total.
				int height = section == m_Active ? Math.Max(this.ClientSize.Height - headers + OutLookWrapper.HeaderHeight, OutLookWrapper.HeaderHeight) : OutLookWrapper.HeaderHeight;
				section.SetBounds(0, top, this.ClientSize.Width, height);
				top += height;
			}
		}
	}

	/// <summary>
	/// 菜单分组：标题按钮和放置菜单行的容器
	/// </summary>
	public class OutLookWrapper : System.Windows.Forms.Control
	{
		/// <summary>
		/// Height of every header button and of each collapsed group; OutLookBar uses it to divide
		/// its height.
		/// </summary>
		internal const int HeaderHeight = 24;
		private Panel m_Container = new Panel();
		private Button m_Header = new Button();
		private ViewMode m_Mode = ViewMode.SmallText;

		public OutLookWrapper()
		{
			m_Container.Dock = DockStyle.Fill;
			m_Container.BackColor = Color.White;
			m_Header.Dock = DockStyle.Top;
			m_Header.Height = HeaderHeight;
			m_Header.Click += new EventHandler(Header_Click);
			// The container is added before the header. Docking places the later control in the
			// collection first, so the header takes the top strip and the container fills what is
			// left.
			this.Controls.Add(m_Container);
			this.Controls.Add(m_Header);
		}

		public override string Text
		{
			get { return m_Header.Text; }
			set { m_Header.Text = value; }
		}

		public ViewMode Mode
		{
			get { return m_Mode; }
			set { m_Mode = value; }
		}

		public void AddRow(OutLookRow row)
		{
			// Rows are placed by hand, one under another, at count times the new row's height.
			// With the default 28-pixel rows, the third row starts at y = 56.
			row.SetBounds(0, m_Container.Controls.Count * row.Height, m_Container.Width, row.Height);
			// Anchoring left and right keeps each row as wide as the container when the bar
			// resizes.
			row.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			m_Container.Controls.Add(row);
		}

		private void Header_Click(object sender, EventArgs e)
		{
			// Only a group placed directly in an OutLookBar reacts to its header; anywhere else
			// the click does nothing.
			OutLookBar bar = this.Parent as OutLookBar;
			if (bar != null)
				bar.Activate(this);
		}
	}

	/// <summary>
	/// 菜单行：带图标的按钮，点击时执行设置的操作
	/// </summary>
	public class OutLookRow : System.Windows.Forms.Button
	{
		private Icon m_Icon;
		private ButtonClicked m_Action;

		public OutLookRow()
		{
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderSize = 0;
			this.BackColor = Color.White;
			this.TextAlign = ContentAlignment.MiddleLeft;
			this.ImageAlign = ContentAlignment.MiddleLeft;
			this.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.Height = 28;
		}

		public Icon Icon
		{
			get { return m_Icon; }
			set
			{
				m_Icon = value;
				// The icon is shown as a new 16 by 16 bitmap, and setting null clears the image.
				this.Image = value == null ? null : new Bitmap(value.ToBitmap(), 16, 16);
			}
		}

		public void SetAction(ButtonClicked action)
		{
			m_Action = action;
		}

		protected override void OnClick(EventArgs e)
		{
			// The base call raises the Click event first, so Click handlers run before the stored
			// action.
			base.OnClick(e);
			if (m_Action != null)
				m_Action();
		}
	}
}
