// Stand-in for the Java class library (java.util.Vector): a growable list of objects. Like Java's
// Vector every member is synchronized, since the loader thread and the frame thread share some.
using System;
using System.Collections.Generic;

namespace java.util {

	public class Vector {
		private readonly List<object> list_ = new List<object>();
		private readonly object lock_ = new object();

		public void AddElement(object o) {
			lock (lock_) {
				list_.Add(o);
			}
		}

		/// <summary>The same as AddElement.</summary>
		public void Add(object o) {
			lock (lock_) {
				list_.Add(o);
			}
		}

		public int Size() {
			lock (lock_) {
				return list_.Count;
			}
		}

		/// <summary>Throws ArgumentOutOfRangeException for an index outside 0..Size()-1.</summary>
		public object ElementAt(int index) {
			lock (lock_) {
				return list_[index];
			}
		}

		public object FirstElement() {
			lock (lock_) {
				return list_[0];
			}
		}

		public object LastElement() {
			lock (lock_) {
				return list_[list_.Count - 1];
			}
		}

		/// <summary>First index whose element Equals o (null matches null), or -1.</summary>
		public int IndexOf(object o) {
			lock (lock_) {
				return list_.IndexOf(o);
			}
		}

		/// <summary>Inserts at index (0..Size()), shifting the rest up.</summary>
		public void InsertElementAt(object o, int index) {
			lock (lock_) {
				list_.Insert(index, o);
			}
		}

		public void RemoveElementAt(int index) {
			lock (lock_) {
				list_.RemoveAt(index);
			}
		}

		/// <summary>Removes the first element that Equals o; false if there was none.</summary>
		public bool RemoveElement(object o) {
			lock (lock_) {
				return list_.Remove(o);
			}
		}

		public void RemoveAllElements() {
			lock (lock_) {
				list_.Clear();
			}
		}
	}
}
