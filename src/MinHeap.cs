using System;
using System.Collections.Generic;

namespace privalia {
	/// <summary>
	/// Binary heap whose first item is always the smallest; PathFinder keeps its open list in it.
	/// </summary>
	public class MinHeap<T> where T : IComparable<T> {
		private List<T> items;

		public int Count {
			get { return items.Count; }
		}

		public MinHeap(int capacity) {
			items = new List<T>(capacity);
		}

		public void Add(T item) {
			items.Add(item);
			int child = items.Count - 1;
			while (child > 0) {
				int parent = (child - 1) / 2;
				if (items[parent].CompareTo(items[child]) <= 0)
					break;
				Swap(parent, child);
				child = parent;
			}
		}

		/// <summary> Removes and returns the smallest item. </summary>
		public T ExtractFirst() {
			T first = items[0];
			int last = items.Count - 1;
			items[0] = items[last];
			items.RemoveAt(last);
			int parent = 0;
			while (true) {
				int smallest = parent;
				int left = parent * 2 + 1, right = left + 1;
				if (left < items.Count && items[left].CompareTo(items[smallest]) < 0)
					smallest = left;
				if (right < items.Count && items[right].CompareTo(items[smallest]) < 0)
					smallest = right;
				if (smallest == parent)
					break;
				Swap(parent, smallest);
				parent = smallest;
			}
			return first;
		}

		private void Swap(int a, int b) {
			T temp = items[a];
			items[a] = items[b];
			items[b] = temp;
		}
	}
}
