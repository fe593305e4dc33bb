namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// Event data that carries a single value, e.g. a checked state or the id of a form element.
    /// </summary>
    public class EventArgs<T> : System.EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
