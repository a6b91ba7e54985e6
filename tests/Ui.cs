using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Spus.Tests
{
	// Drives forms through their own handlers: private members by name, and message boxes answered
	// on a background watcher, as a user would answer them.
	static class Ui
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		public static object Call(object target, string method, params object[] args)
		{
			Type t = target as Type ?? target.GetType();
			for (; t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(All | BindingFlags.DeclaredOnly))
					if (m.Name == method && m.GetParameters().Length == args.Length)
						return m.Invoke(target is Type ? null : target, args);
			}
			throw new MissingMethodException(method);
		}

		// A handler that takes (sender, EventArgs).
		public static void Click(object target, string handler)
		{
			Call(target, handler, null, EventArgs.Empty);
		}

		public static T Get<T>(object target, string field)
		{
			Type t = target as Type ?? target.GetType();
			for (; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, All | BindingFlags.DeclaredOnly);
				if (f != null)
					return (T)f.GetValue(target is Type ? null : target);
			}
			throw new MissingFieldException(field);
		}

		public static void Set(object target, string field, object value)
		{
			Type t = target as Type ?? target.GetType();
			for (; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, All | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					f.SetValue(target is Type ? null : target, value);
					return;
				}
			}
			throw new MissingFieldException(field);
		}

		// Pumps the message loop until the condition holds or the time runs out.
		public static bool Wait(Func<bool> done, int seconds)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return done();
		}

		// The texts of the message boxes (or the titles of other dialogs) shown so far, each answered
		// with Answer (a dialog with OK).
		public static readonly List<string> Shown = new List<string>();
		public static DialogResult Answer = DialogResult.OK;
		// The file name typed into a file dialog, and the one the dialog suggested before.
		public static string SaveAs;
		public static string Suggested;
		static Thread watcher;

		public static void AnswerMessageBoxes(DialogResult answer)
		{
			lock (Shown)
			{
				Shown.Clear();
				Answer = answer;
			}
			if (watcher != null)
				return;
			watcher = new Thread(() =>
			{
				while (true)
				{
					Thread.Sleep(50);
					try
					{
						foreach (Form f in new List<Form>(EnumerateForms()))
						{
							if (f.GetType().Name == "DialogForm" && SaveAs != null && f.Visible && f.Tag as string != "answered")
							{
								// a file dialog: the user types the file name and presses Save
								f.Tag = "answered";
								object dialog = Get<object>(f, "owner");
								f.BeginInvoke(new MethodInvoker(() =>
								{
									Suggested = Get<ComboBox>(dialog, "fileNameComboBox").Text;
									Get<ComboBox>(dialog, "fileNameComboBox").Text = SaveAs;
									Call(dialog, "OnClickOpenSaveButton", dialog, EventArgs.Empty);
								}));
								continue;
							}
							bool box = f.GetType().Name == "MessageBoxForm";
							if (!(box || f.Modal) || !f.Visible || f.Tag as string == "answered")
								continue;
							f.Tag = "answered";
							f.BeginInvoke(new MethodInvoker(() =>
							{
								lock (Shown)
									Shown.Add(box ? Get<string>(f, "msgbox_text") : f.Text);
								f.DialogResult = box ? Answer : DialogResult.OK;
							}));
						}
					}
					catch (Exception) { }
				}
			});
			watcher.IsBackground = true;
			watcher.Start();
		}

		static IEnumerable<Form> EnumerateForms()
		{
			foreach (Form f in Application.OpenForms)
				yield return f;
		}
	}
}
