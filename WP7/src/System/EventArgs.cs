namespace System
{
    /// <summary>
    /// Event arguments carrying one object of type T.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public T DataObject { get; set; }
    }
}
