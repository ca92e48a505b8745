using System;
using System.Collections;

namespace BelsaVan.Library.Common
{
	/// <summary>
	/// Defines some array manipulation methods.
	/// </summary>
	public sealed class ArrayHelper
	{
		private ArrayHelper ()
		{
		}

		/// <summary>
		/// Judge whether two byte arrays are equal.
		/// </summary>
		/// <param name="bytes1">The first byte array.</param>
		/// <param name="bytes2">The second byte array.</param>
		/// <returns>Return true if the slot values of the arrays are the same, otherwise return false.</returns>
		public static bool EqualBytes (byte[] bytes1, byte[] bytes2)
		{
			// A null on either side counts as unequal, so two null arrays do not compare equal.
			if (bytes1 == null || bytes2 == null)
				return false;

			if (bytes1.Length != bytes2.Length)
				return false;

			for (int n = 0; n < bytes1.Length; n++)
				if (bytes1[n] != bytes2[n])
					return false;

			return true;
		}

		/// <summary>
		/// Judge whether two arrays are equal.
		/// </summary>
		/// <param name="array1">The first array.</param>
		/// <param name="array2">The second array.</param>
		/// <returns>Return true if the slots of the arrays are the same, otherwise return false.</returns>
		public static bool EqualArray (Array array1, Array array2)
		{
			if (array1 == null || array2 == null)
				return false;

			if (array1.Length != array2.Length)
				return false;

			for (int d = 0; d < array1.Rank; d++)
				if (array1.Rank != array2.Rank || array1.GetLength (d) != array2.GetLength (d))
					return false;

			// Slots are compared with Object.Equals first; only when that fails are they retried
			// as nested arrays, so jagged arrays compare by content rather than by reference. The
			// enumerators go through every slot of a multi-dimensional array, row by row.
			IEnumerator slots1 = array1.GetEnumerator (), slots2 = array2.GetEnumerator ();
			while (slots1.MoveNext () && slots2.MoveNext ())
				if (!Object.Equals (slots1.Current, slots2.Current))
					if (!ArrayHelper.EqualArray (slots1.Current as Array, slots2.Current as Array))
						return false;

			return true;
		}

		/// <summary>
		/// Create string to show array content.
		/// </summary>
		/// <param name="array">The array to be shown.</param>
		/// <returns>The string represents the array.</returns>
		public static string ArrayToString (Array array)
		{
			// The text "[null]" stands for a null array here and for null slots below, so the
			// output cannot tell a null from an element whose ToString gives that same text.
			if (array == null) return "[null]";

			System.Text.StringBuilder builder = new System.Text.StringBuilder (567);
			builder.Append ("{");
			// Nested arrays recurse, so {1, {2, 3}} prints as "{1, {2, 3}}". An empty array prints
			// as "{}", and a multi-dimensional one lists its slots row by row.
			IEnumerator slots = array.GetEnumerator ();
			for (int n = 0; n < array.Length; n++) {
				if (n > 0)
					builder.Append (", ");
				slots.MoveNext ();
				object slot = slots.Current;
				if (slot == null)
					builder.Append ("[null]");
				else if (slot is Array)
					builder.Append (ArrayToString ((Array)slot));
				else
					builder.Append (slot.ToString ());
			}
			builder.Append ("}");
			return builder.ToString ();
		}
	}
}
