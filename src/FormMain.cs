/*
 * Loads a picture, hands a copy of it to the companion FormColor window and saves whatever image
 * pictureBoxImage currently shows. Every image load, by menu or by drop, runs the same steps:
 * stream to Bitmap, an independent copy into formColor.srcBmp, then SetBrightness, bmpInitialize
 * and draw in that order. Color tables are lists of ColorControlPoint held in formColor.al and
 * stored as XML arrays in .ctb files; the list is sorted by x after loading and before each save.
 * FormMain_Load must run first, because every load and table action reaches through formColor.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml.Serialization;
//管理者権限で実行すると、ドラッグ＆ドロップが使えない
namespace ColorTableConverter{
    /// <summary>
    /// ColorControlPoint クラス
    /// </summary>
    public class ColorControlPoint : IComparable {
        /// <summary>
        /// Sort key for CompareTo; the file is saved and reloaded in ascending x order.
        /// </summary>
        public float x;  // 輝度値 0-255

        public Color c;  // x の時の色
        /// <summary>
        /// R, G and B copy c's channels only in the constructors, so changing c later leaves them
        /// stale; table loading rebuilds each color from these three fields, not from c.
        /// </summary>
        public int R;    // R
        public int G;    // G
        public int B;    // B

        public bool selected;
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; deserialization then
        /// overwrites the zero defaults with the fields read from the file.
        /// </summary>
        public ColorControlPoint() {
            x = 0;
            c = Color.FromArgb( 0, 0, 0 );
            selected = false;

            R = c.R;
            B = c.B;
            G = c.G;
        }
        //constructor
        public ColorControlPoint(float X, Color C){
            x = X;
            c = C;
            selected = false;

            R = c.R;
            B = c.B;
            G = c.G;
        }
        //x をもとにソートを行ったときに使用
        public int CompareTo(object obj) {
            // Orders points by x alone, so points at 128, 0 and 255 sort to 0, 128, 255;
            // ArrayList.Sort is not stable, so two points with equal x may swap. Any object that
            // is not a ColorControlPoint makes the cast throw.
            return(x.CompareTo(((ColorControlPoint)obj).x));
        }
    }



    /// <summary>
    /// FormMain の概要の説明です。
    /// </summary>
    public class FormMain : System.Windows.Forms.Form{
        /// <summary>
        /// RawFormat of the last image opened from the menu or by drop; overwrite save reuses it so
        /// the file keeps its format.
        /// </summary>
        public ImageFormat	imageFormat;
        public string fileNamePicture;       //画像ファイルのファイル名
        public string fileNameColorTable;

        public FormColor    formColor;      // Form2

        public int  selectedNumber;         // 選択された番号
        public float    selectedX;          // 選択された x

        public Pen[]    pen;                // カラーテーブルに色を指定するためのもの
        public ArrayList    al;             // 制御点情報が入っている

        public Bitmap   srcBmp;             // コピーした原画像
        public Bitmap   bmpColorTable;      // コピーしたカラーテーブル画像
        public Bitmap   bmpColorControl;    // コピーしたカラーコントロール画像  
        public Bitmap   bmpHistogram;       // コピーした原画像のヒストグラム  
        
        public Graphics gColorControl;
        public Graphics gColorTable;
        public Graphics gHistogram;

        public int  picWidth;   // pictureBox1 の 幅

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem11;
        public System.Windows.Forms.PictureBox pictureBoxImage;
        private System.Windows.Forms.MenuItem menuItemFileRead;
        private System.Windows.Forms.MenuItem menuItemFileSaveAs;
        private System.Windows.Forms.MenuItem menuItemSave;
        private System.Windows.Forms.MenuItem menuItemClose;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem menuItemReadTable;
        private System.Windows.Forms.MenuItem menuItemSaveTable;
        private System.Windows.Forms.MenuItem menuItemSaveAsTable;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItemAboutMe;
		private System.Windows.Forms.MenuItem menuItemHelp;
	    /// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
	    public FormMain(){
	    //
	    // Windows フォーム デザイナ サポートに必要です。
	    //
	    InitializeComponent();
	    }
	    /// <summary>
	    /// 使用されているリソースに後処理を実行します。
	    /// </summary>
	    protected override void Dispose( bool disposing ){
	    	if( disposing ){
	    		if (components != null) {
	    			components.Dispose();
	    		}
	    	}
	    	base.Dispose( disposing );
	    }

	    #region Windows フォーム デザイナで生成されたコード
	    /// <summary>
	    /// デザイナ サポートに必要なメソッドです。
	    /// このメソッドの内容をコード エディタで変更しないでください。
	    /// </summary>
	    private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormMain));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItemFileRead = new System.Windows.Forms.MenuItem();
            this.menuItemSave = new System.Windows.Forms.MenuItem();
            this.menuItemFileSaveAs = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItemReadTable = new System.Windows.Forms.MenuItem();
            this.menuItemSaveTable = new System.Windows.Forms.MenuItem();
            this.menuItemSaveAsTable = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuItemClose = new System.Windows.Forms.MenuItem();
            this.pictureBoxImage = new System.Windows.Forms.PictureBox();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItemAboutMe = new System.Windows.Forms.MenuItem();
            this.menuItemHelp = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem3});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem6,
            this.menuItem2,
            this.menuItem11,
            this.menuItemClose});
            this.menuItem1.MergeType = System.Windows.Forms.MenuMerge.MergeItems;
            this.menuItem1.Text = "ファイル";
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 0;
            this.menuItem6.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFileRead,
            this.menuItemSave,
            this.menuItemFileSaveAs});
            this.menuItem6.Text = "画像";
            // 
            // menuItemFileRead
            // 
            this.menuItemFileRead.Index = 0;
            this.menuItemFileRead.Text = "読み込み";
            this.menuItemFileRead.Click += new System.EventHandler(this.menuItemFileRead_Click);
            // 
            // menuItemSave
            // 
            this.menuItemSave.Index = 1;
            this.menuItemSave.Text = "上書き保存";
            this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
            // 
            // menuItemFileSaveAs
            // 
            this.menuItemFileSaveAs.Index = 2;
            this.menuItemFileSaveAs.Text = "保存";
            this.menuItemFileSaveAs.Click += new System.EventHandler(this.menuItemFileSaveAs_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 1;
            this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemReadTable,
            this.menuItemSaveTable,
            this.menuItemSaveAsTable});
            this.menuItem2.Text = "カラーテーブル";
            // 
            // menuItemReadTable
            // 
            this.menuItemReadTable.Index = 0;
            this.menuItemReadTable.Text = "読み込み";
            this.menuItemReadTable.Click += new System.EventHandler(this.menuItemReadTable_Click);
            // 
            // menuItemSaveTable
            // 
            this.menuItemSaveTable.Index = 1;
            this.menuItemSaveTable.Text = "上書き保存";
            this.menuItemSaveTable.Click += new System.EventHandler(this.menuItemSaveTable_Click);
            // 
            // menuItemSaveAsTable
            // 
            this.menuItemSaveAsTable.Index = 2;
            this.menuItemSaveAsTable.Text = "名前を付けて保存";
            this.menuItemSaveAsTable.Click += new System.EventHandler(this.menuItemSaveAsTable_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 2;
            this.menuItem11.Text = "-";
            // 
            // menuItemClose
            // 
            this.menuItemClose.Index = 3;
            this.menuItemClose.MergeOrder = 2;
            this.menuItemClose.Text = "終了";
            this.menuItemClose.Click += new System.EventHandler(this.menuItemClose_Click);
            // 
            // pictureBoxImage
            // 
            this.pictureBoxImage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBoxImage.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxImage.Name = "pictureBoxImage";
            this.pictureBoxImage.Size = new System.Drawing.Size(512, 512);
            this.pictureBoxImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBoxImage.TabIndex = 1;
            this.pictureBoxImage.TabStop = false;
            this.pictureBoxImage.Click += new System.EventHandler(this.pictureBoxImage_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 1;
            this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemHelp,
            this.menuItemAboutMe});
            this.menuItem3.Text = "その他";
            // 
            // menuItemAboutMe
            // 
            this.menuItemAboutMe.Index = 1;
            this.menuItemAboutMe.Text = "About Me";
            this.menuItemAboutMe.Click += new System.EventHandler(this.menuItemAboutMe_Click);
            // 
            // menuItemHelp
            // 
            this.menuItemHelp.Index = 0;
            this.menuItemHelp.Text = "ヘルプ";
            this.menuItemHelp.Click += new System.EventHandler(this.menuItemHelp_Click);
            // 
            // FormMain
            // 
            this.AllowDrop = true;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(512, 513);
            this.Controls.Add(this.pictureBoxImage);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ColorTableConverter";
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.FormMain_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.FormMain_DragEnter);
            this.ResumeLayout(false);
        }
	    #endregion
	
	    /// <summary>
	    /// アプリケーションのメイン エントリ ポイントです。
	    /// </summary>
	    [STAThread]
	    static void Main() {
	    	// Blocks until the main form closes; the STAThread attribute on Main is what lets
	    	// Clipboard and the file dialogs work.
	    	Application.Run(new FormMain());
	    }

        private void FormMain_Load(object sender, System.EventArgs e) {
            // formColor 初期化　表示
            formColor = new FormColor();
            // Back reference so FormColor can reach this form; making this form its Owner keeps
            // FormColor above it and closes it together with it.
            formColor.formMain = this;
            formColor.Owner = this;
            formColor.Show();
        }
        /******************************画像を読み込む*************************************/
        // メニュー「ファイル」＞「画像」＞「読み込み」がクリックされたとき
        private void menuItemFileRead_Click(object sender, System.EventArgs e) {
			// The filter order bmp, jpg, gif, tif only limits which files are listed; the actual
			// format is read from the file itself.
			var ofd =new OpenFileDialog();
            //[ファイルの種類]に表示される選択肢を指定する

            ofd.Filter = "bmp|*.bmp|jpg|*.jpg|gif|*.gif|tif|*.tif";
            //ダイアログを表示する
            if(ofd.ShowDialog() == DialogResult.OK) {
                //OKボタンがクリックされたとき
                try {
                    fileNamePicture = ofd.FileName;   // ファイル名取得
                    // A Bitmap built from a stream needs that stream for its whole life, so a
                    // second Bitmap is copied out before the stream closes. RawFormat is read from
                    // the original because the copy would report an in-memory format instead.
                    using( FileStream stmRead = new FileStream( fileNamePicture, FileMode.Open, FileAccess.Read ) ) {
                        srcBmp  = new Bitmap( stmRead );
                        imageFormat = srcBmp.RawFormat;
                        formColor.srcBmp = new Bitmap( srcBmp );
                        srcBmp.Dispose();
                    }

                    // 原画像の最大輝度，最小輝度を求める
                    formColor.SetBrightness();                    
                    // Bitmap の確保と初期化
                    formColor.bmpInitialize();
                    // 描画処理
                    formColor.draw();
                }
                catch { MessageBox.Show("画像を開けません"); }
            }
        }
        /***************************************画像を保存する*******************************/
        // 「メニュー」＞「ファイル」＞「画像」＞「保存」
        private void menuItemFileSaveAs_Click(object sender, System.EventArgs e) {
           var sfd =new SaveFileDialog();
            //デフォ名を指定する
            //はじめに「ファイル名」で表示される文字列を指定する
            ////[ファイルの種類]に表示される選択肢を指定する

            sfd.Filter = "bmp|*.bmp|jpg|*.jpg|gif|*.gif|tif|*.tif";
            // Starts the dialog at the last picture name; null or empty leaves the name box blank.
            sfd.FileName = fileNamePicture;

            //ダイアログを表示する
            if(sfd.ShowDialog() == DialogResult.OK) {
                //OKボタンがクリックされたとき - C# : 保存する
                // bmp, jpg に対応した画像保存用プログラム
                // PNG やらは知らない
                try {
                    fileNamePicture = sfd.FileName;
                    // FileMode.Create truncates an existing file. A null pictureBoxImage.Image
                    // throws here and ends up in the error message.
                    using( FileStream stmWrite = new FileStream( fileNamePicture, FileMode.Create, FileAccess.ReadWrite ) ) {

                        // FilterIndex is 1-based and picks the format, not the typed extension:
                        // saving "a.jpg" with filter 1 writes BMP data.
                        if     ( sfd.FilterIndex == 1 ) pictureBoxImage.Image.Save( stmWrite, ImageFormat.Bmp );
                        else if( sfd.FilterIndex == 2 ) pictureBoxImage.Image.Save( stmWrite, ImageFormat.Jpeg );
                        else if( sfd.FilterIndex == 3 ) pictureBoxImage.Image.Save( stmWrite, ImageFormat.Gif );
                        else if( sfd.FilterIndex == 4 ) pictureBoxImage.Image.Save( stmWrite, ImageFormat.Tiff );

                        stmWrite.Flush();
                    }
                }
                catch { MessageBox.Show("画像を保存できません"); }
            }
        }
        /*****************************画像を上書き保存する***********************************/
        // 「ファイル」メニュー＞「画像」＞「上書き保存」メニュー
        private void menuItemSave_Click(object sender, System.EventArgs e) {
            // Overwrite save writes to fileNamePicture in the format captured at load; with no
            // name set it silently does nothing.
            try {
                if( fileNamePicture != "" && fileNamePicture != null ) {
                    using( FileStream stmWrite = new FileStream( fileNamePicture, FileMode.Create, FileAccess.ReadWrite ) ) {

                        pictureBoxImage.Image.Save( stmWrite, imageFormat );

                        stmWrite.Flush();
                    }
                }
            }
            catch { MessageBox.Show("画像を保存できません"); }
        }
        /********************************終了する*********************************/
        private void menuItemClose_Click(object sender, System.EventArgs e) {
            Close();
        }
        /*****************************クリップボードにコピーする.***************************/
        private void pictureBoxImage_Click(object sender, System.EventArgs e) {
            if( pictureBoxImage.Image != null ) {
                // Passing false means the image is not kept on the clipboard once the application
                // exits.
                Clipboard.SetDataObject( pictureBoxImage.Image, false );
            }
        }
        /************************ドラッグされたファイルをドロップしたとき*******************/
        private void FormMain_DragDrop(object sender, System.Windows.Forms.DragEventArgs e) {
            // Only the first dropped file is used. Unlike the menu path, fileNamePicture is left
            // unchanged here, so overwrite save still targets the previously opened name.
            string[] fpath = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            
            // Same load steps as the menu path; any exception, including from the FormColor calls,
            // shows the same open-error message.
            try {
                using( FileStream stmRead = new FileStream( fpath[0], FileMode.Open, FileAccess.Read ) ) {
                    srcBmp  = new Bitmap( stmRead );
                    imageFormat = srcBmp.RawFormat;
                    formColor.srcBmp = new Bitmap( srcBmp );
                    srcBmp.Dispose();
                }

                // 原画像の最大輝度，最小輝度を求める
                formColor.SetBrightness();                    
                // Bitmap の確保と初期化
                formColor.bmpInitialize();
                // 描画処理
                formColor.draw();
            }
            catch { MessageBox.Show("画像を開けません"); }
        }
        /*****************************ドラッグされたファイルが入ってきたとき*****************/
        private void FormMain_DragEnter(object sender, System.Windows.Forms.DragEventArgs e) {
            //ドラッグされているデータがファイルでない時は、渡されない
            e.Effect = e.Data.GetData(DataFormats.FileDrop) != null ? DragDropEffects.Copy : DragDropEffects.None ;
        }
        /*****************************カラーテーブルを読み込む******************************/
        private void menuItemReadTable_Click(object sender, System.EventArgs e) {
            var ofd = new OpenFileDialog();

            // Only .ctb files are listed.
            ofd.Filter = "ColorTable data|*.ctb";
            ofd.Title = "Open a Color Table File";
            if(ofd.ShowDialog() == DialogResult.OK) {
                fileNameColorTable = ofd.FileName;   // ファイル名取得
  
                try {
                    // The serializer type must match the array type used when saving, or
                    // Deserialize fails and the error message is shown.
                    XmlSerializer serializer = new XmlSerializer(typeof(ColorControlPoint[]));
                    ColorControlPoint[] viewList;
                    using(FileStream fs = new FileStream(fileNameColorTable, FileMode.Open, FileAccess.Read)) {
                        viewList = (ColorControlPoint[])serializer.Deserialize(fs);
                    }

                    // Array から ArrayList に変換する
                    formColor.al.Clear();
                    // Each point is rebuilt through the two-argument constructor, so selected
                    // resets to false and the color comes from the saved R, G and B: x=64 with
                    // R=255, G=128, B=0 yields a point at 64 colored (255,128,0). A channel
                    // outside 0–255 makes Color.FromArgb throw after al was already cleared,
                    // leaving only the points added so far.
                    for( int i = 0; i < viewList.Length; i++ ) {
                        formColor.al.Add( new ColorControlPoint( viewList[i].x, 
                            Color.FromArgb( viewList[i].R, viewList[i].G, viewList[i].B ) ) );
                    }
                    // Sorted so draw sees the points in ascending x whatever order the file held.
                    formColor.al.Sort();
                
                    formColor.draw();
                }
                catch { MessageBox.Show("ファイルが読み込めません"); }
            }
        }
        /*****************************カラーテーブルを上書き保存***************************/
        private void menuItemSaveTable_Click(object sender, System.EventArgs e) {
            //アレイリストのデータを配列に変換する
            formColor.al.Sort();  
            // ToArray with the element type produces a typed ColorControlPoint[] that can be cast
            // and matches the serializer type.
            ColorControlPoint[]  ctbPoint = (ColorControlPoint[])formColor.al.ToArray(typeof(ColorControlPoint));

            // With no table name yet, nothing is saved and no dialog is offered.
            if( fileNameColorTable != "" && fileNameColorTable != null ) {
                try {
                    XmlSerializer serializer = new XmlSerializer( typeof( ColorControlPoint[] ) );
                    FileStream fs = new FileStream( fileNameColorTable, FileMode.Create, FileAccess.ReadWrite );
                    serializer.Serialize( fs, ctbPoint );

                    fs.Flush();
                    fs.Close();
                }
                catch { MessageBox.Show("ファイルが保存できません"); }
            }
        }
        /********************************カラーテーブルを名前をつけて保存************************/
        private void menuItemSaveAsTable_Click(object sender, System.EventArgs e)
        {
            //アレイリストのデータを配列に変換する
            formColor.al.Sort();           
            // Sorted and converted before the dialog, so a cancel still leaves al sorted.
            ColorControlPoint[]  ctbPoint = (ColorControlPoint[])formColor.al.ToArray(typeof(ColorControlPoint));

            var sfd =new SaveFileDialog();

            // Starts at the last table name, if any.
            sfd.FileName = fileNameColorTable;
            sfd.Filter = "ColorTable data|*.ctb";
            sfd.Title = "Save a Color Table File";
    
            if( sfd.ShowDialog() == DialogResult.OK)
            {
                // The new name is kept, so later overwrite saves go to this file.
                fileNameColorTable = sfd.FileName;   // ファイル名取得
                
                try {
                    XmlSerializer serializer = new XmlSerializer(typeof(ColorControlPoint[]));
                    FileStream fs = new FileStream(fileNameColorTable, FileMode.Create, FileAccess.ReadWrite);
                    serializer.Serialize(fs, ctbPoint);

                    fs.Flush();
                    fs.Close();
                }
                catch { MessageBox.Show("ファイルが保存できません"); }
            }
        }
        /***************************その他 > AboutMe をクリックしたとき*******************/
        private void menuItemAboutMe_Click(object sender, System.EventArgs e) {
            FormAboutMe fam = new FormAboutMe();
            // Modal; blocks this form until the dialog closes.
            fam.ShowDialog();
        }
        /***************************その他 > ヘルプをクリックしたとき*********************/
        private void menuItemHelp_Click(object sender, System.EventArgs e) {
            try {
            // The help path is relative; any exception from ShowHelp shows the not-found message.
            System.Windows.Forms.Help.ShowHelp( this, "help\\Help.htm" );
            }
            catch { MessageBox.Show("helpファイルが見つかりません"); }
        }
    }
}
