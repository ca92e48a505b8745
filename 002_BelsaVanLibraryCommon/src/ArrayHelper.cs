using System;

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

			// Slots are compared with Object.Equals first; only when that fails are they retried
			// as nested arrays, so jagged arrays compare by content rather than by reference.
			for (int n = 0; n < array1.Length; n++)
				if (!Object.Equals (array1.GetValue(n), array2.GetValue(n)))
					if (!ArrayHelper.EqualArray (array1.GetValue (n) as Array, array2.GetValue (n) as Array))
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
			// as "{}".
			for (int n = 0; n < array.Length; n++) {
				if (n > 0)
					builder.Append (", ");
				object slot = array.GetValue(n);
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
