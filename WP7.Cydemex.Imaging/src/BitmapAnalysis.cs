namespace WP7.Cydemex.Imaging
{
    /// <summary>
    /// Judges exposure, contrast and colour balance from a histogram. Levels are 0..255:
    /// <list type="bullet">
    /// <item>too dark / too bright: the channel's mean is below 64 / above 191;</item>
    /// <item>low contrast: the middle 98% of the pixels (1% cut at each end) spans fewer than 128 levels;</item>
    /// <item>high contrast: the standard deviation is above 80 (a flat histogram has about 74), so
    /// the pixels crowd at both ends;</item>
    /// <item>not balanced: the means of red, green and blue differ by more than 32.</item>
    /// </list>
    /// </summary>
    public class BitmapAnalysis
    {
        public BitmapAnalysis(Histogram histogram, Histogram.Channel channel)
        {
            double mean = histogram.GetMean(channel);
            int spread = histogram.GetUpperBound(channel, 1) - histogram.GetLowerBound(channel, 1);
            double red = histogram.GetMean(Histogram.Channel.Red),
                   green = histogram.GetMean(Histogram.Channel.Green),
                   blue = histogram.GetMean(Histogram.Channel.Blue);

            IsTooDark = mean < 64;
            IsTooBright = mean > 191;
            HasLowContrast = spread < 128;
            HasHighContrast = histogram.GetStandardDeviation(channel) > 80;
            IsNotBalanced = Math.Max(red, Math.Max(green, blue)) - Math.Min(red, Math.Min(green, blue)) > 32;
        }

        public bool HasHighContrast { get; private set; }

        public bool HasLowContrast { get; private set; }

        public bool IsTooDark { get; private set; }

        public bool IsTooBright { get; private set; }

        public bool IsNotBalanced { get; private set; }
    }
}
