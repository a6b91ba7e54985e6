// Stand-in for the Microsoft Excel COM object model (namespace Excel), which cannot be had here. Only
// the members that 003's CtrlViewClientSp calls. A workbook keeps the cells of each sheet in memory;
// SaveAs writes them to the file as plain text, one sheet after another, with tab-separated cells.
// Compiled as source into TelnoVo.exe. The install registers its class key, as installing Excel would.
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Excel
{
	public enum XlHAlign { xlHAlignCenter = -4108 }

	public enum XlSaveAsAccessMode { xlShared = 2 }

	public interface Application
	{
		Workbooks Workbooks { get; }
	}

	public class ApplicationClass : Application
	{
		private Workbooks workbooks = new Workbooks();
		public Workbooks Workbooks { get { return workbooks; } }
	}

	public class Workbooks
	{
		public Workbook Add(object template)
		{
			return new Workbook();
		}
	}

	public class Workbook
	{
		private Sheets sheets;

		public Workbook()
		{
			sheets = new Sheets(this);
			for (int i = 1; i <= 3; i++)
				sheets.Add(null, null, null, null);
			for (int i = 0; i < 3; i++)
				((Worksheet)sheets.list[i]).Name = "Sheet" + (i + 1);
			sheets.active = (Worksheet)sheets.list[0];
		}

		public Sheets Sheets { get { return sheets; } }

		/// <summary>
		/// This stub ignores the format, passwords and other options and always writes
		/// tab-separated text; Excel saves in the file format passed.
		/// </summary>
		public void SaveAs(object filename, object format, object password, object writePassword, object readOnly, object backup,
			XlSaveAsAccessMode accessMode, object conflict, object addToMru, object codePage, object local)
		{
			StringBuilder text = new StringBuilder();
			foreach (Worksheet sheet in sheets.list)
			{
				text.Append(sheet.Name).Append("\r\n");
				for (int row = 1; row <= sheet.Rows; row++)
				{
					string[] cells = new string[sheet.Columns];
					for (int col = 1; col <= sheet.Columns; col++)
						cells[col - 1] = sheet.Text(row, col);
					text.Append(string.Join("\t", cells)).Append("\r\n");
				}
				text.Append("\r\n");
			}
			File.WriteAllText((string)filename, text.ToString(), Encoding.UTF8);
		}

		/// <summary>
		/// Does nothing in this stub; in Excel, Close closes the workbook and saves it when
		/// saveChanges is true.
		/// </summary>
		public void Close(object saveChanges, object filename, object routeWorkbook)
		{
		}
	}

	public class Sheets
	{
		internal ArrayList list = new ArrayList();
		internal Worksheet active;
		private Workbook book;

		internal Sheets(Workbook book) { this.book = book; }

		// A new sheet goes before the active sheet and becomes active.
		public object Add(object before, object after, object count, object type)
		{
			Worksheet sheet = new Worksheet(this);
			sheet.Name = "Sheet" + (list.Count + 1);
			int index = active == null ? list.Count : list.IndexOf(active);
			list.Insert(index, sheet);
			active = sheet;
			return sheet;
		}

		/// <summary>
		/// This stub accepts only a sheet name; Excel's Sheets also takes a 1-based index.
		/// </summary>
		public object this[object name]
		{
			get
			{
				foreach (Worksheet sheet in list)
					if (sheet.Name == (string)name)
						return sheet;
				throw new ArgumentException("没有工作表：" + name);
			}
		}
	}

	public class Worksheet
	{
		private Sheets owner;
		private Hashtable cells = new Hashtable();
		internal int Rows;
		internal int Columns;

		internal Worksheet(Sheets owner) { this.owner = owner; }

		public string Name;

		public Range Cells { get { return new Range(this, 1, 1, 1, 1); } }

		public Range get_Range(object cell1, object cell2)
		{
			int r1, c1, r2, c2;
			Parse((string)cell1, out r1, out c1);
			if (cell2 is string)
				Parse((string)cell2, out r2, out c2);
			else
			{
				r2 = r1;
				c2 = c1;
			}
			return new Range(this, r1, c1, r2, c2);
		}

		public void Delete()
		{
			owner.list.Remove(this);
			if (owner.active == this)
				owner.active = owner.list.Count > 0 ? (Worksheet)owner.list[0] : null;
		}

		// "B12" -> row 12, column 2
		private static void Parse(string cell, out int row, out int col)
		{
			int i = 0;
			col = 0;
			while (i < cell.Length && char.IsLetter(cell[i]))
				col = col * 26 + (char.ToUpper(cell[i++]) - 'A' + 1);
			row = int.Parse(cell.Substring(i));
		}

		internal void Set(int row, int col, object value)
		{
			cells[row + "," + col] = value;
			Rows = Math.Max(Rows, row);
			Columns = Math.Max(Columns, col);
		}

		internal string Text(int row, int col)
		{
			object value = cells[row + "," + col];
			return value == null ? "" : value.ToString();
		}
	}

	public class Font
	{
		public bool Bold;
	}

	public class Range
	{
		private Worksheet sheet;
		private int row1, col1, row2, col2;

		internal Range(Worksheet sheet, int row1, int col1, int row2, int col2)
		{
			this.sheet = sheet;
			this.row1 = row1;
			this.col1 = col1;
			this.row2 = row2;
			this.col2 = col2;
		}

		public object this[object row, object col]
		{
			get { return new Range(sheet, (int)row, (int)col, (int)row, (int)col); }
		}

		public object Value2
		{
			set
			{
				for (int r = row1; r <= row2; r++)
					for (int c = col1; c <= col2; c++)
						sheet.Set(r, c, value);
			}
		}

		/// <summary>
		/// These formatting members are plain fields that change nothing in the saved output,
		/// unlike Excel, where they format the cells.
		/// </summary>
		public Font Font = new Font();
		public object ColumnWidth;
		public object HorizontalAlignment;
		public object MergeCells;
	}
}
