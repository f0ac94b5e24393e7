/*
 * Drives an Adorner carrying a CropFrame through simulated touches. Each test places the frame
 * inside fixed bounds, then raises button-down, one move and button-up on it. It then checks the
 * frame's new X, Y, size and canvas position, and how often Updated fired.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WP7.Cydemex.Adorners;
using WP7.Cydemex.Adorners.Frames;
using Xunit;

namespace WP7.Cydemex.Tests
{
    public class AdornerTests
    {
        /// <summary>
        /// Sets the adorner up as CropTransformationPresenter.ResetCropFrame does for a 400x300 preview.
        /// </summary>
        private static Adorner CropAdorner()
        {
            Adorner adorner = new Adorner();
            adorner.SetAdornerFrame(new CropFrame());
            new Canvas().Children.Add(adorner);

            adorner.Zoom = 0.5;
            adorner.SetBounds(40, 250, 400, 300);
            adorner.X = 40;
            adorner.Y = 30;
            adorner.Width = 320;
            adorner.Height = 240;
            // The expected canvas position is the bounds' corner plus the frame's offset: 40 + 40
            // = 80 and 250 + 30 = 280.
            Assert.Equal(80, Canvas.GetLeft(adorner));
            Assert.Equal(280, Canvas.GetTop(adorner));
            return adorner;
        }

        [Fact]
        public void ADragInsideMovesTheFrameAndStopsAtTheBounds()
        {
            Adorner adorner = CropAdorner();
            int updates = 0;
            adorner.Updated += () => updates++;

            // (160, 120) lies inside the 320x240 frame, away from its corners, so moving by (100,
            // 100) asks for a move, not a resize.
            adorner.RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(160, 120)));
            adorner.RaiseMouseMove(new MouseEventArgs(new Point(260, 220)));
            adorner.RaiseMouseLeftButtonUp(new MouseButtonEventArgs(new Point(160, 120)));

            // Dragged 100 right and 100 down: room was 40 and 30.
            Assert.Equal(80, adorner.X);
            Assert.Equal(60, adorner.Y);
            Assert.Equal(320, adorner.Width);
            Assert.Equal(240, adorner.Height);
            // The left edge follows the clamped X: 40 + 80 = 120.
            Assert.Equal(120, Canvas.GetLeft(adorner));
            // One Updated for the whole gesture, which has a single move.
            Assert.Equal(1, updates);
        }

        [Fact]
        public void ADragOnACornerResizesAgainstTheOppositeCorner()
        {
            Adorner adorner = CropAdorner();
            int count = 0;
            adorner.Updated += () => count++;

            // Top-left corner dragged 20 right and 50 up (only 30 fit), then the bottom-right one out.
            adorner.RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(5, 5)));
            adorner.RaiseMouseMove(new MouseEventArgs(new Point(25, -45)));
            adorner.RaiseMouseLeftButtonUp(new MouseButtonEventArgs(new Point(5, 5)));
            // The opposite edges stay put: 60 + 300 = 360 = 40 + 320 on the right, and 0 + 270 =
            // 30 + 240 at the bottom.
            Assert.Equal(60, adorner.X);
            Assert.Equal(0, adorner.Y);
            Assert.Equal(300, adorner.Width);
            Assert.Equal(270, adorner.Height);

            // (295, 265) is near the bottom-right of the now 300x270 frame. Moving by (100, 20)
            // would put the right edge at 460, so the width stops at the 400-wide bounds (400 - 60
            // = 340). The bottom reaches 290, within 300.
            adorner.RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(295, 265)));
            adorner.RaiseMouseMove(new MouseEventArgs(new Point(395, 285)));
            adorner.RaiseMouseLeftButtonUp(new MouseButtonEventArgs(new Point(395, 285)));
            Assert.Equal(60, adorner.X);
            Assert.Equal(340, adorner.Width);
            Assert.Equal(290, adorner.Height);
            Assert.Equal(2, count);
        }
    }
}
