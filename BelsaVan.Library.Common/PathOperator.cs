using System;
using System.Text;
using System.Globalization;

namespace BelsaVan.Library.Common
{
	/// <summary>
	/// Provide some operations on Link path and relative path.
	/// </summary>
	public sealed class PathOperator
	{
		/// <summary>
		/// Construct an uninitialized PathOperator, hide the constructor.
		/// </summary>
		private PathOperator ()
		{
		}

		///<summary>
		///Judge whether a path is relative path or link path.
		///</summary>
		///<param name="path">The path to be judged.</param>
		///<returns>Return true if the path is a relative path, otherwise return false.</returns>
		public static bool IsRelativePath (string path)
		{
			// The drive and scheme checks use "> 0", so those markers at index 0 do not count; a
			// leading UNC "\\server" does.
			if (path.IndexOf (":\\") > 0)
				return false; //D:\dir1\dir2\

			if (path.IndexOf ("\\\\") >= 0)
				return false; //\\ComputerName\Dir1\Dir2\

			if (path.IndexOf ("://") > 0)
				return false; //http://www.google.com/

			return true;
		}

		///<summary>
		///Compare the two given paths to find the difference.
		///</summary>
		///<param name="path1">Base path.</param>
		///<param name="path2">Related path.</param>
		///<param name="compareCase">Indicating whether this comparison is case-sensitive.</param>
		///<returns>The difference.</returns>
		public static string PathDifference (string path1,string path2,bool compareCase)
		{
			int lastMatching = -1;
			int i = 0;

			// lastMatching records the last separator inside the common prefix, so the result
			// restarts at a whole segment.
			for (; i < path1.Length && i < path2.Length; i++) {
				// Characters are compared case-insensitively only when compareCase is false, using
				// invariant lowering.
				if (path1[i] != path2[i] && (compareCase || Char.ToLower(path1[i],CultureInfo.InvariantCulture) != Char.ToLower(path2[i],CultureInfo.InvariantCulture))) {
					break;
				}
				else if (path1[i] == '\\' || path1[i] == '/')
					lastMatching = i;
			}

			// With no common prefix, path2 is returned unchanged.
			if (i == 0)
				return path2;

			if (i == path1.Length && i == path2.Length)
				return string.Empty;
			
			StringBuilder builder = new StringBuilder ();

			// Each separator left in path1 after the common part adds one "..". For example,
			// "a\b\c" against "a\d" gives "..\d".
			for (;i < path1.Length; i++)
				if (path1[i] == '\\' || path1[i] == '/')
					builder.Append (".." + path1[i]);

			return builder.ToString () + path2.Substring (lastMatching + 1);
		}

		///<summary>
		///Compare the two given paths to find the difference, not case-sensitive.
		///</summary>
		///<param name="path1">Base path.</param>
		///<param name="path2">Related path.</param>
		///<returns>The difference.</returns>
		public static string PathDifference (string path1,string path2)
		{
			return PathDifference (path1,path2,false);
		}

		///<summary>
		///Merge two given paths.
		///</summary>
		///<param name="path1">Base path.</param>
		///<param name="path2">Related path.</param>
		///<returns>The merged path.</returns>
		/// <example>The invode <c>PathMergence("e:\dir1\dir2\dir3\dir4\dir5","..\..\..\dir6\file")</c> will return <c>"e:\dir1\dir6\file"</c>.</example>
		public static string PathMergence (string path1,string path2)
		{
			// Absolute path2 values, and rooted ones starting with a slash, are returned as they
			// are.
			if (IsRelativePath (path2)) {
				if (path2.StartsWith ("\\") || path2.StartsWith ("/"))
					return path2;
				
				int start=path1.LastIndexOf("\\");
				if(start<0)
					start=path1.LastIndexOf("/");

				// This keeps path1 up to and including its last separator, treating the last
				// segment as a file name. With no separator, start is -1 and path1 becomes empty.
				path1=path1.Substring(0,start+1);
				path1=path1.Trim();
				path1+=path2;
				path2=path1;
				start=path1.IndexOf("..\\");
				if(start<0)
					start=path1.IndexOf("../");
				// Each pass resolves the leftmost ".." by dropping the directory before it, until
				// none remains.
				while(start>=0) {
					path2=path1.Substring(0,start);
					path2=path2.Replace(".\\","");
					path2=path2.Replace("./","");
					path1=path1.Substring(start+3);
					// At a root such as "e:\", "\\", "://" or a lone "\", the ".." is discarded so
					// the path never climbs above the root.
					if(path2.EndsWith(":\\")
					   ||path2.EndsWith("\\\\") && path2.Length==2
					   ||path2.EndsWith("://")
					   ||(path2.EndsWith("\\") && path2.Length==1)) {
						path2+=path1;
					}
					else {
						if(path2.EndsWith("\\")||path2.EndsWith("/"))
							path2=path2.Substring(0,path2.Length-1);
						start=path2.LastIndexOf("\\");
						if(start<0)
							start=path2.LastIndexOf("/");
						path2=path2.Substring(0,start+1);
						path2+=path1;
					}
					path1=path2;
					start=path1.IndexOf("..\\");
					if(start<0)
						start=path1.IndexOf("../");
				}
				// Leftover "./" and ".\" segments are stripped at the end.
				path2=path2.Replace(".\\","");
				path2=path2.Replace("./","");
				return path2;
			}
			else
				return path2;
		}
	}
}
