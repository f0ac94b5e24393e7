// Stand-in of Silverlight for Windows Phone: a progress bar holds its range and value.
namespace System.Windows.Controls
{
    public partial class ProgressBar : Control
    {
        public ProgressBar()
        {
            Maximum = 100;
        }

        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public double Value { get; set; }

        public bool IsIndeterminate { get; set; }
    }
}
