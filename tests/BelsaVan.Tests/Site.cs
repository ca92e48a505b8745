using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using BelsaVan.Utilities.AspMigrator;

namespace BelsaVan.Tests
{
	/// <summary>
	/// A small ASP site in a temporary folder: pages with a link, an image, #includes and URLs
	/// holding "&lt;% %&gt;" code, in UTF-8, UTF-8 with a BOM and Latin-1.
	/// </summary>
	internal static class Site
	{
		public const string Home = "<!--#include file=\"inc/header.inc\"-->\n<a href=\"about.asp?x=1#top\">About</a> <img src=\"images/logo.gif\">\n" +
			"<a href=\"detail.asp?id=<%=id%>&amp;y=2\">D</a> <a href=\"<%=root%>/x.asp\">C</a> <a href=\"http://example.com/\">E</a>\n";
		public const string About = "<a href=\"Default.asp\">Home</a> caf\u00e9\n";
		public const string Page = "\ufeff<a href=\"../default.asp\">Home</a> \u00fc\n<!--#include virtual=\"/inc/header.inc\"-->\n";
		public const string Header = "<link href=\"../style.css\">\n";
		public static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
		public static readonly Encoding Utf8 = new UTF8Encoding(false);

		public static string Create()
		{
			string folder = Path.Combine(Path.GetTempPath(), "site" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			Write(folder, "default.asp", Utf8.GetBytes(Home));
			Write(folder, "about.asp", Latin1.GetBytes(About));
			Write(folder, "detail.asp", Utf8.GetBytes("<%=Request(\"id\")%>\n"));
			Write(folder, "inc/header.inc", Utf8.GetBytes(Header));
			Write(folder, "style.css", Utf8.GetBytes("p{}\n"));
			Write(folder, "images/logo.gif", new byte[] {0x47, 0x49, 0x46, 0xff, 0x00});
			Write(folder, "sub/page.htm", Utf8.GetBytes(Page));
			return folder;
		}

		private static void Write(string folder, string path, byte[] bytes)
		{
			path = Path.Combine(folder, path);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, bytes);
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true)[0];
		}
	}

	/// <summary>
	/// A test over a new site and a main form of its own, both removed afterwards.
	/// </summary>
	public abstract class SiteTests : IDisposable
	{
		protected readonly string _site = Site.Create();
		protected readonly MainForm _form = new MainForm();

		public void Dispose()
		{
			_form.Dispose();
			Directory.Delete(_site, true);
		}
	}
}
