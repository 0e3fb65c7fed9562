/*
 * Checks the edge rules behind the jobs: refused files and values with their messages, zoom
 * limits, fitting of large images, proportional groups, crop frames, handles, group drags and the
 * answers at closing. Every watcher is set before the step that opens its dialog.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using WLCompositor;
using Xunit;

namespace WLCompositor.Tests
{
	/// <summary>
	/// The rules, branches and error paths the jobs rest on.
	/// </summary>
	public class RuleTests
	{
		/// <summary>
		/// The message a step shows, answered with OK.
		/// </summary>
		static string Shown(Action step)
		{
			// The watcher comes first because the message box blocks the step until answered;
			// Check then surfaces a failure inside the answer.
			string message = null;
			App.OnDialog(box => { message = App.Message(box); App.Press(box, "OK"); });
			step();
			App.Check();
			return message;
		}

		[Fact]
		public void OpenRefusesAFileHoldingOtherTypes()
		{
			MainForm form = App.Start();
			string path = App.Temp("other.wpj");
			using (FileStream st = File.Create(path))
			{
				BinaryFormatter bf = new BinaryFormatter();
				// Starts like a project, a zoom and a colour, but the third value is a Point where
				// an image is expected.
				bf.Serialize(st, 40);
				bf.Serialize(st, Color.White);
				bf.Serialize(st, new Point(1, 2));
			}
			string message = null;
			Action<Form> choose = App.Choose(path);
			App.OnDialog(dialog =>
			{
				// Set inside the file dialog's answer, so the snapshot of open forms already holds
				// that dialog and only the error box that follows is caught.
				App.OnDialog(box => { message = App.Message(box); App.Press(box, "OK"); });
				choose(dialog);
			});
			App.Click(form, "OpP");
			App.Check();
			Assert.Equal("Incorrect project file.", message);
			Assert.Empty(App.Canvas(form).Controls);
			Assert.True(App.Canvas(form).Visible);
			Assert.Equal("Noname - Wallpaper compositor", form.Text);
			form.Dispose();
		}

		[Fact]
		public void CancelledOpenLeavesANewEmptyProject()
		{
			MainForm form = App.Start();
			App.AddImage(form, App.Picture(40, 40, Color.Red));
			string path = App.Temp("kept.wpj");
			App.OnDialog(App.Choose(path));
			App.Click(form, "Soh");
			// The saved project raises no save question, and cancelling the file dialog still
			// leaves an empty unnamed project rather than the saved one.
			App.OnDialog(dialog => App.Press(dialog, "Cancel"));
			App.Click(form, "OpP");
			Assert.Empty(App.Canvas(form).Controls);
			Assert.Equal("Noname - Wallpaper compositor", form.Text);
			Assert.Equal("", form.ProjName);
			form.Dispose();
		}

		[Fact]
		public void SaveOfANamedProjectAsksNothing()
		{
			MainForm form = App.Start();
			MainForm.Slide slide = App.AddImage(form, App.Picture(40, 40, Color.Red));
			string path = App.Temp("named.wpj");
			App.OnDialog(App.Choose(path));
			App.Click(form, "Soh");
			App.Select(slide);
			App.Get<Button>(form, "btRight").PerformClick();
			bool asked = false;
			// No dialog is expected because the project already has a name; disposing the watcher
			// keeps it from catching a later one.
			using (App.OnDialog(d => { asked = true; App.Press(d, "Cancel"); }))
				App.Tool(form, "tbSave");
			Assert.False(asked);
			Assert.True(form.ProjSaved);
			using (FileStream st = File.OpenRead(path))
			{
				BinaryFormatter bf = new BinaryFormatter();
				// Skips the zoom, colour and image; the next value is the left, 10 after one
				// right-arrow press.
				Enumerable.Range(0, 3).Select(i => bf.Deserialize(st)).ToArray();
				Assert.Equal(10, bf.Deserialize(st));
			}
			form.Dispose();
		}

		[Fact]
		public void SaveAsImageWritesTheFormatOfTheChosenFileType()
		{
			MainForm form = App.Start();
			// The file's first bytes by file type; Windows' and Mono's GDI+ have no metafile
			// encoder, so types 5 and 6 (WMF, EMF) are left out.
			var starts = new[] { Tuple.Create(1, "42-4D"), Tuple.Create(2, "FF-D8"), Tuple.Create(3, "47-49-46-38"), Tuple.Create(4, "89-50-4E-47"), Tuple.Create(7, "49-49-2A-00") };
			foreach (var type in starts)
			{
				string path = App.Temp("wallpaper.img");
				App.OnDialog(App.Choose(path, type.Item1));
				App.Click(form, "Simg");
				// Compares as many bytes as the expected text holds: "42-4D" has 5 characters, 5 /
				// 3 + 1 = 2 bytes; an 11-character start gives 4.
				Assert.Equal(type.Item2, BitConverter.ToString(File.ReadAllBytes(path), 0, type.Item2.Length / 3 + 1));
			}
			form.Dispose();
		}

		[Fact]
		public void ZoomStepsSnapToTensWithinTwentyAndTheMaximum()
		{
			MainForm form = App.Start();
			TextBox box = App.Get<TextBox>(form, "ScalEdt");
			int max = App.Get<int>(form, "MaxScal");
			App.Click(form, "ZoomB");
			Assert.Equal(max, form.Scaling);
			App.Type(box, "37");
			// Zooming lands on multiples of ten and not below 20: from 37 it goes to 20, from 20
			// it stays, and from 27 zooming in gives 30.
			App.Click(form, "ZoomM");
			Assert.Equal(20, form.Scaling);
			App.Click(form, "ZoomM");
			Assert.Equal(20, form.Scaling);
			App.Type(box, "27");
			App.Key(form, Keys.Add);
			// The Add key sent to the form leaves the typed 27 in place.
			Assert.Equal(27, form.Scaling);
			App.Click(form, "ZoomB");
			Assert.Equal(30, form.Scaling);
			// Values under 20, over MaxScal or not numbers are refused with a message, and the box
			// goes back to the last accepted 30%.
			Assert.Equal("Incorrect value.", Shown(() => App.Type(box, "19")));
			Assert.Equal("Incorrect value.", Shown(() => App.Type(box, (max + 1) + "%")));
			Assert.Equal("Incorrect value.", Shown(() => App.Type(box, "ten")));
			Assert.Equal("30%", box.Text);
			Assert.Equal(30, form.Scaling);
			form.Dispose();
		}

		[Fact]
		public void ResizingTheWindowFitsTheCanvasToThePane()
		{
			MainForm form = App.Start();
			int start = form.Scaling;
			form.Size = new Size(1270, 1000);
			Application.DoEvents();
			// A larger window raises the zoom, which equals MaxScal afterwards, and the canvas
			// width follows that zoom within a pixel.
			Assert.True(form.Scaling > start);
			Assert.Equal(form.Scaling, App.Get<int>(form, "MaxScal"));
			Assert.InRange(App.Canvas(form).Width, form.TrueWidth * form.Scaling / 100 - 1, form.TrueWidth * form.Scaling / 100 + 1);
			form.Dispose();
		}

		[Fact]
		public void ImagesLargerThanTheCanvasAreShrunkKeepingTheirAspect()
		{
			MainForm form = App.Start();
			Panel canvas = App.Canvas(form);
			int w = canvas.Width, h = canvas.Height;
			MainForm.Slide wide = App.AddImage(form, App.Picture(4000, 1000, Color.Red));
			// A too-wide picture is shrunk to the canvas width keeping 4:1, so 4000 by 1000
			// becomes w by w / 4; a too-tall one to the canvas height.
			Assert.Equal(new Size(w, w / 4), wide.Size);
			MainForm.Slide tall = App.AddImage(form, App.Picture(1000, 4000, Color.Red));
			Assert.Equal(new Size(h / 4, h), tall.Size, new SizeNear());
			MainForm.Slide wideButTall = App.AddImage(form, App.Picture(2600, 2400, Color.Red));
			// 2600 by 2400 is wider than tall, yet its 26:24 aspect is narrower than the canvas's,
			// so height limits it and width is about h * 26 / 24.
			Assert.Equal(h, wideButTall.Height);
			Assert.InRange(wideButTall.Width * 24.0 / 26 / h, 0.98, 1.02);
			form.Dispose();
		}

		class SizeNear : System.Collections.Generic.IEqualityComparer<Size>
		{
			/// <summary>
			/// One pixel of slack absorbs rounding; the constant hash sends every pair to Equals.
			/// </summary>
			public bool Equals(Size a, Size b) { return Math.Abs(a.Width - b.Width) <= 1 && Math.Abs(a.Height - b.Height) <= 1; }
			public int GetHashCode(Size s) { return 0; }
		}

		[Fact]
		public void SaveProportionsRefitsTheShorterSideAndGroupsCount()
		{
			MainForm form = App.Start();
			MainForm.Slide slide = App.AddImage(form, App.Picture(800, 600, Color.Red));
			CheckBox keep = App.Get<CheckBox>(form, "cbPropor");
			App.Select(slide);
			App.ClickOn(keep);
			App.Type(App.Get<TextBox>(form, "tbWidth"), "200");
			App.Type(App.Get<TextBox>(form, "tbHeight"), "100");
			// Checking the box again refits the height from the width by the picture's aspect: 200
			// * 600 / 800 = 150.
			App.ClickOn(keep);
			Assert.True(slide.Proportional);
			Assert.Equal(new Size(200, 150), slide.Size);
			Assert.Equal("150", App.Get<TextBox>(form, "tbHeight").Text);
			App.AddImage(form, App.Picture(40, 40, Color.Red));
			App.Click(form, "MSelA");
			// Both slides are proportional, so the shared box shows Checked; one click clears the
			// flag on all and the count drops to 0.
			Assert.Equal(CheckState.Checked, keep.CheckState);
			App.ClickOn(keep);
			Assert.Equal(0, form.PropCount);
			Assert.True(App.Canvas(form).Controls.Cast<MainForm.Slide>().All(s => !s.Proportional));
			form.Dispose();
		}

		[Fact]
		public void PropertyPanelRefusesBadValuesAndRestoresTheBox()
		{
			MainForm form = App.Start();
			MainForm.Slide slide = App.AddImage(form, App.Picture(100, 100, Color.Red));
			App.Select(slide);
			TextBox left = App.Get<TextBox>(form, "tbLeft");
			// Left must keep part of the slide on the canvas: minus its width is too small, the
			// canvas width too big, and 1 - width, one pixel in, is accepted below.
			Assert.Equal("Value too small.", Shown(() => App.Type(left, (-slide.Width).ToString())));
			Assert.Equal("0", left.Text);
			Assert.Equal("Value too big.", Shown(() => App.Type(left, App.Canvas(form).Width.ToString())));
			Assert.Equal("Value too small.", Shown(() => App.Type(App.Get<TextBox>(form, "tbTop"), (-slide.Height).ToString())));
			Assert.Equal("Value too big.", Shown(() => App.Type(App.Get<TextBox>(form, "tbTop"), App.Canvas(form).Height.ToString())));
			Assert.Equal("Incorrect value.", Shown(() => App.Type(App.Get<TextBox>(form, "tbWidth"), "0")));
			Assert.Equal("Incorrect value.", Shown(() => App.Type(App.Get<TextBox>(form, "tbHeight"), "-3")));
			Assert.Equal("Incorrect value.", Shown(() => App.Type(left, "left")));
			Assert.Equal("0", left.Text);
			Assert.Equal(new Rectangle(0, 0, 40, 40), slide.Bounds);
			App.Type(left, (1 - slide.Width).ToString());
			Assert.Equal(1 - slide.Width, slide.Left);
			form.Dispose();
		}

		[Fact]
		public void CropIgnoresSmallFramesFollowsLeftwardDragsAndCancels()
		{
			MainForm form = App.Start();
			MainForm.Slide small = App.AddImage(form, App.Picture(200, 100, Color.Red));
			MainForm.Slide other = App.AddImage(form, App.Picture(200, 100, Color.Red));
			App.Click(form, "MCr");
			// A 4 by 20 frame is expected to be dropped, so the first slide keeps its size after
			// cropping.
			App.Drag(small, 10, 10, 14, 30);
			// A drag up and left becomes a frame from its smaller corner: 30, 20 to 10, 5 gives
			// 10, 5, 20 by 15.
			App.Drag(other, 30, 20, 10, 5);
			Assert.Equal(new Rectangle(10, 5, 20, 15), other.CropFrame.Bounds);
			App.Click(form, "Crp");
			Assert.Equal(new Size(80, 40), small.Size);
			Assert.Equal(new Rectangle(10, 5, 20, 15), other.Bounds);
			App.Tool(form, "tbCrop");
			App.Drag(small, 10, 10, 40, 30);
			// Cancelling keeps the slide, disposes its frame, leaves crop mode and releases the
			// toolbar button.
			App.Get<Button>(form, "btCancl").PerformClick();
			Assert.Equal(new Size(80, 40), small.Size);
			Assert.True(small.CropFrame.IsDisposed);
			Assert.False(form.CropFlag);
			Assert.False(App.Get<ToolBarButton>(form, "tbCrop").Pushed);
			form.Dispose();
		}

		[Fact]
		public void HandlesOnlyEnlargeSlidesUnderFiftyPixels()
		{
			MainForm form = App.Start();
			MainForm.Slide slide = App.AddImage(form, App.Picture(100, 100, Color.Red));
			App.Select(slide);
			App.ClickOn(App.Get<CheckBox>(form, "cbPropor"));
			Control bottom = App.Get<Control>(slide, "BottomSplit");
			App.Mouse(bottom, "Down", 3, 3);
			// Moving the bottom handle up 10 leaves the 40-pixel slide alone; moving it down 10
			// from the press adds 10.
			App.Mouse(bottom, "Move", 3, -7);
			Assert.Equal(new Size(40, 40), slide.Size);
			App.Mouse(bottom, "Move", 3, 13);
			App.Mouse(bottom, "Up", 3, 13);
			Assert.Equal(new Size(40, 50), slide.Size);
			form.Dispose();
		}

		[Fact]
		public void DraggingASelectedSlideMovesTheGroup()
		{
			MainForm form = App.Start();
			string path = App.Picture(40, 40, Color.Red);
			MainForm.Slide first = App.AddImage(form, path);
			MainForm.Slide second = App.AddImage(form, path);
			App.Click(form, "SelA");
			// With both selected, dragging second by 20, 10 moves both slides from 0, 0 and keeps
			// both selected.
			App.Mouse(second, "Down", 5, 5);
			App.Mouse(second, "Move", 25, 15);
			Assert.Equal(2, form.SelectedSlides.Count);
			Assert.Equal(new[] { new Point(20, 10), new Point(20, 10) }, new[] { first.Location, second.Location });
			Assert.False(form.ProjSaved);
			form.Dispose();
		}

		[Fact]
		public void ClosingWithNoDiscardsAndWithCancelStays()
		{
			MainForm form = App.Start();
			App.AddImage(form, App.Picture(40, 40, Color.Red));
			bool closing = false;
			// Cancel at the save question keeps the window open and the project unsaved.
			App.OnDialog(box => App.Press(box, "Cancel"));
			form.Close();
			App.Check();
			Assert.False(form.IsDisposed);
			Assert.False(form.ProjSaved);
			IDisposable unexpected = null;
			// Yes then Cancel in the save dialog also keeps the window; the watcher for a closing
			// dialog must never fire and is disposed.
			App.OnDialog(box =>
			{
				App.OnDialog(save =>
				{
					unexpected = App.OnDialog(cl => { closing = true; App.Press(cl, "OK"); });
					App.Press(save, "Cancel");
				});
				App.Press(box, "Yes");
			});
			form.Close();
			App.Check();
			unexpected.Dispose();
			Assert.False(closing);
			Assert.False(form.IsDisposed);
			// No discards the project, shows ClForm and lets the window close.
			App.OnDialog(box =>
			{
				App.OnDialog(cl => { closing = cl == MainForm.ClForm; App.Press(cl, "OK"); });
				App.Press(box, "No");
			});
			form.Close();
			App.Check();
			Assert.True(closing);
			Assert.True(form.IsDisposed);
			Assert.False(form.ProjSaved);
		}
	}
}
