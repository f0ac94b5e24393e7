/*
 * Applies a fixed tone curve to each color channel through a 256-entry table. The curve rises from
 * 0 to a peak at the midpoint and falls back to 0 at white, so dark tones are brightened and
 * bright tones are inverted. Initialize builds _lut before Execute reads it, and the effect has no
 * settings.
 */
namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// 黑白胶片效果（布局翻转效果）
    /// </summary>
    [EffectCategory(EffectCategory.Stylize, false, true)]
    public class Sabattier : BaseEffect
    {
        private byte[] _lut;

        /// <summary>
        /// 初始化黑白胶片效果的新实例
        /// </summary>
        public Sabattier()
        {
        }

        /// <summary>
        /// 使用指定的位图初始化黑白胶片效果的新实例
        /// </summary>
        /// <param name="bitmap">要应用效果的位图</param>
        public Sabattier(System.Windows.Media.Imaging.WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        /// <summary>
        /// 使用指定的位图和进度参数初始化黑白胶片效果的新实例
        /// </summary>
        /// <param name="master">处理顺序上的主效果</param>
        /// <param name="bitmap">要应用效果的位图</param>
        /// <param name="progressBegin">处理进度的起始比例</param>
        /// <param name="progressEnd">处理进度的结束比例</param>
        internal Sabattier(BaseEffect master, System.Windows.Media.Imaging.WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        #region 实现

        /// <summary>
        /// 进行必要的初始化操作
        /// </summary>
        protected override void Initialize()
        {
            // 获取LUT（强度颜色表最大值为255）
            this._lut = new byte[256];
            // depth is 128, the turning point of the curve.
            var depth = 256 / 2;
            for (int i = 0; i < 256; i++)
            {
                // Up to 128 the value doubles; above 128 it is twice the distance from 255. So i =
                // 64 gives 128, i = 200 gives 110 and i = 255 gives 0, while i = 128 gives 256,
                // which goes through ClampToByte.
                this._lut[i] = System.MathHelper.ClampToByte(i > depth ? (255 - i) * 2 : i * 2);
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
            // 像素索引
            var index = 0;
            // 颜色值
            var cv = 0;
            // 像素颜色
            byte r = 0, g = 0, b = 0;
            // Cancelled is checked once per row, so a cancel leaves the later rows unchanged.
            for (int y = 0; y < height && !this.Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    cv = pixels[index];
                    r = (byte)(cv >> 16);
                    g = (byte)(cv >> 8);
                    b = (byte)cv;
                    r = this._lut[r];
                    g = this._lut[g];
                    b = this._lut[b];
                    // Each channel is replaced by its table value, and alpha is forced opaque.
                    pixels[index] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;
                    index++;
                }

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
