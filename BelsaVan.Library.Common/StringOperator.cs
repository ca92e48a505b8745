using System;
using System.Collections;

namespace BelsaVan.Library.Common
{
	/// <summary>
	/// Defines some operations on strings, mainly about splitting original string into several pieces and string encoding.
	/// </summary>
	public sealed class StringOperator
	{
		private StringOperator ()
		{
		}

		/// <summary>
		/// Split a string into two parts by the given flag: left and right.
		/// </summary>
		/// <param name="buffer">The string to split into half.</param>
		/// <param name="flag">The flag used to split the given string.</param>
		/// <returns>The first half of the original string, and the original string will lose that half.</returns>
		public static string CutLeft (ref string buffer,string flag)
		{
			if (buffer == null)
				return null;
			
			// An empty flag returns empty without touching buffer, so a loop over CutLeft with an
			// empty flag would never end.
			if (flag == null || flag == string.Empty)
				return string.Empty;

			string cutted;
			// String.IndexOf(string) searches with the current culture.
			int index = buffer.IndexOf (flag);
			if (index >= 0) {
				cutted = buffer.Substring (0,index);
				buffer = buffer.Substring (index + flag.Length);
			}
			else {
				// When no flag is found, all of buffer is returned and buffer becomes null.
				// Callers use that null to end their loops.
				cutted = buffer;
				// Split relies on this null to stop its while loop.
				buffer = null;
			}
			return cutted;
		}

		/// <summary>
		/// Split a string into two parts by the given flag: left and right.
		/// </summary>
		/// <param name="buffer">The string to split into half.</param>
		/// <param name="flag">The flag used to split the given string.</param>
		/// <returns>The second half of the original string, and the original string will lose that half.</returns>
		public static string CutRight (ref string buffer,string flag)
		{
			if (buffer == null)
				return null;
			
			if (flag == null || flag == string.Empty)
				return string.Empty;

			string cutted;
			int index = buffer.LastIndexOf (flag);
			if (index >= 0) {
				cutted = buffer.Substring (index + flag.Length);
				buffer = buffer.Substring (0,index);
			}
			else {
				cutted = buffer;
				buffer = null;
			}
			return cutted;
		}		

		/// <summary>
		/// Split the given text into several chunks by the given seperator.
		/// </summary>
		/// <param name="original">The original text.</param>
		/// <param name="seperator">The identification of the original text.</param>
		/// <returns>The several chunks.</returns>
		public static string[] Split (string original,string seperator)
		{
			if (original == null || original == string.Empty)
				return new string[0];

			// An empty separator splits into single characters. For example, "ab" gives {"a","b"}.
			if (seperator == null || seperator == string.Empty) {
				char[] chars = original.ToCharArray ();
				string[] results = new string[chars.Length];
				for (int i = 0; i < chars.Length; i++)
					results[i] = chars[i].ToString ();
				return results;
			}

			// A one-character separator uses String.Split. Both paths keep empty pieces, so "a,,b"
			// gives three parts.
			if (seperator.Length == 1) {
				return original.Split (seperator.ToCharArray ());
			}

			ArrayList list = new ArrayList ();
			string buffer = original;

			// This always yields at least one piece. A trailing separator adds a final empty
			// string.
			while (buffer != null)
				list.Add (StringOperator.CutLeft (ref buffer,seperator));

			string[] originalStrArray = new string[list.Count];
			for (int n = 0; n < list.Count; n++)
				originalStrArray[n] = list[n].ToString ();

			return originalStrArray;
		}

		/// <summary>
		/// Cut a string with some specified head and tail.
		/// </summary>
		/// <param name="original">The original string.</param>
		/// <param name="left">The left flag.</param>
		/// <param name="right">The right flag.</param>
		/// <returns>The result string.</returns>
		public static string ShellOff (string original,string left,string right)
		{
			if (original == null) return null;
			if (original == string.Empty) return original;

			string buffer = original;

			int index;
			if (left != null && left != string.Empty) {
				// The left flag is cut at its first occurrence and the right flag at its last. A
				// missing flag leaves that side as it is.
				index = buffer.IndexOf (left);
				if (index >= 0)
					buffer = buffer.Substring (index + left.Length);
			}

			if (right != null && right != string.Empty) {
				index = buffer.LastIndexOf (right);
				if (index >= 0)
					buffer = buffer.Substring (0,index);
			}

			return buffer;
		}

