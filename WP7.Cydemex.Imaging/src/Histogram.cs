/*
 * Counts red, green, blue and an intensity value into 256 bins when the histogram is constructed,
 * then answers per-channel statistics from those bins. Bin v of a channel counts the samples whose
 * value in that channel equals v. Alpha is ignored. Every statistic walks the 256 bins, and
 * GetStandardDeviation also calls Count and GetMean. The indexer setter can overwrite a bin, and
 * later results follow that change.
 */
using System;
using System.Windows.Media.Imaging;

namespace WP7.Cydemex.Imaging
{
    public class Histogram
    {
        public struct InfoPacket
        {
            public int R;
            public int G;
            public int B;
            public int Y;
        }

        public enum Channel { Red = 0, Green = 1, Blue = 2, Intensity = 3 };
        /// <summary>
        /// Half and Quarter take every second or every fourth pixel in flat array order, not on a
        /// two-dimensional grid.
        /// </summary>
        public enum Sampling { All, Half, Quarter };

        private InfoPacket[] _info;


        #region Constructor
        public Histogram(WriteableBitmap bitmap, Sampling sampling = Sampling.All)
        {
            _info = new InfoPacket[256];
            GetHistogramValues(bitmap, sampling);
        }
        #endregion

        #region Methods
        public InfoPacket this[int index]
        {
            get
            {
                return _info[index];
            }
            set
            {
                _info[index] = value;
            }
        }

