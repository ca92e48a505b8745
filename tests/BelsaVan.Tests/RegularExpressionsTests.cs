/*
 * Tests for the patterns in LaserRegex, which split markup, C# source and ASP pages into named
 * groups. Each test runs one pattern on a short sample and checks named groups and captures.
 * Repeated groups such as attribute, value and url_fragment are read through their full capture
 * lists in source order. The tests also check the empty or missing groups that callers test with
 * Success.
 */
using System.Linq;
using System.Text.RegularExpressions;
using BelsaVan.Library.RegularExpressions;
using Xunit;

namespace BelsaVan.Tests
{
	public class RegularExpressionsTests
	{
		/// <summary>
		/// Returns every capture of a group in order, not just the last one that Group.Value gives.
		/// </summary>
		private static string[] Captures(Match match, string group)
		{
			return match.Groups[group].Captures.Cast<Capture>().Select(c => c.Value).ToArray();
		}

		[Fact]
		public void XhtmlParserSplitsTagsBlocksCommentsDirectivesAndCData()
		{
			// The sample yields 9 matches: the doctype, the p tag, its text, the closing tag,
			// script, style, the comment, CDATA and br.
			Match[] matches = LaserRegex.XhtmlParser.Matches("<!DOCTYPE html><p class=\"a b\" id=x>Hi there</p><script type='t'>if (a<b) {}</script>" +
				"<style>p{}</style><!-- note --><![CDATA[<d>]]><br/>").Cast<Match>().ToArray();

			Assert.Equal("html", Captures(matches[0], "argument").Single());
			Assert.Equal(new[] {"class", "id"}, Captures(matches[1], "attribute"));
			// Quoted values keep their quotes, and unquoted values such as x are accepted.
			Assert.Equal(new[] {"\"a b\"", "x"}, Captures(matches[1], "value"));
			// The text between the tags is its own match, and its blank group holds the space
			// inside it.
			Assert.Equal(" ", matches[2].Groups["blank"].Value);
			Assert.Equal("p", matches[3].Groups["tag"].Value);
			Assert.True(matches[3].Groups["Ending_Tag"].Success);
			// The script body is taken whole, so "a<b" is not read as a tag.
			Assert.Equal("if (a<b) {}", matches[4].Groups["body"].Value);
			Assert.True(matches[4].Groups["Script_Block"].Success);
			Assert.True(matches[5].Groups["Style_Block"].Success);
			Assert.True(matches[6].Groups["XML_Comment"].Success);
			Assert.Equal("<d>", matches[7].Groups["data"].Value);
			Assert.Equal("br", matches[8].Groups["tag"].Value);
			Assert.Equal(9, matches.Length);
		}

		[Fact]
		public void CharacterAndStringLiteralsMatchEscapes()
		{
			// Covers a plain character and the simple, hex, Unicode and null escapes.
			foreach (string literal in new[] {@"'a'", @"'\n'", @"'\''", @"'\x41'", @"'\u0041'", @"'\0'"})
				Assert.Equal(literal, LaserRegex.CharacterLiteral.Match(literal).Value);
			Assert.DoesNotMatch(LaserRegex.CharacterLiteral, "'ab'");
			// This sample is not verbatim, so it holds a real line break, which a character
			// literal may not contain.
			Assert.DoesNotMatch(LaserRegex.CharacterLiteral, "'\n'");

			Assert.Equal("\"a\\nb\"", LaserRegex.StringLiteral.Match("x = \"a\\nb\";").Groups["normal_string"].Value);
			// In the verbatim string a backslash does not escape, and a doubled quote stands for
			// one quote.
			Assert.Equal("@\"c:\\\"\"q\"\"\"", LaserRegex.StringLiteral.Match("@\"c:\\\"\"q\"\"\";").Groups["verbatim_string"].Value);
			// A real line break ends a regular string, so nothing matches.
			Assert.DoesNotMatch(LaserRegex.StringLiteral, "\"a\nb\"");
		}

		[Fact]
		public void CaptureCommentsTellsCommentsFromLiterals()
		{
			// One match carries all the captures. "// no" counts as a string and '/' as a
			// character literal, not as comment starts.
			Match match = LaserRegex.CaptureComments.Match("int a = 1; // one\nstring s = \"// no\"; /* two\n lines */ char c = '/';");

			Assert.Equal(new[] {"// one"}, Captures(match, "singleline_comment"));
			Assert.Equal(new[] {"/* two\n lines */"}, Captures(match, "multiline_comment"));
			Assert.Equal(new[] {"\"// no\""}, Captures(match, "string_literal"));
			Assert.Equal(new[] {"'/'"}, Captures(match, "character_literal"));
		}

