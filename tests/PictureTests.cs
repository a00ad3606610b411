/*
 * NUnit tests that load, show, filter, save and copy a picture through FormMain's menus and event
 * handlers. They use the Ui helpers to answer each modal dialog and check pixels of the shown
 * image. Most use Ramp's 256×4 gray ramp, where column x has gray level x, so a column number is
 * also the level the table maps.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NUnit.Framework;

namespace ColorTableConverter.Tests
{
	[TestFixture]
	public class PictureTests : Ui
	{
		/// <summary>
		/// Finds a control of the colour table dialog by name; the two-argument Field from Ui reads
		/// private fields instead.
		/// </summary>
		Control Field(string name) { return color.Controls[name]; }

		string Open()
		{
			string name = Ramp();
			Menu(name, 0, "ファイル", "画像", "読み込み");
			return name;
		}

		[Test]
		public void ReadShowsPictureInTableColours()
		{
			string name = Ramp();
			// The picture file is read-only and held open, so loading must work with read access
			// alone.
			using(ReadOnly(name)) Menu(name, 0, "ファイル", "画像", "読み込み");
			// The default table maps level 51 to blue and level 153 to yellow.
			AreSame(Color.Blue, Shown(main, 51, 1));
			AreSame(Color.Yellow, Shown(main, 153, 1));

			string bad = Path.Combine(dir, "bad.bmp");
			File.WriteAllText(bad, "no picture");
			// A file that is no picture must bring up a message box with this text.
			CollectionAssert.Contains(Menu(bad, 0, "ファイル", "画像", "読み込み"), "画像を開けません");
		}

		[Test]
		public void DroppedFileIsShown()
		{
			string name = Ramp();
			DragEventArgs e = new DragEventArgs(new DataObject(DataFormats.FileDrop, new string[] { name }),
				0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
			Raise(main, "OnDragEnter", e);
			Assert.AreEqual(DragDropEffects.Copy, e.Effect);
			// Dropping the file must show it without opening any modal form.
			using(ReadOnly(name))
				CollectionAssert.IsEmpty(Answer(null, 0, delegate { Raise(main, "OnDragDrop", e); }));
			AreSame(Color.Blue, Shown(main, 51, 1));

			DragEventArgs text = new DragEventArgs(new DataObject(DataFormats.Text, "text"),
				0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
			Raise(main, "OnDragEnter", text);
			Assert.AreEqual(DragDropEffects.None, text.Effect);
		}

		[Test]
		public void OriginalAndSize()
		{
			Open();
			((CheckBox)Field("checkBoxOriginal")).Checked = true;
			AreSame(Color.FromArgb(51, 51, 51), Shown(main, 51, 1));
			((NumericUpDown)Field("numericUpDownSize")).Value = 50;
			// Size 50 shrinks the 256-pixel-wide ramp to 128 pixels.
			Assert.AreEqual(128, main.pictureBoxImage.Image.Width);
		}

		[Test]
		public void GaussianFilterSpreadsLoneBrightPixel()
		{
			Bitmap b = new Bitmap(5, 5);
			for(int x = 0; x < 5; x++)
				for(int y = 0; y < 5; y++)
					b.SetPixel(x, y, x == 2 && y == 2 ? Color.White : Color.Black);
			string name = Path.Combine(dir, "dot.bmp");
			b.Save(name, System.Drawing.Imaging.ImageFormat.Bmp);
			Menu(name, 0, "ファイル", "画像", "読み込み");
			AreSame(Color.Black, Shown(main, 3, 2));

			CheckBox filter = (CheckBox)Field("checkBoxGaussianFilter");
			filter.Checked = true;
			// 255 * exp(-1/2) over the weights inside the picture is 27: blue 135 in the table.
			AreSame(Color.FromArgb(0, 0, 135), Shown(main, 3, 2));
			filter.Checked = false;
			AreSame(Color.Black, Shown(main, 3, 2));
			AreSame(Color.White, Shown(main, 2, 2));

			filter.Checked = true;
			((NumericUpDown)Field("numericUpDownSigma")).Value = 0;
			// σ = 0 turns the filter off even while its box is checked.
			AreSame(Color.Black, Shown(main, 3, 2));
			AreSame(Color.White, Shown(main, 2, 2));
		}

		[Test]
		public void HistogramCountsPixelsAndEndMarkerDrags()
		{
			Open();
			int[] alfa = (int[])Field(color, "alfa");
			// Four rows give every gray level four pixels, 1024 in all.
			Assert.AreEqual(4, alfa[0]);
			Assert.AreEqual(4, alfa[255]);
			int total = 0;
			foreach(int n in alfa) total += n;
			Assert.AreEqual(256 * 4, total);

			// The test expects two histogram pixels per level: x 510 grabs the end point at 255,
			// and x 400 moves it to 200.
			Mouse("pictureBoxHistogram", "OnMouseDown", MouseButtons.Left, 1, 510);
			Mouse("pictureBoxHistogram", "OnMouseMove", MouseButtons.Left, 0, 400);
			Assert.AreEqual(200f, ((ColorControlPoint)color.al[color.al.Count - 1]).x);
		}

		[Test]
		public void SaveAndOverwritePicture()
		{
			string bmp = Open();
			string jpg = Path.Combine(dir, "out.jpg");
			// Filter index 2 picks the dialog's second file type, and the JPEG start marker FF D8
			// must begin the file.
			Menu(jpg, 2, "ファイル", "画像", "保存");
			byte[] head = File.ReadAllBytes(jpg);
			Assert.AreEqual(new byte[] { 0xFF, 0xD8 }, new byte[] { head[0], head[1] });

			Open();
			Menu(null, 0, "ファイル", "画像", "上書き保存");
			using(Bitmap saved = new Bitmap(bmp)){
				Assert.AreEqual(System.Drawing.Imaging.ImageFormat.Bmp, saved.RawFormat);
				AreSame(Color.Blue, saved.GetPixel(51, 1));
			}
		}

		[Test]
		public void OverwriteWithoutPictureSaysNothing()
		{
			CollectionAssert.IsEmpty(Menu(null, 0, "ファイル", "画像", "上書き保存"));
		}

		// Mono cannot read back its own clipboard image, so another program asks X what it offers.
		[Test]
		public void ClickOnPictureCopiesIt()
		{
			Open();
			Raise(main.pictureBoxImage, "OnClick", EventArgs.Empty);
			// Pumping events lets this process, which owns the clipboard, answer the X request
			// that xclip makes; WaitForExit is polled for the same reason.
			for(int i = 0; i < 10; i++){ Application.DoEvents(); Thread.Sleep(20); }
			Process xclip = Process.Start(new ProcessStartInfo("xclip", "-selection clipboard -t TARGETS -o") {
				RedirectStandardOutput = true, UseShellExecute = false });
			Task<string> targets = xclip.StandardOutput.ReadToEndAsync();
			while(!xclip.WaitForExit(10)) Application.DoEvents();
			StringAssert.Contains("PIXMAP", targets.Result);
		}
	}
}
