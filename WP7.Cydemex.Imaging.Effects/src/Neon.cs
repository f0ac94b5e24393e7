/*
 * Draws glowing edges over an image. Initialize builds a hard-light blend table, a neighbour
 * offset from Angle and BorderWidth, and a gain table from Intensity. Execute keeps a copy of the
 * original colours, then blurs and greys Source through nested effects that report inside this
 * effect's progress range. It then measures how much each grey pixel differs from its offset
 * neighbours and hard-light blends that edge strength onto the original colour. Progress runs 1–60
 * for the blur, 60–70 for the grey pass and 70–100 for the edge pass.
 */
using System;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;
namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Artistic, true)]
    public class Neon : BaseEffect
    {
        public static DoublePropertyConfiguration IntensityConfiguration
        {
            get { return new DoublePropertyConfiguration(3, 0.0, 8.0); }
        }
        private double _intensityProperty = IntensityConfiguration.DefaultValue;
        public static DoublePropertyConfiguration AngleConfiguration
        {
            get { return new DoublePropertyConfiguration(45, 0.0, 360.0); }
        }
        private double _angleProperty = AngleConfiguration.DefaultValue;
        public static DoublePropertyConfiguration BorderWidthConfiguration
        {
            get { return new DoublePropertyConfiguration(3, 1.0, 10.0); }
        }
        private double _borderWidthProperty = BorderWidthConfiguration.DefaultValue;
        public static DoublePropertyConfiguration SmoothnessConfiguration
        {
            get { return new DoublePropertyConfiguration(5, 0.0, 20.0); }
        }
        private double _smoothnessProperty = SmoothnessConfiguration.DefaultValue;

        public Neon() { }
        public Neon(WriteableBitmap bitmap)
            : base(bitmap) { }
        internal Neon(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd) { }

        public double Intensity
        {
            get { return _intensityProperty; }
            set { _intensityProperty = IntensityConfiguration.FixValue(value); }
        }
        public double Angle
        {
            get { return _angleProperty; }
            set { _angleProperty = AngleConfiguration.FixValue(value); }
        }
        public double BorderWidth
        {
            get { return _borderWidthProperty; }
            set { _borderWidthProperty = BorderWidthConfiguration.FixValue(value); }
        }
        public double Smoothness
        {
            get { return _smoothnessProperty; }
            set { _smoothnessProperty = SmoothnessConfiguration.FixValue(value); }
        }

        private byte[,] _blendMode;
        private byte[] _lut;
        private int _offsetX;
        private int _offsetY;
        protected override void Initialize()
        {
            _blendMode = BlendHelper.CreateHardLightBlendMode(1.0);

            // BorderWidth is multiplied by PreviewScale, and the result is kept at 1 pixel or
            // more.
            double lengthEdge = System.Math.Max(this.BorderWidth * this.PreviewScale, 1);
            // At the default 45° and width 3, both offsets are round(3·0.707) = 2. Each pixel is
            // then compared with the pixel 2 to its right and the pixel 2 below it.
            _offsetX = (int)System.Math.Round(lengthEdge * System.Math.Cos(MathHelper.Radians(this.Angle)), 0);
            _offsetY = (int)System.Math.Round(lengthEdge * System.Math.Sin(MathHelper.Radians(this.Angle)), 0);

            var intensity = Intensity;
            // Each index is an edge magnitude sqrt(dx²+dy²) of two grey differences, so it is at
            // most about 360 and stays below 510. Each entry is scaled by 2^Intensity: at the
            // default of 3, a magnitude of 10 becomes 80, and magnitudes of 32 or more saturate to
            // 255.
            _lut = new byte[255 * 2];
            for (int i = 0; i < 255 * 2; i++)
                _lut[i] = MathHelper.ClampToByte(i * System.Math.Pow(2, intensity));
        }
        protected override void Execute()
        {
            WriteableBitmap source = this.Source;
            int[] sourcePixels = source.Pixels;
            int width = source.PixelWidth, height = source.PixelHeight;
            int progress = 0;
            // The original colours are kept here because the blur and greyscale passes below work
            // on source. The final blend takes its colour from this copy.
            var copy = (int[])sourcePixels.Clone();
            this.UpdateProgress(1);
            // Smoothness sets the blur radius used to smooth the image before edges are measured.
            new GaussianBlur(this, source, 1, 60)
            {
                Radius = MathHelper.Round(this.Smoothness)
            }.Apply();
            {
                new Grayscale(this, source, 60, 70).Apply();
                // Neighbours are read from a copy: at angles past 90° they lie in pixels already written.
                int[] grey = (int[])sourcePixels.Clone();
                {
                    int pos = 0;
                    for (int y = 0; y < height && !this.Cancelled; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            int argbOld = copy[pos];
                            byte R = (byte)(argbOld >> 16), G = (byte)(argbOld >> 8), B = (byte)argbOld;

                            // After the greyscale pass the channels are equal, so the low byte is
                            // used as the grey level. The centre value at pos has not yet been
                            // overwritten by this loop.
                            byte pointR = (byte)sourcePixels[pos];
                            // The neighbour coordinates can lie outside the image, so they are
                            // passed through GetSafePixelPosition.
                            byte pointXR = (byte)grey[PixelOps.GetSafePixelPosition(width, height, x + _offsetX, y)];
                            byte pointYR = (byte)grey[PixelOps.GetSafePixelPosition(width, height, x, y + _offsetY)];

                            int deltaX = (pointR - pointXR) * (pointR - pointXR);
                            int deltaY = (pointR - pointYR) * (pointR - pointYR);

                            // Example: a centre of 100 with neighbours of 94 and 108 gives 36 + 64
                            // = 100, whose square root is 10. At intensity 3 the table turns that
                            // into 80.
                            byte value = _lut[(int)System.Math.Sqrt(deltaX + deltaY)];

                            // Each original channel is the base and the edge strength is the layer
                            // in the hard-light table, so all three channels receive the same edge
                            // value.
                            R = _blendMode[R, value];
                            G = _blendMode[G, value];
                            B = _blendMode[B, value];

                            sourcePixels[pos] = unchecked((int)0xff000000) | (R << 16) | (G << 8) | B;
                            pos++;
                        }
                        // Only the last 30 points of progress belong to this pass, so the rows are
                        // mapped into 70..100.
                        progress = (int)((y + 1) * 30.0 / height + 70.0);
                        if (progress % 5 == 0)
                        {
                            this.UpdateProgress(progress);
                        }
                    }
                }
                // The copy and the grey array are not read after the loop and are passed to
                // GCHelper.Collect.
                GCHelper.Collect(copy, grey);
            }
        }
    }
}
