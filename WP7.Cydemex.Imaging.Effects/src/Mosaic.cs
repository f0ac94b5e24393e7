using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// 马赛克效果
    /// </summary>
    [EffectCategory(EffectCategory.Stylize, true, true)]
    public class Mosaic : BaseEffect
    {
        #region 构造参数

        /// <summary>
        /// 获取尺寸属性的构造参数
        /// </summary>
        public static Int32PropertyConfiguration SizeConfiguration
        {
            get
            {
                return new Int32PropertyConfiguration(20, 1, 200);
            }
        }

        #endregion

        private int _sizeProperty = SizeConfiguration.DefaultValue;

        /// <summary>
        /// 初始化马赛克效果的新实例
        /// </summary>
        public Mosaic()
        {
        }

        /// <summary>
        /// 使用指定的位图初始化马赛克效果的新实例
        /// </summary>
        /// <param name="bitmap">要应用效果的位图</param>
        public Mosaic(System.Windows.Media.Imaging.WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        /// <summary>
        /// 使用指定的位图和进度参数初始化马赛克效果的新实例
        /// </summary>
        /// <param name="master">处理顺序上的主效果</param>
        /// <param name="bitmap">要应用效果的位图</param>
        /// <param name="progressBegin">处理进度的起始比例</param>
        /// <param name="progressEnd">处理进度的结束比例</param>
        internal Mosaic(BaseEffect master, System.Windows.Media.Imaging.WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        #region 设置

        /// <summary>
        /// 获取或设置尺寸
        /// </summary>
        public int Size
        {
            get
            {
                return this._sizeProperty;
            }
            set
            {
                this._sizeProperty = SizeConfiguration.FixValue(value);
            }
        }

        #endregion

        #region 实现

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
            // The block size is scaled to the preview, and a size of 1 or less returns the image
            // unchanged. Example: Size 20 at PreviewScale 0.5 gives 10-pixel blocks.
            var size = System.MathHelper.Round(Size * this.PreviewScale);
            if (size <= 1)
            {
                return;
            }

            // 像素索引
            int index, columnTop, center;
            for (int y = 0; y < height && !this.Cancelled; y += size)
            {
                for (int x = 0; x < width; x += size)
                {
                    // columnTop and index start at the block's top-left pixel, and center is the
                    // block center. center goes through GetSafePixelPosition for blocks that run
                    // past the right or bottom edge.
                    columnTop = index = WP7.Cydemex.Imaging.PixelOps.GetPixelPosition(width, height, x, y);
                    center = WP7.Cydemex.Imaging.PixelOps.GetSafePixelPosition(width, height, x + size / 2, y + size / 2);

                    // 首像素坐标开始N*N区域马赛克
                    for (int column = x; column < x + size; column++)
                    {
                        for (int row = y; row < y + size; row++)
                        {
                            // Copying pixels[center] over itself leaves it unchanged, so the center
                            // color stays the source for the whole block. Positions outside the
                            // image are skipped, but index still advances so the column stays
                            // aligned.
                            if (WP7.Cydemex.Imaging.PixelOps.IsPixelInside(width, height, column, row))
                            {
                                // 用N*N区域中间的像素颜色覆盖周围的颜色
                                pixels[index] = pixels[center];
                            }
                            // index steps down one pixel row per row of the block.
                            index += width;
                        }
                        // This moves to the top pixel of the next column in the block.
                        index = columnTop = columnTop + 1;
                    }
                }
                // Because y steps by size, only rows whose percentage lands on a multiple of 5
                // send progress, and some of those values may never be sent.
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
