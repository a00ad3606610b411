/*
 * Colors a brightness image through a 256-entry color table that the user shapes with draggable
 * control points. FormColor_Load creates the drawing surfaces, the default points in al and the
 * gray-to-color remap entries, so it must run before any draw call. SetBrightness scales srcBmp by
 * the size percentage and stores each pixel's brightness in z. draw() rebuilds color[] from al,
 * then redraws the control strip, the histogram and the output image. The mouse handlers on the
 * strip and the histogram add, recolor, select, delete and drag points, passing the selection from
 * MouseDown to MouseMove through selectedNumber and selectedX.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace ColorTableConverter
{
	/// <summary>
	/// Color table ダイアログの概要の説明です。
	/// </summary>
	public partial class FormColor : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox checkBoxOriginal;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown numericUpDownSize;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox checkBoxGaussianFilter;
		private System.Windows.Forms.NumericUpDown numericUpDownArea;
		private System.Windows.Forms.NumericUpDown numericUpDownSigma;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;

		private int[]			alfa;				// プロファイル
		/// <summary>
		/// Brightness of each resized pixel, indexed [x, y] and scaled to 0..255; filled by
		/// SetBrightness.
		/// </summary>
		private float[,]		z;					// 輝度値（真）
		/// <summary>
		/// Set from resizedBmp in SetBrightness, so they follow the size percentage, not srcBmp.
		/// </summary>
		private int				height, width;		// 画像サイズ（ソースと同一に設定）

		public string			fileName;			// ファイル名
		/// <summary>
		/// Entry i maps the gray OldColor (i,i,i) to NewColor color[i], which drawDestBmp refreshes
		/// before each remap.
		/// </summary>
		public ColorMap[]		colorMap;			// カラーマップ
		public FormMain			formMain;
		public Bitmap			srcBmp, resizedBmp, grayBmp, destBmp;
		public Bitmap			noiseReductedBmp;
		/// <summary>
		/// Index into al of the point being dragged, or -1 for none; set on MouseDown and read on
		/// MouseMove.
		/// </summary>
		public int				selectedNumber;
		/// <summary>
		/// Position of the selected point before the current drag step; MouseMove uses it as the
		/// old position when rescaling the other points.
		/// </summary>
		public float			selectedX;
		/// <summary>
		/// The 256-entry color table built by drawColorTable and read by the histogram and the
		/// remap.
		/// </summary>
		public Color[]			color;
		/// <summary>
		/// ColorControlPoint list with x in table units 0..255; the screen position is x*2 on the
		/// 512-pixel strips. Code treats al[0] and the last entry as the two end points.
		/// </summary>
		public ArrayList		al;
		public ColorControlPoint pt;
		public Bitmap			bmpColorTable, bmpColorControl, bmpHistogram;
		public System.Drawing.Graphics gColorControl, gColorTable, gHistogram, gDestBmp;
		/// <summary>
		/// Top y of each level's bar in the 100-pixel-high histogram; bars run from this value down
		/// to 100.
		/// </summary>
		public float[]			histogramHeight;
		public float[]			tempHistogramHeight;
		
		public System.Windows.Forms.PictureBox pictureBoxColorControl;
		public System.Windows.Forms.PictureBox pictureBoxColorTable;
		public System.Windows.Forms.PictureBox pictureBoxHistogram;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormColor()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureBoxColorControl = new System.Windows.Forms.PictureBox();
			this.pictureBoxColorTable = new System.Windows.Forms.PictureBox();
			this.pictureBoxHistogram = new System.Windows.Forms.PictureBox();
			this.checkBoxOriginal = new System.Windows.Forms.CheckBox();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.checkBoxGaussianFilter = new System.Windows.Forms.CheckBox();
			this.numericUpDownArea = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownSigma = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownSize = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownArea)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSigma)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSize)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBoxColorControl
			// 
			this.pictureBoxColorControl.BackColor = System.Drawing.Color.White;
			this.pictureBoxColorControl.Location = new System.Drawing.Point(4, 108);
			this.pictureBoxColorControl.Name = "pictureBoxColorControl";
			this.pictureBoxColorControl.Size = new System.Drawing.Size(512, 24);
			this.pictureBoxColorControl.TabIndex = 6;
			this.pictureBoxColorControl.TabStop = false;
			this.pictureBoxColorControl.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxColorControl_MouseMove);
			this.pictureBoxColorControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxColorControl_MouseDown);
			// 
			// pictureBoxColorTable
			// 
			this.pictureBoxColorTable.BackColor = System.Drawing.Color.White;
			this.pictureBoxColorTable.Location = new System.Drawing.Point(4, 100);
			this.pictureBoxColorTable.Name = "pictureBoxColorTable";
			this.pictureBoxColorTable.Size = new System.Drawing.Size(512, 8);
			this.pictureBoxColorTable.TabIndex = 5;
			this.pictureBoxColorTable.TabStop = false;
			// 
			// pictureBoxHistogram
			// 
			this.pictureBoxHistogram.BackColor = System.Drawing.Color.White;
			this.pictureBoxHistogram.Location = new System.Drawing.Point(4, 0);
			this.pictureBoxHistogram.Name = "pictureBoxHistogram";
			this.pictureBoxHistogram.Size = new System.Drawing.Size(512, 100);
			this.pictureBoxHistogram.TabIndex = 4;
			this.pictureBoxHistogram.TabStop = false;
			this.pictureBoxHistogram.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxHistogram_MouseMove);
			this.pictureBoxHistogram.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxHistogram_MouseDown);
			// 
			// checkBoxOriginal
			// 
			this.checkBoxOriginal.Location = new System.Drawing.Point(0, 132);
			this.checkBoxOriginal.Name = "checkBoxOriginal";
			this.checkBoxOriginal.Size = new System.Drawing.Size(96, 16);
			this.checkBoxOriginal.TabIndex = 9;
			this.checkBoxOriginal.Text = "オリジナル画像";
			this.checkBoxOriginal.CheckedChanged += new System.EventHandler(this.checkBoxOriginal_CheckedChanged);
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(4, 0);
			this.progressBar1.Maximum = 1000;
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(512, 16);
			this.progressBar1.Step = 1;
			this.progressBar1.TabIndex = 10;
			this.progressBar1.Visible = false;
			// 
			// checkBoxGaussianFilter
			// 
			this.checkBoxGaussianFilter.Location = new System.Drawing.Point(96, 132);
			this.checkBoxGaussianFilter.Name = "checkBoxGaussianFilter";
			this.checkBoxGaussianFilter.Size = new System.Drawing.Size(108, 16);
			this.checkBoxGaussianFilter.TabIndex = 9;
			this.checkBoxGaussianFilter.Text = "ガウシアンフィルタ";
			this.checkBoxGaussianFilter.CheckedChanged += new System.EventHandler(this.checkBoxGaussianFilter_CheckedChanged);
			// 
			// numericUpDownArea
			// 
			this.numericUpDownArea.DecimalPlaces = 1;
			this.numericUpDownArea.Enabled = false;
			this.numericUpDownArea.Location = new System.Drawing.Point(240, 132);
			this.numericUpDownArea.Maximum = new System.Decimal(new int[] {
																			  50,
																			  0,
																			  0,
																			  0});
			this.numericUpDownArea.Name = "numericUpDownArea";
			this.numericUpDownArea.Size = new System.Drawing.Size(44, 19);
			this.numericUpDownArea.TabIndex = 11;
			this.numericUpDownArea.Value = new System.Decimal(new int[] {
																			2,
																			0,
																			0,
																			0});
			this.numericUpDownArea.ValueChanged += new System.EventHandler(this.numericUpDownArea_ValueChanged);
			// 
			// numericUpDownSigma
			// 
			this.numericUpDownSigma.DecimalPlaces = 1;
			this.numericUpDownSigma.Enabled = false;
			this.numericUpDownSigma.Increment = new System.Decimal(new int[] {
																				 1,
																				 0,
																				 0,
																				 65536});
			this.numericUpDownSigma.Location = new System.Drawing.Point(340, 132);
			this.numericUpDownSigma.Maximum = new System.Decimal(new int[] {
																			   5,
																			   0,
																			   0,
																			   0});
			this.numericUpDownSigma.Name = "numericUpDownSigma";
			this.numericUpDownSigma.Size = new System.Drawing.Size(44, 19);
			this.numericUpDownSigma.TabIndex = 11;
			this.numericUpDownSigma.Value = new System.Decimal(new int[] {
																			 1,
																			 0,
																			 0,
																			 0});
			this.numericUpDownSigma.ValueChanged += new System.EventHandler(this.numericUpDownSigma_ValueChanged);
			// 
			// numericUpDownSize
			// 
			this.numericUpDownSize.Increment = new System.Decimal(new int[] {
																				50,
																				0,
																				0,
																				0});
			this.numericUpDownSize.Location = new System.Drawing.Point(456, 132);
			this.numericUpDownSize.Maximum = new System.Decimal(new int[] {
																			  800,
																			  0,
																			  0,
																			  0});
			this.numericUpDownSize.Minimum = new System.Decimal(new int[] {
																			  1,
																			  0,
																			  0,
																			  0});
			this.numericUpDownSize.Name = "numericUpDownSize";
			this.numericUpDownSize.Size = new System.Drawing.Size(44, 19);
			this.numericUpDownSize.TabIndex = 11;
			this.numericUpDownSize.Value = new System.Decimal(new int[] {
																			100,
																			0,
																			0,
																			0});
			this.numericUpDownSize.ValueChanged += new System.EventHandler(this.numericUpDownSize_ValueChanged);
			// 
			// label3
			// 
			this.label3.Enabled = false;
			this.label3.Location = new System.Drawing.Point(500, 136);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(12, 12);
			this.label3.TabIndex = 12;
			this.label3.Text = "%";
			// 
			// label4
			// 
			this.label4.Enabled = false;
			this.label4.Location = new System.Drawing.Point(396, 135);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(60, 12);
			this.label4.TabIndex = 12;
			this.label4.Text = "画像サイズ";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(324, 136);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(12, 12);
			this.label1.TabIndex = 13;
			this.label1.Text = "σ";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(212, 136);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(32, 16);
			this.label2.TabIndex = 13;
			this.label2.Text = "範囲";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(284, 136);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(32, 16);
			this.label5.TabIndex = 13;
			this.label5.Text = "pixel";
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.White;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(4, 132);
			this.pictureBox1.TabIndex = 14;
			this.pictureBox1.TabStop = false;
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackColor = System.Drawing.Color.White;
			this.pictureBox2.Location = new System.Drawing.Point(516, 0);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(4, 132);
			this.pictureBox2.TabIndex = 14;
			this.pictureBox2.TabStop = false;
			// 
			// FormColor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(518, 150);
			this.ControlBox = false;
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.numericUpDownArea);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.checkBoxOriginal);
			this.Controls.Add(this.pictureBoxColorControl);
			this.Controls.Add(this.pictureBoxColorTable);
			this.Controls.Add(this.pictureBoxHistogram);
			this.Controls.Add(this.checkBoxGaussianFilter);
			this.Controls.Add(this.numericUpDownSigma);
			this.Controls.Add(this.numericUpDownSize);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.pictureBox2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormColor";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "ColorTable";
			this.Load += new System.EventHandler(this.FormColor_Load);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownArea)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSigma)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSize)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void FormColor_Load(object sender, System.EventArgs e)
		{
			// Places the dialog just below formMain, so formMain must be assigned before the form
			// loads.
			Location = new Point(formMain.Location.X , formMain.Location.Y + formMain.Size.Height);

			fileName = "";

			// bmpの初期化
			bmpHistogram = new Bitmap(512 , 100);
			// The bitmaps match their picture boxes: 512 pixels wide gives 2 pixels per table
			// level.
			gHistogram = Graphics.FromImage(bmpHistogram);
			bmpColorControl = new Bitmap(512 , 24);
			gColorControl = Graphics.FromImage(bmpColorControl);
			bmpColorTable = new Bitmap(512 , 8);
			gColorTable = Graphics.FromImage(bmpColorTable);

			// 参照点の初期化
			al = new ArrayList();
			// Default gradient: six points spaced 51 levels apart, running black, blue, green,
			// yellow, red, white.
			al.Add(new ColorControlPoint(0f , Color.FromArgb(0 , 0 , 0)));
			al.Add(new ColorControlPoint(51f , Color.FromArgb(0 , 0 , 255)));
			al.Add(new ColorControlPoint(102f , Color.FromArgb(0 , 255 , 0)));
			al.Add(new ColorControlPoint(153f , Color.FromArgb(255 , 255 , 0)));
			al.Add(new ColorControlPoint(204f , Color.FromArgb(255 , 0 , 0)));
			al.Add(new ColorControlPoint(255f , Color.FromArgb(255 , 255 , 255)));
			color = new Color[256];
			histogramHeight = new float[256];
			colorMap = new ColorMap[256];
			// Gray level i is keyed by the exact color (i,i,i), so only pure gray pixels are
			// remapped.
			for(int i = 0 ; i < 256 ; i++){
				colorMap[i] = new ColorMap();
				colorMap[i].OldColor = Color.FromArgb(i , i , i);
			}

			alfa = new int[256];
			// With no srcBmp yet, draw only builds the table and the control strip; the histogram
			// and output image are skipped.
			draw();
		}

		/// <summary>
		/// Requires srcBmp. Example: a 640x480 source at 50% gives (int)(320+0.5)=320 by 240; a
		/// 30-pixel side at 1% gives (int)(0.3+0.5)=0, which Math.Max raises to 1.
		/// </summary>
		public void SetBrightness()
		{
			// プログレスバーを表示
			progressBar1.Show();

			// 明るさを取得
			resizedBmp = new Bitmap(Math.Max(1 , (int)(srcBmp.Width * (double)numericUpDownSize.Value / 100.0 + 0.5)) ,
				Math.Max(1 , (int)(srcBmp.Height * (double)numericUpDownSize.Value / 100.0 + 0.5)));
			Graphics g = Graphics.FromImage(resizedBmp);
			g.InterpolationMode =
				System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			g.DrawImage(srcBmp , 0 , 0 , resizedBmp.Width , resizedBmp.Height);
			g.Dispose();

			destBmp = new Bitmap(resizedBmp.Width , resizedBmp.Height);
			// grayBmp is recreated at the new size here but is left blank by this method.
			if(grayBmp != null) grayBmp.Dispose();
			grayBmp = new Bitmap(resizedBmp.Width , resizedBmp.Height);
			if(gDestBmp != null) gDestBmp.Dispose();
			gDestBmp = Graphics.FromImage(destBmp);

			width = resizedBmp.Width;
			height = resizedBmp.Height;

			z = new float[width , height];
			for(int x = 0 ; x < width ; x++){
				for(int y = 0 ; y < height ; y++){
					// GetBrightness is HSL lightness in 0..1, scaled here to the 0..255 range of
					// the table.
					z[x , y] = resizedBmp.GetPixel(x , y).GetBrightness() * 255;
				}
				// Progress is updated once per column against Maximum 1000.
				progressBar1.Value = (int)((float)progressBar1.Maximum * x / width);
			}
		}

		private void pictureBoxColorControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			
			// Halves the mouse x to turn the 512-pixel strip into a table level 0..255.
			int x = e.X / 2;
			
			//ダブルクリックでカラーの変更
			if(e.Button == MouseButtons.Left && e.Clicks == 2){
				bool flag = true;
				//既に参照点があるとき
				for(int i = 0 ; i < al.Count ; i++){
					// A double click within 3 levels of an existing point recolors that point
					// instead of adding one. R, G and B are kept in step with c.
					if(Math.Abs(((ColorControlPoint)al[i]).x - x) < 3){
						flag = false;

						ColorDialog cd = new ColorDialog();
						cd.Color = ((ColorControlPoint)al[i]).c;
						cd.AllowFullOpen = true;
						cd.AnyColor = true;
						cd.SolidColorOnly = false;
						cd.ShowHelp = true;
						cd.ShowDialog();
						((ColorControlPoint)al[i]).c = cd.Color;
						((ColorControlPoint)al[i]).R = cd.Color.R;
						((ColorControlPoint)al[i]).G = cd.Color.G;
						((ColorControlPoint)al[i]).B = cd.Color.B;
					}
				}
				//参照点がないとき
				if(flag){
					// The new point takes the current table color at x, so the gradient looks the
					// same until the point is recolored; Sort restores the order of al.
					al.Add(new ColorControlPoint(x , color[x]));
					al.Sort();
				}
			}

			//クリックで選択
			if(e.Button == MouseButtons.Left && e.Clicks == 1){
				// A single click picks the first point within 4 levels, a wider tolerance than the
				// double-click test.
				selectedNumber = -1;
				for(int i = 0 ; i < al.Count ; i++){
					if(Math.Abs(((ColorControlPoint)al[i]).x - x) < 4){
						selectedNumber = i;
						selectedX = ((ColorControlPoint)al[i]).x;
						break;
					}
				}
			}

			//右クリックで削除
			if(e.Button == MouseButtons.Right && e.Clicks == 1 && selectedNumber != -1 &&	//右クリック＆選択していて
				selectedNumber != 0 && selectedNumber != al.Count - 1 &&						//両端点ではなくて
				Math.Abs(((ColorControlPoint)al[selectedNumber]).x - x) < 4){					//クリックした点と選択した点
				// Only interior points can be removed, and only by right-clicking within 4 levels
				// of the selected point; both end points always remain.
				al.RemoveAt(selectedNumber);
			}

			draw();
		}

		private void pictureBoxColorControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{

			// 左クリックしながら
			int x = e.X / 2;
			// Dragging within levels 0..255 moves the selected point. xMin and xMax are the end
			// positions from before this move.
			if(e.Button == MouseButtons.Left && x >= 0 && x < 256){
				float xMin = ((ColorControlPoint)(al[0])).x;
				float xMax = ((ColorControlPoint)(al[al.Count - 1])).x;
				if(selectedNumber != -1){
					((ColorControlPoint)al[selectedNumber]).x = x;
					if(x <= xMin){
						if(selectedNumber != al.Count - 1){
							// Dragging onto or past the left end drops the points beyond it. When
							// the right end is dragged, only the points in between are removed.
							al.RemoveRange(0 , selectedNumber);
						}
						else{
							al.RemoveRange(1 , selectedNumber - 1);
						}
						selectedNumber = 0;
					}
					else if(x >= xMax){
						if(selectedNumber != 0){
							al.RemoveRange(selectedNumber + 1 , al.Count - selectedNumber - 1);
						}
						else{
							al.RemoveRange(selectedNumber + 1 , al.Count - selectedNumber - 2);
						}
						selectedNumber = al.Count - 1;
					}
					// Points between the left end and the dragged point stretch in proportion.
					// Example: xMin 0, selectedX 102, x 120 moves a point at 51 to 51*120/102 =
					// 60.
					for(int i = 1 ; i < selectedNumber ; i++){
						((ColorControlPoint)al[i]).x = xMin + (((ColorControlPoint)al[i]).x - xMin) * (x - xMin) / (selectedX - xMin);
					}
					// Points on the right scale against xMax. Example: xMax 255, selectedX 102, x
					// 120 moves 153 to 255 - 102*135/153 = 165.
					for(int i = selectedNumber + 1 ; i < al.Count - 1 ; i++){
						((ColorControlPoint)al[i]).x = xMax - (xMax - ((ColorControlPoint)al[i]).x) * (xMax - x) / (xMax - selectedX);
					}
					selectedX = x;
				}

				if(srcBmp != null){
					// Receives the end positions from before this move.
					setHistogramHeight(xMin , xMax);
				}
				al.Sort();

				draw();
			}
		}
		
		public void draw()
		{
			// The table must be built first because the strip, histogram and remap all read
			// color[].
			drawColorTable();
			drawColorControl();
			drawHistogram();
			drawDestBmp();
		}

		private void drawColorControl()
		{
			// 背景を白に
			gColorControl.FillRectangle(Brushes.White , 0 , 0 , 512 , 24);

			// ColorControlPointのとき
			for(int i = 0 ; i < al.Count ; i++){
				float x = ((ColorControlPoint)al[i]).x;
				Brush ColorControlPointColor = new SolidBrush(((ColorControlPoint)al[i]).c);
				Pen linePen = new Pen(Brushes.Black , 1);
				// Five stacked lines form a small black marker at x*2, with a 9x9 swatch of the
				// point's color below it.
				gColorControl.DrawLine(linePen , x * 2 , 0 , x * 2 , 10);
				gColorControl.DrawLine(linePen , x * 2 - 1 , 4 , x * 2 - 1 , 10);
				gColorControl.DrawLine(linePen , x * 2 - 2 , 8 , x * 2 - 2 , 10);
				gColorControl.DrawLine(linePen , x * 2 + 1 , 4 , x * 2 + 1 , 10);
				gColorControl.DrawLine(linePen , x * 2 + 2 , 8 , x * 2 + 2 , 10);
				gColorControl.FillRectangle(ColorControlPointColor , x * 2 - 4 , 13 , 9 ,9);
				ColorControlPointColor.Dispose();
				linePen.Dispose();

				// 選択している点を囲む
				if(i == selectedNumber){
					gColorControl.DrawRectangle(Pens.Black, x * 2 - 5 , 12 , 10 , 10);
				}
			}
			pictureBoxColorControl.Image = bmpColorControl;
		}

		// リニアに変換
		private void drawColorTable()
		{
			// 最左端
			if((int)(((ColorControlPoint)al[0]).x + 0.5) > 0){
				for(int i = 0 ; i <= (int)(((ColorControlPoint)al[0]).x + 0.5) ; i++){
					color[i] = ((ColorControlPoint)al[0]).c;
				}
			}
			
			// 最右端
			if((int)(((ColorControlPoint)al[al.Count - 1]).x + 0.5) < 256){
				for(int i = (int)(((ColorControlPoint)al[al.Count - 1]).x + 0.5) ; i < 256 ; i++){
					color[i] = ((ColorControlPoint)al[al.Count - 1]).c;
				}
			}

			// 中間領域
			int x1;
			int x2;
			int r1, g1, b1, r2, g2, b2;
			for(int i = 0 ; i < al.Count - 1 ; i++){
				x1 = (int)(((ColorControlPoint)al[i]).x + 0.5);
				x2 = (int)(((ColorControlPoint)al[i + 1]).x + 0.5);
				r1 = ((ColorControlPoint)al[i]).c.R;
				g1 = ((ColorControlPoint)al[i]).c.G;
				b1 = ((ColorControlPoint)al[i]).c.B;
				r2 = ((ColorControlPoint)al[i + 1]).c.R;
				g2 = ((ColorControlPoint)al[i + 1]).c.G;
				b2 = ((ColorControlPoint)al[i + 1]).c.B;
				// Linear blend between neighbours. Example: black at 0 and blue at 51 give blue
				// (255*25)/51 + 0.5 = 125 at j=25. Equal rounded positions are skipped, which
				// avoids dividing by zero; neighbouring segments fill those entries.
				if(x1 != x2){
					for(int j = x1 ; j <= x2 ; j++){
						color[j] = Color.FromArgb(
							(int)((double)(r1 * (x2 - j) + r2 * (j - x1)) / (x2 - x1) + 0.5) , 
							(int)((double)(g1 * (x2 - j) + g2 * (j - x1)) / (x2 - x1) + 0.5) , 
							(int)((double)(b1 * (x2 - j) + b2 * (j - x1)) / (x2 - x1) + 0.5));
					}
				}
			}

			// ColorTableの表示
			gColorTable.FillRectangle(Brushes.White , 0 , 0 , 512 , 16);
			for(int i = 0 ; i < 256 ; i++){
				Pen pen = new Pen(color[i]);
				// Each level is drawn as two one-pixel columns to fill the 512-pixel width.
				gColorTable.DrawLine(pen , i * 2 , 0 , i * 2 , 24);
				gColorTable.DrawLine(pen , i * 2 + 1 , 0 , i * 2 + 1 , 24);
				pen.Dispose();
			}
			pictureBoxColorTable.Image = bmpColorTable;
		}

		// ColorTableを適用して表示
		public void drawDestBmp()
		{
			if(srcBmp != null){
				// The original checkbox shows resizedBmp without any remap.
				if(checkBoxOriginal.Checked == true){
					formMain.pictureBoxImage.Image = resizedBmp;
				}
				else{
					// ColorMapで色を変換
					for(int i = 0 ; i < 256 ; i++){
						colorMap[i].NewColor = color[i];
					}
					ImageAttributes imageAtt = new ImageAttributes();
					// SetRemapTable replaces only exact color matches, so grayBmp pixels that are
					// not pure gray pass through unchanged.
					imageAtt.SetRemapTable(colorMap , ColorAdjustType.Bitmap);
					Rectangle rect = new Rectangle(0 , 0 , resizedBmp.Width , resizedBmp.Height);
					gDestBmp.DrawImage(grayBmp , rect, 0, 0, rect.Width, rect.Height, GraphicsUnit.Pixel, imageAtt);
					imageAtt.Dispose();

					formMain.pictureBoxImage.Image = destBmp;
				}
				// formMain is invalidated so that it repaints with the new image.
				formMain.Invalidate();
			}
		}

		// Histogramを表示
		private void drawHistogram()
		{
			if(srcBmp != null){
				gHistogram.FillRectangle(Brushes.WhiteSmoke , 0 , 0 , 512 , 100);
				for(int i = 0 ; i < 256 ; i++){
					Pen pen = new Pen(color[i]);
					// Each bar is painted in its table color, so the histogram also previews the
					// mapping.
					gHistogram.DrawLine(pen , i * 2 + 0 , histogramHeight[i] , i * 2 + 0 , 100);
					gHistogram.DrawLine(pen , i * 2 + 1 , histogramHeight[i] , i * 2 + 1 , 100);
					pen.Dispose();
				}
				// Gray lines mark the two end points, which are the only points the histogram
				// handlers let the user grab.
				gHistogram.DrawLine(Pens.Gray , ((ColorControlPoint)al[0]).x * 2 , 0 , ((ColorControlPoint)al[0]).x * 2 , 100);
				gHistogram.DrawLine(Pens.Gray , ((ColorControlPoint)al[al.Count - 1]).x * 2 , 0 , ((ColorControlPoint)al[al.Count - 1]).x * 2 , 100);
				pictureBoxHistogram.Image = bmpHistogram;
			}
		}

		private void checkBoxOriginal_CheckedChanged(object sender, System.EventArgs e)
		{
			draw();
		}

		private void checkBoxGaussianFilter_CheckedChanged(object sender, System.EventArgs e)
		{
			// The range and sigma inputs are enabled only while the filter is checked.
			if(checkBoxGaussianFilter.Checked == true){
				label1.Enabled = true;
				label2.Enabled = true;
				numericUpDownArea.Enabled = true;
				numericUpDownSigma.Enabled = true;
			}
			else{
				label1.Enabled = false;
				label2.Enabled = false;
				numericUpDownArea.Enabled = false;
				numericUpDownSigma.Enabled = false;
			}

			if(srcBmp != null){
				// Whenever an image is loaded, a change to any filter setting calls bmpInitialize
				// before redrawing.
				bmpInitialize();
			}
			draw();
		}

		private void numericUpDownArea_ValueChanged(object sender, System.EventArgs e)
		{
			if(srcBmp != null){
				bmpInitialize();
			}
			draw();
		}

		private void numericUpDownSigma_ValueChanged(object sender, System.EventArgs e)
		{
			if(srcBmp != null){
				bmpInitialize();
			}
			draw();
		}

		private void numericUpDownSize_ValueChanged(object sender, System.EventArgs e)
		{
			if(srcBmp != null){
				// A size change rescales the brightness first, so bmpInitialize sees the new width
				// and height.
				SetBrightness();
				bmpInitialize();
				draw();
			}
		}

		private void pictureBoxHistogram_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			int x = e.X / 2;
			float h1 = ((ColorControlPoint)al[0]).x;
			float h2 = ((ColorControlPoint)al[al.Count - 1]).x;
			
			//クリックで選択
			selectedNumber = -1;
			// Only an end point within 3 levels can be selected here; on a tie the right end wins.
			if(Math.Abs(x - h1) < 3 || Math.Abs(x - h2) < 3){
				if(Math.Abs(x - h1) < Math.Abs(x - h2)){
					selectedNumber = 0;
					selectedX = ((ColorControlPoint)al[0]).x;
				}
				else{
					selectedNumber = al.Count - 1;
					selectedX = ((ColorControlPoint)al[al.Count - 1]).x;
				}
			}
		}

		private void pictureBoxHistogram_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// 左クリックしながら
			int x = e.X / 2;
			// Same drag logic as the color strip's MouseMove, so a change to one should be made in
			// both.
			if(e.Button == MouseButtons.Left && x >= 0 && x < 256){
				float xMin = ((ColorControlPoint)(al[0])).x;
				float xMax = ((ColorControlPoint)(al[al.Count - 1])).x;
				if(selectedNumber != -1){
					((ColorControlPoint)al[selectedNumber]).x = x;
					if(x <= xMin){
						if(selectedNumber != al.Count - 1){
							al.RemoveRange(0 , selectedNumber);
						}
						else{
							al.RemoveRange(1 , selectedNumber - 1);
						}
						selectedNumber = 0;
					}
					else if(x >= xMax){
						if(selectedNumber != 0){
							al.RemoveRange(selectedNumber + 1 , al.Count - selectedNumber - 1);
						}
						else{
							al.RemoveRange(selectedNumber + 1 , al.Count - selectedNumber - 2);
						}
						selectedNumber = al.Count - 1;
					}
					for(int i = 1 ; i < selectedNumber ; i++){
						((ColorControlPoint)al[i]).x = xMin + (((ColorControlPoint)al[i]).x - xMin) * (x - xMin) / (selectedX - xMin);
					}
					for(int i = selectedNumber + 1 ; i < al.Count - 1 ; i++){
						((ColorControlPoint)al[i]).x = xMax - (xMax - ((ColorControlPoint)al[i]).x) * (xMax - x) / (xMax - selectedX);
					}
					selectedX = x;
				}

				if(srcBmp != null){
					setHistogramHeight(xMin , xMax);
				}
				al.Sort();

				draw();
			}
		}
	}
}
