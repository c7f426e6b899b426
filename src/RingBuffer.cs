using UnityEngine;

namespace Skeletomb
{
    // buffer that stores the last n values in a ring
	public class RingBuffer<T>
	{
		private int index;
		private int size;
		
		private T[] Data;

		public RingBuffer (int size)
		{
			this.size = size;
			this.Data = new T[size];
		}

		public int Size { get { return size; } }

		/// <summary>
		/// Writes step backwards, so Get(0) is the newest value and Get(1) the previous one,
		/// wrapping after Size.
		/// </summary>
		public void Log(T value)
		{
			index--;
			if (index < 0)
			{
				index = Data.Length-1;
			}
			Data[index] = value;
		}

		public T Get(int stepsBack)
		{
			return Data[(index+stepsBack+size) % size];
		}
	}
}
