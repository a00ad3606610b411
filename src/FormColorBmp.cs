/*
 * Builds the colour table dialog's gray bitmap and histogram from the gray values in z.
 * bmpInitialize optionally smooths z with a Gaussian kernel, writes each rounded value to grayBmp
 * and counts it in alfa. It then lets setHistogramHeight scale alfa into histogramHeight between
 * the first and last control points in al.
 */
using System;
using System.Drawing;

namespace ColorTableConverter
{
	/// <summary>
	/// Color table ダイアログの画像処理部分です。
	/// </summary>
	public partial class FormColor
	{
		// Bitmap の初期化　z から grayBmp とヒストグラムを作る
		public void bmpInitialize()
		{
			// ガウシアンフィルタの重み　σ = 0 のときはフィルタをかけない
			int area = 0;
			double[,] weight = { { 1 } };
			double sigma = (double)numericUpDownSigma.Value;
			// With the filter off or σ = 0, area stays 0, so the 1×1 weight copies z unchanged.
			if(checkBoxGaussianFilter.Checked == true && sigma > 0){
				area = (int)numericUpDownArea.Value;
				weight = new double[area * 2 + 1 , area * 2 + 1];
				for(int dx = -area ; dx <= area ; dx++){
					for(int dy = -area ; dy <= area ; dy++){
						weight[dx + area , dy + area] = Math.Exp(-(dx * dx + dy * dy) / (2 * sigma * sigma));
					}
				}
			}

			alfa = new int[256];
			for(int x = 0 ; x < width ; x++){
				for(int y = 0 ; y < height ; y++){
					// 画像の外の画素は和に入れない
					double sum = 0, sumWeight = 0;
					// Neighbours outside the picture are skipped, and dividing by sumWeight
					// renormalises the weights that remain.
					for(int dx = Math.Max(-area , -x) ; dx <= area && x + dx < width ; dx++){
						for(int dy = Math.Max(-area , -y) ; dy <= area && y + dy < height ; dy++){
							sum += weight[dx + area , dy + area] * z[x + dx , y + dy];
							sumWeight += weight[dx + area , dy + area];
						}
					}
					// drawDestBmp の変換表は純粋なグレーだけに合う
					int v = (int)(sum / sumWeight + 0.5);
					grayBmp.SetPixel(x , y , Color.FromArgb(v , v , v));
					alfa[v]++;
				}
				progressBar1.Value = (int)((float)progressBar1.Maximum * x / width);
			}
			progressBar1.Hide();

			setHistogramHeight(((ColorControlPoint)al[0]).x , ((ColorControlPoint)al[al.Count - 1]).x);
		}

		// xMin から xMax までの最頻値でヒストグラムの高さを決める
		private void setHistogramHeight(float xMin, float xMax)
		{
			// 最頻値を求める
			int maxValue = 0;
			for(int i = (int)(xMin + 0.5f) ; i < (int)(xMax + 0.5f) ; i++){
				if(maxValue < alfa[i]){
					maxValue = alfa[i];
				}
			}
			
			// ヒストグラムを作成
			for(int i = 0 ; i < 256 ; i++){
				// The most frequent level in range gets height 0 and an empty level gets 100; a
				// count of 2 against a maximum of 4 gives 50.
				histogramHeight[i] = (1f - ((float)alfa[i] / maxValue)) * 100f;
			}
		}
	}
}
