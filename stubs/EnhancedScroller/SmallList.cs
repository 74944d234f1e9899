// Stand-in for the scroller library (EnhancedUI): SmallList, the plain growable list the scroller keeps its cell views in.
using System;
using System.Collections.Generic;

namespace EnhancedUI
{
	public class SmallList<T>
	{
		public T[] data;

		public int Count;

		public T this[int i]
		{
			get { return data[i]; }
			set { data[i] = value; }
		}

		private void ResizeArray()
		{
			T[] bigger = new T[data == null ? 64 : data.Length << 1];
			if (data != null)
			{
				Array.Copy(data, bigger, Count);
			}
			data = bigger;
		}

		/// <summary>
		/// Empties the list (the storage is kept).
		/// </summary>
		public void Clear()
		{
			Count = 0;
		}

		public T First()
		{
			return data == null || Count == 0 ? default(T) : data[0];
		}

		public T Last()
		{
			return data == null || Count == 0 ? default(T) : data[Count - 1];
		}

		public void Add(T item)
		{
			if (data == null || Count == data.Length)
			{
				ResizeArray();
			}
			data[Count] = item;
			Count++;
		}

		public void AddStart(T item)
		{
			Insert(item, 0);
		}

		public void Insert(T item, int index)
		{
			if (data == null || Count == data.Length)
			{
				ResizeArray();
			}
			for (int i = Count; i > index; i--)
			{
				data[i] = data[i - 1];
			}
			data[index] = item;
			Count++;
		}

		public T RemoveStart()
		{
			return RemoveAt(0);
		}

		public T RemoveAt(int index)
		{
			if (data == null || index < 0 || index >= Count)
			{
				return default(T);
			}
			T item = data[index];
			for (int i = index; i < Count - 1; i++)
			{
				data[i] = data[i + 1];
			}
			Count--;
			data[Count] = default(T);
			return item;
		}

		public T Remove(T item)
		{
			if (data != null)
			{
				for (int i = 0; i < Count; i++)
				{
					if (EqualityComparer<T>.Default.Equals(data[i], item))
					{
						return RemoveAt(i);
					}
				}
			}
			return default(T);
		}

		public T RemoveEnd()
		{
			return Count == 0 ? default(T) : RemoveAt(Count - 1);
		}

		public bool Contains(T item)
		{
			if (data == null)
			{
				return false;
			}
			for (int i = 0; i < Count; i++)
			{
				if (EqualityComparer<T>.Default.Equals(data[i], item))
				{
					return true;
				}
			}
			return false;
		}
	}
}
