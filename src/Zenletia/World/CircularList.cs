using System.Collections.Generic;

namespace Zenletia.World
{
    /// <summary>
    /// A list read through a cursor that wraps around: Next moves the cursor one step (from the
    /// last element back to the first) and returns the element it lands on.
    /// </summary>
    public class CircularList<T>
    {
        private List<T> list = new List<T>();
        private int index;

        public int Count
        {
            get { return list.Count; }
        }

        public T this[int i]
        {
            get { return list[i]; }
        }

        public void Add(T item)
        {
            list.Add(item);
        }

        public void Clear()
        {
            list.Clear();
            index = 0;
        }

        public void SetIndex(int i)
        {
            index = list.Count == 0 ? 0 : ((i % list.Count) + list.Count) % list.Count;
        }

        public T Current()
        {
            if (list.Count == 0)
                return default(T);
            return list[index];
        }

        public T Next()
        {
            if (list.Count == 0)
                return default(T);
            index = (index + 1) % list.Count;
            return list[index];
        }

        public T PrevPeek()
        {
            if (list.Count == 0)
                return default(T);
            return list[(index - 1 + list.Count) % list.Count];
        }
    }
}
