// Stand-in for EnhancedScroller's EnhancedUI.SmallList<T> (the library is not here): a list over an array that
// doubles as it fills.
namespace EnhancedUI
{
    public class SmallList<T>
    {
        public T[] data;

        public int Count = 0;

        public T this[int i]
        {
            get { return data[i]; }
            set { data[i] = value; }
        }

        private void ResizeArray()
        {
            T[] newData;
            if (data != null)
                newData = new T[System.Math.Max(data.Length << 1, 64)];
            else
                newData = new T[64];
            if (data != null && Count > 0)
                data.CopyTo(newData, 0);
            data = newData;
        }

        public void Add(T item)
        {
            if (data == null || Count == data.Length)
                ResizeArray();
            data[Count] = item;
            Count++;
        }
    }
}
