/*
 * Recomputes each pixel of the original in two passes. A shadow pass scales channels most where
 * local brightness is low, and a highlight pass acts most where it is high. Both passes use a
 * brightness that mixes the original with a blurred layer, and Saturation sets how much colour
 * each pass keeps. Initialize derives the pass, local-contrast, compression and colour-mask
 * factors from Amount, Saturation and the source size. Execute copies the original pixels, blurs
 * the bitmap, and writes results back into it. It also rewrites _compression, so each run needs
 * Initialize first.
 */
using System;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.DetailsAndTexture, true)]
    public class PseudoHdr : BaseEffect
    {
        #region Effect parameters

        /// <summary>
        /// Amount configuration.
        /// </summary>
        public static DoublePropertyConfiguration AmountConfiguration
        {
            get { return new DoublePropertyConfiguration(0, 0, 100); }
        }

        /// <summary>
        /// Saturation configuration.
        /// </summary>
        public static DoublePropertyConfiguration SaturationConfiguration
        {
            get { return new DoublePropertyConfiguration(15, 0, 100); }
        }

        private double _amountProperty = AmountConfiguration.DefaultValue;

        private double _saturationProperty = SaturationConfiguration.DefaultValue;

        /// <summary>
        /// Amount.
        /// </summary>
        public double Amount { 
            get { return _amountProperty; }
            set { _amountProperty = AmountConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Saturation.
        /// </summary>
        public double Saturation
        {
            get { return _saturationProperty; }
            set { _saturationProperty = SaturationConfiguration.FixValue(value); }
        }

        #endregion Effect parameters

        /// <summary>
        /// Shadow amount.
        /// </summary>
        private double _sAmount;

        /// <summary>
        /// Shadow tonal range.
        /// </summary>
        private double _sTonalRange;

        /// <summary>
        /// Shadow saturation.
        /// </summary>
        private double _sSaturation;

        /// <summary>
        /// Highlight amount.
        /// </summary>
        private double _hAmount;

        /// <summary>
        /// Highlight tonal range.
        /// </summary>
        private double _hTonalRange;

        /// <summary>
        /// Highlight saturation.
        /// </summary>
        private double _hSaturation;

        /// <summary>
        /// Local contrast radius.
        /// </summary>
        private double _lcRadius;

        /// <summary>
        /// Local contrast intensity.
        /// </summary>
        private double _lcIntensity;

        /// <summary>
        /// Compression.
        /// </summary>
        private double _compression;

        /// <summary>
        /// Colour mask red.
        /// </summary>
        private double _rColorMask;

        /// <summary>
        /// Colour mask green.
        /// </summary>
        private double _gColorMask;

        /// <summary>
        /// Colour mask blue.
        /// </summary>
        private double _bColorMask;

        public PseudoHdr()
        {
        }

        public PseudoHdr(WriteableBitmap bitmap)
            : base(bitmap)
        { }

        internal PseudoHdr(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        /// <summary>
        /// Initialize effect.
        /// </summary>
        protected override void Initialize()
        {
            // Amount becomes a 0-to-1 blend position for the Lerp calls. Saturation is used as a
            // fraction, so 15 gives 0.15.
            double amount = Amount / 100.0;

            _sAmount = MathHelper.Lerp(50, 200, amount) / 100.0;
            _sTonalRange = MathHelper.Lerp(100, 100, amount) * 1.1;
            _sSaturation = Saturation / 100.0;
            _hAmount = MathHelper.Lerp(50, 200, amount) / 100.0;
            _hTonalRange = MathHelper.Lerp(100, 100, amount) * 1.0;
            _hSaturation = Saturation / 100.0;
            // The radius comes from the longer side of the source: 900 pixels gives 20. Execute
            // divides it by PreviewScale before rounding it for the blur.
            _lcRadius = Math.Max(SourceWidth, SourceHeight) / 45.0;
            _lcIntensity = MathHelper.Lerp(100, 100, amount) / 100.0;
            _compression = MathHelper.Lerp(15, 30, amount) / 10.0;
            _rColorMask = MathHelper.Lerp(100, 100, amount) / 100.0;
            _gColorMask = MathHelper.Lerp(100, 100, amount) / 100.0;
            _bColorMask = MathHelper.Lerp(100, 100, amount) / 100.0;
        }

        protected unsafe override void Execute()
        {
            // Initialize Source and Destination bitmap
            var sourceBitmap = Source;

            // Get source data.
            var source = sourceBitmap.Pixels;

            // Get Width and Height info.
            var width = sourceBitmap.PixelWidth;
            var height = sourceBitmap.PixelHeight;

            // Random guff.
            int progress = 0;

            // Maintain a copy of source pixels.
            var clone = (int[])source.Clone();

            UpdateProgress(1);

            new BoxBlur(this, sourceBitmap, 1, 20)
                {
                    // clone was copied before this blur, so it keeps the original pixels. The
                    // loop's progress formula starts at 20, after the range 1 to 20 given here,
                    // and only multiples of 5 are reported.
                    Radius = MathHelper.Round(_lcRadius / PreviewScale)
                }.Apply();

            // Iterate through pixel values.
            int index = 0;
            int* sourcePixels;
            fixed (int* p_source = source)
            {
                sourcePixels = p_source;
                int* clonePixels;
                fixed (int* p_clone = clone)
                {
                    clonePixels = p_clone;

                    int sourcePixel;
                    int clonePixel;
                    byte r, g, b;
                    byte r0, g0, b0;
                    double sR, sG, sB;
                    double cB;
                    double s, rFinal;
                    double sA, sAvg;
                    double m;
                    // The tonal ranges set the thresholds the pass tests subtract. A range of 100
                    // gives 0.3, and a range of 110 gives 0.3 × 0.8 = 0.24. A lower threshold lets
                    // a pass reach further into the midtones.
                    double sRange = 0.3 * (1.0 + (100.0 - _sTonalRange) * 2.0 / 100.0);
                    double hRange = 0.3 * (1.0 + (100.0 - _hTonalRange) * 2.0 / 100.0);
                    // Rewrites the field Initialize set, so 1.5 becomes 2.5 / 3 ≈ 0.83. A second
                    // Execute without Initialize would shrink it again.
                    _compression = (_compression + 1.0) / 3.0;
                    double rValue, gValue;
                    double bValue;
                    double rTest;
                    double rMod, rInv, rFactor;
                    double rModSat, gModSat, bModSat;
                    double rModInvMod;
                    double rResult, gResult, bResult;
                    double difference;
                    for (int y = 0; y < height && !Cancelled; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // source supplies the pixels left by BoxBlur, and clone supplies the
                            // original ones. Both passes adjust the original channels.
                            sourcePixel = sourcePixels[index];
                            r = (byte)(sourcePixel >> 16);
                            g = (byte)(sourcePixel >> 8);
                            b = (byte)sourcePixel;

                            clonePixel = clonePixels[index];
                            r0 = (byte)(clonePixel >> 16);
                            g0 = (byte)(clonePixel >> 8);
                            b0 = (byte)clonePixel;

                            // The channel sum is divided as an int, so the average is truncated:
                            // 10 + 10 + 11 gives 10. An average below 1 counts as 1, so the
                            // ratios below stay finite.
                            sAvg = Math.Max((r + g + b) / 3, 1);
                            // cB, the original's average, is truncated in the same way as sAvg.
                            cB = (r0 + g0 + b0) / 3;
                            sA = sAvg - cB;
                            // m mixes the two averages: at _lcIntensity 1 it equals sAvg, and at 0
                            // it equals cB. Both pass tests use it as the brightness.
                            m = cB + sA * _lcIntensity;

                            sR = r * _rColorMask / sAvg;
                            sG = g * _gColorMask / sAvg;
                            sB = b * _bColorMask / sAvg;

                            // s is the mean ratio of each blurred channel to sAvg, weighted by its
                            // colour mask. With masks of 1, the blurred pixel (90, 100, 110) gives
                            // sAvg 100 and s = 1.
                            s = (sR + sG + sB) / 3;

                            // Shadow strength falls as m rises. With sRange 0.24, m 0 gives 5 −
                            // 0.24 = 4.76, m 100 gives about 0.21, and m above about 198 gives 0.
                            // _compression caps the value, and rMod, the resulting gain, is 1 when
                            // rFactor is 0.
                            rTest = Math.Max((50.0 / (m + 10.0)) - sRange, 0.0);
                            rFactor = Math.Min(_compression, rTest);
                            rMod = 1 + rFactor * s * _sAmount;

                            // rModSat adds the same brightness offset cB * (rMod - 1) to the
                            // channel, while r0 * rMod scales it. _sSaturation chooses between
                            // them: 0 keeps the offset, 1 keeps the scaling. The result is the
                            // shadow-adjusted channel.
                            rModSat = r0 + cB * (rMod - 1);
                            difference = (r0 * rMod) - rModSat;
                            rValue = rModSat + difference * _sSaturation;
                            rResult = rValue;

                            // Green and blue use the same gain rMod and the same offset from cB as
                            // red.
                            gModSat = g0 + cB * (rMod - 1);
                            difference = (g0 * rMod) - gModSat;
                            gValue = gModSat + difference * _sSaturation;
                            gResult = gValue;

                            bModSat = b0 + cB * (rMod - 1);
                            difference = (b0 * rMod) - bModSat;
                            bValue = bModSat + difference * _sSaturation;
                            bResult = bValue;

                            rInv = 255.0 - cB;
                            // The highlight test mirrors the shadow test on 255 − m. With hRange
                            // 0.3, m 255 gives 5 − 0.3 = 4.7, and m below about 98 gives 0.
                            rTest = Math.Max((50.0 / ((255.0 - m) + 10.0)) - hRange, 0.0);
                            rFactor = Math.Min(_compression, rTest);
                            rMod = 1 + rFactor * s * _hAmount;

                            // rModInvMod is the headroom above the original average, 255 − cB,
                            // times rMod − 1. When rFactor is 0, rMod is 1, rModInvMod is 0 and
                            // each ModSat equals cB, so every value is 1 and this pass leaves the
                            // shadow result unchanged. The shadow pass likewise returns r0, g0 and
                            // b0 when its rFactor is 0.
                            rModInvMod = (rInv * rMod) - rInv;
                            rModSat = cB - (cB - rResult) * _hSaturation * rFactor * s;
                            difference = rModInvMod + cB - rModSat;
                            rValue = 1.0 - (difference / rModSat);

                            gModSat = cB - (cB - gResult) * _hSaturation * rFactor * s;
                            difference = rModInvMod + cB - gModSat;
                            gValue = 1.0 - (difference / gModSat);

                            bModSat = cB - (cB - bResult) * _hSaturation * rFactor * s;
                            difference = rModInvMod + cB - bModSat;
                            bValue = 1.0 - (difference / bModSat);

                            // Each shadow-adjusted channel gets its highlight factor. Red is held
                            // in rFinal.
                            rFinal = rResult * rValue;
                            gResult = gResult * gValue;
                            bResult = bResult * bValue;

                            // Final clamping step.
                            r = MathHelper.ClampToByte(rFinal);
                            g = MathHelper.ClampToByte(gResult);
                            b = MathHelper.ClampToByte(bResult);

                            // Write Destination color
                            sourcePixels[index] = (255 << 24) | (r << 16) | (g << 8) | b;

                            index++;
                        }

                        // Update Progress
                        progress = (int)((y + 1) * 80.0 / height + 20);
                        if (progress % 5 == 0)
                            UpdateProgress(progress);
                    }
                }

                GCHelper.Collect(clone);
            }
        }
    }
}
