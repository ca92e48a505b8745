#region Using Directives

using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using BelsaVan.Library.Common;
using BelsaVan.Library.RegularExpressions;

#endregion

namespace BelsaVan.Utilities.AspMigrator
{
	/// <summary>
	/// Scans a site folder into the main form's report, resolving each file's URLs and #include
	/// blocks to the files they reach, and writes the site to the paths the report now holds.
	/// </summary>
	public class Migrator
	{
		#region Declarations

		private static readonly string[]	AspUrlGroupNames	= new string[] {"code_prefix", "url_fragment", "code_fragment"};
		private static readonly string[]	UrlGroupNames		= new string[] {"absolute_url", "root_relative_url", "document_relative_url"};
		private static readonly Encoding	StrictUtf8			= new UTF8Encoding(false, true);
		private static readonly Encoding	Latin1				= Encoding.GetEncoding(28591);

		private MainForm					_mainForm;
		private string						_siteFolder;
		private ArrayList					_fileRecords		= new ArrayList();
		private Hashtable					_scannedContents	= new Hashtable();

		#endregion

		#region Constructors

		public Migrator(MainForm mainForm)
		{
			_mainForm = mainForm;
		}

		#endregion

		#region Public Methods

		public void Scan(string siteFolder)
		{
			// The folder keeps its ending separator, so a root-relative URL merges below it.
			_siteFolder = Path.GetFullPath(siteFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			_fileRecords.Clear();
			_scannedContents.Clear();
			_mainForm.reportTable.Rows.Clear();

			Hashtable					records		= new Hashtable();
			string[]					filePaths	= Directory.GetFiles(_siteFolder, "*", SearchOption.AllDirectories);
			Array.Sort(filePaths, StringComparer.Ordinal);
			foreach (string filePath in filePaths)
			{
				MainForm.FileRecord		file		= new MainForm.FileRecord(_mainForm, _mainForm.reportTable.Rows.Add(new object[] {
					filePath, Path.GetDirectoryName(filePath) + Path.DirectorySeparatorChar, Path.GetFileNameWithoutExtension(filePath), Path.GetExtension(filePath)}));
				_fileRecords.Add(file);
				records[GetPathKey(filePath)] = file;
			}
			_mainForm.reportTable.AcceptChanges();

			foreach (MainForm.FileRecord file in _fileRecords)
				ParseFile(file, records);
		}
		public MainForm.FileRecord GetExistingFileRecord(string filePath)
		{
			string						pathKey		= GetPathKey(filePath);
			foreach (MainForm.FileRecord file in _fileRecords)
				if (GetPathKey(file.FilePath) == pathKey)
					return file;
			return null;
		}

		public int Migrate()
		{
			// Every new content is made from the originals before any file is written, so a file
			// written over another's original does not change what that one becomes.
			byte[][]					contents	= new byte[_fileRecords.Count][];
			for (int i = 0; i < _fileRecords.Count; i++)
				contents[i] = GetMigratedContent((MainForm.FileRecord)_fileRecords[i]);

			int							writtenCount	= 0;
			for (int i = 0; i < _fileRecords.Count; i++)
			{
				MainForm.FileRecord		file		= (MainForm.FileRecord)_fileRecords[i];
				if (contents[i] == null)
					continue;

				if (file.FilePath != file.OriginalFilePath)
				{
					// Retry looks again and asks again only while the file is still there; No
					// leaves it and goes on to the next file.
					DialogResult		answer		= DialogResult.Retry;
					while (answer == DialogResult.Retry && File.Exists(file.FilePath))
						answer = _mainForm.replacementConfirmDialog.ShowReplacementConfirmation(_mainForm, file.FilePath, file.OriginalFilePath);
					if (answer == DialogResult.No)
						continue;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(file.FilePath));
				File.WriteAllBytes(file.FilePath, contents[i]);
				writtenCount++;
			}
			return writtenCount;
		}

		#endregion

		#region Private Methods

		private void ParseFile(MainForm.FileRecord file, Hashtable records)
		{
			Regex						urlRegex;
			string[]					urlGroupNames;
			switch (file.FileExtension.ToLowerInvariant())
			{
				case ".asp" : case ".asa" : case ".inc" :
					urlRegex = LaserRegex.AspUrl; urlGroupNames = AspUrlGroupNames; break;
				case ".htm" : case ".html" :
					urlRegex = LaserRegex.HtmlUrl; urlGroupNames = UrlGroupNames; break;
				default :
					return;
			}

			// The parsed bytes are kept: Migrate rewrites them at the parsed positions, even after
			// an earlier Migrate has rewritten the file in place.
			byte[]						bytes		= File.ReadAllBytes(file.OriginalFilePath);
			_scannedContents[file]		= bytes;
			string						text		= GetEncoding(bytes).GetString(bytes);
			foreach (Match match in LaserRegex.ServerSideIncludeDirective.Matches(text))
			{
				MainForm.SourceBlock	block		= CreateBlock(file, match, UrlGroupNames, records);
				file.parsedIncludeBlocks.Add(block);
				if (block.targetFile != null)
				{
					AddOnce(file.includedFiles, block.targetFile);
					AddOnce(block.targetFile.includingFiles, file);
					block.targetFile.includingIncludeBlocks.Add(block);
				}
			}

			// The url attributes include file= and virtual=, so #include blocks are blanked out
			// first, keeping every position, and each path is one #include block and no URL.
			text = LaserRegex.ServerSideIncludeDirective.Replace(text, delegate(Match match) {return new string(' ', match.Length);});
			foreach (Match match in urlRegex.Matches(text))
			{
				MainForm.SourceBlock	block		= CreateBlock(file, match, urlGroupNames, records);
				file.parsedUrls.Add(block);
				if (block.targetFile != null)
				{
					AddOnce(file.referencedFiles, block.targetFile);
					AddOnce(block.targetFile.referencingFiles, file);
					block.targetFile.referencingUrls.Add(block);
				}
			}
		}
		private MainForm.SourceBlock CreateBlock(MainForm.FileRecord file, Match match, string[] groupNames, Hashtable records)
		{
			// The non-empty captures of the groups, in the order they stand in the file.
			SortedList					fragments	= new SortedList();
			foreach (string groupName in groupNames)
				foreach (Capture capture in match.Groups[groupName].Captures)
					if (capture.Length > 0)
						fragments[capture.Index] = new MainForm.SourceFragment(capture.Value, capture.Index);

			MainForm.SourceFragment[]	array		= new MainForm.SourceFragment[fragments.Count];
			fragments.Values.CopyTo(array, 0);
			MainForm.SourceBlock		block		= new MainForm.SourceBlock(array, file);
			block.rootRelative			= match.Groups["root_relative_url"].Success;

			string						urlPath		= GetUrlPath(block);
			if (urlPath != null && !match.Groups["absolute_url"].Success)
			{
				string					filePath	= block.rootRelative ? PathOperator.PathMergence(_siteFolder, urlPath.Substring(1)) : PathOperator.PathMergence(file.OriginalFilePath, urlPath);
				block.targetFile		= (MainForm.FileRecord)records[GetPathKey(filePath)];
			}
			return block;
		}

		private byte[] GetMigratedContent(MainForm.FileRecord file)
		{
			// Returns null when neither the path nor the text changes, so the file is not written.
			bool						moved		= file.FilePath != file.OriginalFilePath;
			SortedList					replacements	= new SortedList();
			AddReplacements(replacements, file.parsedUrls, moved);
			AddReplacements(replacements, file.parsedIncludeBlocks, moved);
			byte[]						bytes		= (byte[])_scannedContents[file];
			if (replacements.Count == 0)
				return moved ? (bytes ?? File.ReadAllBytes(file.OriginalFilePath)) : null;

			Encoding					encoding	= GetEncoding(bytes);
			StringBuilder				text		= new StringBuilder(encoding.GetString(bytes));
			// Replacing from the end keeps the positions of the ones before it.
			for (int i = replacements.Count - 1; i >= 0; i--)
			{
				MainForm.SourceBlock	block		= (MainForm.SourceBlock)replacements.GetByIndex(i);
				text.Remove(block.Fragments[0].Index, GetUrlPath(block).Length);
				text.Insert(block.Fragments[0].Index, GetNewUrlPath(block));
			}
			return encoding.GetBytes(text.ToString());
		}
		private void AddReplacements(SortedList replacements, ArrayList blocks, bool moved)
		{
			// A resolved block is rewritten when its own file or its target has another path, and
			// only if its path part then reads otherwise.
			foreach (MainForm.SourceBlock block in blocks)
				if (block.targetFile != null && (moved || block.targetFile.FilePath != block.targetFile.OriginalFilePath)
					&& GetNewUrlPath(block) != GetUrlPath(block))
					replacements[block.Fragments[0].Index] = block;
		}
		private string GetNewUrlPath(MainForm.SourceBlock block)
		{
			if (block.rootRelative)
				return "/" + PathOperator.PathDifference(_siteFolder, block.targetFile.FilePath).Replace('\\', '/');

			// PathDifference gives nothing for a file's link to itself, so its name stands there.
			string						urlPath		= PathOperator.PathDifference(block.SourceFile.FilePath, block.targetFile.FilePath).Replace('\\', '/');
			return urlPath.Length > 0 ? urlPath : block.targetFile.FileNameWithoutExtension + block.targetFile.FileExtension;
		}

		#region Path And Text Helpers

		private static string GetUrlPath(MainForm.SourceBlock block)
		{
			// The path part ends at '?', '#' or the first code fragment; a URL that begins with
			// code has none.
			if (block.Fragments.Length == 0 || block.Fragments[0].FragmentString.StartsWith("<%"))
				return null;

			string						url			= block.Fragments[0].FragmentString;
			int							end			= url.IndexOfAny(new char[] {'?', '#'});
			return end < 0 ? url : url.Substring(0, end);
		}
		private static string GetPathKey(string filePath)
		{
			// Paths compare ignoring case and separator kind, as on the Windows servers such sites
			// come from.
			return filePath.Replace('\\', '/').ToLowerInvariant();
		}
		private static void AddOnce(ArrayList list, object item)
		{
			if (!list.Contains(item))
				list.Add(item);
		}
		private static Encoding GetEncoding(byte[] bytes)
		{
			// Valid UTF-8 is read as UTF-8 and anything else byte for byte as Latin-1, so writing
			// the text back in the same encoding gives the same bytes.
			try
			{
				StrictUtf8.GetString(bytes);
				return StrictUtf8;
			}
			catch (DecoderFallbackException)
			{
				return Latin1;
			}
		}

		#endregion

		#endregion
	}
}