		[Fact]
		public void AspDirectiveAndInlineCodeMatchTheirBlocks()
		{
			Match directive = LaserRegex.AspDirective.Match("<%@ Page Language=\"C#\" Debug=true %><% x %>");
			Assert.Equal("Page", directive.Groups["name"].Value);
			Assert.Equal(new[] {"Language", "Debug"}, Captures(directive, "attribute"));
			Assert.Equal(new[] {"\"C#\"", "true"}, Captures(directive, "value"));
			// Without the @ a block is inline code, not a directive.
			Assert.DoesNotMatch(LaserRegex.AspDirective, "<% x %>");

			// The inline_code group keeps the inner spaces and the leading "=" of the expression
			// form.
			Assert.Equal(new[] {" a ", "=b"}, LaserRegex.AspInlineCode.Matches("<% a %> and <%=b%>").Cast<Match>().Select(m => m.Groups["inline_code"].Value));
		}

		[Fact]
		public void HtmlUrlClassifiesAbsoluteRootAndDocumentRelativeUrls()
		{
			// Covers double quotes, single quotes and unquoted values. The absolute URL keeps its
			// inner space.
			Match[] matches = LaserRegex.HtmlUrl.Matches("<a href=\"http://h.com/a b?x=1\">a</a> <img src='/img/a.gif'> <a href=page.htm>p</a>" +
				" <form action=\"\"> <body background=\"../bg.jpg\">").Cast<Match>().ToArray();

			Assert.Equal("http://h.com/a b?x=1", matches[0].Groups["absolute_url"].Value);
			Assert.Equal("/img/a.gif", matches[1].Groups["root_relative_url"].Value);
			Assert.Equal("page.htm", matches[2].Groups["document_relative_url"].Value);
			// An empty action still matches, with a successful but empty document-relative group,
			// so callers must check Success and not the value.
			Assert.True(matches[3].Groups["document_relative_url"].Success);
			Assert.Equal("", matches[3].Groups["document_relative_url"].Value);
			// A URL that starts with "../" counts as document-relative.
			Assert.Equal("../bg.jpg", matches[4].Groups["document_relative_url"].Value);
			Assert.Equal(5, matches.Length);
		}

		[Fact]
		public void AspUrlSplitsUrlsIntoUrlAndCodeFragments()
		{
			Match[] matches = LaserRegex.AspUrl.Matches("<a href=\"detail.asp?id=<%=id%>&y=<%=y%>\">d</a> <img src=\"<%=root%>/a.gif\">" +
				" <a href='http://h.com/<%=p%>'>h</a> <a href=plain.asp>").Cast<Match>().ToArray();

			Assert.Equal("detail.asp?id=<%=id%>&y=<%=y%>", matches[0].Groups["document_relative_url"].Value);
			// The url_fragment and code_fragment groups also capture empty strings, so the test
			// keeps only captures longer than zero.
			Assert.Equal(new[] {"detail.asp?id=", "&y="}, Captures(matches[0], "url_fragment").Where(s => s.Length > 0));
			Assert.Equal(new[] {"<%=id%>", "<%=y%>"}, Captures(matches[0], "code_fragment").Where(s => s.Length > 0));
			// A URL that begins with code puts that code in code_prefix. The rest, "/a.gif", then
			// counts as root-relative.
			Assert.Equal("<%=root%>", matches[1].Groups["code_prefix"].Value);
			Assert.Equal(new[] {"/a.gif"}, Captures(matches[1], "url_fragment").Where(s => s.Length > 0));
			Assert.True(matches[1].Groups["root_relative_url"].Success);
			// Code inside an absolute URL is not split out into fragments.
			Assert.Equal("http://h.com/<%=p%>", matches[2].Groups["absolute_url"].Value);
			Assert.Equal("plain.asp", matches[3].Groups["document_relative_url"].Value);
			Assert.Equal(4, matches.Length);
		}

		[Fact]
		public void ServerSideIncludeDirectiveTakesFileAndVirtualPaths()
		{
			Match[] matches = LaserRegex.ServerSideIncludeDirective.Matches("<!--#include file=\"inc/a.inc\"--><!-- #include virtual='/inc/b.inc' -->" +
				"<!--#include file=c.inc --><!-- plain comment -->").Cast<Match>().ToArray();

			// A file= path is document-relative and a virtual= path is root-relative. Spaces after
			// "<!--" and unquoted paths are allowed, and a plain comment does not match.
			Assert.Equal("inc/a.inc", matches[0].Groups["document_relative_url"].Value);
			Assert.Equal("/inc/b.inc", matches[1].Groups["root_relative_url"].Value);
			Assert.Equal("c.inc", matches[2].Groups["document_relative_url"].Value);
			Assert.Equal(3, matches.Length);
		}
	}
}