        /// <summary>
        /// Gets the total amount of pixels for each channel
        /// </summary>
        /// <param name="channel">The channel from which calculate the result</param>
        /// <returns>The total amount of pixels</returns>
        public int Count(Channel channel)
        {
            // Each sample adds one to every channel, so any channel gives the number of samples.
            // For example, a 10x10 bitmap with Half gives 50.
            int result = 0;

            for (int i = 0; i < 256; ++i)
            {
                InfoPacket info = _info[i];

                switch (channel)
                {
                    case Channel.Red:
                        result += info.R;
                        break;
                    case Channel.Green:
                        result += info.G;
                        break;
                    case Channel.Blue:
                        result += info.B;
                        break;
                    case Channel.Intensity:
                        result += info.Y;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// The mean is the count-weighted average of bin indices, and 0 when the channel is empty.
        /// For example, 2 samples at 10 and 2 at 20 give (20 + 40) / 4 = 15.
        /// </summary>
        public double GetMean(Channel channel)
        {
            int total = 0;
            double mean = 0;

            for (int i = 0; i < 256; ++i)
            {
                InfoPacket info = _info[i];

                switch (channel)
                {
                    case Channel.Red:
                        total += info.R;
                        mean += (i * info.R);
                        break;
                    case Channel.Green:
                        total += info.G;
                        mean += (i * info.G);
                        break;
                    case Channel.Blue:
                        total += info.B;
                        mean += (i * info.B);
                        break;
                    case Channel.Intensity:
                        total += info.Y;
                        mean += (i * info.Y);
                        break;
                }
            }

            if (total > 0)
            {
                mean /= total;
            }

            return mean;
        }

        /// <summary>
        /// Returns the first bin at which the running count passes half the total. For example,
        /// with 3 samples at 50 and 3 at 100, bin 50 gives 6, which is not &gt; 6, so the result is
        /// 100. An empty channel returns -1.
        /// </summary>
        public int GetMedian(Channel channel)
        {
            int total = Count(channel);
            int runningCount = 0;
            int result = -1;
            int i = 0;

            for (i = 0; i < 256; ++i)
            {
                InfoPacket info = _info[i];

                switch (channel)
                {
                    case Channel.Red:
                        runningCount += info.R;
                        break;
                    case Channel.Green:
                        runningCount += info.G;
                        break;
                    case Channel.Blue:
                        runningCount += info.B;
                        break;
                    case Channel.Intensity:
                        runningCount += info.Y;
                        break;
                }

                if (runningCount * 2 > total)
                {
                    result = i;

                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// This is the population deviation, dividing by the count rather than count - 1. For
        /// example, 2 samples at 10 and 2 at 20 give mean 15, a sum of squares of 100, 100 / 4 =
        /// 25, and 5.
        /// </summary>
        public double GetStandardDeviation(Channel channel)
        {
            int total = Count(channel);
            double mean = GetMean(channel);
            double sumOfSquares = 0;

            if (total == 0)
            {
                return 0;
            }

            for (int i = 0; i < 256; ++i)
            {
                InfoPacket info = _info[i];

                switch (channel)
                {
                    case Channel.Red:
                        sumOfSquares += (i - mean) * (i - mean) * info.R;
                        break;
                    case Channel.Green:
                        sumOfSquares += (i - mean) * (i - mean) * info.G;
                        break;
                    case Channel.Blue:
                        sumOfSquares += (i - mean) * (i - mean) * info.B;
                        break;
                    case Channel.Intensity:
                        sumOfSquares += (i - mean) * (i - mean) * info.Y;
                        break;
                }
            }

            return Math.Sqrt(sumOfSquares / total);
        }

        public int GetUpperBound(Channel channel)
        {
            return GetUpperBound(channel, 0.0);
        }

        /// <summary>
        /// Scans downward and stops at the first bin where the count from the top exceeds the
        /// threshold, so a threshold percentage trims that share of the brightest samples. For
        /// example, 1000 samples at 1% gives a threshold of 10. With the default 0, the result is
        /// the highest non-empty bin. Bin 0 is never read, and 0 is returned if no bin above it
        /// qualifies.
        /// </summary>
        public int GetUpperBound(Channel channel, double thresholdPercentage)
        {
            int i = 255;
            int runningCount = 0;
            int threshold = (int)(Count(channel) * thresholdPercentage / 100.0);

            for (; i > 0; --i)
            {
                InfoPacket info = _info[i];

                switch (channel)
                {
                    case Channel.Red:
                        runningCount += info.R;
                        break;
                    case Channel.Green:
                        runningCount += info.G;
                        break;
                    case Channel.Blue:
                        runningCount += info.B;
                        break;
                    case Channel.Intensity:
                        runningCount += info.Y;
                        break;
                }

                if (runningCount > threshold)
                {
                    break;
                }
            }

            return i;
        }

        public int GetLowerBound(Channel channel)
        {
            return GetLowerBound(channel, 0.0);
        }

        /// <summary>
        /// The mirror of GetUpperBound: it scans upward from 0, never reads bin 255, and returns
        /// 255 if no lower bin qualifies.
        /// </summary>
        public int GetLowerBound(Channel channel, double thresholdPercentage)
        {
            int i = 0;
            int runningCount = 0;
            int threshold = (int)(Count(channel) * thresholdPercentage / 100.0);

            for (; i < 255; ++i)
            {
                InfoPacket info = _info[i];

                switch (channel)
                {
                    case Channel.Red:
                        runningCount += info.R;
                        break;
                    case Channel.Green:
                        runningCount += info.G;
                        break;
                    case Channel.Blue:
                        runningCount += info.B;
                        break;
                    case Channel.Intensity:
                        runningCount += info.Y;
                        break;
                }

                if (runningCount > threshold)
                {
                    break;
                }
            }

            return i;
        }
        #endregion

        #region Private methods
        private void GetHistogramValues(WriteableBitmap bitmap, Sampling sampling)
        {
            int[] pixels = bitmap.Pixels;
            int totalPixels = bitmap.PixelWidth * bitmap.PixelHeight;
            int skipPixels,
                pixel;
            byte r,
                 g,
                 b,
                 intensity;

            switch (sampling)
            {
                case Sampling.All:
                    skipPixels = 1;
                    break;
                case Sampling.Half:
                    skipPixels = 2;
                    break;
                case Sampling.Quarter:
                    skipPixels = 4;
                    break;
                default:
                    skipPixels = 1;
                    break;
            }

            // The step comes from the sampling choice, so Quarter reads pixels 0, 4, 8 and so on.
            for (int i = 0; i < totalPixels; i += skipPixels)
            {
                pixel = pixels[i];
                // Each byte cast keeps the low 8 bits of the shifted value, which isolates one
                // channel.
                r = (byte)(pixel >> 16);
                g = (byte)(pixel >> 8);
                b = (byte)pixel;
                // The same fixed-point luminance weights sum to 1024, so the result is at most
                // (255 * 1024) >> 10 = 255 and fits a byte.
                intensity = (byte)(((b * 117) + (g * 601) + (r * 306)) >> 10);

                ++_info[r].R;
                ++_info[g].G;
                ++_info[b].B;
                ++_info[intensity].Y;
            }
        }
        #endregion
    }
}
