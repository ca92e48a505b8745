#define Laser_DEBUG

using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Diagnostics;

namespace BelsaVan.Library.Common
{
	/// <summary>
	/// A output utility for debuging.
	/// </summary>
	public sealed class DebugLogger
	{
		#region Fields

		/// <summary>
		/// Indicates whether new log content will be added to a log file automatically.
		/// </summary>
		public static bool AutoLog = true;

		/// <summary>
		/// Indicates whether output bufer will be cleared automatically. This takes effect when
		/// <b>AutoLog</b> is true.
		/// </summary>
		/// <seealso cref="AutoLog">AutoLog</seealso>
		public static bool AutoClear = true;

		/// <summary>
		/// The file log to write to.
		/// </summary>
		public static string LogFile = "C:\\DebugLogger.txt";
		
		/// <summary>
		/// The size of output buffer.
		/// </summary>
		public static int BufferSize = 13149;

		/// <summary>
		/// The output buffer.
		/// </summary>
		private static StringBuilder _outputBuffer = new StringBuilder (string.Empty,BufferSize);

		/// <summary>
		/// The output buffer.
		/// </summary>
		public static string OutputBuffer
		{
			get { return _outputBuffer.ToString (); }
		}

		#endregion

		#region Ctor

		/// <summary>
		/// Construct an uninitialized DebugLogger, hide the constructor.
		/// </summary>
		private DebugLogger ()
		{
		}

		#endregion

		#region Methods

		///<summary>
		///Write a string to the log.
		///</summary>
		///<param name="log">The string to write into the log.</param>
		[Conditional("Laser_DEBUG")]
		public static void Log (string log)
		{
			// The file is opened in append mode and closed on every call. An IO failure here
			// propagates to whichever Print call triggered the flush.
			StreamWriter writer = new StreamWriter(LogFile, true);
			writer.Write (log);
			writer.Flush ();
			writer.Close ();
		}

		///<summary>
		///Log the buffered string.
		///</summary>
		///<param name="clear">Indicates whether clear the buffered string.</param>
		[Conditional("Laser_DEBUG")]
		public static void LogBuffer (bool clear)
		{
			// Everything in the buffer is written to the file as one block, with no separator
			// added.
			Log (_outputBuffer.ToString ());
			if (clear)
				ClearBuffer ();
		}

		///<summary>
		///Log the buffered string and clear the buffer.
		///</summary>
		[Conditional("Laser_DEBUG")]
		public static void LogBuffer ()
		{
			LogBuffer(true);
		}

		///<summary>
		///Clear the output buffer.
		///</summary>
		[Conditional("Laser_DEBUG")]
		public static void ClearBuffer ()
		{
			// Setting Length to zero keeps the StringBuilder's allocated capacity for reuse.
			_outputBuffer.Length = 0;
		}

		///<summary>
		///Print an line to the buffer.
		///</summary>
		///<param name="output">The content to be printed.</param>
		[Conditional("Laser_DEBUG")]
		public static void Print(string output)
		{
			// The buffer is kept at or below BufferSize. A null output throws here. A single
			// output longer than BufferSize still gets appended whole.
			if (_outputBuffer.Length + output.Length > DebugLogger.BufferSize) {
				// With AutoClear on, the whole buffer is flushed or dropped before the new text is
				// added.
				if (DebugLogger.AutoClear) {
					if (DebugLogger.AutoLog){
						DebugLogger.LogBuffer(true);
					}
					else {
						DebugLogger.ClearBuffer();
					}
				}
				else {
					// Only enough of the oldest text is removed to make room, and never more than the
					// buffer holds. For example, with a buffer of 13140 characters, output of 20 and
					// BufferSize 13149, clearSize is 11.
					int clearSize=Math.Min(_outputBuffer.Length,_outputBuffer.Length+output.Length-DebugLogger.BufferSize);
					if(DebugLogger.AutoLog) {
						// The trimmed head is logged before Remove runs, so none of it is lost
						// when AutoLog is on.
						string logStr=_outputBuffer.ToString().Substring(0,clearSize);
						DebugLogger.Log(logStr);
					}
                    _outputBuffer.Remove(0,clearSize);
				}
			}
			_outputBuffer.Append (output);
		}

