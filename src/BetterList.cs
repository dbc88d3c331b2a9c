using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A growable list over a plain array that keeps its buffer when cleared, so a list refilled every
/// rebuild (a text block's glyphs) does not allocate again.
/// </summary>
public class BetterList<T> : IEnumerable<T>
{
	public T[]	buffer;
	public int	size = 0;

	public BetterList()
	{
	}

	public BetterList(int capacity)
	{
		buffer = new T[capacity];
	}

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public int Count
	{
		get { return size; }
	}

	public void Add(T item)
	{
		// Doubles the buffer when full, starting at 8.
		if(buffer == null || size == buffer.Length)
		{
			T[] newBuffer = new T[(buffer == null) ? 8 : buffer.Length * 2];
			if(buffer != null)
			{
				System.Array.Copy(buffer, newBuffer, size);
			}
			buffer = newBuffer;
		}
		buffer[size++] = item;
	}

	/// <summary>
	/// Removes the first equal item; false when there is none.
	/// </summary>
	public bool Remove(T item)
	{
		EqualityComparer<T> comparer = EqualityComparer<T>.Default;
		for(int i = 0; i < size; i++)
		{
			if(comparer.Equals(buffer[i], item))
			{
				RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	public void RemoveAt(int index)
	{
		if(index < 0 || index >= size)
		{
			return;
		}
		size--;
		System.Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default(T);
	}

	/// <summary>
	/// Empties the list but keeps the buffer.
	/// </summary>
	public void Clear()
	{
		if(buffer != null)
		{
			System.Array.Clear(buffer, 0, size);
		}
		size = 0;
	}

	public IEnumerator<T> GetEnumerator()
	{
		for(int i = 0; i < size; i++)
		{
			yield return buffer[i];
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
