using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WLCompositor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WLCompositor.Tests
{
	/// <summary>
	/// Starts the program's windows as Main does and reaches their parts as a user does.
	/// </summary>
	static class App
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		public static MainForm Start()
		{
			MainForm.AbDialog = new AbForm();
			MainForm.ClForm = new CloseForm();
			MainForm form = new MainForm();
			form.Show();
			Application.DoEvents();
			return form;
		}

		public static T Get<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, Any).GetValue(owner);
		}

		public static void Click(MainForm form, string menuItem)
		{
			Get<MenuItem>(form, menuItem).PerformClick();
			Application.DoEvents();
			Check();
		}

		/// <summary>
		/// Clicks a toolbar button with the mouse.
		/// </summary>
		public static void Tool(MainForm form, string button)
		{
			ToolBar bar = Get<ToolBar>(form, "MainToolBar");
			Rectangle r = Get<ToolBarButton>(form, button).Rectangle;
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
			typeof(Control).GetMethod("OnMouseDown", Any).Invoke(bar, new object[] { e });
			typeof(Control).GetMethod("OnMouseUp", Any).Invoke(bar, new object[] { e });
			Application.DoEvents();
			Check();
		}

		[DllImport("libc")] static extern int dup(int fd);
		[DllImport("libc")] static extern int dup2(int fd, int to);
		[DllImport("libc")] static extern int open(string path, int flags);
		[DllImport("libc")] static extern int close(int fd);

		/// <summary>
		/// What native code prints on the standard output while act runs.
		/// </summary>
		public static string Printed(Action act)
		{
			string file = Path.GetTempFileName();
			int saved = dup(1);
			int fd = open(file, 1);
			dup2(fd, 1);
			close(fd);
			try
			{
				act();
			}
			finally
			{
				dup2(saved, 1);
				close(saved);
			}
			return File.ReadAllText(file);
		}

		/// <summary>
		/// What went wrong while a dialog was answered, if anything.
		/// </summary>
		public static Exception Failure;

		public static void Check()
		{
			Exception e = Failure;
			Failure = null;
			if (e != null) throw new Exception("Answering a dialog failed", e);
		}

		/// <summary>
		/// The text a message box shows.
		/// </summary>
		public static string Message(Form box)
		{
			return (string)box.GetType().GetField("msgbox_text", Any).GetValue(box);
		}

		/// <summary>
		/// Runs answer on the next modal dialog that opens other than the known ones, while the
		/// program waits on it in its own message loop.
		/// </summary>
		public static void OnDialog(Action<Form> answer)
		{
			Form[] before = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray();
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && !before.Contains(f));
				if (dialog == null) return;
				timer.Stop();
				timer.Dispose();
				try
				{
					answer(dialog);
				}
				catch (Exception e)
				{
					// Left open, the dialog would hold the test forever.
					Failure = e;
					dialog.Close();
				}
			};
			timer.Start();
		}

		static System.Collections.Generic.IEnumerable<Control> All(Control parent)
		{
			foreach (Control child in parent.Controls)
			{
				yield return child;
				foreach (Control inner in All(child)) yield return inner;
			}
		}

		/// <summary>
		/// Presses the dialog's button whose caption is text, as a user does.
		/// </summary>
		public static void Press(Form dialog, string text)
		{
			All(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
		}

		/// <summary>
		/// Answers a file dialog: the file type picked (1-based, 0 leaves it), the full path typed
		/// into the file name box, then Open or Save pressed.
		/// </summary>
		public static Action<Form> Choose(string path, int filter = 0)
		{
			return dialog =>
			{
				ComboBox[] boxes = All(dialog).OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ToArray();
				if (filter > 0) boxes.First(c => c.DropDownStyle == ComboBoxStyle.DropDownList).SelectedIndex = filter - 1;
				boxes.First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
				All(dialog).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
			};
		}

		/// <summary>
		/// An image file of the given size in a fresh folder.
		/// </summary>
		public static string Picture(int width, int height, Color color)
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, "picture.png");
			using (Bitmap bmp = new Bitmap(width, height))
			{
				using (Graphics g = Graphics.FromImage(bmp)) g.Clear(color);
				bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
			}
			return path;
		}

		/// <summary>
		/// Edit > Add image with the file dialog answered; returns the new slide.
		/// </summary>
		public static MainForm.Slide AddImage(MainForm form, string path)
		{
			OnDialog(Choose(path));
			Click(form, "MAddI");
			return (MainForm.Slide)Canvas(form).Controls[0];
		}

		public static Panel Canvas(MainForm form)
		{
			return Get<Panel>(form, "Wallpaper");
		}
	}
}