		///<summary>
		///Print an line to the buffer.
		///</summary>
		///<param name="output">The content to be printed.</param>
		///<param name="indent">The indent to print.</param>
		[Conditional("Laser_DEBUG")]
		public static void Print (int indent,string output)
		{
			// A negative indent makes the string constructor throw.
			Print (new string ('\t', indent) + output);
		}

		///<summary>
		///Print an empty line.
		///</summary>
		[Conditional("Laser_DEBUG")]
		public static void PrintLine ()
		{
			Print (Environment.NewLine);
		}

		///<summary>
		///Print an empty line.
		///</summary>
		///<param name="indent">The indent of the empty line.</param>
		[Conditional("Laser_DEBUG")]
		public static void PrintLine (int indent)
		{
			Print (indent,Environment.NewLine);
		}

		///<summary>
		///Print an line to the buffer.
		///</summary>
		///<param name="output">The content to be printed.</param>
		[Conditional("Laser_DEBUG")]
		public static void PrintLine (string output)
		{
			Print (output + Environment.NewLine);
		}

		///<summary>
		///Print an line to the buffer, advanced.
		///</summary>
		///<param name="output">The content to be printed.</param>
		///<param name="indent">The indent indicating the relative tab number.</param>
		[Conditional("Laser_DEBUG")]
		public static void PrintLine (int indent,string output)
		{
			Print (indent,output + Environment.NewLine);
		}

		///<summary>
		///Print the ICollection.
		///</summary>
		///<param name="collection">The ICollection to be printed.</param>
		[Conditional("Laser_DEBUG")]
		public static void PrintCollection (ICollection collection)
		{
			if (collection == null) {
				DebugLogger.PrintMessage ("Null ICollection!");
				return;
			}
			DebugLogger.PrintBeginTag (collection.GetType ().Name);
			DebugLogger.PrintLine ("\t[Count] = " + collection.Count.ToString ());
			foreach (object o in collection) {
				// A null element throws here, because ToString is called on it without a check.
				DebugLogger.PrintLine ("\t[Item] = " + o.ToString () + "");
			}
			DebugLogger.PrintEndTag (collection.GetType ().Name);
		}

		///<summary>
		///Print the IList.
		///</summary>
		///<param name="list">The IList to be printed.</param>
		[Conditional("Laser_DEBUG")]
		public static void PrintList (IList list)
		{
			if (list == null) {
				DebugLogger.PrintMessage ("Null IList!");
				return;
			}
			DebugLogger.PrintBeginTag (list.GetType ().Name);
			DebugLogger.PrintLine ("\t[Count] = " + list.Count.ToString ());
			for (int i = 0; i < list.Count; i++) {
				DebugLogger.PrintLine ("\t[Index] = " + i.ToString () + "");
				// A null list entry throws here in the same way.
				DebugLogger.PrintLine ("\t[Value] = " + list[i].ToString () + "");
			}
			DebugLogger.PrintEndTag (list.GetType ().Name);
		}

		///<summary>
		///Print the IDictionary.
		///</summary>
		///<param name="dictionary">The IDictionary to be printed.</param>
		[Conditional("Laser_DEBUG")]
		public static void PrintDictionary (IDictionary dictionary)
		{
			if (dictionary == null) {
				DebugLogger.PrintMessage ("Null IDictionary!");
				return;
			}
			DebugLogger.PrintBeginTag (dictionary.GetType ().Name);
			DebugLogger.PrintLine ("\t[Count] = " + dictionary.Count.ToString ());
			foreach (object key in dictionary.Keys) {
				DebugLogger.PrintLine ("\t[Key] = " + key.ToString() + "");
				// A null dictionary value throws here.
				DebugLogger.PrintLine ("\t[Value] = " +  dictionary[key].ToString() + "");
			}
			DebugLogger.PrintEndTag (dictionary.GetType ().Name);
		}

