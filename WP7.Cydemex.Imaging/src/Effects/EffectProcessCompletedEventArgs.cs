/*
 * Completion arguments for an effect run: the base class carries the output bitmap, the error and
 * the cancelled flag, and this type adds the elapsed time.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace WP7.Cydemex.Imaging.Effects
{
    public class EffectProcessCompletedEventArgs : RunWorkerCompletedEventArgs
    {
        private TimeSpan _elapsedTime;

        public EffectProcessCompletedEventArgs(WriteableBitmap result, TimeSpan elapsedTime, Exception error, bool cancelled)
            : base(result, error, cancelled)
        {
            _elapsedTime = elapsedTime;
        }

        /// <summary>
        /// Reading the base Result throws when an error is stored or the run was cancelled, so in
        /// those cases this typed property returns null instead.
        /// </summary>
        public WriteableBitmap Result
        {
            get
            {
                try
                {
                    return base.Result as WriteableBitmap;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public TimeSpan ElapsedTime
        {
            get { return _elapsedTime; }
        }
    }
}
