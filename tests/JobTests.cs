using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WLCompositor;
using Xunit;

namespace WLCompositor.Tests
{
	public class JobTests
	{
		[Fact]
		public void StartShowsToolbarZoomAndAbout()
		{
			MainForm form = App.Start();
			ToolBar bar = App.Get<ToolBar>(form, "MainToolBar");
			Assert.Equal(12, bar.Buttons.Count);
			Assert.Equal(13, App.Get<ImageList>(form, "ImageLst").Images.Count);
			Assert.Equal(form.Scaling + "%", App.Get<TextBox>(form, "ScalEdt").Text);
			bool shown = false;
			App.OnDialog(d => { shown = d == MainForm.AbDialog; d.AcceptButton.PerformClick(); });
			App.Click(form, "Abt");
			Assert.True(shown);
			Assert.False(MainForm.AbDialog.Visible);
			form.Dispose();
		}
	}
}
