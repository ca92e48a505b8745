/*
 * Builds and caches .NET regular expressions for splitting XHTML, ASP directives and inline code,
 * C# comments and literals, and URLs in HTML or ASP attributes. Each lazily built pattern is
 * assembled from string fragments by a private builder, compiled on the first read of its
 * property, and kept in a private static field. Some patterns reuse others through ToString():
 * CharacterLiteral and StringLiteral splice in CharacterEscape, and CaptureComments splices in
 * both literal patterns, so reading CaptureComments also builds those two. AspInlineCode,
 * CharacterEscape and ServerSideIncludeDirective are built eagerly as static fields, and two empty
 * attributes mark the class and its members.
 */
using System;
using System.Text.RegularExpressions;


namespace BelsaVan.Library.RegularExpressions;

#region 正则表达式定义
[RegexLibraryAttribute()]
public sealed class LaserRegex
{
    // 防止实例化
    private LaserRegex()
    {
    }

    // XHTML 解析
    [RegexMemberAttribute()]
    public static Regex XhtmlParser
    {
        // The pattern is built and compiled only when the cache field is still null; every later
        // read returns that same instance.
        get
        {
            if (_xhtmlParser == null)
                _xhtmlParser = new Regex(buildXhtmlParserPattern(), RegexOptions.IgnoreCase | RegexOptions.Compiled);
            return _xhtmlParser;
        }
    }

    // C# 字符常量
    [RegexMemberAttribute()]
    public static Regex CharacterLiteral
    {
        get
        {
            if (_characterLiteral == null) {
                // Wrapping the escape pattern in a named group lets a match report whether the
                // literal's character was written as an escape.
                string character_escape = "(?<character_escape>" + CharacterEscape.ToString() + ")";
                // Trace '\x41': the first escape alternative takes only "\x", the closing quote
                // then fails on "4", and backtracking moves to \\x[0-9a-f]{1,2}, which takes
                // "\x41".
                string pattern = @"'(?:[^\\\n']|" + character_escape + @")'";
                _characterLiteral = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            }
            return _characterLiteral;
        }
    }

