/*
 * Drives each user job end to end on a fresh MainForm and reads the result back from the canvas,
 * the property boxes, saved files or bitmaps. Dialogs are answered by App.OnDialog watchers set
 * before the click that opens them, because a modal dialog runs its own message loop and the click
 * does not return until it closes. Most sizes are checked against Scaling and TrueWidth, since
 * on-screen sizes are image or wallpaper pixels times the zoom percentage.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using WLCompositor;
using Xunit;

namespace WLCompositor.Tests
{
	/// <summary>
	/// One test a job of ../shared/jobs.md, through the menus, buttons and keys a user reaches.
	/// </summary>
	public class JobTests
	{
		/// <summary>
		/// Index 0 is the front: bringing a slide to front moves it to index 0.
		/// </summary>
		static MainForm.Slide[] Slides(MainForm form)
		{
			return App.Canvas(form).Controls.Cast<MainForm.Slide>().ToArray();
		}

		[Fact]
		public void StartShowsToolbarZoomAndAbout()
		{
			MainForm form = App.Start();
			ToolBar bar = App.Get<ToolBar>(form, "MainToolBar");
			Assert.Equal(12, bar.Buttons.Count);
			Assert.Equal(13, App.Get<ImageList>(form, "ImageLst").Images.Count);
			Assert.All(bar.Buttons.Cast<ToolBarButton>(), b => Assert.True(b.ImageIndex >= 0 && b.ImageIndex < 13 && b.ToolTipText != ""));
			Assert.NotNull(App.Get<Button>(form, "btUp").Image);
			Assert.NotNull(form.Icon);
			Assert.Equal(140, App.Get<ListView>(form, "ColorsLst").Items.Count);
			Assert.Equal(form.Scaling + "%", App.Get<TextBox>(form, "ScalEdt").Text);
			Assert.Equal(form.TrueWidth * form.Scaling / 100, App.Canvas(form).Width);
			// About is opened twice to show that once OK hides it, the same instance set in
			// App.Start can be shown again.
			for (int i = 0; i < 2; i++)
			{
				bool shown = false;
				App.OnDialog(d => { shown = d == MainForm.AbDialog; App.Press(d, "OK"); });
				App.Click(form, "Abt");
				Assert.True(shown);
				Assert.False(MainForm.AbDialog.Visible);
			}
			form.Dispose();
		}

		[Fact]
		public void NewProjectEmptiesTheCanvasAfterTheSaveQuestion()
		{
			MainForm form = App.Start();
			App.AddImage(form, App.Picture(40, 30, Color.Red));
			// Picking a colour only previews it; SetBut puts it on the canvas, so the new project
			// must bring back white.
			App.Pick(form, "Blue");
			App.Get<Button>(form, "SetBut").PerformClick();
			string question = null;
			App.OnDialog(box => { question = App.Message(box); App.Press(box, "No"); });
			App.Click(form, "NewProj");
			Assert.Equal("Project not saved. Save project?", question);
			Assert.Empty(App.Canvas(form).Controls);
			Assert.Equal(Color.White, App.Canvas(form).BackColor);
			Assert.Equal("Noname - Wallpaper compositor", form.Text);
			form.Dispose();
		}

		[Fact]
		public void AddImageAtItsSizeTimesZoomAndAtTheContextMenuPoint()
		{
			MainForm form = App.Start();
			string path = App.Picture(100, 50, Color.Red);
			MainForm.Slide slide = App.AddImage(form, path);
			// Slides are sized as image pixels times the zoom: 100 by 50 at 40% gives 40 by 20,
			// which is Scaling by Scaling / 2.
			Assert.Equal(new Rectangle(0, 0, form.Scaling, form.Scaling / 2), slide.Bounds);
			// A right-button press on the canvas records the point where AImage then places the
			// new image.
			App.Mouse(App.Canvas(form), "Down", 30, 20, MouseButtons.Right);
			Assert.Equal(new Point(30, 20), App.AddImage(form, path, "AImage").Location);
			form.Dispose();
		}

		[Fact]
		public void SaveAsksForANameAndWritesTheProject()
		{
			MainForm form = App.Start();
			MainForm.Slide slide = App.AddImage(form, App.Picture(100, 50, Color.Red));
			App.Select(slide);
			App.Type(App.Get<TextBox>(form, "tbLeft"), "30");
			string path = App.Temp("layout.wpj");
			App.OnDialog(App.Choose(path));
			App.Tool(form, "tbSave");
			using (FileStream st = File.OpenRead(path))
			{
				BinaryFormatter bf = new BinaryFormatter();
				// The project holds, in order, the zoom, the background colour, then for each
				// slide its image followed by left, top, width, height and the proportional flag;
				// the last check shows nothing follows.
				Assert.Equal(form.Scaling, bf.Deserialize(st));
				Assert.Equal(Color.White, bf.Deserialize(st));
				Assert.Equal(new Size(100, 50), ((Image)bf.Deserialize(st)).Size);
				// Width and height are saved as shown at the current zoom, and a freshly added
				// slide is proportional.
				Assert.Equal(new object[] { 30, 0, slide.Width, slide.Height, true }, Enumerable.Range(0, 5).Select(i => bf.Deserialize(st)));
				Assert.Equal(st.Length, st.Position);
			}
			Assert.Equal("layout.wpj - Wallpaper compositor", form.Text);
			Assert.True(form.ProjSaved);
			form.Dispose();
		}

		[Fact]
		public void OpenProjectBringsTheLayoutBackAtTheCurrentZoom()
		{
			MainForm form = App.Start();
			MainForm.Slide front = App.AddImage(form, App.Picture(100, 50, Color.Red));
			MainForm.Slide back = App.AddImage(form, App.Picture(60, 60, Color.Green));
			App.Select(front);
			App.Type(App.Get<TextBox>(form, "tbLeft"), "40");
			App.Type(App.Get<TextBox>(form, "tbTop"), "20");
			// Only the front slide loses its proportional flag, which gives the false, true pair
			// checked after opening.
			App.ClickOn(App.Get<CheckBox>(form, "cbPropor"));
			App.Pick(form, "Blue");
			App.Get<Button>(form, "SetBut").PerformClick();
			string path = App.Temp("layout.wpj");
			App.OnDialog(App.Choose(path));
			App.Click(form, "SohA");
			App.Click(form, "ZoomM");
			// Bounds are taken after zooming, so matching them after opening shows the layout is
			// rescaled from the zoom it was saved at to the current one.
			Rectangle[] expected = Slides(form).Select(s => s.Bounds).ToArray();
			App.OnDialog(App.Choose(path));
			App.Tool(form, "tbOpen");
			MainForm.Slide[] opened = Slides(form);
			Assert.Equal(expected, opened.Select(s => s.Bounds));
			// Images come back at their own pixel size, not the shown size.
			Assert.Equal(new[] { new Size(100, 50), new Size(60, 60) }, opened.Select(s => s.Image.Size));
			Assert.Equal(new[] { false, true }, opened.Select(s => s.Proportional));
			Assert.Equal(Color.Blue, App.Canvas(form).BackColor);
			Assert.Equal("layout.wpj - Wallpaper compositor", form.Text);
			form.Dispose();
		}

		[Fact]
		public void SaveAsImageRendersTheCanvasAtFullSizeInTheChosenFormat()
		{
			MainForm form = App.Start();
			App.AddImage(form, App.Picture(200, 100, Color.Red));
			string path = App.Temp("wallpaper.png");
			App.OnDialog(App.Choose(path, 4));
			App.Click(form, "Simg");
			using (Bitmap bmp = new Bitmap(path))
			{
				Assert.Equal(ImageFormat.Png.Guid, bmp.RawFormat.Guid);
				Assert.Equal(new Size(form.TrueWidth, form.TrueHeight), bmp.Size);
				// At full size the red 200 by 100 picture covers up to pixel 199, 99; pixel 201,
				// 101 lies beyond it on the white background.
				Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(199, 99).ToArgb());
				Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(201, 101).ToArgb());
			}
			form.Dispose();
		}

		[Fact]
		public void SelectionFollowsClicksSelectAllAndTheEmptyCanvas()
		{
			MainForm form = App.Start();
			MainForm.Slide first = App.AddImage(form, App.Picture(100, 50, Color.Red));
			MainForm.Slide second = App.AddImage(form, App.Picture(60, 60, Color.Green));
			App.Select(second);
			// Only the second slide loses its flag, so with both selected the box later shows a
			// mixed state.
			App.ClickOn(App.Get<CheckBox>(form, "cbPropor"));
			App.Select(first);
			Assert.Equal(new[] { first }, form.SelectedSlides.Cast<MainForm.Slide>());
			Assert.Equal(first.Width.ToString(), App.Get<TextBox>(form, "tbWidth").Text);
			Assert.True(App.Get<Splitter>(first, "TopSplit").Visible);
			// With Ctrl held, clicking second adds it and clicking the already selected first
			// keeps it.
			App.WithCtrl(() => { App.Select(second); App.Select(first); });
			Assert.Equal(new[] { first, second }, form.SelectedSlides.Cast<MainForm.Slide>());
			// A press at 300, 300, away from both slides, clears the selection before MSelA is
			// clicked.
			App.Mouse(App.Canvas(form), "Down", 300, 300);
			App.Click(form, "MSelA");
			Assert.Equal(2, form.SelectedSlides.Count);
			Assert.False(App.Get<TextBox>(form, "tbLeft").Enabled);
			Assert.Equal(CheckState.Indeterminate, App.Get<CheckBox>(form, "cbPropor").CheckState);
			App.Mouse(App.Canvas(form), "Down", 300, 300);
			Assert.Empty(form.SelectedSlides);
			Assert.False(App.Get<Splitter>(first, "TopSplit").Visible);
			Assert.False(App.Get<Panel>(form, "PropPanel").Enabled);
			form.Dispose();
		}

		[Fact]
		public void CopyCutAndPasteKeepSizesAndFlagsAcrossZoom()
		{
			MainForm form = App.Start();
			MainForm.Slide slide = App.AddImage(form, App.Picture(100, 60, Color.Red));
			App.Select(slide);
			App.ClickOn(App.Get<CheckBox>(form, "cbPropor"));
			App.Click(form, "MCpy");
			// The copy is taken before zooming out; the pasted slide must still match the
			// original's size at the new zoom and keep its cleared flag.
			App.Click(form, "ZoomM");
			App.Click(form, "MPst");
			MainForm.Slide pasted = Slides(form).Last();
			Assert.NotSame(slide, pasted);
			Assert.Equal(new Rectangle(0, 0, slide.Width, slide.Height), pasted.Bounds);
			Assert.False(pasted.Proportional);
			App.Select(pasted);
			App.Tool(form, "tbCut");
			Assert.Equal(new[] { slide }, Slides(form));
			// A right-button press sets the point where Pst pastes.
			App.Mouse(App.Canvas(form), "Down", 50, 40, MouseButtons.Right);
			App.Click(form, "Pst");
			Assert.Equal(new Rectangle(50, 40, slide.Width, slide.Height), Slides(form).Last().Bounds);
			form.Dispose();
		}

		[Fact]
		public void DeleteRemovesTheSelectedSlides()
		{
			MainForm form = App.Start();
			string path = App.Picture(40, 40, Color.Red);
			MainForm.Slide[] slides = { App.AddImage(form, path), App.AddImage(form, path), App.AddImage(form, path) };
			App.Select(slides[0]);
			App.Click(form, "MDlte");
			App.Select(slides[1]);
			// The Delete key goes to the form and reaches its focused control as App.Key delivers
			// it.
			App.Key(form, Keys.Delete);
			Assert.Equal(new[] { slides[2] }, Slides(form));
			Assert.True(slides[0].IsDisposed && slides[1].IsDisposed);
			Assert.Empty(form.SelectedSlides);
			form.Dispose();
		}

		[Fact]
		public void OrderMovesTheFirstSelectedSlide()
		{
			MainForm form = App.Start();
			string path = App.Picture(40, 40, Color.Red);
			MainForm.Slide[] slides = { App.AddImage(form, path), App.AddImage(form, path), App.AddImage(form, path) };
			App.Select(slides[2]);
			App.Click(form, "MBrToF");
			// Traced from [0, 1, 2]: to front gives [2, 0, 1], one back [0, 2, 1], to back [0, 1,
			// 2], one forward [0, 2, 1].
			Assert.Equal(new[] { slides[2], slides[0], slides[1] }, Slides(form));
			App.Click(form, "MOneB");
			Assert.Equal(new[] { slides[0], slides[2], slides[1] }, Slides(form));
			App.Click(form, "MSenToB");
			Assert.Equal(new[] { slides[0], slides[1], slides[2] }, Slides(form));
			App.Click(form, "MOneF");
			Assert.Equal(new[] { slides[0], slides[2], slides[1] }, Slides(form));
			form.Dispose();
		}

		[Fact]
		public void ZoomRescalesCanvasAndSlides()
		{
			MainForm form = App.Start();
			int start = form.Scaling;
			MainForm.Slide slide = App.AddImage(form, App.Picture(100, 100, Color.Red));
			App.Click(form, "ZoomM");
			// Zooming out steps 10 points, and the 100 pixel picture is as wide as the zoom value.
			Assert.Equal(start - 10, form.Scaling);
			Assert.Equal(start - 10, slide.Width);
			App.Tool(form, "tbZoomIn");
			Assert.Equal(start, form.Scaling);
			App.Key(form, Keys.Subtract);
			Assert.Equal(start - 10, form.Scaling);
			// The box accepts a value with a percent sign; the canvas width may be a pixel off
			// from rounding.
			App.Type(App.Get<TextBox>(form, "ScalEdt"), "25%");
			Assert.Equal(25, form.Scaling);
			Assert.InRange(App.Canvas(form).Width, form.TrueWidth / 4 - 1, form.TrueWidth / 4 + 1);
			Assert.Equal("25%", App.Get<TextBox>(form, "ScalEdt").Text);
			form.Dispose();
		}

		[Fact]
		public void MoveByArrowsKeysAndDragging()
		{
			MainForm form = App.Start();
			MainForm.Slide slide = App.AddImage(form, App.Picture(100, 100, Color.Red));
			App.Select(slide);
			App.Get<Button>(form, "btRight").PerformClick();
			App.Get<Button>(form, "btDown").PerformClick();
			Assert.Equal(new Point(10, 10), slide.Location);
			// ProjSaved is set by hand so the check below shows the arrow key marks the project
			// unsaved.
			form.ProjSaved = true;
			App.Key(form, Keys.Right);
			Assert.Equal(new Point(20, 10), slide.Location);
			Assert.False(form.ProjSaved);
			App.Drag(slide, 5, 5, 15, 25);
			// The slide moves by the mouse's offset, 10 and 20, from (20, 10) to (30, 30), and the
			// Top box follows.
			Assert.Equal(new Point(30, 30), slide.Location);
			Assert.Equal("30", App.Get<TextBox>(form, "tbTop").Text);
			form.Dispose();
		}

		[Fact]
		public void PropertiesMoveAndResizeTheSlide()
		{
			MainForm form = App.Start();
			MainForm.Slide slide = App.AddImage(form, App.Picture(200, 100, Color.Red));
			App.Select(slide);
			form.ProjSaved = true;
			App.Type(App.Get<TextBox>(form, "tbLeft"), "12");
			Assert.False(form.ProjSaved);
			App.Type(App.Get<TextBox>(form, "tbTop"), "7");
			App.Type(App.Get<TextBox>(form, "tbWidth"), "60");
			// With the flag set, width 60 on a 200 by 100 picture gives height 30 by its 2:1
			// aspect.
			Assert.Equal(new Rectangle(12, 7, 60, 30), slide.Bounds);
			Assert.Equal("30", App.Get<TextBox>(form, "tbHeight").Text);
			App.ClickOn(App.Get<CheckBox>(form, "cbPropor"));
			App.Type(App.Get<TextBox>(form, "tbHeight"), "50");
			Assert.Equal(new Size(60, 50), slide.Size);
			form.Dispose();
		}

		[Fact]
		public void HandlesResizeTheSlide()
		{
			MainForm form = App.Start();
			MainForm.Slide slide = App.AddImage(form, App.Picture(400, 200, Color.Red));
			App.Select(slide);
			Size start = slide.Size;
			// The corner handle dragged 20 right also grows the height to half the new width while
			// proportional.
			Drag(slide, "SESplit", 20, 0);
			Assert.Equal(new Size(start.Width + 20, (start.Width + 20) / 2), slide.Size);
			App.ClickOn(App.Get<CheckBox>(form, "cbPropor"));
			// With the flag cleared, the bottom handle adds 15 to the height only.
			Drag(slide, "BottomSplit", 0, 15);
			Assert.Equal(new Size(start.Width + 20, (start.Width + 20) / 2 + 15), slide.Size);
			Drag(slide, "LeftSplit", -10, 0);
			// Dragging the left handle 10 left moves the left edge to -10 and widens the slide by
			// 10, to start plus 30.
			Assert.Equal(new Rectangle(-10, 0, start.Width + 30, (start.Width + 20) / 2 + 15), slide.Bounds);
			Assert.Equal((start.Width + 30).ToString(), App.Get<TextBox>(form, "tbWidth").Text);
			form.Dispose();
		}

		/// <summary>
		/// A handle of the slide dragged by dx, dy.
		/// </summary>
		static void Drag(MainForm.Slide slide, string handle, int dx, int dy)
		{
			App.Drag(App.Get<Control>(slide, handle), 3, 3, 3 + dx, 3 + dy);
		}

		[Fact]
		public void CropKeepsTheFramedPart()
		{
			MainForm form = App.Start();
			// The press is 4 pixels into the right, blue half, so the cropped image starts on
			// blue.
			MainForm.Slide slide = App.AddImage(form, App.Picture(200, 100, Color.Red, Color.Blue));
			Point press = new Point(slide.Width / 2 + 4, 6);
			App.Tool(form, "tbCrop");
			Assert.True(form.CropFlag);
			Assert.True(App.Get<Panel>(form, "CrPanel").Visible);
			App.Drag(slide, press.X, press.Y, press.X + 20, press.Y + 15);
			App.Get<Button>(form, "btApl").PerformClick();
			Assert.False(form.CropFlag);
			// The slide sits at 0, 0, so the frame drawn in slide coordinates lands at the same
			// canvas point, and the new image takes the frame's shown size, 20 by 15.
			Assert.Equal(new Rectangle(press, new Size(20, 15)), slide.Bounds);
			Bitmap image = (Bitmap)slide.Image;
			Assert.Equal(new Size(20, 15), image.Size);
			Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(0, 0).ToArgb());
			form.Dispose();
		}

		[Fact]
		public void BackgroundColourFromTheListAndTheColourDialog()
		{
			MainForm form = App.Start();
			App.Pick(form, "Blue");
			Assert.Equal(Color.Blue, App.Get<Panel>(form, "ChCol").BackColor);
			Assert.Equal(Color.White, App.Canvas(form).BackColor);
			App.Get<Button>(form, "SetBut").PerformClick();
			Assert.Equal(Color.Blue, App.Canvas(form).BackColor);
			Color chosen = Color.Empty;
			App.OnDialog(dialog =>
			{
				// A swatch other than blue is chosen so the change shows on the canvas.
				Control swatch = App.All(dialog).First(c => c.GetType().Name == "SmallColorControl" && App.Get<Color>(c, "internalcolor").ToArgb() != Color.Blue.ToArgb());
				App.ClickOn(swatch);
				chosen = App.Get<Color>(swatch, "internalcolor");
				App.Press(dialog, "OK");
			});
			App.Get<Button>(form, "DrBut").PerformClick();
			// Surfaces a failure raised while answering the colour dialog.
			App.Check();
			App.Get<Button>(form, "SetBut").PerformClick();
			Assert.Equal(chosen.ToArgb(), App.Canvas(form).BackColor.ToArgb());
			form.Dispose();
		}

		[Fact]
		public void ExitAsksToSaveShowsTheClosingDialogAndWritesTheFolders()
		{
			// The config file holds the projects folder, then the picture folder; Main reads them
			// at start and writes folders back at exit.
			string cfg = AppDomain.CurrentDomain.BaseDirectory + "wlp.cfg";
			File.WriteAllLines(cfg, new[] { "/projects", "/pictures" });
			string picture = App.Picture(40, 40, Color.Red);
			string project = App.Temp("exit.wpj");
			Action<Form> saveAs = App.Choose(project);
			string read = null;
			bool closing = false;
			// Main runs its own message loop, so every step is nested in a watcher: the first
			// fires once the main window shows, adds an image, watches for the save question and
			// clicks Ext; Yes leads to the save dialog, answered with the project path, and then
			// to the closing dialog.
			App.OnDialog(main =>
			{
				read = MainForm.ProjectsPath + "|" + MainForm.PicturePath;
				App.AddImage((MainForm)main, picture);
				App.OnDialog(box =>
				{
					App.OnDialog(save =>
					{
						App.OnDialog(cl => { closing = cl == MainForm.ClForm; App.Press(cl, "OK"); });
						saveAs(save);
					});
					App.Press(box, "Yes");
				});
				App.Get<MenuItem>(main, "Ext").PerformClick();
			});
			// Main is private and returns only once its main window closes, after the chain above
			// has run.
			typeof(MainForm).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			App.Check();
			Assert.Equal("/projects|/pictures", read);
			Assert.True(File.Exists(project));
			Assert.True(closing);
			// The folders written back are those of the project and picture last chosen, not the
			// ones read.
			Assert.Equal(new[] { Path.GetDirectoryName(project), Path.GetDirectoryName(picture) }, File.ReadAllLines(cfg));
		}
	}
}
