using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;

namespace ColorTableConverter.Tests
{
	[TestFixture]
	public class StartTests : Ui
	{
		[Test]
		public void StartShowsColorTableWithDefaultPoints()
		{
			Assert.IsNotNull(color);
			Assert.AreSame(main, color.Owner);
			float[] x = { 0, 51, 102, 153, 204, 255 };
			Color[] c = { Color.Black, Color.Blue, Color.Lime, Color.Yellow, Color.Red, Color.White };
			Assert.AreEqual(6, color.al.Count);
			for(int i = 0; i < 6; i++){
				Assert.AreEqual(x[i], ((ColorControlPoint)color.al[i]).x);
				AreSame(c[i], ((ColorControlPoint)color.al[i]).c);
			}
			AreSame(Color.FromArgb(0, 0, 125), color.color[25]);
		}

		// Under Mono a closed owner does not dispose its owned forms; the ColorTable window goes
		// when Application.Run returns and the program ends.
		[Test]
		public void ExitClosesMainWindow()
		{
			Menu(null, 0, "ファイル", "終了");
			Assert.IsTrue(main.IsDisposed);
		}

		[Test]
		public void AboutMeOpensModalDialogThatOkCloses()
		{
			CollectionAssert.AreEqual(new[] { "FormAboutMe" }, Menu(null, 0, "その他", "About Me"));
			foreach(Form f in Application.OpenForms)
				Assert.IsNotInstanceOf(typeof(FormAboutMe), f);
		}

		[Test]
		public void HelpFileIsBesideTheProgram()
		{
			// Mono hands the page to the viewer that MONO_HELP_VIEWER names.
			Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", "true");
			CollectionAssert.IsEmpty(Menu(null, 0, "その他", "ヘルプ"));
			string start = Path.GetDirectoryName(typeof(FormMain).Assembly.Location);
			Assert.IsTrue(File.Exists(Path.Combine(start, "help/Help.htm")));
		}
	}
}
