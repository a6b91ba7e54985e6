// Stand-in for System.Data.OleDb with the Jet 4.0 provider (Access sp.mdb), which Mono does not have.
// Written over Mono.Data.Sqlite; only the members that SPHandle and DBDal call. Compiled as source into
// the assemblies that use OleDb, where it takes the place of System.Data's classes (warning CS0436).
// It keeps Jet's behaviour where the code relies on it: parameters bound by position in the order added,
// #date# literals, and ALTER TABLE ... ALTER COLUMN (SQLite does not limit text length, so it does nothing).
// Text compares without regard to case through the schema's COLLATE NOCASE (010 sp.sql).
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public enum OleDbType
	{
		Integer,
		VarChar,
		LongVarChar,
		Date
	}

	public class OleDbConnection : IDisposable
	{
		internal SqliteConnection inner;

		public OleDbConnection(string connectionString)
		{
			string file = "";
			foreach (string part in connectionString.Split(';'))
			{
				int eq = part.IndexOf('=');
				if (eq > 0 && part.Substring(0, eq).Trim().ToLower() == "data source")
					file = part.Substring(eq + 1).Trim();
			}
			if (System.IO.Path.DirectorySeparatorChar == '/')
				file = file.Replace('\\', '/');
			inner = new SqliteConnection("Data Source=" + file + ";FailIfMissing=True");
		}

		public void Open() { inner.Open(); }

		public void Close() { inner.Close(); }

		public void Dispose() { inner.Dispose(); }

		public OleDbCommand CreateCommand()
		{
			OleDbCommand cmd = new OleDbCommand();
			cmd.Connection = this;
			return cmd;
		}
	}

	public class OleDbParameter
	{
		public string ParameterName;
		public OleDbType OleDbType;
		public object Value;

		public OleDbParameter(string name, OleDbType type)
		{
			ParameterName = name;
			OleDbType = type;
		}
	}

	public class OleDbParameterCollection
	{
		internal ArrayList items = new ArrayList();

		public OleDbParameter Add(OleDbParameter p)
		{
			items.Add(p);
			return p;
		}

		public OleDbParameter Add(string name, OleDbType type)
		{
			return Add(new OleDbParameter(name, type));
		}

		public OleDbParameter AddWithValue(string name, object value)
		{
			// Values other than DateTime are marked VarChar here; the real AddWithValue infers the
			// type from the value, such as Integer for an int.
			OleDbParameter p = new OleDbParameter(name, value is DateTime ? OleDbType.Date : OleDbType.VarChar);
			p.Value = value;
			return Add(p);
		}

		public void Clear() { items.Clear(); }
	}

	public class OleDbCommand
	{
		public OleDbConnection Connection;
		public string CommandText;
		public OleDbParameterCollection Parameters = new OleDbParameterCollection();

		static readonly Regex DateLiteral = new Regex("#([^#']*)#");
		static readonly Regex DateText = new Regex(@"^\d{4}[-/.]\d{1,2}[-/.]\d{1,2}([ T]\d{1,2}:\d{1,2}(:\d{1,2})?)?$");
		static readonly Regex AlterColumn = new Regex(@"^\s*alter\s+table\s+\S+\s+alter\s+column\s", RegexOptions.IgnoreCase);

		internal static string JetDate(object value)
		{
			DateTime d = value is DateTime ? (DateTime)value : DateTime.Parse(value.ToString().Trim(), CultureInfo.InvariantCulture);
			return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		// Jet binds each parameter marker, named or '?', to the next parameter added.
		internal SqliteCommand Build()
		{
			StringBuilder sql = new StringBuilder();
			string text = DateLiteral.Replace(CommandText, m => "'" + JetDate(m.Groups[1].Value) + "'");
			int marker = 0;
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				if (ch == '\'')
				{
					int end = i + 1;
					while (end < text.Length)
					{
						if (text[end] == '\'' && end + 1 < text.Length && text[end + 1] == '\'')
							end++;
						else if (text[end] == '\'')
							break;
						end++;
					}
					end = Math.Min(end, text.Length - 1);
					sql.Append(text, i, end - i + 1);
					i = end;
				}
				else if (ch == '?' || (ch == '@' && i + 1 < text.Length && (char.IsLetterOrDigit(text[i + 1]) || text[i + 1] == '_')))
				{
					if (ch == '@')
						while (i + 1 < text.Length && (char.IsLetterOrDigit(text[i + 1]) || text[i + 1] == '_'))
							i++;
					sql.Append('?');
					marker++;
				}
				else
					sql.Append(ch);
			}
			if (marker > Parameters.items.Count)
				throw new InvalidOperationException("No value given for one or more required parameters.");

			SqliteCommand cmd = Connection.inner.CreateCommand();
			cmd.CommandText = sql.ToString();
			for (int i = 0; i < marker; i++)
			{
				OleDbParameter p = (OleDbParameter)Parameters.items[i];
				object v = p.Value == null ? DBNull.Value : p.Value;
				// Besides date-typed parameters, any string that looks like a date is rewritten as
				// yyyy-MM-dd HH:mm:ss; real OleDb passes such text unchanged.
				if (v != DBNull.Value && (p.OleDbType == OleDbType.Date || v is DateTime || (v is string && DateText.IsMatch(((string)v).Trim()))))
					v = JetDate(v);
				SqliteParameter sp = new SqliteParameter();
				sp.Value = v;
				cmd.Parameters.Add(sp);
			}
			return cmd;
		}

		public OleDbDataReader ExecuteReader()
		{
			return ExecuteReader(CommandBehavior.Default);
		}

		public OleDbDataReader ExecuteReader(CommandBehavior behavior)
		{
			return new OleDbDataReader(Build().ExecuteReader(behavior));
		}

		public int ExecuteNonQuery()
		{
			if (AlterColumn.IsMatch(CommandText))
				return 0;
			return Build().ExecuteNonQuery();
		}

		public object ExecuteScalar()
		{
			return Build().ExecuteScalar();
		}
	}

	public class OleDbDataReader
	{
		internal SqliteDataReader inner;

		internal OleDbDataReader(SqliteDataReader reader) { inner = reader; }

		public bool Read() { return inner.Read(); }

		public void Close() { inner.Close(); }

		public object this[string name] { get { return inner[name]; } }

		public object this[int i] { get { return inner[i]; } }

		public object GetValue(int i) { return inner.GetValue(i); }

		/// <summary>
		/// GetString, GetInt32 and GetByte convert whatever value is stored; the real reader throws
		/// InvalidCastException when the column is not of that type.
		/// </summary>
		public string GetString(int i) { return Convert.ToString(inner.GetValue(i)); }

		public int GetInt32(int i) { return Convert.ToInt32(inner.GetValue(i)); }

		public byte GetByte(int i) { return Convert.ToByte(inner.GetValue(i)); }

		public bool IsDBNull(int i) { return inner.IsDBNull(i); }
	}

	public class OleDbDataAdapter
	{
		public OleDbCommand SelectCommand;

		public OleDbDataAdapter(OleDbCommand cmd) { SelectCommand = cmd; }

		public OleDbDataAdapter(string sql, OleDbConnection conn)
		{
			SelectCommand = conn.CreateCommand();
			SelectCommand.CommandText = sql;
		}

		/// <summary>
		/// This stub needs the connection already open and adds a new table on each call. The real
		/// adapter opens and closes a closed connection by itself and fills an existing table named
		/// Table.
		/// </summary>
		public int Fill(DataSet ds)
		{
			DataTable table = new DataTable("Table");
			using (SqliteDataReader reader = SelectCommand.Build().ExecuteReader())
				table.Load(reader);
			ds.Tables.Add(table);
			return table.Rows.Count;
		}
	}
}
