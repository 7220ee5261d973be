using System;

/// <summary>
/// The UnityScript array call the battle scripts use on built-in arrays.
/// </summary>
public static class ArrayExtensions
{
	/// <summary>
	/// Puts item first and moves every other entry one place back; the last entry drops off.
	/// </summary>
	public static void Unshift<T>(this T[] array, T item)
	{
		for (int i = array.Length - 1; i > 0; i--)
		{
			array[i] = array[i - 1];
		}
		array[0] = item;
	}
}
