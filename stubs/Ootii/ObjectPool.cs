// Stand-in for the ootii collections' ObjectPool<T> (com.ootii.Collections), not the library itself.
// A real pool: it keeps released objects and hands them out again before creating new ones.
using System.Collections.Generic;

namespace com.ootii.Collections
{
    public sealed class ObjectPool<T> where T : new()
    {
        private readonly Stack<T> _free = new Stack<T>();
        private readonly int _growSize;
        private readonly object _lock = new object();

        /// <summary>Creates the pool with inSize ready objects; when it runs dry it creates inGrowSize more.</summary>
        public ObjectPool(int inSize, int inGrowSize = 1)
        {
            _growSize = inGrowSize < 1 ? 1 : inGrowSize;
            Grow(inSize);
        }

        public int Available { get { lock (_lock) { return _free.Count; } } }

        public T Allocate()
        {
            lock (_lock)
            {
                if (_free.Count == 0) Grow(_growSize);
                return _free.Pop();
            }
        }

        public void Release(T inObject)
        {
            if (inObject == null) return;
            lock (_lock) { _free.Push(inObject); }
        }

        private void Grow(int count)
        {
            for (int i = 0; i < count; i++) _free.Push(new T());
        }
    }
}