		///<summary>
		///Print an message with the name of DebugLogger ahead.
		///</summary>
		///<param name="message">The message to be printed.</param>
		[Conditional("Laser_DEBUG")]
		public static void PrintMessage (string message)
		{
			DebugLogger.PrintLine ("[DebugLogger]: " + message);
		}

		///<summary>
		///Print begin tag.
		///</summary>
		///<param name="tag">The tag to be printed.</param>
		[Conditional("Laser_DEBUG")]
		public static void PrintBeginTag (string tag)
		{
			DebugLogger.PrintLine ("<DebugLogger:" + tag + ">");
		}

		///<summary>
		///Print begin tag, advanced.
		///</summary>
		///<param name="tag">The tag to be printed.</param>
		///<param name="indent">The indent of the begin tag.</param>
		[Conditional("Laser_DEBUG")]
		public static void PrintBeginTag (int indent,string tag)
		{
			DebugLogger.PrintLine (new string ('\t', indent) + "<DebugLogger:" + tag + ">");
		}

		///<summary>
		///Print end tag.
		///</summary>
		///<param name="tag">The tag to be printed.</param>
		[Conditional("Laser_DEBUG")]
		public static void PrintEndTag (string tag)
		{
			DebugLogger.PrintLine ("</DebugLogger:" + tag + ">");
		}

		///<summary>
		///Print end tag, advanced.
		///</summary>
		///<param name="tag">The tag to be printed.</param>
		///<param name="indent">The indent of the end tag.</param>
		[Conditional("Laser_DEBUG")]
		public static void PrintEndTag (int indent,string tag)
		{
			DebugLogger.PrintLine (new string ('\t', indent) + "</DebugLogger:" + tag + ">");
		}

		///<summary>
		///Print the message surrounded by the given tag.
		///</summary>
		///<param name="tag">The tag surrounding the message.</param>
		///<param name="message">The message to be printed.</param>
		[Conditional("Laser_DEBUG")]
		public static void PrintTaggedMessage (string tag,string message)
		{
			DebugLogger.PrintBeginTag (tag);
			DebugLogger.PrintLine (1,message);
			DebugLogger.PrintEndTag (tag);
		}

		///<summary>
		///Print the message surrounded by the given tag, advanced.
		///</summary>
		///<param name="tag">The tag surrounding the message.</param>
		///<param name="indent">The indent of both begin tag and end tag.</param>
		///<param name="message">The message to be printed.</param>
		[Conditional("Laser_DEBUG")]
		public static void PrintTaggedMessage (int indent,string tag,string message)
		{
			DebugLogger.PrintBeginTag (indent,tag);
			DebugLogger.PrintLine (indent+1,message);
			DebugLogger.PrintEndTag (indent,tag);
		}

		///<summary>
		///Print an message with the name of DebugLogger ahead and current time at the back.
		///</summary>
		///<param name="message">The message to be printed.</param>
		[Conditional("Laser_DEBUG")]
		public static void TimePrint (string message)
		{
			DateTime currentTime = DateTime.Now;
			// The milliseconds are added separately as three digits, for example "[<time> .007]".
			DebugLogger.PrintLine ("["+currentTime.ToString()+" ."+currentTime.Millisecond.ToString("D3")+"]: "+message);
		}

		///<summary>
		///Print the exception to the buffer.
		///</summary>
		///<param name="ex">The exception to be printed.</param>
		[Conditional("Laser_DEBUG")]
		public static void PrintException (Exception ex)
		{
			// A null exception throws here, and nothing has been printed yet when it does.
			DebugLogger.PrintBeginTag (ex.GetType().ToString());
			DebugLogger.PrintTaggedMessage ("Message",ex.Message);
			// A null Source or StackTrace becomes a null message, and PrintLine then adds only the
			// newline.
			DebugLogger.PrintTaggedMessage ("Source",ex.Source);
			DebugLogger.PrintTaggedMessage ("StackTrace",ex.StackTrace);
			DebugLogger.PrintEndTag (ex.GetType().ToString());
		}

		#endregion
	}
}
