// Stand-in for the vault server's client API (there is no COM and no server here): the 1-based
// collection that its collections share.
using System.Collections;
using System.Collections.Generic;

namespace MFilesAPI
{
	public class VaultCollection<T> : IEnumerable<T>
	{
		internal readonly List<T> Items = new List<T>();

		public int Count
		{
			get { return Items.Count; }
		}

		public T this[int Index]
		{
			get { return Items[Index - 1]; }
		}

		/// <summary>
		/// Index -1 appends; any other index is 1-based.
		/// </summary>
		public void Add(int Index, T Item)
		{
			Items.Insert(Index == -1 ? Items.Count : Index - 1, Item);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
