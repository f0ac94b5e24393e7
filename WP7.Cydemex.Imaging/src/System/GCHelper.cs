namespace System
{
    /// <summary>
    /// Asks for a collection once large temporaries (bitmaps, controls) are no longer needed. The
    /// objects given are left as they are: callers may go on using them.
    /// </summary>
    public static class GCHelper
    {
        public static void Collect(params object[] objects)
        {
            GC.Collect();
        }
    }
}
