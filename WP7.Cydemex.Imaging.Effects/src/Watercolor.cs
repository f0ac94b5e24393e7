/*
 * Combines a saturated color layer with dark outlines. The original colors are saturated through a
 * color matrix, and an edge value taken from a blurred grayscale copy is mixed in through a
 * color-burn table. Initialize precomputes the blend table, the outline offsets, the edge lookup
 * table and the nine matrix coefficients. Execute clones the original pixels, blurs and grays the
 * bitmap in place with GaussianBlur and Grayscale, then rebuilds each pixel from both. Progress
 * runs 1–60 for the blur, 60–70 for the grayscale and 70–100 for the final pass.
 */
using System;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// 水彩画效果
    /// </summary>
    [EffectCategory(EffectCategory.Stylize, true, false)]
    public class Watercolor : BaseEffect
    {
        #region 构造参数

        /// <summary>
        /// 获取边框宽度属性的构造参数
        /// </summary>
        public static DoublePropertyConfiguration BorderWidthConfiguration
        {
            get
            {
                return new DoublePropertyConfiguration(3, 1, 10);
            }
        }

        /// <summary>
        /// 获取平滑度属性的构造参数
        /// </summary>
        public static DoublePropertyConfiguration SmoothnessConfiguration
        {
            get
            {
                return new DoublePropertyConfiguration(5, 0, 20);
            }
        }

        /// <summary>
        /// 获取饱和度的构造参数
        /// </summary>
        public static DoublePropertyConfiguration SaturationConfiguration
        {
            get
            {
                return new DoublePropertyConfiguration(50, 0, 100);
            }
        }

        #endregion

        private double _borderWidthProperty = BorderWidthConfiguration.DefaultValue;
        private double _smoothnessProperty = SmoothnessConfiguration.DefaultValue;
        private double _saturationProperty = SaturationConfiguration.DefaultValue;

        /// <summary>
        /// Indexed as [channel value, edge value] and filled by BlendHelper in Initialize.
        /// </summary>
        private byte[,] _blendMode;
        private byte[] _lut;

        private int _offsetX;
        private int _offsetY;
        private double _rr;
        private double _rg;
        private double _rb;
        private double _gr;
        private double _gg;
        private double _gb;
        private double _br;
        private double _bg;
        private double _bb;

        /// <summary>
        /// 初始化水彩画效果的新实例
        /// </summary>
        public Watercolor()
        {
        }

        /// <summary>
        /// 使用指定的位图初始化水彩画效果的新实例
        /// </summary>
        /// <param name="bitmap">要应用效果的位图</param>
        public Watercolor(System.Windows.Media.Imaging.WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        /// <summary>
        /// 使用指定的位图和进度参数初始化水彩画效果的新实例
        /// </summary>
        /// <param name="master">处理顺序上的主效果</param>
        /// <param name="bitmap">要应用效果的位图</param>
        /// <param name="progressBegin">处理进度的起始比例</param>
        /// <param name="progressEnd">处理进度的结束比例</param>
        internal Watercolor(BaseEffect master, System.Windows.Media.Imaging.WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        #region 设置

        /// <summary>
        /// 获取或设置描边宽度
        /// </summary>
        public double BorderWidth
        {
            get
            {
                return this._borderWidthProperty;
            }
            set
            {
                this._borderWidthProperty = BorderWidthConfiguration.FixValue(value);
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

        /// <summary>
        /// 获取或设置饱和度
        /// </summary>
        public double Saturation
        {
            get
            {
                return this._saturationProperty;
            }
            set
            {
                this._saturationProperty = SaturationConfiguration.FixValue(value);
            }
        }

        #endregion

        #region 实现

        /// <summary>
        /// 进行必要的初始化操作
        /// </summary>
        protected override void Initialize()
        {
            // 创建颜色烧辐
            this._blendMode = BlendHelper.CreateColorBurnBlendMode(1);

            // 描边偏移参数
            double angle = 45, border = Math.Max(this.BorderWidth * this.PreviewScale, 1);
            // At 45 degrees both offsets are round(border × 0.7071). A border of 3 gives 2.12, so
            // 2; the minimum border of 1 gives 0.71, so 1. An offset is therefore never 0.
            this._offsetX = (int)Math.Round(border * Math.Cos(System.MathHelper.Radians(angle)), 0);
            this._offsetY = (int)Math.Round(border * Math.Sin(System.MathHelper.Radians(angle)), 0);

            // 描边LUT
            double power = 3;
            // 510 entries cover every index Execute can produce. The largest is sqrt(255² + 255²),
            // about 360.6, which truncates to 360.
            this._lut = new byte[510];
            for (int i = 0; i < 510; i++)
            {
                // Each unit of gray difference takes 8 off 255: index 0 gives 255, index 10 gives
                // 175, and from index 32 on the value is below 0 before ClampToByte.
                this._lut[i] = System.MathHelper.ClampToByte(255D - i * Math.Pow(2D, power));
            }

            // 创建更改饱和度矩阵
            var matrix = new ColorMatrix();
            // Saturation 0–100 becomes a factor of 1 to 2, so this setting can only keep or raise
            // saturation.
            matrix.SetSaturation((this.Saturation + 100D) / 100D, ColorMatrix.Order.Append);

            //读取矩阵参数
            this._rr = matrix[0, 0];
            // Coefficients are read as matrix[input channel, output channel], so _rg is the weight
            // of green in the new red.
            this._rg = matrix[1, 0];
            this._rb = matrix[2, 0];
            this._gr = matrix[0, 1];
            this._gg = matrix[1, 1];
            this._gb = matrix[2, 1];
            this._br = matrix[0, 2];
            this._bg = matrix[1, 2];
            this._bb = matrix[2, 2];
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

            // 进度条
            var progress = 0;
            // 原始颜色
            var source = (int[])pixels.Clone();

            // The clone above keeps the original colors, because the blur and grayscale below
            // overwrite pixels in place.
            this.UpdateProgress(1);
            // 模糊人像以达到平滑的效果
            var gb = new GaussianBlur(this, bitmap, 1, 60);
            // The radius is the rounded Smoothness. Unlike BorderWidth in Initialize, it is not
            // scaled by PreviewScale.
            gb.Radius = System.MathHelper.Round(this.Smoothness);
            gb.Apply();

            // 灰度效果
            new Grayscale(this, bitmap, 60, 70).Apply();

            // 像素索引
            var index = 0;
            // 颜色值
            var cv = 0;
            // 像素颜色
            byte r1 = 0;
            byte g1 = 0;
            byte b1 = 0;
            // 模糊后的颜色
            byte r2 = 0;
            byte r3 = 0;
            byte r4 = 0;
            // 颜色差和颜色差平方
            int dr = 0;
            int dr2 = 0;
            int dr3 = 0;
            int drr = 0;
            for (int y = 0; y < height && !this.Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    cv = source[index];
                    r1 = (byte)(cv >> 16);
                    g1 = (byte)(cv >> 8);
                    b1 = (byte)cv;
                    // After the grayscale step, the low byte of each entry in pixels is read as
                    // its gray value. r3 and r4 sample the pixels offsetX to the right and offsetY
                    // below.
                    r2 = (byte)pixels[index];
                    r3 = (byte)pixels[WP7.Cydemex.Imaging.PixelOps.GetSafePixelPosition(width, height, x + this._offsetX, y)];
                    // For interior pixels those neighbors come later in row-major order than
                    // index. They therefore still hold gray values when read, even though the loop
                    // overwrites pixels as it goes.
                    r4 = (byte)pixels[WP7.Cydemex.Imaging.PixelOps.GetSafePixelPosition(width, height, x, y + this._offsetY)];

                    // 颜色差
                    dr = r2 - r3;
                    dr2 = r2 - r4;
                    dr3 = dr * dr + dr2 * dr2;
                    // 颜色差之和的平方根值
                    drr = this._lut[(int)Math.Sqrt(dr3)];

                    // 更改饱和度
                    var nr = System.MathHelper.ClampToByte(r1 * this._rr + g1 * this._rg + b1 * this._rb);
                    var ng = System.MathHelper.ClampToByte(r1 * this._gr + g1 * this._gg + b1 * this._gb);
                    // nr and ng are computed from the old b1 before b1 is replaced here. r1 and g1
                    // are replaced only after this line, which still needs their old values.
                    b1 = System.MathHelper.ClampToByte(r1 * this._br + g1 * this._bg + b1 * this._bb);
                    r1 = nr;
                    g1 = ng;

                    // Each saturated channel is mixed with the shared edge value through the
                    // color-burn table.
                    r1 = this._blendMode[r1, drr];
                    g1 = this._blendMode[g1, drr];
                    b1 = this._blendMode[b1, drr];
                    pixels[index] = unchecked((int)0xFF000000) | (r1 << 16) | (g1 << 8) | b1;
                    index++;
                }

                // The final pass covers 70–100, after the blur and grayscale ranges.
                progress = (int)((y + 1) * 30D / height + 70D);
                if (progress % 5 == 0)
                {
                    this.UpdateProgress(progress);
                }
            }
            System.GCHelper.Collect(source);
        }
        #endregion
    }
}
