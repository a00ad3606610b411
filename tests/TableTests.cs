/*
 * NUnit tests of the colour table's control points: .ctb files holding an XML-serialised
 * ColorControlPoint array, and adding, moving and deleting points with the mouse. Each test starts
 * from six default points at 0, 51, 102, 153, 204 and 255.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using NUnit.Framework;

namespace ColorTableConverter.Tests
{
	[TestFixture]
	public class TableTests : Ui
	{
		ColorControlPoint Point(int i) { return (ColorControlPoint)color.al[i]; }

		static ColorControlPoint[] ReadCtb(string name)
		{
			using(FileStream fs = File.OpenRead(name))
				return (ColorControlPoint[])new XmlSerializer(typeof(ColorControlPoint[])).Deserialize(fs);
		}

		[Test]
		public void SaveOverwriteAndReadTable()
		{
			string ctb = Path.Combine(dir, "a.ctb");
			Menu(ctb, 0, "ファイル", "カラーテーブル", "名前を付けて保存");
			ColorControlPoint[] saved = ReadCtb(ctb);
			Assert.AreEqual(6, saved.Length);
			Assert.AreEqual(51f, saved[1].x);
			Assert.AreEqual(255, saved[1].B);

			color.al.RemoveAt(1);
			// Overwrite reuses the file that was last saved.
			Menu(null, 0, "ファイル", "カラーテーブル", "上書き保存");
			Assert.AreEqual(5, ReadCtb(ctb).Length);

			// A hand-made table, out of order: it is read sorted by x, colours from R, G, B.
			ColorControlPoint[] hand = {
				new ColorControlPoint(255f, Color.White),
				new ColorControlPoint(0f, Color.Black),
				new ColorControlPoint(100f, Color.FromArgb(10, 20, 30)) };
			using(FileStream fs = File.Create(ctb))
				new XmlSerializer(typeof(ColorControlPoint[])).Serialize(fs, hand);
			using(ReadOnly(ctb)) Menu(ctb, 0, "ファイル", "カラーテーブル", "読み込み");
			Assert.AreEqual(3, color.al.Count);
			Assert.AreEqual(100f, Point(1).x);
			AreSame(Color.FromArgb(10, 20, 30), Point(1).c);
			// A level that falls on a point takes exactly that point's colour.
			AreSame(Color.FromArgb(10, 20, 30), color.color[100]);
		}

		[Test]
		public void FileThatIsNoTableLeavesTable()
		{
			string bad = Path.Combine(dir, "bad.ctb");
			File.WriteAllText(bad, "no table");
			// A file that is no table brings up this message and leaves the six points in place.
			CollectionAssert.Contains(Menu(bad, 0, "ファイル", "カラーテーブル", "読み込み"), "ファイルが読み込めません");
			Assert.AreEqual(6, color.al.Count);
		}

		[Test]
		public void DoubleClickAddsPointAndDragMovesOne()
		{
			// Mouse x 50 is level 25, at two pixels per level, and the new point takes the colour
			// the table already had there.
			Mouse("pictureBoxColorControl", "OnMouseDown", MouseButtons.Left, 2, 50);
			Assert.AreEqual(7, color.al.Count);
			Assert.AreEqual(25f, Point(1).x);
			AreSame(Color.FromArgb(0, 0, 125), Point(1).c);

			// The point at 102 dragged to 51: the points between it and the fixed end at 0 rescale.
			Mouse("pictureBoxColorControl", "OnMouseDown", MouseButtons.Left, 1, 204);
			Mouse("pictureBoxColorControl", "OnMouseMove", MouseButtons.Left, 0, 102);
			// Points left of the moved one scale by 51/102, so 25 goes to 12.5 and 51 to 25.5. To
			// its right, 153 maps to 51 + (153 − 102)·204/153 = 119, and 204 maps to 187.
			Assert.AreEqual(new float[] { 0, 12.5f, 25.5f, 51, 119, 187, 255 },
				Array.ConvertAll((ColorControlPoint[])color.al.ToArray(typeof(ColorControlPoint)), p => p.x));
		}

		[Test]
		public void RightClickDeletesSelectedInnerPointOnly()
		{
			Mouse("pictureBoxColorControl", "OnMouseDown", MouseButtons.Left, 1, 102);
			// A left click at mouse x 102 selects the point at 51, which the right click then
			// deletes.
			Mouse("pictureBoxColorControl", "OnMouseDown", MouseButtons.Right, 1, 102);
			Assert.AreEqual(5, color.al.Count);
			Assert.AreEqual(102f, Point(1).x);

			Mouse("pictureBoxColorControl", "OnMouseDown", MouseButtons.Left, 1, 0);
			// The end point at 0 cannot be deleted.
			Mouse("pictureBoxColorControl", "OnMouseDown", MouseButtons.Right, 1, 0);
			Assert.AreEqual(5, color.al.Count);
		}
	}
}
