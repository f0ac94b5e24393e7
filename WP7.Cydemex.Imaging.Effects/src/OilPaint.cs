/*
 * Gives an oil-paint look. For each pixel, the pixels in a square brush window are sorted into
 * buckets by the intensity of a grayscale copy, and the pixel takes the average original color of
 * the most populated bucket. Initialize sets the scaled brush size, the bucket count and the
 * intensity-to-bucket table, all of which Execute reads. Execute keeps a clone of the original
 * colors, runs Grayscale on a cloned bitmap to get intensities, and slides the window along each
 * row, updating per-bucket counts and color sums column by column. Progress covers 0–10 for the
 * grayscale step and 10–100 for the rows.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// 油画效果
    /// </summary>
    [EffectCategory(EffectCategory.Stylize, true, true)]
    public class OilPaint : BaseEffect
    {
        #region 构造参数

        /// <summary>
        /// 获取笔刷尺寸属性的构造参数
        /// </summary>
        public static Int32PropertyConfiguration BrushSizeConfiguration
        {
            get
            {
                // Default 5 within 1–20. It is the window's half-width, so 5 gives an 11 × 11
                // window before preview scaling.
                return new Int32PropertyConfiguration(5, 1, 20);
            }
        }

        /// <summary>
        /// 获取平滑度属性的构造参数
        /// </summary>
        public static DoublePropertyConfiguration SmoothnessConfiguration
        {
            get
            {
                // Default 25 within 0–50. Initialize divides it by 100, so the bucket fraction is
                // at most 0.5.
                return new DoublePropertyConfiguration(25, 0, 50);
            }
        }

        #endregion

        private int _brushSizeProperty = BrushSizeConfiguration.DefaultValue;
        private double _smoothnessProperty = SmoothnessConfiguration.DefaultValue;

        /// <summary>
        /// The brush half-width after PreviewScale. It can round to 0 at small scales, which
        /// reduces the window to the single pixel.
        /// </summary>
        private int _brushSize;
        /// <summary>
        /// The number of buckets scanned when picking the most populated one. It is one more than
        /// the highest bucket index the intensity table can produce.
        /// </summary>
        private int _size;
        private double _smoothness;

        /// <summary>
        /// Maps a gray byte 0..255 to a bucket index.
        /// </summary>
        private int[] _intensityTable;

        /// <summary>
        /// 初始化油画效果的新实例
        /// </summary>
        public OilPaint()
        {
        }

        /// <summary>
        /// 使用指定的位图初始化油画效果的新实例
        /// </summary>
        /// <param name="bitmap">要应用效果的位图</param>
        public OilPaint(System.Windows.Media.Imaging.WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        /// <summary>
        /// 使用指定的位图和进度参数初始化油画效果的新实例
        /// </summary>
        /// <param name="master">处理顺序上的主效果</param>
        /// <param name="bitmap">要应用效果的位图</param>
        /// <param name="progressBegin">处理进度的起始比例</param>
        /// <param name="progressEnd">处理进度的结束比例</param>
        internal OilPaint(BaseEffect master, System.Windows.Media.Imaging.WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        #region 设置

        /// <summary>
        /// 获取或设置笔刷大小
        /// </summary>
        public int BrushSize
        {
            get
            {
                return this._brushSizeProperty;
            }
            set
            {
                this._brushSizeProperty = BrushSizeConfiguration.FixValue(value);
            }
        }

        /// <summary>
        /// 获取或设置平滑度
        /// </summary>
        public double Smoothness
        {
            get
            {
                return this._smoothnessProperty;
            }
            set
            {
                this._smoothnessProperty = SmoothnessConfiguration.FixValue(value);
            }
        }

        #endregion

        #region 实现

        /// <summary>
        /// 进行必要的初始化操作
        /// </summary>
        protected override void Initialize()
        {
            this._brushSize = System.MathHelper.Round(this.BrushSize * this.PreviewScale);
            this._smoothness = this.Smoothness / 100D;
            // With Smoothness 25, _smoothness is 0.25 and _size is (int)63.75 + 1 = 64, while the
            // table maps 255 to (int)63.75 = 63, the last scanned bucket. With Smoothness 0, every
            // intensity maps to bucket 0 and _size is 1, so the output is the plain average color
            // of the window.
            this._size = (int)(this._smoothness * 255D) + 1;

            this._intensityTable = new int[256];
            for (int i = 0; i < 256; i++)
            {
                this._intensityTable[i] = (int)(i * this._smoothness);
            }
        }

        /// <summary>
        /// 执行效果处理
        /// </summary>
        protected override void Execute()
        {
            var bitmap = this.Source;
            var pixels = bitmap.Pixels;
            var width = bitmap.PixelWidth;
            var height = bitmap.PixelHeight;

            // 进度
            var progress = 0;
            // 原始颜色
            var source = (int[])pixels.Clone();

            // Grayscale runs on a separate clone because pixels is overwritten with output while
            // neighbor intensities are still needed. source keeps the original colors for the same
            // reason.
            System.Windows.Media.Imaging.WriteableBitmap grayBitmap = null;
            this.CrossThreadContext(() =>
            {
                grayBitmap = bitmap.Clone();
            });

            // 灰度效果
            new Grayscale(this, grayBitmap, 0, 10).Apply();

            // gray uses the same positions as source, and only its low byte is read as the
            // intensity.
            var gray = grayBitmap.Pixels;
            var index = 0;
            for (int y = 0; y < height && !this.Cancelled; y++)
            {
                // Bucket counts and color sums restart for each row, since the window slides only
                // horizontally.
                var intensityCount = new int[256];
                var totalRed = new int[256];
                var totalGreen = new int[256];
                var totalBlue = new int[256];

                index = WP7.Cydemex.Imaging.PixelOps.GetPixelPosition(width, height, 0, y);
                // The first window, for x = 0, covers columns 0..brushSize and rows y -
                // brushSize..y + brushSize: the part of the centered square that lies inside the
                // image.
                for (int x = 0; x <= this._brushSize; x++)
                {
                    for (int i = -this._brushSize; i <= this._brushSize; i++)
                    {
                        if (WP7.Cydemex.Imaging.PixelOps.IsPixelInside(width, height, x, y + i))
                        {
                            var pos = WP7.Cydemex.Imaging.PixelOps.GetPixelPosition(width, height, x, y + i);
                            var curIntensity = this._intensityTable[(byte)gray[pos]];

                            intensityCount[curIntensity]++;

                            var curPixel = source[pos];
                            var curPixelRed = (byte)(curPixel >> 16);
                            var curPixelGreen = (byte)(curPixel >> 8);
                            var curPixelBlue = (byte)curPixel;
                            totalRed[curIntensity] += curPixelRed;
                            totalGreen[curIntensity] += curPixelGreen;
                            totalBlue[curIntensity] += curPixelBlue;
                        }
                    }
                }

                var maxIndex = 0;
                var max = 0;
                // Only buckets below _size are scanned, which covers every index the table
                // produces. The strict comparison keeps the lowest bucket on a tie. The window
                // always contains the pixel itself, so max is at least 1 and the division below
                // has a nonzero divisor.
                for (int i = 0; i < this._size; i++)
                {
                    if (intensityCount[i] > max)
                    {
                        maxIndex = i;
                        max = intensityCount[i];
                    }
                }

                // The color is the integer average of the original colors that fell into the
                // winning bucket. For example, three pixels with red 90, 100 and 110 give red 100.
                var r = System.MathHelper.ClampToByte(totalRed[maxIndex] / max);
                var g = System.MathHelper.ClampToByte(totalGreen[maxIndex] / max);
                var b = System.MathHelper.ClampToByte(totalBlue[maxIndex] / max);
                pixels[index] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;
                index++;

                for (int x = 1; x < width; x++)
                {
                    // Each step adds column x + brushSize and removes column x − brushSize − 1,
                    // keeping the bucket counts and color sums in step.
                    for (int i = -this._brushSize; i <= this._brushSize; i++)
                    {
                        if (WP7.Cydemex.Imaging.PixelOps.IsPixelInside(width, height, x + this._brushSize, y + i))
                        {
                            var pos = WP7.Cydemex.Imaging.PixelOps.GetPixelPosition(width, height, x + this._brushSize, y + i);
                            var curIntensity = this._intensityTable[(byte)gray[pos]];

                            intensityCount[curIntensity] += 1;

                            var curPixel = source[pos];
                            var curPixelRed = (byte)(curPixel >> 16);
                            var curPixelGreen = (byte)(curPixel >> 8);
                            var curPixelBlue = (byte)curPixel;
                            totalRed[curIntensity] += curPixelRed;
                            totalGreen[curIntensity] += curPixelGreen;
                            totalBlue[curIntensity] += curPixelBlue;
                        }

                        if (WP7.Cydemex.Imaging.PixelOps.IsPixelInside(width, height, x - this._brushSize - 1, y + i))
                        {
                            var pos = WP7.Cydemex.Imaging.PixelOps.GetPixelPosition(width, height, x - this._brushSize - 1, y + i);
                            var curIntensity = this._intensityTable[(byte)gray[pos]];

                            intensityCount[curIntensity] -= 1;

                            var curPixel = source[pos];
                            var curPixelRed = (byte)(curPixel >> 16);
                            var curPixelGreen = (byte)(curPixel >> 8);
                            var curPixelBlue = (byte)curPixel;
                            totalRed[curIntensity] -= curPixelRed;
                            totalGreen[curIntensity] -= curPixelGreen;
                            totalBlue[curIntensity] -= curPixelBlue;
                        }
                    }

                    maxIndex = 0;
                    max = 0;
                    for (int i = 0; i < this._size; i++)
                    {
                        if (intensityCount[i] > max)
                        {
                            maxIndex = i;
                            max = intensityCount[i];
                        }
                    }

                    r = System.MathHelper.ClampToByte(totalRed[maxIndex] / max);
                    g = System.MathHelper.ClampToByte(totalGreen[maxIndex] / max);
                    b = System.MathHelper.ClampToByte(totalBlue[maxIndex] / max);
                    // Output goes to pixels while every read comes from source and gray, so
                    // earlier writes never affect later windows.
                    pixels[index] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;
                    index++;
                }

                // Rows span 10–100, after the 0–10 range passed to the Grayscale constructor.
                progress = (int)((y + 1) * 90D / height + 10D);
                if (progress % 5 == 0)
                {
                    this.UpdateProgress(progress);
                }
            }

            // 回收垃圾
            System.GCHelper.Collect(source, gray, grayBitmap);
        }
        #endregion
    }
}
