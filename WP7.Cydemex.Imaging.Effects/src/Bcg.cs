/*
 * Builds a 256-entry lookup table from the brightness, contrast and gamma settings, then maps the
 * red, green and blue byte of every pixel of the source bitmap through that table in place, with
 * alpha forced to opaque. Initialize fills _lut and Execute only reads it, so Initialize must have
 * run before Execute. Each setter passes its value through its configuration's FixValue before
 * storing it.
 */
using System;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// 亮度/对比度/伽玛值效果
    /// </summary>
    [EffectCategory(EffectCategory.Adjust, true, true)]
    public class Bcg : BaseEffect
    {
        #region 构造参数

        /// <summary>
        /// 获取亮度属性的构造参数
        /// </summary>
        public static DoublePropertyConfiguration BrightnessConfiguration
        {
            get
            {
                // Default 0 with bounds -100 and 100. Initialize scales the value so that 100
                // shifts every level by a full 256.
                return new DoublePropertyConfiguration(0, -100, 100);
            }
        }

        /// <summary>
        /// 获取对比度属性的构造参数
        /// </summary>
        public static DoublePropertyConfiguration ContrastConfiguration
        {
            get
            {
                return new DoublePropertyConfiguration(0, -100, 100);
            }
        }

        /// <summary>
        /// 获取伽玛值属性的构造参数
        /// </summary>
        public static DoublePropertyConfiguration GammaConfiguration
        {
            get
            {
                // The default of 1 leaves the curve linear. A value of 0 is inside the allowed
                // range and selects the all-black branch in Initialize.
                return new DoublePropertyConfiguration(1.0, 0, 10);
            }
        }

        #endregion

        private double _brightnessProperty = BrightnessConfiguration.DefaultValue;
        private double _contrastProperty = ContrastConfiguration.DefaultValue;
        private double _gammaProperty = GammaConfiguration.DefaultValue;

        /// <summary>
        /// Indexed by an original channel byte 0..255 and holding the adjusted byte. The same table
        /// is used for all three channels.
        /// </summary>
        private byte[] _lut;

        /// <summary>
        /// 初始化亮度/对比度/伽玛值效果的新实例
        /// </summary>
        public Bcg()
        {
        }

        /// <summary>
        /// 使用指定的位图初始化亮度/对比度/伽玛值效果的新实例
        /// </summary>
        /// <param name="bitmap">要应用效果的位图</param>
        public Bcg(System.Windows.Media.Imaging.WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        /// <summary>
        /// 使用指定的位图和进度参数初始化亮度/对比度/伽玛值效果的新实例
        /// </summary>
        /// <param name="master">处理顺序上的主效果</param>
        /// <param name="bitmap">要应用效果的位图</param>
        /// <param name="progressBegin">处理进度的起始比例</param>
        /// <param name="progressEnd">处理进度的结束比例</param>
        internal Bcg(BaseEffect master, System.Windows.Media.Imaging.WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        #region 设置

        /// <summary>
        /// 获取或设置亮度
        /// </summary>
        public double Brightness
        {
            get
            {
                return this._brightnessProperty;
            }
            set
            {
                this._brightnessProperty = BrightnessConfiguration.FixValue(value);
            }
        }

        /// <summary>
        /// 获取或设置对比度
        /// </summary>
        public double Contrast
        {
            get
            {
                return this._contrastProperty;
            }
            set
            {
                this._contrastProperty = ContrastConfiguration.FixValue(value);
            }
        }

        /// <summary>
        /// 获取或设置伽玛值
        /// </summary>
        public double Gamma
        {
            get
            {
                return this._gammaProperty;
            }
            set
            {
                this._gammaProperty = GammaConfiguration.FixValue(value);
            }
        }

        #endregion

        #region 实现

        /// <summary>
        /// 进行必要的初始化操作
        /// </summary>
        protected override void Initialize()
        {
            this._lut = new byte[256];

            // 亮度
            var brightness = (this.Brightness / 100D) * 256D;
            // 对比度
            var contrast = (this.Contrast / 100D);
            // Gamma
            var gamma = this.Gamma;
            for (int i = 0; i < 256; i++)
            {
                // Contrast stretches or squeezes levels around 127. With Contrast 50, i = 200
                // gives (73 × 1.5) + 127 = 236.5. Contrast -100 flattens every entry to 127 before
                // brightness is added.
                var r = (i - 127D) * (contrast + 1D) + 127D;
                // Brightness is added after contrast, in units where 100 equals +256. So
                // Brightness 10 adds 25.6, and the 236.5 from the example above becomes 262.1.
                r += brightness;
                if (gamma > 0)
                {
                    // r is clamped to 0..1 before the power, so no out-of-range value reaches
                    // Math.Pow; the 262.1 example clamps to 1 and ends at 255. With the defaults
                    // and Gamma 2, i = 64 gives 255 × sqrt(0.251), about 127.75, which brightens
                    // midtones.
                    r = 255D * Math.Pow(System.MathHelper.Clamp(r / 255D, 0, 1), (1D / gamma));
                }
                else
                {
                    // With Gamma 0, every table entry becomes 0.
                    r = 0;
                }
                this._lut[i] = System.MathHelper.ClampToByte(r);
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

            // 像素索引
            var index = 0;
            // 进度
            var progress = 0;
            // 颜色值
            var cv = 0;
            byte r = 0, g = 0, b = 0;
            // Cancelled is checked once per row, so a cancel leaves the earlier rows adjusted and
            // the later rows unchanged.
            for (int y = 0; y < height && !this.Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    cv = pixels[index];
                    // The byte casts keep bits 16–23, 8–15 and 0–7, which are the red, green and
                    // blue of the packed pixel; the alpha byte is dropped.
                    r = (byte)(cv >> 16);
                    g = (byte)(cv >> 8);
                    b = (byte)cv;
                    r = this._lut[r];
                    g = this._lut[g];
                    b = this._lut[b];
                    pixels[index] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;
                    index++;
                }
                // Progress is the percent of rows done and is reported only on multiples of 5.
                // With a height of 3 the values are 33, 66 and 100, so only 100 is sent.
                progress = (int)((y + 1) * 100D / height);
                if (progress % 5 == 0)
                {
                    this.UpdateProgress(progress);
                }
            }
        }

        #endregion
    }
}
