/*
 * Extension helpers that convert between colors and vectors, shuffle lists in place with
 * Fisher-Yates, find a loaded object by name and type, and build a shuffled list of consecutive
 * integers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MySuper
{
	public static class MySuperClass {
		/// <summary>
		/// Alpha is dropped, so only red, green and blue become x, y and z.
		/// </summary>
		public static Vector3 ToVector3(this Color c) {
			return new Vector3(c.r, c.g, c.b);
		}
		
		/// <summary>
		/// The three-argument Color constructor sets alpha to 1.
		/// </summary>
		public static Color ToColor(this Vector3 v) {
			return new Color(v.x, v.y, v.z);
		}

		/// <summary>
		/// Fisher-Yates shuffle in place.
		/// </summary>
		public static void Shuffle<T>(this IList<T> list) {  
			int n = list.Count;  
			while (n > 1) {
				// Integer Range excludes n, so k is in 0..n-1 and may be the slot about to be
				// filled, which leaves that item in place.
				int k = Random.Range(0, n) % n;
				n--;
				T value = list[k];

				list[k] = list[n];  
				list[n] = value;
			}
		}
		
		public static Object Find(string name, System.Type type){
			Object[] all = Resources.FindObjectsOfTypeAll(type);
			
			foreach(Object o in all){
				if(o.name == name)
					return o;
			}
			return null;
		}

		public static Vector2 ToVector2(this Vector3 v) {
			return new Vector2(v.x, v.y);
		}

		public static Vector3 ToVector3(this Vector2 v) {
			return new Vector3(v.x, v.y, 0f);
		}


		// list extension to shuffle the contents
		public static List<int> Shuffle(this List<int> l) {  
			int n = l.Count;  
			while (n > 1) {
				int k = Random.Range(0, n) % n;
				n--;
				int value = l[k];
				
				l[k] = l[n];  
				l[n] = value;
			} 

			return l;
		}

		// returns a list of the given size with values of 0 to size in random order
		public static List<int> GenerateRandom(this List<int> l, int count){
			// The receiver l is not read, and the values run from 0 to count-1.
			List<int> list = new List<int> ();

			for (int i=0; i<count; i++) {
				list.Add(i);
			}

			Shuffle (list);

			return list;
		}
	}
}
