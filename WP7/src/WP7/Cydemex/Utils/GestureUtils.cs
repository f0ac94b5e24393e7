using System.Windows;

namespace WP7.Cydemex.Utils
{
    /// <summary>
    /// The four main Quadrant for X-Y coordinates
    /// </summary>
    public enum Quadrant
    {
        PositiveXPositiveY,
        PositiveXNegativeY,
        NegativeXNegativeY,
        NegativeXPositiveY
    }

    /// <summary>
    /// Quadrants use a y-up convention: a point above the element's centre has positive Y, even
    /// though screen Y grows downward.
    /// </summary>
    public static class GestureUtils
    {
        /// <summary>
        /// Returns which Quadrant for relative to the rendered form of the specified UIElement
        /// </summary>
        /// <param name="p"></param>
        /// <param name="relativeTo"></param>
        /// <returns></returns>
        public static Quadrant DetectQuadrant(Point p, UIElement relativeTo)
        {
            //Given a point, get the relative x and y
            double relativeX;
            double relativeY;
            // Both values come back scaled to the half-size, so -1..1 covers the element's own
            // bounds.
            GetRelativeDistanceFromCenter(p, relativeTo, out relativeX, out relativeY);

            //Determine quad
            if (relativeX >= 0)
            {
                // A point exactly on an axis (0) counts as positive, so the exact centre returns
                // PositiveXPositiveY.
                if (relativeY >= 0)
                {
                    return Quadrant.PositiveXPositiveY;
                }
                else
                {
                    return Quadrant.PositiveXNegativeY;
                }
            }
            else
            {
                if (relativeY >= 0)
                {
                    return Quadrant.NegativeXPositiveY;
                }
                else
                {
                    return Quadrant.NegativeXNegativeY;
                }
            }
        }

        /// <summary>
        /// Given a Point and a UIElement, will compute the x and y coordinates of the point relative to the
        /// size of the UIElement (this is useful for a DragCompleted on a Slider for example, where the point
        /// would be relative to the Thumb, but also exist within the Slider's area -- thus this transformation
        /// can determine what percentage of the way we are over).
        /// 
        /// This method returns the x and y coordinates relative to the UIElement's center, as if the UIElement's
        /// center as the x,y origin.
        /// 
        /// </summary>
        /// <param name="p"></param>
        /// <param name="relativeTo"></param>
        public static void GetRelativeDistanceFromCenter(Point p, UIElement relativeTo, out double x, out double y)
        {
            // RenderSize is zero before the element has been laid out; the divisions below then
            // give infinity or NaN rather than throwing.
            Point renderedPoint = new Point(relativeTo.RenderSize.Width, relativeTo.RenderSize.Height);
            Point halfPoint = new Point(renderedPoint.X / 2, renderedPoint.Y / 2);

            // Example: width 200, p.X 150 gives (150 - 100) / 100 = 0.5; p.X 0 gives -1.
            x = (p.X - halfPoint.X) / (halfPoint.X);
            // Negated so Y points up. Example: height 100, p.Y 25 gives -((25 - 50) / 50) = 0.5,
            // the upper half.
            y = ((p.Y - halfPoint.Y) / (halfPoint.Y)) * -1;
        }

        /// <summary>
        /// Given a Point and a UIElement, will compute the x and y coordinates of the point relative to the
        /// size of the UIElement (this is useful for a DragCompleted on a Slider for example, where the point
        /// would be relative to the Thumb, but also exist within the Slider's area -- thus this transformation
        /// can determine what percentage of the way we are over).
        /// 
        /// This method returns the x and y coordinates relative to top-left.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="relativeTo"></param>
        public static void GetRelativeDistanceFromTopLeft(Point p, UIElement relativeTo, out double x, out double y)
        {
            Point renderedPoint = new Point(relativeTo.RenderSize.Width, relativeTo.RenderSize.Height);

            // Fraction of the width: width 200, p.X 50 gives 0.25. Points outside the element give
            // values below 0 or above 1.
            x = p.X / renderedPoint.X;
            y = p.Y / renderedPoint.Y;
        }
    }
}
