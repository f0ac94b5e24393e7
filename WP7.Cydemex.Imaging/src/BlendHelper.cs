/*
 * Builds 256×256 byte lookup tables for per-channel blend modes, indexed as [a, b]. Each factory
 * visits every pair of channel values once. It computes the mode's result, with integer shifts or,
 * for soft light, doubles on a 0..1 scale. That result goes through MathHelper.ClampToByte and is
 * handed, with a and the opacity argument, to MathHelper.Lerp before the cast to byte is stored. A
 * caller builds a table once per mode and opacity, then blends any number of pixels by lookup
 * alone. Every call allocates its own 65,536-entry array, so tables share nothing.
 */
using System;

namespace WP7.Cydemex.Imaging
{
    /// <summary>
    /// 混合模式 Blend Modes
    /// </summary>
    public static class BlendHelper
    {
        /// <summary>
        /// 正片叠底模式
        /// </summary>
        public static byte[,] CreateMultiplyBlendMode(double opacity = 1)
        {
            var blendmap = new byte[256, 256];

            for (int b = 0; b < 256; b++)
            {
                for (int a = 0; a < 256; a++)
                {
                    // Shifting by 8 divides by 256, not 255, so products land slightly low: a=200,
                    // b=128 gives 25600>>8 = 100, and a=b=255 gives 254.
                    blendmap[a, b] = (byte)MathHelper.Lerp(
                        a,
                        MathHelper.ClampToByte((a * b) >> 8),
                        opacity);
                }
            }

            return blendmap;
        }

        /// <summary>
        /// 滤色模式
        /// </summary>
        public static byte[,] CreateScreenBlendMode(double opacity = 1)
        {
            var blendmap = new byte[256, 256];

            for (int b = 0; b < 256; b++)
            {
                for (int a = 0; a < 256; a++)
                {
                    // Inverts both inputs, multiplies and inverts back: a=100, b=200 gives 155*55
                    // = 8525, >>8 = 33, and 255 - 33 = 222.
                    blendmap[a, b] = (byte)MathHelper.Lerp(
                        a,
                        MathHelper.ClampToByte(255 - (((255 - a) * (255 - b)) >> 8)),
                        opacity);
                }
            }

            return blendmap;
        }

        /// <summary>
        /// 叠加模式
        /// </summary>
        public static byte[,] CreateOverlayBlendMode(double opacity = 1)
        {
            var blendmap = new byte[256, 256];

            for (int b = 0; b < 256; ++b)
            {
                for (int a = 0; a < 256; a++)
                {
                    // Overlay chooses its formula by the first index a, and the shift by 7 doubles
                    // the product: a=64, b=200 gives 12800>>7 = 100. For a=200, b=100 the other
                    // branch gives 55*155>>7 = 66, so 189.
                    if (a < 128)
                    {
                        blendmap[a, b] = (byte)MathHelper.Lerp(
                            a,
                            MathHelper.ClampToByte((a * b) >> 7),
                            opacity);
                    }
                    else
                    {
                        blendmap[a, b] = (byte)MathHelper.Lerp(
                            a,
                            MathHelper.ClampToByte(255 - ((255 - a) * (255 - b) >> 7)),
                            opacity);
                    }
                }
            }

            return blendmap;
        }

        /// <summary>
        /// 柔光模式
        /// Soft light
        /// </summary>
        public static byte[,] CreateSoftLightBlendMode(double opacity = 1)
        {
            var blendmap = new byte[256, 256];

            for (int b = 0; b < 256; ++b)
            {
                for (int a = 0; a < 256; a++)
                {
                    // Works in doubles scaled to 0..1 and scales back by 255. The test sb < 0.5
                    // holds for b up to 127 and fails from 128, since 128/255 is about 0.502.
                    double sa = (a / 255.0);
                    double sb = (b / 255.0);

                    if (sb < 0.5)
                    {
                        blendmap[a, b] = (byte)MathHelper.Lerp(
                            a,
                            MathHelper.ClampToByte(255.0 * (2.0 * sa * sb + sa * sa * (1.0 - 2.0 * sb))),
                            opacity);
                    }
                    else
                    {
                        blendmap[a, b] = (byte)MathHelper.Lerp(
                            a,
                            MathHelper.ClampToByte(255.0 * (Math.Sqrt(sa) * (2.0 * sb - 1.0) + 2.0 * sa * (1.0 - sb))),
                            opacity);
                    }
                }
            }

            return blendmap;
        }

