/*
 * Tests for the ASP migrator that run against a fresh copy of the sample site. Each test first
 * calls Scan to fill the report table and the file records. It may then edit table cells to rename
 * or move files, and then calls Migrate to write the results. The tests check the parsed URLs and
 * include blocks, the links between records in both directions, the text and bytes written to
 * disk, and how the replacement prompt is answered when a target file already exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelsaVan.Utilities.AspMigrator;
using Xunit;

namespace BelsaVan.Tests
{
	public class MigratorTests : SiteTests
	{
		/// <summary>
		/// Looks up a record by its path under the site; the lookup returns null once the file has
		/// been renamed away, as the edit test shows.
		/// </summary>
		private MainForm.FileRecord Record(string path)
		{
			return _form.migrator.GetExistingFileRecord(_site + path);
		}

		/// <summary>
		/// Strips the site folder from each record's path so that expected values can be written
		/// relative to the site.
		/// </summary>
		private string[] Paths(MainForm.FileRecord[] files)
		{
			return files.Select(f => f.FilePath.Substring(_site.Length)).ToArray();
		}

		private static string[] Texts(MainForm.SourceBlock[] blocks)
		{
			// Joins each block's fragments with "|", so a URL that holds ASP code reads, for
			// example, as "detail.asp?id=|<%=id%>|&amp;y=2".
			return blocks.Select(b => string.Join("|", b.Fragments.Select(f => f.FragmentString))).ToArray();
		}

		/// <summary>
		/// Row 0 is about.asp and row 4 is inc/header.inc. Changing the extension or directory cell
		/// renames or moves that row's record.
		/// </summary>
		private void RenameAboutAndMoveHeader()
		{
			_form.reportTable.Rows[0][_form.fileExtensionColumn] = ".aspx";
			_form.reportTable.Rows[4][_form.directoryNameColumn] = _site + "includes" + Path.DirectorySeparatorChar;
		}

		private string Read(string path)
		{
			return File.ReadAllText(_site + path);
		}

		[Fact]
		public void ScanParsesUrlsAndIncludesAndRelatesFilesBothWays()
		{
			_form.migrator.Scan(_site);

			Assert.Equal(7, _form.reportTable.Rows.Count);
			// A row holds the full path, the directory with its trailing separator, the bare name
			// and the extension.
			Assert.Equal(new object[] {_site + "sub/page.htm", _site + "sub/", "page", ".htm"}, _form.reportTable.Rows[6].ItemArray);

			MainForm.FileRecord home = Record("default.asp"), header = Record("inc/header.inc"), about = Record("about.asp"), page = Record("sub/page.htm");
			Assert.Equal(new[] {"about.asp?x=1#top", "images/logo.gif", "detail.asp?id=|<%=id%>|&amp;y=2", "<%=root%>|/x.asp", "http://example.com/"}, Texts(home.ParsedUrls));
			Assert.Equal(new[] {"inc/header.inc"}, Texts(home.ParsedIncludeBlocks));
			MainForm.SourceFragment code = home.ParsedUrls[2].Fragments[1];
			// A fragment's Index is an offset into the file's text, and default.asp has no BOM
			// that could shift it.
			Assert.Equal("<%=id%>", Site.Home.Substring(code.Index, code.FragmentString.Length));
			// An include path is an #include block only, not a URL as well.
			Assert.Equal(new[] {"../default.asp"}, Texts(page.ParsedUrls));
			Assert.Equal(new[] {"/inc/header.inc"}, Texts(page.ParsedIncludeBlocks));
			Assert.Empty(Record("images/logo.gif").ParsedUrls);

			// Code in the query still resolves; code first, absolute URLs and missing files do not.
			Assert.Equal(new[] {"about.asp", "images/logo.gif", "detail.asp"}, Paths(home.ReferencedFiles));
			Assert.Equal(new[] {"inc/header.inc"}, Paths(home.IncludedFiles));
			Assert.Equal(new[] {"about.asp", "sub/page.htm"}, Paths(home.ReferencingFiles));
			// "Default.asp" from about.asp still resolves to default.asp, so path matching ignores
			// case.
			Assert.Equal(new[] {"Default.asp", "../default.asp"}, Texts(home.ReferencingUrls));
			Assert.Equal(new[] {"default.asp"}, Paths(about.ReferencedFiles));
			Assert.Equal(new[] {"default.asp"}, Paths(about.ReferencingFiles));
			Assert.Same(home, about.ReferencingUrls.Single().SourceFile);
			Assert.Equal(new[] {"default.asp", "sub/page.htm"}, Paths(header.IncludingFiles));
			Assert.Equal(new[] {home, page}, header.IncludingIncludeBlocks.Select(b => b.SourceFile));
			Assert.Equal(new[] {"inc/header.inc"}, Paths(Record("style.css").ReferencingFiles));
			Assert.Equal(new[] {"default.asp"}, Paths(page.ReferencedFiles));
		}

		[Fact]
		public void EditingARowRenamesItsRecord()
		{
			_form.migrator.Scan(_site);
			MainForm.FileRecord about = Record("about.asp");

			RenameAboutAndMoveHeader();

			Assert.Equal(_site + "about.aspx", about.FilePath);
			// The record is now found under its new name, and the lookup ignores case here as
			// well.
			Assert.Same(about, _form.migrator.GetExistingFileRecord(_site + "ABOUT.aspx"));
			Assert.Null(Record("about.asp"));
			Assert.Equal(_site + "about.asp", about.OriginalFilePath);
			Assert.Equal(new[] {"includes/header.inc"}, Paths(Record("default.asp").IncludedFiles));
			// The original path column is read-only, so DataRow refuses the write.
			Assert.Throws<ReadOnlyException>(() => _form.reportTable.Rows[0][_form.originalPathColumn] = "x");
		}

		[Fact]
		public void MigrateRewritesLinksToMovedFilesAndKeepsEverythingElse()
		{
			_form.migrator.Scan(_site);
			RenameAboutAndMoveHeader();
			// Row 2 is detail.asp and row 3 is images/logo.gif.
			_form.reportTable.Rows[2][_form.fileExtensionColumn] = ".aspx";
			_form.reportTable.Rows[3][_form.directoryNameColumn] = _site + "img" + Path.DirectorySeparatorChar;

			// Only style.css has neither a new path nor new text.
			Assert.Equal(6, _form.migrator.Migrate());

			// The code-first URL "<%=root%>/x.asp" and the absolute URL stay unchanged, while the
			// URL with code in its query is rewritten.
			Assert.Equal(Site.Home.Replace("inc/header", "includes/header").Replace("about.asp?", "about.aspx?")
				.Replace("detail.asp?id=<%=id%>", "detail.aspx?id=<%=id%>").Replace("images/logo", "img/logo"), Read("default.asp"));
			// The moved GIF keeps its exact bytes, including 0xff and 0x00.
			Assert.Equal(new byte[] {0x47, 0x49, 0x46, 0xff, 0x00}, File.ReadAllBytes(_site + "img/logo.gif"));
			// The renamed file stays Latin-1. Its own link is rewritten with the target's casing,
			// "default.asp".
			Assert.Equal(Site.Latin1.GetBytes(Site.About.Replace("Default", "default")), File.ReadAllBytes(_site + "about.aspx"));
			// The BOM in Page is kept, and the root-relative include follows the moved header.
			Assert.Equal(Site.Utf8.GetBytes(Site.Page.Replace("/inc/", "/includes/")), File.ReadAllBytes(_site + "sub/page.htm"));
			// The header's "../style.css" is left alone because inc and includes lie at the same
			// depth.
			Assert.Equal(Site.Header, Read("includes/header.inc"));
			// Originals stay.
			Assert.Equal(Site.Latin1.GetBytes(Site.About), File.ReadAllBytes(_site + "about.asp"));
			Assert.Equal(Site.Header, Read("inc/header.inc"));
		}

		[Fact]
		public void MigrateAsksBeforeReplacingAndFollowsTheAnswer()
		{
			// The form is shown before the dialog is answered through BeginInvoke and
			// PerformClick.
			_form.Show();
			_form.migrator.Scan(_site);
			RenameAboutAndMoveHeader();
			// The first Migrate creates the targets, and the next two lines overwrite them so that
			// the second run meets existing files.
			_form.migrator.Migrate();
			File.WriteAllText(_site + "about.aspx", "kept");
			File.WriteAllText(_site + "includes/header.inc", "stale");

			ReplacementConfirmDialog dialog = _form.replacementConfirmDialog;
			// The retry answer makes the dialog ask about about.aspx a second time. The no answer
			// then keeps "kept", and the yes answer replaces the stale header.
			Queue<string> answers = new Queue<string>(new[] {"retryButton", "noButton", "yesButton"});
			List<string> asked = new List<string>();
			dialog.VisibleChanged += delegate
			{
				if (!dialog.Visible)
					return;
				asked.Add(Site.Find<Label>(dialog, "existenceLabel").Text);
				Button button = Site.Find<Button>(dialog, answers.Dequeue());
				// The click is posted rather than made at once, because VisibleChanged fires
				// before the dialog is ready to take input.
				dialog.BeginInvoke(new MethodInvoker(button.PerformClick));
			};

			// A second Migrate rewrites default.asp and sub/page.htm in place again.
			Assert.Equal(3, _form.migrator.Migrate());

			string aboutAsked = "File '" + _site + "about.aspx' already exists.";
			Assert.Equal(new[] {aboutAsked, aboutAsked, "File '" + _site + "includes/header.inc' already exists."}, asked);
			Assert.Equal("kept", Read("about.aspx"));
			Assert.Equal(Site.Header, Read("includes/header.inc"));
			// detail.asp and images are not moved in this test, so those links stay as they were.
			Assert.Equal(Site.Home.Replace("inc/header", "includes/header").Replace("about.asp?", "about.aspx?"), Read("default.asp"));
		}
	}
}
