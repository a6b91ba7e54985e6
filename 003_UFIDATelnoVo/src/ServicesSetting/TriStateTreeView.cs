/*
 * Tree view whose state images carry a three-way check state. Each node's image index is the state
 * value itself, so 0, 1 and 2 show the unchecked, checked and mixed boxes drawn in the
 * constructor. A mouse press left of a node's label toggles it; SetChecked pushes the new state
 * down to every descendant and then recomputes each ancestor from its children. Nodes without a
 * state image read as unchecked and get index 0 when the tree is shown or expanded.
 */
namespace UFIDA.TelnoVo.ServicesSetting
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// 三态复选树：父节点的子节点选择状态不一致时显示为部分选中
	/// </summary>
	public class TriStateTreeView : TreeView
	{
		public enum CheckState
		{
			Unchecked = 0,
			Checked = 1,
			Mixed = 2
		}

		public TriStateTreeView()
		{
			ImageList states = new ImageList();
			states.ImageSize = new Size(16, 16);
			// The image order must match the enum values, because GetChecked casts StateImageIndex
			// directly.
			foreach (ButtonState look in new ButtonState[] { ButtonState.Normal, ButtonState.Checked, ButtonState.Checked | ButtonState.Inactive })
			{
				Bitmap box = new Bitmap(16, 16);
				using (Graphics g = Graphics.FromImage(box))
				{
					g.Clear(Color.White);
					ControlPaint.DrawCheckBox(g, 2, 2, 13, 13, look | ButtonState.Flat);
				}
				states.Images.Add(box);
			}
			this.StateImageList = states;
		}

		public CheckState GetChecked(TreeNode node)
		{
			// An index of -1, meaning no image is set, reads as Unchecked.
			return node.StateImageIndex < 0 ? CheckState.Unchecked : (CheckState)node.StateImageIndex;
		}

		/// <summary>
		/// 设置节点的状态，子节点随之设置，父节点按子节点重新计算
		/// </summary>
		public void SetChecked(TreeNode node, CheckState state)
		{
			SetTree(node, state);
			for (TreeNode parent = node.Parent; parent != null; parent = parent.Parent)
			{
				// A parent takes its first child's state unless any child differs; e.g. Checked,
				// Checked, Unchecked gives Mixed, while all Mixed stays Mixed.
				CheckState first = GetChecked(parent.Nodes[0]);
				CheckState result = first;
				foreach (TreeNode child in parent.Nodes)
				{
					if (GetChecked(child) != first)
						result = CheckState.Mixed;
				}
				parent.StateImageIndex = (int)result;
			}
		}

		private void SetTree(TreeNode node, CheckState state)
		{
			node.StateImageIndex = (int)state;
			// Mixed is not pushed down, so the descendants keep their own states.
			if (state != CheckState.Mixed)
			{
				foreach (TreeNode child in node.Nodes)
					SetTree(child, state);
			}
		}

		//新加入的节点显示为未选中
		private void ShowUnset(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.StateImageIndex < 0)
					node.StateImageIndex = (int)CheckState.Unchecked;
				ShowUnset(node.Nodes);
			}
		}

		protected override void OnAfterExpand(TreeViewEventArgs e)
		{
			ShowUnset(this.Nodes);
			base.OnAfterExpand(e);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			ShowUnset(this.Nodes);
			base.OnVisibleChanged(e);
		}

		//点击节点左侧的复选框切换选中状态
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			TreeNode node = this.GetNodeAt(e.X, e.Y);
			// Bounds covers only the label, so any press to its left, including on the state box,
			// toggles the node.
			if (node != null && e.X < node.Bounds.Left)
			{
				TreeViewCancelEventArgs before = new TreeViewCancelEventArgs(node, false, TreeViewAction.ByMouse);
				OnBeforeCheck(before);
				if (before.Cancel)
					return;
				// Mixed and Unchecked both become Checked; only Checked becomes Unchecked.
				SetChecked(node, GetChecked(node) == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked);
				OnAfterCheck(new TreeViewEventArgs(node, TreeViewAction.ByMouse));
			}
		}
	}
}
