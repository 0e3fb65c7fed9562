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
			Mouse(bar, "Down", r.X + r.Width / 2, r.Y + r.Height / 2);
			Mouse(bar, "Up", r.X + r.Width / 2, r.Y + r.Height / 2);
			Application.DoEvents();
			Check();
		}

		/// <summary>
		/// A mouse button pressed ("Down"), moved with ("Move") or released ("Up") on a control.
		/// </summary>
		public static void Mouse(Control control, string what, int x, int y, MouseButtons button = MouseButtons.Left)
		{
			Raise(control, "OnMouse" + what, new MouseEventArgs(button, 1, x, y, 0));
		}

		/// <summary>
		/// A mouse button pressed at x, y on a control, moved to toX, toY and released there.
		/// </summary>
		public static void Drag(Control control, int x, int y, int toX, int toY)
		{
			Mouse(control, "Down", x, y);
			Mouse(control, "Move", toX, toY);
			Mouse(control, "Up", toX, toY);
		}

		/// <summary>
		/// A control clicked.
		/// </summary>
		public static void ClickOn(Control control)
		{
			Raise(control, "OnClick", EventArgs.Empty);
		}

		/// <summary>
		/// A key pressed while control or the control focused within it is focused, delivered as the
		/// message loop does: WM_KEYDOWN to its PreProcessMessage, then, when that does not take it,
		/// to its window procedure.
		/// </summary>
		public static void Key(Control control, Keys key)
		{
			while (control is ContainerControl container && container.ActiveControl != null)
				control = container.ActiveControl;
			var message = System.Windows.Forms.Message.Create(control.Handle, 0x100, (IntPtr)key, IntPtr.Zero);
			if (!control.PreProcessMessage(ref message))
				Raise(control, "WndProc", message);
		}

		/// <summary>
		/// Text typed into a box, then Enter.
		/// </summary>
		public static void Type(TextBox box, string text)
		{
			box.Focus();
			Application.DoEvents();
			box.Text = text;
			Key(box, Keys.Enter);
		}

		static void Raise(Control control, string method, object argument)
		{
			try
			{
				typeof(Control).GetMethod(method, Any).Invoke(control, new object[] { argument });
			}
			catch (TargetInvocationException x)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(x.InnerException).Throw();
			}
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
		/// program waits on it in its own message loop. Disposing the result stops the watch.
		/// </summary>
		public static IDisposable OnDialog(Action<Form> answer)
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
					SettleThumbnails(dialog);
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
			return timer;
		}

		/// <summary>
		/// Mono's file dialog makes thumbnails of the pictures in the folder it shows on a thread
		/// that, under a lock, waits for this thread to draw each one; closing the dialog takes the
		/// same lock and so deadlocks while that thread waits. Before the dialog is answered, the
		/// thread is told to stop, and the drawing it waits for is done until the lock stays free.
		/// A dialog opens in the folder of the file it last chose, which may hold pictures.
		/// </summary>
		static void SettleThumbnails(Form dialog)
		{
			Control view = All(dialog).FirstOrDefault(c => c.GetType().Name == "MWFFileView");
			object creator = view == null ? null : view.GetType().GetField("thumbCreator", Any).GetValue(view);
			if (creator == null) return;
			creator.GetType().GetField("stopped", Any).SetValue(creator, true);
			object thumbnailLock = creator.GetType().GetField("lockobject", Any).GetValue(creator);
			for (int free = 0; free < 3; )
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
				if (System.Threading.Monitor.TryEnter(thumbnailLock))
				{
					System.Threading.Monitor.Exit(thumbnailLock);
					free++;
				}
				else free = 0;
			}
		}

		public static System.Collections.Generic.IEnumerable<Control> All(Control parent)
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
			// The dialog opens in the program's folders, here an empty one, unless it chose a file
			// before.
			MainForm.PicturePath = MainForm.ProjectsPath = Path.GetDirectoryName(Temp("none"));
			return dialog =>
			{
				ComboBox[] boxes = All(dialog).OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ToArray();
				if (filter > 0) boxes.First(c => c.DropDownStyle == ComboBoxStyle.DropDownList).SelectedIndex = filter - 1;
				boxes.First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
				All(dialog).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
			};
		}

		/// <summary>
		/// A path for a file of that name in a fresh folder.
		/// </summary>
		public static string Temp(string name)
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, name);
		}

		/// <summary>
		/// An image file of the given size, its left half in one colour and its right half in another.
		/// </summary>
		public static string Picture(int width, int height, Color left, Color right)
		{
			string path = Temp("picture.png");
			using (Bitmap bmp = new Bitmap(width, height))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.Clear(right);
					g.FillRectangle(new SolidBrush(left), 0, 0, width / 2, height);
				}
				bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
			}
			return path;
		}

		public static string Picture(int width, int height, Color color)
		{
			return Picture(width, height, color, color);
		}

		/// <summary>
		/// Edit > Add image (or another menu item) with the file dialog answered; returns the new slide.
		/// </summary>
		public static MainForm.Slide AddImage(MainForm form, string path, string menuItem = "MAddI")
		{
			OnDialog(Choose(path));
			Click(form, menuItem);
			return (MainForm.Slide)Canvas(form).Controls[Canvas(form).Controls.Count - 1];
		}

		/// <summary>
		/// A slide clicked, which selects it alone.
		/// </summary>
		public static void Select(MainForm.Slide slide)
		{
			Mouse(slide, "Down", 1, 1);
			Mouse(slide, "Up", 1, 1);
		}

		/// <summary>
		/// Runs act with Ctrl held down, as Mono's X11 keyboard state records it.
		/// </summary>
		public static void WithCtrl(Action act)
		{
			Type x11 = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11");
			byte[] keys = Get<byte[]>(x11.GetField("Keyboard", Any).GetValue(null), "key_state_table");
			keys[(int)Keys.ControlKey] = 0x80;
			try
			{
				act();
			}
			finally
			{
				keys[(int)Keys.ControlKey] = 0;
			}
		}

		/// <summary>
		/// A colour clicked in the colour list.
		/// </summary>
		public static void Pick(MainForm form, string colour)
		{
			ListView list = Get<ListView>(form, "ColorsLst");
			list.SelectedItems.Clear();
			list.Items.Cast<ListViewItem>().First(i => i.Text == colour).Selected = true;
			ClickOn(list);
		}

		public static Panel Canvas(MainForm form)
		{
			return Get<Panel>(form, "Wallpaper");
		}
	}
}
