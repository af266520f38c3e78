// Stand-in for Boo.Lang.List<T> (Boo's runtime list), with the members SortHUD.cs uses, kept in a
// framework List<T>.
using System;

namespace Boo.Lang
{
    public class List<T>
    {
        readonly System.Collections.Generic.List<T> items = new System.Collections.Generic.List<T>();

        public int Count
        {
            get { return items.Count; }
        }

        public T this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        public void Add(T item)
        {
            items.Add(item);
        }

        public void Clear()
        {
            items.Clear();
        }

        public void Sort(Comparison<T> comparison)
        {
            items.Sort(comparison);
        }
    }
}
