/*
 * Tests single effects through Apply and the ApplyAsync run of BaseEffect. The helper makes the
 * test thread the UI thread, starts the effect and pumps the dispatcher until the completed event
 * arrives. Its handlers check that they run on that thread and that progress only follows the
 * start. The cases cover exact pixel output, rising progress, abort, a failing run, work sent
 * through CrossThreadContext, and sub-effects inside composite effects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WP7.Cydemex.Imaging.Effects;
using Xunit;

namespace WP7.Cydemex.Tests
{
    [Collection("Dispatcher")]
    public class EffectsTests
    {
        /// <summary>
        /// Upper limit on pumping; PumpUntil returning false fails the assertion instead of letting
        /// the test hang.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Runs the effect through ApplyAsync with this thread as the UI thread, pumping until it
        /// completes; the progress reports land in progress.
        /// </summary>
        private static EffectProcessCompletedEventArgs RunAsync(BaseEffect effect, List<int> progress, Action<BaseEffect> onStarted = null)
        {
            Dispatcher.Reset();
            Thread ui = Thread.CurrentThread;
            EffectProcessCompletedEventArgs completed = null;
            bool started = false;

            effect.EffectStarted += (s, e) =>
            {
                Assert.Same(ui, Thread.CurrentThread);
                started = true;
                // The optional hook runs inside EffectStarted, so a test can act on the effect
                // before any progress, as the abort test does.
                onStarted?.Invoke((BaseEffect)s);
            };
            effect.ProgressChanged += (s, e) =>
            {
                Assert.Same(ui, Thread.CurrentThread);
                Assert.True(started);
                progress.Add(e.ProgressPercentage);
            };
            effect.EffectCompleted += (s, e) =>
            {
                Assert.Same(ui, Thread.CurrentThread);
                completed = e;
            };

            effect.ApplyAsync();

            // Keeps this thread pumping the dispatcher until the completed handler has stored its
            // arguments or the timeout passes.
            Assert.True(Dispatcher.Main.PumpUntil(() => completed != null, Timeout));
            return completed;
        }

        [Fact]
        public void SepiaMapsGreyThroughItsGammaTables()
        {
            WriteableBitmap bitmap = SlipsTests.Filled(2, 1, 128);
            bitmap.Pixels[1] = -1;

            int[] pixels = new Sepia(bitmap).Apply().Pixels;

            Assert.Equal(new[] { unchecked((int)0xFF9E8D77), -1 }, pixels);
        }

        [Fact]
        public void InvertTurnsEachChannelAndMakesItOpaque()
        {
            WriteableBitmap bitmap = new WriteableBitmap(2, 1);
            bitmap.Pixels[0] = 0x00102030;
            bitmap.Pixels[1] = unchecked((int)0xFF000000);

            int[] pixels = new Invert(bitmap).Apply().Pixels;

            // Each channel becomes 255 minus itself (0x10 to 0xEF, 0x20 to 0xDF, 0x30 to 0xCF) and
            // alpha becomes FF. So the transparent first pixel turns opaque, and opaque black
            // becomes -1, opaque white.
            Assert.Equal(new[] { unchecked((int)0xFFEFDFCF), -1 }, pixels);
        }

        [Fact]
        public void ApplyAsyncReportsStartRisingProgressAndTheResult()
        {
            WriteableBitmap bitmap = SlipsTests.Filled(20, 20, 0);
            List<int> progress = new List<int>();

            EffectProcessCompletedEventArgs completed = RunAsync(new Invert(bitmap), progress);

            Assert.False(completed.Cancelled);
            // The result is the source bitmap itself, inverted in place: its last pixel, 399 of
            // 20x20, is now white.
            Assert.Same(bitmap, completed.Result);
            Assert.Equal(-1, bitmap.Pixels[399]);
            Assert.Equal(100, progress[progress.Count - 1]);
            // Sorting leaves the list unchanged only when progress never goes back.
            Assert.Equal(progress.OrderBy(p => p), progress);
        }

        [Fact]
        public void AbortEndsTheRunAsCancelled()
        {
            WriteableBitmap bitmap = SlipsTests.Filled(20, 20, 0);

            EffectProcessCompletedEventArgs completed = RunAsync(new Invert(bitmap), new List<int>(), effect => effect.Abort());

            Assert.True(completed.Cancelled);
            Assert.Null(completed.Error);
            // Aborting from EffectStarted stops the run before the first pixel is inverted, and no
            // Error is set.
            Assert.Equal(unchecked((int)0xFF000000), bitmap.Pixels[0]);
        }

        [Fact]
        public void AFailedRunComesBackCancelledWithItsError()
        {
            // With no source bitmap, the run's NullReferenceException comes back as Error, and the
            // run counts as cancelled.
            EffectProcessCompletedEventArgs completed = RunAsync(new Invert(), new List<int>());

            Assert.True(completed.Cancelled);
            Assert.IsType<NullReferenceException>(completed.Error);
        }

        /// <summary>
        /// Mirror, Cartoon, OilPaint and others call CrossThreadContext amid their bitmap work; this
        /// effect calls it alone.
        /// </summary>
        private class OnTheUiThread : BaseEffect
        {
            public Thread Ran;

            protected override void Execute()
            {
                CrossThreadContext(() =>
                {
                    Ran = Thread.CurrentThread;
                    throw new InvalidOperationException();
                });
            }
        }

        [Fact]
        public void CrossThreadContextRunsOnTheUiThreadAndPassesItsErrorBack()
        {
            OnTheUiThread effect = new OnTheUiThread();

            EffectProcessCompletedEventArgs completed = RunAsync(effect, new List<int>());

            // The lambda ran on the test thread, which acts as the UI thread, and its exception
            // reached the completed event.
            Assert.Same(Thread.CurrentThread, effect.Ran);
            Assert.IsType<InvalidOperationException>(completed.Error);
        }

        [Fact]
        public void NeonsSubEffectsReportProgressThatNeverGoesBack()
        {
            WriteableBitmap bitmap = ImagingTests.Indexed(30, 30);
            List<int> progress = new List<int>();

            EffectProcessCompletedEventArgs completed = RunAsync(new Neon(bitmap), progress);

            Assert.False(completed.Cancelled);
            Assert.Equal(progress.OrderBy(p => p), progress);
            // Reports from inside GaussianBlur's BoxBlurs land in Neon's 1..60.
            Assert.Contains(progress, p => p > 1 && p < 60);
            Assert.Equal(100, progress[progress.Count - 1]);
        }

        [Fact]
        public void SubEffectsTakeTheMastersPreviewScale()
        {
            // GaussianBlur blurs through BoxBlurs, whose radius 5 scales to 0 at a tenth.
            WriteableBitmap bitmap = ImagingTests.Indexed(10, 10);
            int[] before = (int[])bitmap.Pixels.Clone();

            new GaussianBlur(bitmap) { PreviewScale = 0.1 }.Apply();

            Assert.Equal(before, bitmap.Pixels);
        }
    }
}