    // C# 字符串常量
    [RegexMemberAttribute()]
    public static Regex StringLiteral
    {
        get
        {
            if (_stringLiteral == null) {
                string character_escape = @"(?<character_escape>" + CharacterEscape.ToString() + ")";
                string normalstring = @"(?<normal_string>""(?:[^\\""\n]|" + character_escape + @")*"")";
                // Inside a verbatim string a quote is written twice, so @"a""b" is one match
                // rather than stopping after "a".
                string verbatimstring = @"(?<verbatim_string>@""(?:[^""]|"""")*"")";
                // When matching @"x", the normal branch fails at the @ and the verbatim branch
                // takes all four characters, @ included.
                string pattern = normalstring + "|" + verbatimstring;
                _stringLiteral = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            }
            return _stringLiteral;        
        }
    }

    // C# 代码注释
    [RegexMemberAttribute()]
    public static Regex CaptureComments
    {
        get
        {
            if (_captureComments == null)
                _captureComments = new Regex(buildCaptureCommentsPattern(), RegexOptions.IgnoreCase | RegexOptions.Compiled);
            return _captureComments;
        }
    }

    // ASP 代码指令
    [RegexMemberAttribute()]
    public static Regex AspDirective
    {
        get
        {
            if (_aspDirective == null)
                _aspDirective = new Regex(buildAspDirectivePattern(), RegexOptions.IgnoreCase | RegexOptions.Compiled);
            return _aspDirective;
        }
    }
    
    // HTML URL 分类
    [RegexMemberAttribute()]
    public static Regex HtmlUrl
    {
        get
        {
            if (_htmlUrl == null)
                _htmlUrl = new Regex(buildHtmlUrlPattern(), RegexOptions.IgnoreCase | RegexOptions.Compiled);
            return _htmlUrl;
        }
    }

    // ASP URL 分类
    [RegexMemberAttribute()]
    public static Regex AspUrl
    {
        get
        {
            if (_aspUrl == null)
                _aspUrl = new Regex(buildAspUrlPattern(), RegexOptions.IgnoreCase | RegexOptions.Compiled);
            return _aspUrl;
        }
    }

    // XHTML 解析正则表达式基础结构
    private static string buildXhtmlParserPattern()
    {
        // Tag and attribute names are runs of word characters, hyphens and colons, so a prefixed
        // name such as xml:lang is one name.
        string name = @"(?<tag>[\w-:]+)";
        string argument = @"(?<attribute>[\w-:]+)(?:=(?<value>[^\s\>\<]*|\""[\s\S]*?\""|\'[\s\S]*?\'))?";
        
        // The optional slash lets a self-closing tag such as <br/> match as a Beginning_Tag; there
        // is no separate empty-tag group.
        string beginning_tag = @"(?<Beginning_Tag>\<" + name + @"(?:\s+" + argument + @")*\s*(?:/)?\>)";
        string ending_tag = @"(?<Ending_Tag>\</" + name + @"\>)";

        string comment = @"(?<XML_Comment>\<!--[\s\S]*?--\>)";

        string directive_argument = @"(?<argument>[\w-:]+|\""[\s\S]*?\""|\'[\s\S]*?\')";
        // Rebinding name to a group called "name" keeps directive names such as DOCTYPE apart from
        // the "tag" captures of ordinary tags.
        name = @"(?<name>[\w-:]+)";
        string directive = @"(?<XML_Directive>\<!" + name + @"(?:\s+" + directive_argument + @")*\s*\>)";

        // A CDATA section is reached even though directives come first: a directive name cannot
        // start with "[", so that branch fails on "<![CDATA[".
        string cdata_section = @"(?<XML_CDATA>\<!\[CDATA\[(?<data>[\s\S]*?)\]\]\>)";

        // Style and script blocks come before the plain tag alternatives so that the whole block,
        // body included, is taken as one match. \k<tag> makes the end tag match the name that was
        // opened. Comments come before directives, whose name would otherwise take the "--" of a
        // comment.
        string style_block = @"(?<Style_Block>(?<begin>\<(?<tag>style)(?:\s+" + argument + @")*\s*(?:/)?\>)(?<body>[\s\S]*?)(?<end>\</\k<tag>\>))";
        string script_block = @"(?<Script_Block>(?<begin>\<(?<tag>script)(?:\s+" + argument + @")*\s*(?:/)?\>)(?<body>[\s\S]*?)(?<end>\</\k<tag>\>))";

        // Text is taken as one run up to the next angle bracket, with each stretch of spaces also
        // recorded in blank; "a b<" gives the literal "a b" and the blank " ".
        string xml_Literal = @"(?<XML_Literal>(?:(?<blank>[ ]+)|[^ \<\>])+)";

        // The (?#...) group is an inline comment that the matcher ignores.
        string pattern = @"(?#Copyright 2005, Sam Carter. Parse HTML/XHTML Tags and String Literals.)" +
                         @"(?:" + style_block + "|" + script_block + "|" + comment + "|" + directive + "|" + 
                            beginning_tag + "|" + ending_tag + "|" + cdata_section + "|" + xml_Literal + @")";

        return pattern;
    }

    // 捕获代码中的所有注释的正则表达式模式
    private static string buildCaptureCommentsPattern()
    {
        // The embedded patterns are the source text of the cached Regex objects, so reading those
        // properties here compiles them as a side effect.
        string char_literal = @"(?<character_literal>" + CharacterLiteral.ToString() + ")"; 
        string string_literal = @"(?<string_literal>" + StringLiteral.ToString() + ")"; 

        string singlelinecomment = @"(?<singleline_comment>//[^\n]*)";
        string multilinecomment = @"(?<multiline_comment>/\*[\s\S]*?\*/)";
        // other_code consumes ordinary code: any character except / * ' " @, or a * or / whose
        // neighbours cannot start or end a comment or literal.
        string code = @"(?<other_code>(?:[^/\*'""@]|[^/""']\*[^/""']|[^/\*""']/[^/\*""'])*)";
        
        // Because of \A and the outer repetition, a single match runs from the start of the input,
        // and each comment or literal appears as one capture of its named group.
        string pattern = @"(?#Copyright 2005, Sam Carter. Parse Comments and String Literals from C# Code)" + 
        @"(\A(?:" + char_literal + "|" + string_literal + "|" + singlelinecomment + 
            "|" + multilinecomment + "|" + code + @")*)";

        return pattern;
    }

    // ASP 代码指令的正则表达式模式
    private static string buildAspDirectivePattern()
    {
        string name = @"(?<name>[\w-:]+)";
        string argument = @"(?<attribute>[\w-:]+)(?:=(?<value>[^\s\>\<]*|\""[\s\S]*?\""|\'[\s\S]*?\'))?";
        // For <%@ Page Language="C#" %> this gives name "Page", attribute "Language" and value
        // "C#" with its quotes, since the quotes sit inside the value group.
        string pattern = @"(?<AspDirective>\<%@\s*" + name + @"(?:\s+" + argument + @")*\s*%\>)";
        return pattern;
    }

    // 辨认 HTML URL 的正则表达式模式
    private static string buildHtmlUrlPattern()
    {
        string url_attribute = @"(?:src|href|background|action|file|virtual)\s*=\s*";

        // A quoted URL may contain spaces and must end with the same quote character it started
        // with, through \k<delimiter>.
        string directory = @"[\w-]+://[\w\-:%/\.\(\)\#\?=&;,\s]*";
        string delimited_directory = @"(?<delimiter>""|')(?<absolute_url>" + directory + @")\k<delimiter>";
        string partial_directory = @"[\w-]+://[\w\-%/\.\(\)\#\?=&;,]*";
        // An unquoted URL ends at whitespace or ">", and that terminator is consumed as part of
        // the match.
        string terminated_directory = @"(?<absolute_url>" + partial_directory + @")(?:\s|\>)";
        string absolute_url = "(?>(?:" + url_attribute + ")?(?>" + delimited_directory + "|" + terminated_directory + "))";

        directory = @"/[\w\-%/\.\(\)\#\?=&;,\s]*";
        delimited_directory = @"(?<delimiter>""|')(?<root_relative_url>" + directory + @")\k<delimiter>";
        partial_directory = @"/[\w\-%/\.\(\)\#\?=&;,]*";
        terminated_directory = @"(?<root_relative_url>" + partial_directory + @")(?:\s|\>)";
        string root_relative_url = "(?>" + url_attribute + "(?>" + delimited_directory + "|" + terminated_directory + "))";

        // The whole path is optional, so href="" matches with an empty document_relative_url.
        directory = @"(?>[\w\-%\.\(\)\#\?][\w\-%/\.\(\)\#\?=&;,\s]*)?";
        delimited_directory = @"(?<delimiter>""|')(?<document_relative_url>" + directory + @")\k<delimiter>";
        partial_directory = @"(?>[\w\-%\.\(\)\#\?][\w\-%/\.\(\)\#\?=&;,]*)?";
        terminated_directory = @"(?<document_relative_url>" + partial_directory + @")(?:\s|\>)";
        string document_relative_url = "(?>" + url_attribute + "(?>" + delimited_directory + "|" + terminated_directory + "))";

        // Alternatives are tried in order: for href="/a" the absolute branch fails for lack of a
        // scheme and the root-relative branch matches "/a".
        string pattern = absolute_url + "|" + root_relative_url + "|" + document_relative_url;
        return pattern;
    }

    // 辨认 ASP URL 的正则表达式模式
    private static string buildAspUrlPattern()
    {
        string url_attribute = @"(?:src|href|background|action|file|virtual)\s*=\s*";

        // Each <% ... %> block is taken atomically and lazily, ending at the first %>.
        string code = @"(?>\<%(?:[\s\S]*?)%\>)";

        string directory = @"[\w-]+://[\w\-:%/\.\(\)\#\?=&;,\s]*";
        string delimited_directory = @"(?<delimiter>""|')" + 
            @"(?<absolute_url>(?<code_prefix>" + code + @"*)" + 
            @"(?<url_fragment>" + directory + @")" + 
            @"(?<code_fragment>" + code + @"*)(?>" + 
                @"(?<url_fragment>[\w\-%/\.\(\)\#\?=&;,\s]*)(?<code_fragment>" + code + @"*))*)\k<delimiter>";
        string partial_directory = @"[\w-]+://[\w\-%/\.\(\)\#\?=&;,]*";
        string terminated_directory = @"(?<absolute_url>(?<code_prefix>" +  code + @"*)" + 
            @"(?<url_fragment>" + partial_directory + @")" + 
            @"(?<code_fragment>" + code + @"*)(?>" + 
                @"(?<url_fragment>[\w\-%/\.\(\)\#\?=&;,]*)(?<code_fragment>" + code + @"*))*)(?:\s|\>|"")";
        // The choice between quoted and unquoted forms uses a plain group here, so the regex can
        // still backtrack between them inside the atomic outer group.
        string absolute_url = "(?>(?:" + url_attribute + ")?(?:" + delimited_directory + "|" + terminated_directory + "))";


        directory = @"/[\w\-%/\.\(\)\#\?=&;,\s]*";
        delimited_directory = @"(?<delimiter>""|')" + 
            @"(?<root_relative_url>(?<code_prefix>" + code + @"*)" + 
            @"(?<url_fragment>" + directory + @")" +
            @"(?<code_fragment>" + code + @"*)(?>" + 
                @"(?<url_fragment>[\w\-%/\.\(\)\#\?=&;,\s]*)(?<code_fragment>" + code + @"*))*)\k<delimiter>";
        partial_directory = @"/[\w\-%/\.\(\)\#\?=&;,]*";
        terminated_directory = @"(?<root_relative_url>(?<code_prefix>" +  code + @"*)" + 
            @"(?<url_fragment>" + partial_directory + @")" +
            @"(?<code_fragment>" + code + @"*)(?>" + 
                @"(?<url_fragment>[\w\-%/\.\(\)\#\?=&;,]*)(?<code_fragment>" + code + @"*))*)(?:\s|\>|"")";
        string root_relative_url = "(?>" + url_attribute + "(?:" + delimited_directory + "|" + terminated_directory + "))";

        // The optional group lets an empty quoted value or a value made only of inline code blocks
        // match as a document-relative URL.
        directory = @"[\w\-%\.\(\)\#\?][\w\-%/\.\(\)\#\?=&;,\s]*";
        delimited_directory = @"(?<delimiter>""|')" + 
            @"(?<document_relative_url>(?<code_prefix>" + code + @"*)" + 
            @"(?>(?<url_fragment>" + directory + @")" + 
            @"(?<code_fragment>" + code + @"*)(?>" + 
                @"(?<url_fragment>[\w\-%/\.\(\)\#\?=&;,\s]*)(?<code_fragment>" + code + @"*))*)?)\k<delimiter>";
        partial_directory = @"[\w\-%\.\(\)\#\?][\w\-%/\.\(\)\#\?=&;,]*";
        terminated_directory = @"(?<document_relative_url>(?<code_prefix>" +  code + @"*)" + 
            @"(?>(?<url_fragment>" + partial_directory + @")" + 
            @"(?<code_fragment>" + code + @"*)(?>" + 
                @"(?<url_fragment>[\w\-%/\.\(\)\#\?=&;,]*)(?<code_fragment>" + code + @"*))*)?)(?:\s|\>|"")";
        string document_relative_url = "(?>" + url_attribute + "(?:" + delimited_directory + "|" + terminated_directory + "))";



        // The alternatives come in the same order as the HTML URL pattern, so a value with a
        // scheme is reported as absolute first.
        string pattern = absolute_url + "|" + root_relative_url + "|" + document_relative_url;
        return pattern;
    }

    // 保持已编译的正则表达式的全局静态变量
    private static Regex _xhtmlParser = null;
    private static Regex _characterLiteral = null;
    private static Regex _stringLiteral = null;
    private static Regex _captureComments = null;
    private static Regex _aspDirective = null;
    private static Regex _htmlUrl = null;
    private static Regex _aspUrl = null;

    // 下列静态字段用于辅助解析下一级的代码
    // ASP 内联代码
    [RegexMemberAttribute()]
    public static Regex AspInlineCode = new Regex(@"\<%(?<inline_code>[\s\S]*?)%\>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    // C# 字符常量 转义字符部分
    [RegexMemberAttribute()]
    public static Regex CharacterEscape = new Regex(@"\\[^\n]|\\0\d{1,3}|\\x[0-9a-f]{1,2}|\\c\w|\\u[0-9a-f]{1,4}", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    // ASP 包含指令
    [RegexMemberAttribute()]
    public static Regex ServerSideIncludeDirective = new Regex(@"\<!--\s*?\#include\s+(?:file|virtual)\s*=\s*(?:(?<delimiter>""|')(?<root_relative_url>/[\w\-%/\.\(\)\#\?=&\s]*)\k<delimiter>|(?<root_relative_url>/[\w\-%/\.\(\)\#\?=&]*)\s|(?<delimiter>""|')(?<document_relative_url>[\w\-%\.\(\)\#\?][\w\-%/\.\(\)\#\?=&\s]*)\k<delimiter>|(?<document_relative_url>[\w\-%\.\(\)\#\?][\w\-%/\.\(\)\#\?=&]*)\s)\s*?--\>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
}
#endregion

#region 属性
/// <summary>
/// 正则表达式类库属性
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class RegexLibraryAttribute : Attribute
{
    /// <summary>
    /// The attribute carries no data, and AttributeUsage limits it to classes.
    /// </summary>
    public RegexLibraryAttribute()
    {
    }
}

/// <summary>
/// 正则表达式类库成员属性
/// </summary>
[AttributeUsage(
    AttributeTargets.Method |
    AttributeTargets.Property |
    AttributeTargets.Field
)]
public class RegexMemberAttribute : Attribute
{
    /// <summary>
    /// The attribute carries no data and can be placed on methods, properties and fields.
    /// </summary>
    public RegexMemberAttribute()
    {
    }
}
#endregion
