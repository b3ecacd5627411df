using System.Collections.Generic;

namespace TALMEVIO.ViewModels
{
    /// <summary>
    /// Back/forward history of the pages shown: a stack of the pages before the current one and a
    /// stack of the pages after it (filled by going back).
    /// </summary>
    public class NavHistory<T> where T : class
    {
        private readonly Stack<T> _back = new();
        private readonly Stack<T> _forward = new();

        public T? Current { get; private set; }
        public bool CanGoBack => _back.Count > 0;
        public bool CanGoForward => _forward.Count > 0;

        /// <summary>Shows a new page: the current one goes on the back stack, the forward stack is dropped.</summary>
        public void Navigate(T page)
        {
            if (Current != null)
                _back.Push(Current);
            _forward.Clear();
            Current = page;
        }

        public T GoBack()
        {
            _forward.Push(Current!);
            return Current = _back.Pop();
        }

        public T GoForward()
        {
            _back.Push(Current!);
            return Current = _forward.Pop();
        }
    }
}
