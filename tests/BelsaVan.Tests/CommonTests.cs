/*
 * Pins the behaviour of the shared helpers with inline inputs and exact expected results: array
 * comparison and printing, the static debug logger's buffer and log file, path judging,
 * differencing and merging, reflection calls, and string cutting, splitting, encoding and padding.
 * The logger tests change the logger's static settings and put them back at the end. Parallel runs
 * are off so that no two tests use the logger at once.
 */
#define Laser_DEBUG

using System;
using System.Collections;
using System.IO;
using BelsaVan.Library.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelsaVan.Tests
{
	public class CommonTests
	{
		/// <summary>
		/// Logger output ends lines with the platform's newline, so the expected text is built with
		/// it.
		/// </summary>
		private static readonly string NL = Environment.NewLine;

		[Fact]
		public void ArrayHelperComparesAndPrintsNestedArrays()
		{
			Assert.True(ArrayHelper.EqualBytes(new byte[] {1, 2}, new byte[] {1, 2}));
			Assert.False(ArrayHelper.EqualBytes(new byte[] {1, 2}, new byte[] {1, 3}));
			// Arrays of different length differ even when one is a prefix of the other, and two
			// null arrays count as unequal.
			Assert.False(ArrayHelper.EqualBytes(new byte[] {1}, new byte[] {1, 2}));
			Assert.False(ArrayHelper.EqualBytes(null, null));

			object[] jagged = {1, new int[] {2, 3}, null};
			Assert.True(ArrayHelper.EqualArray(jagged, new object[] {1, new int[] {2, 3}, null}));
			Assert.False(ArrayHelper.EqualArray(jagged, new object[] {1, new int[] {2, 4}, null}));
			Assert.False(ArrayHelper.EqualArray(jagged, null));

			// Nested arrays print inside nested braces and null prints as [null].
			Assert.Equal("{1, {2, 3}, [null]}", ArrayHelper.ArrayToString(jagged));
			Assert.Equal("{}", ArrayHelper.ArrayToString(new int[0]));
			Assert.Equal("[null]", ArrayHelper.ArrayToString(null));
		}

		[Fact]
		public void DebugLoggerFlushesTrimsOrDropsTheBufferPastItsSize()
		{
			string log = Path.GetTempFileName();
			DebugLogger.LogFile = log;
			// With a 20-character buffer, each step below overflows it. Print(2, "ab") indents by
			// two tabs, so after PrintLine the buffer holds six characters plus a newline.
			DebugLogger.BufferSize = 20;
			DebugLogger.AutoLog = true;
			DebugLogger.AutoClear = true;
			DebugLogger.ClearBuffer();

			DebugLogger.Print(2, "ab");
			DebugLogger.PrintLine("cd");
			Assert.Equal("\t\tabcd" + NL, DebugLogger.OutputBuffer);

			// AutoLog and AutoClear: the whole buffer goes to the file first.
			DebugLogger.Print(new string('x', 15));
			Assert.Equal("\t\tabcd" + NL, File.ReadAllText(log));
			Assert.Equal(new string('x', 15), DebugLogger.OutputBuffer);

			// AutoLog alone: only the oldest text that makes room is logged and trimmed.
			DebugLogger.AutoClear = false;
			// The buffer holds 15 characters and 15 + 8 = 23 is three over, so the three oldest x
			// go to the file and the buffer ends at exactly 20.
			DebugLogger.Print("12345678");
			Assert.Equal("\t\tabcd" + NL + "xxx", File.ReadAllText(log));
			Assert.Equal(new string('x', 12) + "12345678", DebugLogger.OutputBuffer);

			// Neither: trimmed without logging.
			DebugLogger.AutoLog = false;
			// Again 20 + 3 = 23, so three more x are dropped, and the file is unchanged.
			DebugLogger.Print("abc");
			Assert.Equal(new string('x', 9) + "12345678abc", DebugLogger.OutputBuffer);
			Assert.Equal("\t\tabcd" + NL + "xxx", File.ReadAllText(log));

			// AutoClear alone: the buffer is dropped.
			DebugLogger.AutoClear = true;
			DebugLogger.Print("Z");
			Assert.Equal("Z", DebugLogger.OutputBuffer);

			// Trimming for an output longer than the buffer logs and drops all of the buffer.
			DebugLogger.AutoLog = true;
			DebugLogger.AutoClear = false;
			// The buffer holds only "Z", which is logged; the 30 y stay in the buffer though they
			// pass its size.
			DebugLogger.Print(new string('y', 30));
			Assert.Equal("\t\tabcd" + NL + "xxxZ", File.ReadAllText(log));
			Assert.Equal(new string('y', 30), DebugLogger.OutputBuffer);

			// The logger is static, so its settings and buffer are put back for the other tests
			// and the temporary log file is removed.
			DebugLogger.BufferSize = 13149;
			DebugLogger.AutoLog = true;
			DebugLogger.AutoClear = true;
			DebugLogger.ClearBuffer();
			File.Delete(log);
		}

		[Fact]
		public void DebugLoggerPrintsTagsCollectionsAndExceptions()
		{
			DebugLogger.AutoLog = false;
			DebugLogger.ClearBuffer();
			// The first argument is the indent: the tags get one tab and the message inside them
			// one more.
			DebugLogger.PrintTaggedMessage(1, "T", "m");
			DebugLogger.PrintCollection(new ArrayList(new object[] {1, "b"}));
			DebugLogger.PrintList(null);
			Assert.Equal("\t<DebugLogger:T>" + NL + "\t\tm" + NL + "\t</DebugLogger:T>" + NL +
				"<DebugLogger:ArrayList>" + NL + "\t[Count] = 2" + NL + "\t[Item] = 1" + NL + "\t[Item] = b" + NL + "</DebugLogger:ArrayList>" + NL +
				"[DebugLogger]: Null IList!" + NL, DebugLogger.OutputBuffer);

			DebugLogger.ClearBuffer();
			DebugLogger.PrintException(new InvalidOperationException("boom"));
			Assert.StartsWith("<DebugLogger:System.InvalidOperationException>" + NL + "<DebugLogger:Message>" + NL + "\tboom" + NL, DebugLogger.OutputBuffer);
			Assert.Throws<NullReferenceException>(() => DebugLogger.PrintDictionary(new Hashtable {{"k", null}}));
			DebugLogger.ClearBuffer();
			DebugLogger.AutoLog = true;
		}

		[Fact]
		public void PathOperatorJudgesComparesAndMergesPaths()
		{
			Assert.True(PathOperator.IsRelativePath("images/a.gif"));
			Assert.False(PathOperator.IsRelativePath(@"C:\site\a.asp"));
			Assert.False(PathOperator.IsRelativePath("http://host/a.asp"));
			Assert.False(PathOperator.IsRelativePath(@"a\\b"));
			Assert.False(PathOperator.IsRelativePath(@"\\server\share"));

			// The first path's last segment is taken as a file. From a\b, one level up reaches a,
			// then d.
			Assert.Equal(@"..\d", PathOperator.PathDifference(@"a\b\c", @"a\d"));
			// Segments match whole, so sub is no prefix of subway, and the result keeps the
			// inputs' forward slashes.
			Assert.Equal("../subway/x.asp", PathOperator.PathDifference("/s/sub/p.asp", "/s/subway/x.asp"));
			// Paths that are equal ignoring case give an empty difference. With the extra true
			// argument case counts, so the first segments differ and the whole target comes back.
			Assert.Equal("", PathOperator.PathDifference(@"A\b.htm", @"a\B.htm"));
			Assert.Equal(@"a\B.htm", PathOperator.PathDifference(@"A\b.htm", @"a\B.htm", true));
			Assert.Equal("y", PathOperator.PathDifference("x", "y"));

			// Here too the base's last segment is the file. From dir4, three levels up reach dir1,
			// then dir6\file.
			Assert.Equal(@"e:\dir1\dir6\file", PathOperator.PathMergence(@"e:\dir1\dir2\dir3\dir4\dir5", @"..\..\..\dir6\file"));
			// Going up past the root stops at the root.
			Assert.Equal(@"e:\b.htm", PathOperator.PathMergence(@"e:\a.htm", @"..\..\b.htm"));
			Assert.Equal(@"e:\a\c.htm", PathOperator.PathMergence(@"e:\a\b.htm", @".\c.htm"));
			Assert.Equal("http://h/c.htm", PathOperator.PathMergence("http://h/a/b.htm", "../c.htm"));
			Assert.Equal(@"f:\c.htm", PathOperator.PathMergence(@"e:\a\b.htm", @"f:\c.htm"));
			// A target with a leading slash comes back unchanged, which is why the migrator strips
			// a root-relative URL's slash before merging it below the site folder.
			Assert.Equal("/x/y.htm", PathOperator.PathMergence("/site/a.htm", "/x/y.htm"));
		}

		public class Sample
		{
			/// <summary>
			/// Instance and static members, and an overload pair told apart by argument type, for
			/// the Reflector test.
			/// </summary>
			public int Value { get { return 3; } }
			public static string Name { get { return "s"; } }
			public string Echo(string s) { return "s:" + s; }
			public string Echo(int i) { return "i:" + i; }
			public static int Twice(int i) { return i * 2; }
		}

		[Fact]
		public void ReflectorReadsPropertiesAndInvokesMethods()
		{
			Assert.Equal(3, Reflector.GetProperty(new Sample(), "Value"));
			Assert.Equal("s", Reflector.GetProperty(typeof(Sample), null, "Name"));
			// The overload is chosen by the runtime type of the argument, so 5 calls Echo(int).
			Assert.Equal("i:5", Reflector.InvokeMethod(new Sample(), "Echo", new object[] {5}));
			Assert.Equal("s:a", Reflector.InvokeMethod(new Sample(), "Echo", new object[] {"a"}));
			Assert.Equal(8, Reflector.InvokeMethod(typeof(Sample), null, "Twice", new object[] {4}));
			Assert.ThrowsAny<MissingMemberException>(() => Reflector.InvokeMethod(new Sample(), "Nothing", new object[0]));
			Assert.Throws<NullReferenceException>(() => Reflector.GetProperty(null, "Value"));
		}

		[Fact]
		public void StringOperatorCutsAndSplits()
		{
			string buffer = "a=b=c";
			// CutLeft returns the text before the first separator and leaves the rest in the
			// buffer. CutRight returns the text after the last separator.
			Assert.Equal("a", StringOperator.CutLeft(ref buffer, "="));
			Assert.Equal("b=c", buffer);
			Assert.Equal("c", StringOperator.CutRight(ref buffer, "="));
			Assert.Equal("b", buffer);
			// An empty separator cuts nothing. A separator that is not found hands over the whole
			// buffer and leaves it null, after which CutRight returns null.
			Assert.Equal("", StringOperator.CutLeft(ref buffer, ""));
			Assert.Equal("b", StringOperator.CutLeft(ref buffer, ";"));
			Assert.Null(buffer);
			Assert.Null(StringOperator.CutRight(ref buffer, "="));

			// A trailing or doubled separator yields an empty element, an empty separator splits
			// into characters, and an empty input gives no elements.
			Assert.Equal(new[] {"a", "b", ""}, StringOperator.Split("a::b::", "::"));
			Assert.Equal(new[] {"a", "", "b"}, StringOperator.Split("a,,b", ","));
			Assert.Equal(new[] {"a", "b"}, StringOperator.Split("ab", ""));
			Assert.Empty(StringOperator.Split("", ","));

			Assert.Equal("[x]", StringOperator.ShellOff("[[x]]", "[", "]"));
			Assert.Equal("x", StringOperator.ShellOff("x]", "[", "]"));
		}

		[Fact]
		public void StringOperatorJudgesStrings()
		{
			Assert.True(StringOperator.IsNumericString(" -1.5 "));
			Assert.True(StringOperator.IsNumericString("1.2.3"));
			Assert.False(StringOperator.IsNumericString("1a"));
			Assert.False(StringOperator.IsNumericString(null));
			Assert.True(StringOperator.IsGuidString(Guid.NewGuid().ToString()));
			Assert.False(StringOperator.IsGuidString("x"));
			Assert.False(StringOperator.IsGuidString(null));
			Assert.True(StringOperator.IsDateTimeString("2024-01-31"));
			Assert.False(StringOperator.IsDateTimeString("not a date"));
		}

		[Fact]
		public void StringOperatorEncodesAndFixesLength()
		{
			// SQL encoding doubles single quotes. Script encoding puts a backslash before a
			// backslash and before either quote. Each decode undoes its encode.
			Assert.Equal("O''Brien", StringOperator.SQLStrEncode("O'Brien"));
			Assert.Equal("O'Brien", StringOperator.SQLStrDecode("O''Brien"));
			Assert.Equal(@"a\\b\""c\'d", StringOperator.ScriptStrEncode(@"a\b""c'd"));
			Assert.Equal(@"a\b""c'd", StringOperator.ScriptStrDecode(@"a\\b\""c\'d"));

			// Shorter input is padded on the left, and longer input keeps its rightmost
			// characters: 12345 at length 3 gives 345.
			Assert.Equal("007", StringOperator.FixLength("7", 3, '0'));
			Assert.Equal("345", StringOperator.FixLength("12345", 3, '0'));
			Assert.Equal("abc", StringOperator.FixLength("abc", 3, ' '));
			Assert.Throws<Exception>(() => StringOperator.FixLength(null, 3, ' '));
			Assert.Throws<Exception>(() => StringOperator.FixLength("a", -1, ' '));
		}
	}
}
