/*
 * Adds local contrast. The gap between each original pixel's brightness and the brightness left
 * after a BoxBlur pass is added back to the pixel, scaled by Amount and weighted by three masks.
 * Initialize turns Amount and Smoothness into factors and fills a lookup table that weights
 * brightness levels according to the Shadows, Midtones and Highlights switches. Execute copies the
 * original pixels, blurs the bitmap with Radius, then reads the original from the copy and the
 * blurred layer from the bitmap, and writes the result back into the bitmap. Execute depends on
 * the fields Initialize sets.
 */
using System;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.CorrectiveAndAdjustment, true)]
    public class LocalContrast : BaseEffect
    {
        #region Effect parameters

        /// <summary>
        /// Amount configuration.
        /// </summary>
        public static DoublePropertyConfiguration AmountConfiguration
        {
            get { return new DoublePropertyConfiguration(20, 0, 200); }
        }

        /// <summary>
        /// Radius configuration.
        /// </summary>
        public static DoublePropertyConfiguration RadiusConfiguration
        {
            get { return new DoublePropertyConfiguration(60, 1, 200); }
        }

        /// <summary>
        /// Smoothness configuration.
        /// </summary>
        public static DoublePropertyConfiguration SmoothnessConfiguration
        {
            get { return new DoublePropertyConfiguration(50, 0, 100); }
        }

        /// <summary>
        /// Shadows configuration.
        /// </summary>
        public static BooleanPropertyConfiguration ShadowsConfiguration
        {
            get { return new BooleanPropertyConfiguration(true); }
        }

        /// <summary>
        /// Midtones configuration.
        /// </summary>
        public static BooleanPropertyConfiguration MidtonesConfiguration
        {
            get { return new BooleanPropertyConfiguration(true); }
        }

        /// <summary>
        /// Highlights configuration.
        /// </summary>
        public static BooleanPropertyConfiguration HighlightsConfiguration
        {
            get { return new BooleanPropertyConfiguration(true); }
        }

        private double _amountProperty = AmountConfiguration.DefaultValue;

        private double _radiusProperty = RadiusConfiguration.DefaultValue;

        private double _smoothnessProperty = SmoothnessConfiguration.DefaultValue;

        private bool _shadowsProperty = ShadowsConfiguration.DefaultValue;

        private bool _midtonesProperty = MidtonesConfiguration.DefaultValue;

        private bool _highlightsProperty = HighlightsConfiguration.DefaultValue;

        /// <summary>
        /// Amount.
        /// </summary>
        public double Amount
        {
            get { return _amountProperty; }
            set { _amountProperty = AmountConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Radius.
        /// </summary>
        public double Radius
        {
            get { return _radiusProperty; }
            set { _radiusProperty = RadiusConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Smoothness.
        /// </summary>
        public double Smoothness
        {
            get { return _smoothnessProperty; }
            set { _smoothnessProperty = SmoothnessConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Shadows.
        /// </summary>
        public bool Shadows
        {
            get { return _shadowsProperty; }
            set { _shadowsProperty = ShadowsConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Midtones.
        /// </summary>
        public bool Midtones
        {
            get { return _midtonesProperty; }
            set { _midtonesProperty = MidtonesConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Highlights.
        /// </summary>
        public bool Highlights
        {
            get { return _highlightsProperty; }
            set { _highlightsProperty = HighlightsConfiguration.FixValue(value); }
        }

        #endregion Effect parameters

        /// <summary>
        /// Intensity.
        /// </summary>
        private double _amount;

        /// <summary>
        /// Smoothness.
        /// </summary>
        private double _smoothness;

        /// <summary>
        /// Masking.
        /// </summary>
        private int[] _lut;

        public LocalContrast()
        {
        }

        public LocalContrast(WriteableBitmap bitmap)
            : base(bitmap)
        { }

        internal LocalContrast(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        /// <summary>
        /// Initialize effect.
        /// </summary>
        protected override void Initialize()
        {
            // _amount is a fraction, so Amount 20 gives 0.2. _smoothness puts Smoothness on a
            // tenth scale, so 50 gives 5. Execute treats 5 as neutral: smaller values produce
            // hazeReAdd and larger ones produce smoothMask.
            _amount = Amount / 100;
            _smoothness = Smoothness / 10;

            bool applyShadows = Shadows;
            bool applyMidtones = Midtones;
            bool applyHighlights = Highlights;

            // Generate a LUT for tonal correction.
            _lut = new int[2551];
            for (int i = 0; i < 2551; i++)
            {
                double it = i * 0.1;
                // l starts at full weight. The if blocks below match mutually exclusive switch
                // combinations, so at most one of them changes it. With all three switches on,
                // none of them applies, and every entry stays at 1000.
                double l = 1;

                // Shadows only: full weight up to level 85, then falling linearly to 0 at 115.
                // Level 100 gives 1 − 15/30 = 0.5, stored as 500.
                if ((applyShadows) &&
                    (!applyMidtones) && (!applyHighlights))
                {
                    // Apply to Shadows Only
                    if (it > 85) { l = (1 - ((it - 85) / 30)); }
                    if (it > 115) { l = 0; }
                }
                // Shadows and midtones: full weight up to 170, then fading to 0 at 200.
                if (applyShadows)
                {
                    // Apply to Shadows and Midtones
                    if ((applyMidtones) && (!applyHighlights))
                    {
                        // Apply to Shadows and Midtones
                        if (it > 170) { l = (1 - ((it - 170) / 30)); }
                        if (it > 200) { l = 0; }
                    }
                }
                // Midtones only: 0 below 55, rising to 1 at 85, staying at 1 up to 170, then
                // falling to 0 at 200. Level 70 gives (70 − 55)/30 = 0.5.
                if ((!applyShadows) && (applyMidtones) &&
                    (!applyHighlights))
                {
                    // Apply to Midtones Only
                    if (it < 85) { l = (it - 55) / 30; }
                    // This test must follow the one above it. For levels under 55 it replaces the
                    // negative value (it − 55)/30 with 0.
                    if (it < 55) { l = 0; }
                    if (it > 170) { l = (1 - ((it - 170) / 30)); }
                    if (it > 200) { l = 0; }
                }
                if ((!applyShadows) && (applyMidtones))
                {
                    // Apply to Midtones and Highlights
                    if (applyHighlights)
                    {
                        // Apply to Midtones and Highlights
                        if (it < 85) { l = (it - 55) / 30; }
                        if (it < 55) { l = 0; }
                    }
                }
                // Highlights only: 0 below 140, rising to 1 at 170.
                if ((!applyShadows) && (!applyMidtones) &&
                    (applyHighlights))
                {
                    // Apply to Highlights Only
                    if (it < 170) { l = (it - 140) / 30; }
                    if (it < 140) { l = 0; }
                }
                // Shadows and highlights: l starts at 0 so the gap from 115 to 140 stays
                // unweighted. The weight is 1 below 85, fades to 0 at 115, then rises from 0 at
                // 140 to 1 at 170. Each later test overrides the earlier one for its narrower
                // range.
                if ((applyShadows) && (!applyMidtones) &&
                    (applyHighlights))
                {
                    // Apply to Shadows and Highlights
                    l = 0;

                    if (it < 115) { l = (1 - ((it - 85) / 30)); }
                    if (it < 85) { l = 1; }


                    if (it > 140) { l = (it - 140) / 30; }
                    if (it > 170) { l = 1; }
                }
                if ((!applyShadows) && (!applyMidtones) &&
                    (!applyHighlights))
                {
                    // No highlights, midtones or shadows selected.
                    l = 0;
                }

                // The cast truncates: 0.5 becomes 500, and fractions of a thousandth are dropped.
                l = l * 1000;
                _lut[i] = ((int)l);
            }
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

            // Helper variables.
            int progress = 0;

            // Maintain a copy of the source pixels.
            var clone = (int[])source.Clone();

            // Progress
            UpdateProgress(1);

            // Apply blurred layer.
            new BoxBlur(this, sourceBitmap, 1, 30)
            {
                // clone was copied before this blur, so it keeps the original pixels. The loop's
                // progress formula starts at 30, after the range 1 to 30 given here.
                Radius = MathHelper.Round(Radius)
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

                    int clonePixel;
                    byte rClone, gClone, bClone, rSource, gSource, bSource;
                    int sourcePixel;
                    double luminanceClone, luminanceSource, diff;
                    for (int y = 0; y < height && !Cancelled; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // clone supplies the original pixel and source the blurred one. The
                            // highlight and shadow tests and the output channels all use the
                            // original.
                            clonePixel = clonePixels[index];
                            rClone = (byte)(clonePixel >> 16);
                            gClone = (byte)(clonePixel >> 8);
                            bClone = (byte)(clonePixel);

                            sourcePixel = sourcePixels[index];
                            rSource = (byte)(sourcePixel >> 16);
                            gSource = (byte)(sourcePixel >> 8);
                            bSource = (byte)(sourcePixel);

                            // Calculate Luminance for Clone Pixel
                            luminanceClone = ((double)rClone + (double)gClone + bClone) / 3;
                            // Calculate Luminance for Source Pixel
                            luminanceSource = ((double)rSource + (double)gSource + bSource) / 3;

                            // diff is positive when the pixel is brighter than its blurred
                            // neighbourhood, so adding it pushes the pixel further from the local
                            // average. The mask index luminanceClone × 10 stays within 0 to 2550.
                            diff = luminanceClone - luminanceSource;
                            // Retrieve LUT Mask Value
                            double mask = _lut[(int)(luminanceClone * 10)] * 0.001;

                            // Generate Global Smoothness Mask
                            double hazeReAdd = 0;
                            // Smoothness 20 (2) gives hazeReAdd 0.6 and smoothMask 0. Smoothness
                            // 80 (8) gives smoothMask 15 and hazeReAdd 0. Smoothness 50 gives 0
                            // for both.
                            if (_smoothness < 5)
                                hazeReAdd = (5 - _smoothness) * 0.2;

                            double smoothMask = 0;
                            if (_smoothness > 5)
                                smoothMask = (_smoothness - 5) * 5;

                            // Find Highlight Region
                            double rgbMax = Math.Max(rClone, Math.Max(gClone, bClone));
                            // The highlight weight compares the brightest original channel with T
                            // = 255 − smoothMask. It is 1 when rgbMax is more than 50 below T,
                            // fades linearly across the 50 levels below T, and equals hazeReAdd
                            // above T. With smoothMask and hazeReAdd at 0, rgbMax 100 gives 1, 230
                            // gives 1 − 24.9/50 ≈ 0.50, and 255 gives about 0.002.
                            double rgbDiff = rgbMax - (255 - smoothMask) - 0.1;
                            double rgbDiffBlur = (rgbMax + 50) - (255 - smoothMask) - 0.1;
                            double rgbDiffBlurFix = 0;
                            if (rgbDiff > 0) { rgbDiffBlurFix = hazeReAdd; }
                            double rgbDiffflag = 0;
                            if (rgbDiffBlur < 0) { rgbDiffflag = 1; }
                            double rgbDiffflag2 = 0;
                            if (rgbDiff < 0) { rgbDiffflag2 = 1; }
                            double rgbDiffflag3 = 1 - rgbDiffflag;
                            // When hazeReAdd is above 0, the fade ends near hazeReAdd instead of
                            // 0, meeting the weight used past the threshold.
                            double rgbDiffBlurModified = 1 - ((rgbDiffBlur / 50) * (1 - hazeReAdd));
                            double rgbDiffProper = rgbDiffBlurModified * rgbDiffflag3 * rgbDiffflag2;
                            double rgbDiffFinal = rgbDiffflag + rgbDiffBlurFix + rgbDiffProper;

                            // Find Shadow Region
                            double rgbMin = Math.Min(rClone, Math.Min(gClone, bClone));
                            // The shadow weight mirrors the highlight one around smoothMask, using
                            // the darkest original channel. It is 1 when rgbMin is more than 50
                            // above smoothMask, fades across the 50 levels above it, and equals
                            // hazeReAdd below it. With smoothMask 0, rgbMin 25 gives about 0.50
                            // and rgbMin 0 gives about 0.002.
                            rgbDiff = smoothMask - rgbMin - 0.1;
                            rgbDiffBlur = (smoothMask + 50) - rgbMin - 0.1;
                            rgbDiffBlurFix = 0;
                            if (rgbDiff > 0) { rgbDiffBlurFix = hazeReAdd; }
                            rgbDiffflag = 0;
                            if (rgbDiffBlur < 0) { rgbDiffflag = 1; }
                            rgbDiffflag2 = 0;
                            if (rgbDiff < 0) { rgbDiffflag2 = 1; }
                            rgbDiffflag3 = 1 - rgbDiffflag;
                            rgbDiffBlurModified = 1 - ((rgbDiffBlur / 50) * (1 - hazeReAdd));
                            double rgbDiffProper2 = rgbDiffBlurModified * rgbDiffflag3 * rgbDiffflag2;
                            double rgbDiffProper3 = rgbDiffflag + rgbDiffBlurFix + rgbDiffProper2;

                            // Add Vividness.
                            double vividness = diff * _amount * rgbDiffFinal * rgbDiffProper3 * mask;
                            // Each channel is scaled by 1 + vividness / luminanceClone, which
                            // keeps the ratios between channels. For example, luminance 100 and
                            // vividness 10 turn (120, 100, 80) into (132, 110, 88).
                            rClone = MathHelper.ClampToByte(rClone + (vividness * rClone / luminanceClone));
                            gClone = MathHelper.ClampToByte(gClone + (vividness * gClone / luminanceClone));
                            bClone = MathHelper.ClampToByte(bClone + (vividness * bClone / luminanceClone));

                            // Write Destination color
                            sourcePixels[index] = (255 << 24) | (rClone << 16) | (gClone << 8) | bClone;

                            index++;
                        }

                        // Update Progress
                        progress = (int)((y + 1) * 70.0 / height + 30);
                        // Row progress maps onto 30 to 100, after the blur's share. Only multiples
                        // of 5 are reported.
                        if (progress % 5 == 0)
                            UpdateProgress(progress);
                    }
                }

                GCHelper.Collect(clone);
            }
        }
    }
}
