// Stand-in for NumSharp (only net8+ builds are served): the few np / NDArray members the
// Smart Detection tab calls, over a plain .NET array and its shape.
using System;
using System.Linq;

namespace NumSharp
{
    public static class np
    {
        public static readonly Type uint8 = typeof(byte);

        /// <summary>Wraps the bytes as a 1-D array (only np.uint8 is called).</summary>
        public static NDArray frombuffer(byte[] bytes, Type dtype)
        {
            return new NDArray(bytes, bytes.Length);
        }

        /// <summary>Drops the dimensions of size 1.</summary>
        public static NDArray squeeze(NDArray a)
        {
            return new NDArray(a.data, a.shape.Where(d => d != 1).ToArray());
        }
    }

    public class NDArray
    {
        internal readonly Array data;
        internal readonly int[] shape;

        internal NDArray(Array data, params int[] shape)
        {
            this.data = data;
            this.shape = shape;
        }

        public NDArray reshape(params int[] shape)
        {
            return new NDArray(data, shape);
        }

        public T[] GetData<T>()
        {
            return data as T[] ?? data.Cast<object>().Select(v => (T)Convert.ChangeType(v, typeof(T))).ToArray();
        }

        public NDIterator<T> AsIterator<T>()
        {
            return new NDIterator<T>(GetData<T>());
        }
    }

    public class NDIterator<T>
    {
        private readonly T[] items;
        private int next;

        internal NDIterator(T[] items)
        {
            this.items = items;
        }

        public int size => items.Length;

        public T MoveNext()
        {
            return items[next++];
        }
    }
}