		/// <summary>
		/// Judge whether the given string is a numeric string.
		/// </summary>
		/// <param name="numeric">The string to be judge.</param>
		/// <returns>Return true if the specifed string is a numeric one.</returns>
		public static bool IsNumericString (string numeric)
		{
			if (numeric == null || numeric == string.Empty)
				return false;

			char[] chars = numeric.Trim ().ToCharArray ();
			if (chars.Length == 0)
				return false;

			// Only a leading "-" and digits followed by digits or dots are allowed. "1.2.3" and
			// "-" both pass.
			if (chars[0] < '0' || chars[0] > '9')
				if (chars[0] != '-')
					return false;

			for (int index = 1; index < chars.Length; index++)
				if (chars[index] < '0' || chars[index] > '9')
					if (chars[index] != '.')
						return false;

			return true;
		}


		/// <summary>
		/// Judge whether the given string contains a Guid-format string.
		/// </summary>
		/// <param name="guid">The string to be judge.</param>
		/// <returns>Return true if the specifed string contains a guid one.</returns>
		public static bool IsGuidString (string guid)
		{
			try {
				// Any exception, including the one thrown for null, is reported as false.
				new Guid (guid);
			}
			catch {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Judge whether the given string contains a DateTime-format string.
		/// </summary>
		/// <param name="dateTime">The string to be judge.</param>
		/// <returns>Return true if the specifed string contains a DateTime one.</returns>
		public static bool IsDateTimeString (string dateTime)
		{
			try {
				// Parsing uses the current culture, so the result depends on the machine's
				// settings.
				DateTime.Parse (dateTime);
			}
			catch {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Transferred the string into SQL-string format.
		/// </summary>
		/// <param name="s">The string before transferred.</param>
		/// <returns>The string after transferred.</returns>
		public static string SQLStrEncode (string s)
		{
			return s.Replace ("'","''");
		}

		/// <summary>
		/// Transferred the SQL-string format into string.
		/// </summary>
		/// <param name="s">The SQL-string before transferred.</param>
		/// <returns>The string after transferred.</returns>
		public static string SQLStrDecode (string s)
		{
			return s.Replace ("''","'");
		}

		/// <summary>
		/// Transferred the string into script-string format.
		/// </summary>
		/// <param name="s">The string before transferred.</param>
		/// <returns>The string after transferred.</returns>
		public static string ScriptStrEncode (string s)
		{
			// Backslashes are doubled first, so the backslashes added for quotes in the next steps
			// are not doubled again.
			s = s.Replace ("\\","\\\\");
			s = s.Replace ("\"","\\\"");
			s = s.Replace ("'","\\'");
			return s;
		}

		/// <summary>
		/// Transferred the script-string format into string.
		/// </summary>
		/// <param name="s">The script-string before transferred.</param>
		/// <returns>The string after transferred.</returns>
		public static string ScriptStrDecode (string s)
		{
			// Decoding runs sequential replaces rather than one scan, so some inputs do not
			// round-trip exactly with the encoder.
			s = s.Replace ("\\\\","\\");
			s = s.Replace ("\\\"","\"");
			s = s.Replace ("\\'","'");
			return s;
		}

		/// <summary>
		/// Fixed the original string with given padding at the front if the original string is as long as the given number; if not, strip the original string as long as the given number.
		/// </summary>
		/// <param name="original">The string to be processed to fit the given length.</param>
		/// <param name="length">The fixed length of the result string.</param>
		/// <param name="padding">The padding character to be padded to the original string to become the assigned length.</param>
		/// <returns>Return the string that is as long as the <c>length</c>'s assigning.</returns>
		public static string FixLength (string original,int length,char padding)
		{
			if (original == null)
				throw new Exception ("Can not fix the length of the original string, as it is null.");

			if (length < 0)
				throw new Exception ("The given fixed  length should be a positive number.");

			int originalLen = original.Length;

			// Padding goes on the left and truncation keeps the rightmost characters. For example,
			// "12345" with length 3 gives "345".
			if (originalLen < length) {
				string pad = new string (padding, length - originalLen);
				return pad + original;
			}
			else if (originalLen > length)
				return original.Substring (originalLen - length);
			else
				return original;
		}
	}
}
