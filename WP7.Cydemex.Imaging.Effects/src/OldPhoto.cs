/*
 * Ages a photo in four steps: each pixel becomes grey, is tinted through three per-channel curves,
 * is darkened by distance from the centre, and is overlay-blended with a paper texture of the same
 * size. Initialize builds the curve tables, the vignette geometry and the blend table, and Execute
 * reads all of them. The texture is an embedded image, rotated when its orientation differs and
 * resized to the source. If loading it throws, the image is sepia-toned and blended with a copy of
 * itself instead.
 */
using System;
using System.Windows.Media.Imaging;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Filter, false)]
    public class OldPhoto : BaseEffect
    {
        #region private fields

        /// <summary>
        /// These tables are indexed by grey level 0..255 and filled by Initialize.
        /// </summary>
        private byte[] _lutR;
        private byte[] _lutG;
        private byte[] _lutB;

        private double _centerX;
        private double _centerY;
        private double _scaleX;
        private double _scaleY;
        private double _radius;
        private double _maxRadius;
        private double _smoothness;

        /// <summary>
        /// This table is indexed as [image channel, texture channel] and is built by BlendHelper in
        /// Initialize.
        /// </summary>
        private byte[,] _blendMode;

        #endregion

        #region constructuros

        public OldPhoto()
        {
        }

        public OldPhoto(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal OldPhoto(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        #endregion

        #region effect impl

        protected override void Initialize()
        {

            _lutR = new byte[256];
            _lutG = new byte[256];
            _lutB = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                // The exponents 0.833, 1.0 and 1.25 lift red and lower blue, so mid-grey 128 maps
                // to about 158, 141 and 119, which gives a warm tint. The 1.1 gain pushes the top
                // of each curve past 255 and into the clamp.
                _lutR[i] = MathHelper.ClampToByte(255 * Math.Pow(i / 255.0, 0.833) * 1.1);
                _lutG[i] = MathHelper.ClampToByte(255 * Math.Pow(i / 255.0, 1.0) * 1.1);
                _lutB[i] = MathHelper.ClampToByte(255 * Math.Pow(i / 255.0, 1.25) * 1.1);
            }

            double vignette = 0.0;
            // The scales stretch the shorter side so it counts as long as the longer one. For 800
            // by 480, scaleX is 1 and scaleY is 800 / 480 ≈ 1.667.
            _scaleX = Math.Max((((double)SourceHeight) / SourceWidth), 1.0);
            _scaleY = Math.Max((((double)SourceWidth) / SourceHeight), 1.0);
            _centerX = 0.5 * SourceWidth;
            _centerY = 0.5 * SourceHeight;
            _maxRadius = Math.Max(SourceWidth, SourceHeight);
            // Because vignette is 0, _radius is 0 too, so every pixel away from the exact centre
            // gets some darkening.
            _radius = vignette / 100.0 * _maxRadius;
            _smoothness = 0.9;

            _blendMode = BlendHelper.CreateOverlayBlendMode(1.0);
        }

        protected override void Execute()
        {
            WriteableBitmap src = Source;
            int[] dst = src.Pixels;
            int width = src.PixelWidth;
            int height = src.PixelHeight;

            int index = 0;
            int[] texturePixels = null;

            Action loadTexture =
                () => {
                    //load paper texture
                    BitmapImage bmp = new BitmapImage();
                    bmp.CreateOptions = BitmapCreateOptions.None;
                    bmp.SetSource(GetType().Assembly.GetManifestResourceStream("WP7.Cydemex.Imaging.Effects.Resources.Images.oldpaper.jpg"));

                    //read bitmap
                    WriteableBitmap original = new WriteableBitmap(bmp);
                    WriteableBitmap turned = original;

                    //determine if we need to rotate
                    double originalRatio = ((double)original.PixelWidth / original.PixelHeight);
                    double sourceRatio = (double)width / height;
                    // The texture is rotated only when one image is landscape and the other
                    // portrait; if either side is exactly square, no rotation happens.
                    if ((originalRatio > 1 && sourceRatio < 1) || (originalRatio < 1 && sourceRatio > 1))
                    {
                        //we have to rotate
                        turned = BitmapOps.RotateBitmap90CW(original);
                    }

                    //make it of same size as source image
                    var resized = BitmapOps.AdjustBitmapSize(turned, width, height, false);
                    GCHelper.Collect(original, turned, bmp);

                    //get pixels to apply to paletted image
                    texturePixels = (int[])resized.Pixels.Clone();
                    GCHelper.Collect(resized);

                    // A size mismatch throws, which sends control to the catch below, the same
                    // path taken by any other failure while loading.
                    if (texturePixels.Length != dst.Length)
                        throw new InvalidOperationException();

                    UpdateProgress(20);
                };

            try
            {
                CrossThreadContext(loadTexture);
            }
            catch (Exception)
            {
                // On the fallback path, Sepia runs on src with progress bounds 0 and 20, and the
                // texture becomes a copy of src's pixels after that call, so the overlay blends
                // the image with itself.
                new Sepia(this, src, 0, 20).Apply();
                texturePixels = (int[])src.Pixels.Clone();
            }

            int progressCounter = 0;
            for (int y = 0; y < height && !Cancelled; y++)
            {
                double ny = (_centerY - y) * _scaleY;
                for (int x = 0; x < width; x++)
                {
                    //get pixel components of the image
                    int pixel = dst[index];
                    byte r1 = (byte)(pixel >> 16);
                    byte g1 = (byte)(pixel >> 8);
                    byte b1 = (byte)pixel;

                    //get pixel components of the texture
                    int texturePixel = texturePixels[index];
                    byte r2 = (byte)(texturePixel >> 16);
                    byte g2 = (byte)(texturePixel >> 8);
                    byte b2 = (byte)texturePixel;

                    //apply a sepia-tone effect on the image
                    byte luma = (byte)((117 * b1 + 601 * g1 + 306 * r1) >> 10);

                    // The weights 306, 601 and 117 add up to 1024, so >> 10 divides by their total
                    // and white stays 255; the tables then recolour that grey level.
                    r1 = _lutR[luma];
                    g1 = _lutG[luma];
                    b1 = _lutB[luma];
                    
                    //mirage vignette
                    double nx = (_centerX - x) * _scaleX;
                    double distance = MathHelper.Distance(nx, ny);

                    if (distance > _radius)
                    {
                        // With _radius 0 and _smoothness 0.9, this is distance / _maxRadius / 0.9.
                        // For an 800-pixel longest side, distance 360 gives 0.5, and 720 or more
                        // gives the full 1, which takes the channel all the way to 0.
                        double amount = MathHelper.Clamp((distance - _radius) / _maxRadius / _smoothness, 0, 1);
                        r1 = (byte)MathHelper.Lerp(r1, 0, amount);
                        g1 = (byte)MathHelper.Lerp(g1, 0, amount);
                        b1 = (byte)MathHelper.Lerp(b1, 0, amount);
                    }

                   //apply texture to the image
                    r1 = _blendMode[r1, r2];
                    g1 = _blendMode[g1, g2];
                    b1 = _blendMode[b1, b2];

                    //write result back
                    dst[index] = unchecked((int)0xFF000000 | (r1 << 16) | (g1 << 8) | (b1));
                    index++; 
                }

                // Progress runs from just over 20 up to 100, picking up after the 20 reported by
                // the texture step.
                progressCounter = ((int)((y + 1) * 80.0 / height + 20));
                if (progressCounter % 5 == 0) UpdateProgress(progressCounter);
            }

            GCHelper.Collect(texturePixels);
        }

        #endregion

    }
}
