/*
 * List helpers: resizing in place from the end, and picking a uniformly random element with
 * Unity's Random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Wytchwood.Extensions
{
	public static class ListE
	{
		public static void Resize<T>(this List<T> list, int newCount, bool initWithNull = true)
		{
			if (newCount <= 0)
			{
				list.Clear();
			}

			while (list.Count > newCount)
			{
				list.RemoveAt(list.Count - 1);
			}

			while (list.Count < newCount)
			{
				if (initWithNull)
					list.Add(default(T));
				else
				{
					// T needs a public parameterless constructor; otherwise Activator throws and
					// the list stays partly grown.
					T newElement = (T)Activator.CreateInstance(typeof(T));
					list.Add(newElement);
				}
			}
		}

		/// <summary>
		/// From a list of assets, return random item.
		/// </summary>
		public static T GetRandomElement<T>(this IList<T> list)
		{
			if (list.Count == 0)
				throw new IndexOutOfRangeException("Cannot select a random item from an empty list");

			// Integer Random.Range excludes the upper bound, so every index from 0 to Count-1 can
			// be picked.
			return list[Random.Range(0, list.Count)];
		}
	}
}
