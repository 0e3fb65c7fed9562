/*
 * Checks that setting the wallpaper, visiting the site and opening help each reach the host: the
 * first two by what App.Printed captures from standard output, the last by finding the help
 * viewer's process.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WLCompositor;
using Xunit;

namespace WLCompositor.Tests
{
	/// <summary>
	/// The jobs that call Windows, here its stand-ins beside the program.
	/// </summary>
	public class HostTests
	{
		[Fact]
		public void SetWallpaperWritesTheCanvasAndHandsItOn()
		{
			MainForm form = App.Start();
			App.AddImage(form, App.Picture(400, 300, Color.Red));
			string path = AppDomain.CurrentDomain.BaseDirectory + "WLC image.bmp";
			// Deleting any earlier file makes sure the bitmap read below is one this click wrote.
			File.Delete(path);
			string printed = App.Printed(() => App.Tool(form, "tbSet"));
			Assert.Contains("wallpaper " + path, printed);
			using (Bitmap bmp = new Bitmap(path))
			{
				Assert.Equal(new Size(form.TrueWidth, form.TrueHeight), bmp.Size);
				// At full size the 400 by 300 picture fills pixels 0 to 399 across and 0 to 299
				// down, so the next pixel diagonally is the white background.
				Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(399, 299).ToArgb());
				Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(400, 300).ToArgb());
			}
			form.Dispose();
		}

		[Fact]
		public void VisitOurSiteOpensTheAddress()
		{
			MainForm form = App.Start();
			string printed = App.Printed(() => App.Tool(form, "tbSite"));
			Assert.Contains("open http:\\\\www.desktop-images.example", printed);
			form.Dispose();
		}

		[Fact]
		public void HelpIndexOpensTheHelpFile()
		{
			// The help file name read at the end is relative, so it has to resolve in the base
			// directory.
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			MainForm form = App.Start();
			App.Click(form, "menuIndex");
			Process viewer = null;
			for (int i = 0; i < 50 && viewer == null; i++)
			{
				System.Threading.Thread.Sleep(100);
				// Under Mono the name may be the viewer's full path, and a process that ends while
				// it is read has none.
				viewer = Process.GetProcesses().FirstOrDefault(p =>
				{
					try { return p.ProcessName.EndsWith("xchm"); }
					catch (InvalidOperationException) { return false; }
				});
			}
			Assert.NotNull(viewer);
			// The command line is read before Kill, while the process still exists.
			string args = File.ReadAllText("/proc/" + viewer.Id + "/cmdline");
			viewer.Kill();
			Assert.Contains("VelroNor.chm", args);
			Assert.Equal("ITSF", new string(File.ReadAllText("VelroNor.chm").Take(4).ToArray()));
			form.Dispose();
		}
	}
}