        /// <summary>
        /// 强光模式
        /// </summary>
        public static byte[,] CreateHardLightBlendMode(double opacity = 1)
        {
            var blendmap = new byte[256, 256];

            for (int b = 0; b < 256; ++b)
            {
                for (int a = 0; a < 256; a++)
                {
                    // Uses overlay's two formulas but chooses by the second index b, so before the
                    // Lerp step the blended values are overlay's with a and b swapped.
                    if (b < 128)
                    {
                        blendmap[a, b] = (byte)MathHelper.Lerp(
                            a,
                            MathHelper.ClampToByte((a * b) >> 7),
                            opacity);
                    }
                    else
                    {
                        blendmap[a, b] = (byte)MathHelper.Lerp(
                            a,
                            MathHelper.ClampToByte(255 - ((255 - a) * (255 - b) >> 7)),
                            opacity);
                    }
                }
            }

            return blendmap;
        }

        /// <summary>
        /// 颜色减淡模式
        /// </summary>
        public static byte[,] CreateColorDodgeBlendMode(double opacity = 1)
        {
            var blendmap = new byte[256, 256];

            for (int b = 0; b < 256; ++b)
            {
                for (int a = 0; a < 256; a++)
                {
                    // At b = 255 the divisor 255 - b below would be zero, so that column takes 255
                    // directly as its blend target.
                    if (b == 255)
                    {
                        blendmap[a, b] = (byte)MathHelper.Lerp(a, 255, opacity);
                    }
                    else
                    {
                        // Quotients above 255 rely on ClampToByte: a=100, b=155 gives 25600/100 =
                        // 256, while a=0 always gives 0.
                        blendmap[a, b] = (byte)MathHelper.Lerp(a,
                            MathHelper.ClampToByte((a << 8) / (255 - b)),
                            opacity);
                    }
                }
            }

            return blendmap;
        }

        /// <summary>
        /// 颜色加深模式
        /// </summary>
        public static byte[,] CreateColorBurnBlendMode(double opacity = 1)
        {
            var blendmap = new byte[256, 256];

            for (int b = 0; b < 256; ++b)
            {
                for (int a = 0; a < 256; a++)
                {
                    // At b = 0 the division below would be by zero, so that column takes 0 as its
                    // target.
                    if (b == 0)
                    {
                        blendmap[a, b] = (byte)MathHelper.Lerp(a, 0, opacity);
                    }
                    else
                    {
                        // Subtraction binds tighter than the shift, so this is (255 - a) << 8:
                        // a=200, b=100 gives 14080/100 = 140, and 255 - 140 = 115. Small b drives
                        // the value far below zero before ClampToByte.
                        blendmap[a, b] = (byte)MathHelper.Lerp(a,
                            MathHelper.ClampToByte(255 - ((255 - a << 8) / b)),
                            opacity);
                    }
                }
            }

            return blendmap;
        }

        /// <summary>
        /// 排除模式
        /// </summary>
        public static byte[,] CreateExclusionBlendMode(double opacity = 1)
        {
            var blendmap = new byte[256, 256];

            for (int b = 0; b < 256; ++b)
            {
                for (int a = 0; a < 256; a++)
                {
                    // Sum minus twice the product over 256: a=b=255 gives 510 - 508 = 2, while
                    // a=255, b=0 stays 255.
                    blendmap[a, b] = (byte)MathHelper.Lerp(a,
                        MathHelper.ClampToByte(a + b - ((a * b) >> 7)),
                        opacity);
                }
            }

            return blendmap;
        }

    }
}
