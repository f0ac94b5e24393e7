/*
 * Blurs the bitmap with a separable box filter. A horizontal running average writes into a
 * temporary array, then a vertical running average over that array writes back into the pixels
 * with alpha set opaque. Each pass keeps channel sums and a count for a window that slides one
 * pixel at a time, adding the entering pixel and subtracting the leaving one, so the per-pixel
 * cost does not grow with the radius. Windows are clipped at the image edges, and the divisor is
 * the number of pixels actually inside. Progress covers 0–50 for the horizontal pass and 50–100
 * for the vertical pass.
 */
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// 箱型模糊
    /// </summary>
    [EffectCategory(EffectCategory.Stylize, true, true)]
    public class BoxBlur : BaseEffect
    {
        /// <summary>
        /// 获取半径属性的构造参数
        /// </summary>
        public static Int32PropertyConfiguration RadiusConfiguration
        {
            get
            {
                return new Int32PropertyConfiguration(5, 0, 50);
            }
        }

        private int _radiusProperty = RadiusConfiguration.DefaultValue;

        /// <summary>
        /// 初始化一个箱型模糊效果的新实例
        /// </summary>
        public BoxBlur()
        {
        }

        /// <summary>
        /// 使用指定的位图初始化一个箱型模糊效果的新实例
        /// </summary>
        /// <param name="bitmap">要应用效果的位图</param>
        public BoxBlur(System.Windows.Media.Imaging.WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        /// <summary>
        /// 使用指定的位图和进度参数初始化箱型模糊效果的新实例
        /// </summary>
        /// <param name="master">处理顺序上的主效果</param>
        /// <param name="bitmap">要应用效果的位图</param>
        /// <param name="progressBegin">处理进度的起始比例</param>
        /// <param name="progressEnd">处理进度的结束比例</param>
        internal BoxBlur(BaseEffect master, System.Windows.Media.Imaging.WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        #region 设置

        /// <summary>
        /// 获取或设置左右模糊的半径
        /// </summary>
        public int Radius
        {
            get
            {
                return this._radiusProperty;
            }
            set
            {
                this._radiusProperty = RadiusConfiguration.FixValue(value);
            }
        }

        #endregion

        #region 实现

        /// <summary>
        /// 执行效果处理
        /// </summary>
        protected override void Execute()
        {
            // The radius is scaled by PreviewScale, so a smaller preview blurs in proportion. A
            // scaled radius of 0 returns early and leaves the image untouched.
            var radius = System.MathHelper.Round(this.Radius * this.PreviewScale);
            if (radius == 0)
            {
                return;
            }

            var bitmap = this.Source;
            var pixels = bitmap.Pixels;
            var width = bitmap.PixelWidth;
            var height = bitmap.PixelHeight;

            // 进度
            var progress = 0;
            // 左右模糊的半径
            var r = radius;
            // 像素总索引
            var k = 0;
            // 颜色值
            var cv = 0;
            // 临时列表
            var temp = new int[pixels.Length];
            // 像素颜色
            var r1 = 0;
            var g1 = 0;
            var b1 = 0;
            // 像素的个数
            var co = 0;

            // 左右模糊
            k = 0;
            // The horizontal pass writes only temp, so a cancel here leaves pixels unchanged. The
            // vertical loop also tests Cancelled and is then skipped.
            for (int y = 0; y < height && !this.Cancelled; y++)
            {
                // Sums and count restart on each row because the window never spans rows.
                b1 = g1 = r1 = 0;
                co = 0;

                // 从左向右扫描，获取第一组平均值
                for (int i0 = 0; i0 <= r; i0++)
                {
                    // The first window covers columns 0..r, clipped to the width. With r = 2 that
                    // is columns 0, 1 and 2, a count of 3.
                    if (i0 < width)
                    {
                        cv = pixels[k + i0];
                        r1 += (cv >> 16) & 0xFF;
                        g1 += (cv >> 8) & 0xFF;
                        b1 += (cv) & 0xFF;
                        co++;
                    }
                }

                if (co > 0)
                {
                    // Integer division truncates each channel average.
                    temp[k] = ((((byte)(r1 / co)) << 16) | (((byte)(g1 / co)) << 8) | ((byte)(b1 / co)));
                }

                k++;
                for (int x = 1; x < width; x++)
                {
                    // 当前部分平均值同上一次更新的平均值相比较
                    // 左侧加上部分平均值，右侧扣除部分平均值
                    if (x + r < width)
                    {
                        // After column x + r is added, the window is [x - r, x + r], clipped. The
                        // value is written, then column x - r is removed so that the next step
                        // starts at (x + 1) - r. With r = 2, the window at x = 1 is 0..3 (count
                        // 4); at x = 2 it is 0..4 (count 5) and column 0 is then removed; at x = 3
                        // it is 1..5.
                        cv = pixels[k + r];
                        r1 += (cv >> 16) & 0xFF;
                        g1 += (cv >> 8) & 0xFF;
                        b1 += (cv) & 0xFF;
                        co++;
                    }

                    if (co > 0)
                    {
                        temp[k] = ((((byte)(r1 / co)) << 16) | (((byte)(g1 / co)) << 8) | ((byte)(b1 / co)));
                    }

                    if (x - r >= 0)
                    {
                        cv = pixels[k - r];
                        r1 -= (cv >> 16) & 0xFF;
                        g1 -= (cv >> 8) & 0xFF;
                        b1 -= (cv) & 0xFF;
                        co--;
                    }

                    k++;
                }

                progress = (int)((y + 1) * 50D / height);
                if (progress % 5 == 0)
                {
                    this.UpdateProgress(progress);
                }
            }

            // 上下模糊
            k = 0;
            // q is the offset of r whole rows, the vertical counterpart of r in the horizontal
            // pass.
            var q = r * width;
            // The vertical pass walks column by column. k moves down by width for each row and is
            // reset to the top of the next column at the end of the loop body.
            for (int x = 0; x < width && !this.Cancelled; x++)
            {
                b1 = g1 = r1 = 0;
                co = 0;

                // 从上到下扫描，获取第一组平均值
                for (int i0 = 0; i0 <= r; i0++)
                {
                    if (i0 < height)
                    {
                        // The vertical pass reads only temp, so it sees fully horizontally blurred
                        // values rather than pixels it has already written.
                        cv = temp[k + (i0 * width)];
                        r1 += (cv >> 16) & 0xFF;
                        g1 += (cv >> 8) & 0xFF;
                        b1 += (cv) & 0xFF;
                        co++;
                    }
                }

                if (co > 0)
                {
                    // Every pixel is written in this pass with alpha forced opaque, so a completed
                    // blur leaves the whole image fully opaque.
                    pixels[k] = unchecked((int)0xFF000000) | 
                        (((byte)(r1 / co)) << 16) |
                        (((byte)(g1 / co)) << 8) | 
                        ((byte)(b1 / co));
                }

                k += width;
                for (int y = 1; y < height; y++)
                {
                    // 当前部分平均值同上一次更新的平均值相比较
                    // 上方加上部分平均值，下方扣除部分平均值
                    if (y + r < height)
                    {
                        cv = temp[k + q];
                        r1 += (cv >> 16) & 0xFF;
                        g1 += (cv >> 8) & 0xFF;
                        b1 += (cv) & 0xFF;
                        co++;
                    }

                    if (co > 0)
                    {
                        pixels[k] = unchecked((int)0xFF000000) | 
                            (((byte)(r1 / co)) << 16) |
                            (((byte)(g1 / co)) << 8) | 
                            ((byte)(b1 / co));
                    }

                    if (y - r >= 0)
                    {
                        cv = temp[k - q];
                        r1 -= (cv >> 16) & 0xFF;
                        g1 -= (cv >> 8) & 0xFF;
                        b1 -= (cv) & 0xFF;
                        co--;
                    }

                    k += width;
                }

                // The 50 offset places the vertical pass at 50–100, after the horizontal pass's
                // 0–50.
                progress = (int)((x + 1) * 50D / width + 50D);
                if (progress % 5 == 0)
                {
                    this.UpdateProgress(progress);
                }

                k = x + 1;
            }

            // 回收垃圾
            System.GCHelper.Collect(temp);
        }
        #endregion
    }
}
