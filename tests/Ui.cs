using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;

namespace ColorTableConverter.Tests
{
	/// <summary>
	/// Drives FormMain as a user would: menus, the controls' own event paths and the modal
	/// dialogs that Mono shows as forms.
	/// </summary>
	public class Ui
	{
		protected FormMain main;
		protected string dir;

		[SetUp]
		public void Start()
		{
			// One folder for every test: Mono's file dialogs start in the last folder used, and
			// fail when it is gone.
			dir = Path.Combine(Path.GetTempPath(), "ColorTableConverter.Tests");
			if(Directory.Exists(dir)) Directory.Delete(dir, true);
			Directory.CreateDirectory(dir);
			main = new FormMain();
			main.Show();
			Application.DoEvents();
		}

		[TearDown]
		public void Stop()
		{
			color.Dispose();
			main.Dispose();
		}

		protected FormColor color { get { return main.formColor; } }

		protected static object Field(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		// Raises an event through the control's protected On... method.
		protected static void Raise(Control c, string on, EventArgs e)
		{
			c.GetType().GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance, null,
				new Type[] { e.GetType() }, null).Invoke(c, new object[] { e });
		}

		protected void Mouse(string box, string on, MouseButtons button, int clicks, int x)
		{
			Raise(color.Controls[box], on, new MouseEventArgs(button, clicks, x, 5, 0));
		}

		// Clicks the menu item at the path of texts, answering each modal form it opens: a file
		// dialog gets the file name and filter, the others their accept or first button.
		// Returns what each modal form said (a message box's text, else the form's type).
		protected ArrayList Menu(string file, int filterIndex, params string[] path)
		{
			Menu menu = main.Menu;
			foreach(string text in path){
				foreach(MenuItem item in menu.MenuItems){
					if(item.Text == text){ menu = item; break; }
				}
			}
			return Answer(file, filterIndex, ((MenuItem)menu).PerformClick);
		}

		protected static ArrayList Answer(string file, int filterIndex, MethodInvoker act)
		{
			ArrayList said = new ArrayList(), answered = new ArrayList();
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate {
				foreach(Form f in new ArrayList(Application.OpenForms)){
					if(!f.Modal || !f.Visible || answered.Contains(f)) continue;
					answered.Add(f);
					FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					said.Add(text != null ? text.GetValue(f) : f.GetType().Name);
					Button first = null;
					foreach(Control c in f.Controls){
						ComboBox combo = c as ComboBox;
						if(combo != null && combo.DropDownStyle == ComboBoxStyle.DropDownList && filterIndex > 0)
							combo.SelectedIndex = filterIndex - 1;
						else if(combo != null && combo.DropDownStyle == ComboBoxStyle.DropDown)
							combo.Text = file;
						if(first == null && c is Button) first = (Button)c;
					}
					IButtonControl accept = f.AcceptButton != null ? f.AcceptButton : first;
					f.BeginInvoke((MethodInvoker)accept.PerformClick);
				}
			};
			timer.Start();
			try { act(); Application.DoEvents(); }
			finally { timer.Stop(); timer.Dispose(); }
			return said;
		}

		// A picture of 256 gray columns, column x in gray level x, saved as a .bmp.
		protected string Ramp()
		{
			Bitmap b = new Bitmap(256, 4);
			for(int x = 0; x < 256; x++)
				for(int y = 0; y < 4; y++)
					b.SetPixel(x, y, Color.FromArgb(x, x, x));
			string name = Path.Combine(dir, "ramp.bmp");
			b.Save(name, System.Drawing.Imaging.ImageFormat.Bmp);
			b.Dispose();
			return name;
		}

		// Marks the file read-only and keeps it open for reading, as root may still write to it.
		protected static FileStream ReadOnly(string name)
		{
			File.SetAttributes(name, FileAttributes.ReadOnly);
			return File.OpenRead(name);
		}

		protected static Color Shown(FormMain f, int x, int y)
		{
			return ((Bitmap)f.pictureBoxImage.Image).GetPixel(x, y);
		}

		protected static void AreSame(Color expected, Color actual)
		{
			Assert.AreEqual(expected.ToArgb(), actual.ToArgb(), actual.ToString());
		}
	}
}
