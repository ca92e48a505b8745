/*
 * Holds the report of scanned files: a table with one row per file, bound to a grid, plus the
 * migrator and three dialogs, each of which is handed this form. Scan rebuilds the table from a
 * folder. References looks up the selected row's record by its joined directory, name and
 * extension. Migrate writes the files and reports how many. FileRecord reads its values live from
 * its row, so an edit in the grid changes where that file goes. SourceBlock and SourceFragment
 * hold each parsed URL or #include block and its place in the text.
 */
#region Using Directives

using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace BelsaVan.Utilities.AspMigrator
{
	/// <summary>
	/// The main window: the report holds one row per scanned file, and a row's directory, name and
	/// extension say where Migrate writes that file.
	/// </summary>
	public class MainForm : Form
	{
		#region Declarations

		/// <summary>
		/// These are public so the migrator and dialogs can reach each other and the report through
		/// this form; Migrate asks replacementConfirmDialog before it writes over a file.
		/// </summary>
		public Migrator						migrator;
		public SearchDialog					searchDialog;
		public ReferenceViewer				referenceViewer;
		public ReplacementConfirmDialog		replacementConfirmDialog;

		public System.Windows.Forms.DataGrid reportGrid;
		public System.Data.DataTable reportTable;
		/// <summary>
		/// Original Path is read-only and is where a file is read from. The three editable columns
		/// after it, joined, give where Migrate writes the file. The handlers read the grid by
		/// column index in this order, 0 to 3.
		/// </summary>
		public System.Data.DataColumn originalPathColumn;
		public System.Data.DataColumn directoryNameColumn;
		public System.Data.DataColumn fileNameColumn;
		public System.Data.DataColumn fileExtensionColumn;
		private System.Windows.Forms.Label siteFolderLabel;
		private System.Windows.Forms.TextBox siteFolderText;
		private System.Windows.Forms.Button scanButton;
		private System.Windows.Forms.Button searchButton;
		private System.Windows.Forms.Button referencesButton;
		private System.Windows.Forms.Button migrateButton;
		private System.ComponentModel.Container components = null;

		#endregion

		#region Constructors

		public MainForm()
		{
			InitializeComponent();

			// Each row is one scanned file, so the report takes no new rows and drops none.
			reportTable.DefaultView.AllowNew		= false;
			reportTable.DefaultView.AllowDelete		= false;

			// InitializeComponent has already run, so the table and grid exist before any helper
			// is handed this form.
			migrator					= new Migrator(this);
			searchDialog				= new SearchDialog(this);
			referenceViewer				= new ReferenceViewer(this);
			replacementConfirmDialog	= new ReplacementConfirmDialog(this);
		}

		#endregion

		#region Destructor

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();

			base.Dispose(disposing);
		}

		#endregion

		#region Main Entry Point

		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}

		#endregion

		#region Private Methods - Initialization

		#region Designer Generated

		/// <summary>
		/// Adds the columns in the order the handlers index them and binds the grid straight to
		/// reportTable. It also makes Scan the accept button, so Enter in the folder box starts a
		/// scan.
		/// </summary>
		private void InitializeComponent()
		{
			this.reportGrid = new System.Windows.Forms.DataGrid();
			this.reportTable = new System.Data.DataTable();
			this.originalPathColumn = new System.Data.DataColumn();
			this.directoryNameColumn = new System.Data.DataColumn();
			this.fileNameColumn = new System.Data.DataColumn();
			this.fileExtensionColumn = new System.Data.DataColumn();
			this.siteFolderLabel = new System.Windows.Forms.Label();
			this.siteFolderText = new System.Windows.Forms.TextBox();
			this.scanButton = new System.Windows.Forms.Button();
			this.searchButton = new System.Windows.Forms.Button();
			this.referencesButton = new System.Windows.Forms.Button();
			this.migrateButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.reportGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.reportTable)).BeginInit();
			this.SuspendLayout();
			// 
			// reportTable
			// 
			this.reportTable.Columns.AddRange(new System.Data.DataColumn[] {
				this.originalPathColumn,
				this.directoryNameColumn,
				this.fileNameColumn,
				this.fileExtensionColumn});
			this.reportTable.TableName = "Report";
			// 
			// originalPathColumn
			// 
			this.originalPathColumn.ColumnName = "Original Path";
			this.originalPathColumn.ReadOnly = true;
			// 
			// directoryNameColumn
			// 
			this.directoryNameColumn.ColumnName = "Directory Name";
			// 
			// fileNameColumn
			// 
			this.fileNameColumn.ColumnName = "File Name";
			// 
			// fileExtensionColumn
			// 
			this.fileExtensionColumn.ColumnName = "File Extension";
			// 
			// reportGrid
			// 
			this.reportGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.reportGrid.DataMember = "";
			this.reportGrid.DataSource = this.reportTable;
			this.reportGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.reportGrid.Location = new System.Drawing.Point(12, 44);
			this.reportGrid.Name = "reportGrid";
			this.reportGrid.PreferredColumnWidth = 160;
			this.reportGrid.Size = new System.Drawing.Size(712, 446);
			this.reportGrid.TabIndex = 6;
			// 
			// siteFolderLabel
			// 
			this.siteFolderLabel.Location = new System.Drawing.Point(12, 16);
			this.siteFolderLabel.Name = "siteFolderLabel";
			this.siteFolderLabel.Size = new System.Drawing.Size(64, 20);
			this.siteFolderLabel.TabIndex = 0;
			this.siteFolderLabel.Text = "Site Folder";
			// 
			// siteFolderText
			// 
			this.siteFolderText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.siteFolderText.Location = new System.Drawing.Point(80, 13);
			this.siteFolderText.Name = "siteFolderText";
			this.siteFolderText.Size = new System.Drawing.Size(296, 20);
			this.siteFolderText.TabIndex = 1;
			// 
			// scanButton
			// 
			this.scanButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.scanButton.Location = new System.Drawing.Point(384, 12);
			this.scanButton.Name = "scanButton";
			this.scanButton.Size = new System.Drawing.Size(80, 23);
			this.scanButton.TabIndex = 2;
			this.scanButton.Text = "Scan";
			this.scanButton.Click += new System.EventHandler(this.scanButton_Click);
			// 
			// searchButton
			// 
			this.searchButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.searchButton.Location = new System.Drawing.Point(472, 12);
			this.searchButton.Name = "searchButton";
			this.searchButton.Size = new System.Drawing.Size(80, 23);
			this.searchButton.TabIndex = 3;
			this.searchButton.Text = "Search...";
			this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
			// 
			// referencesButton
			// 
			this.referencesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.referencesButton.Location = new System.Drawing.Point(560, 12);
			this.referencesButton.Name = "referencesButton";
			this.referencesButton.Size = new System.Drawing.Size(80, 23);
			this.referencesButton.TabIndex = 4;
			this.referencesButton.Text = "References...";
			this.referencesButton.Click += new System.EventHandler(this.referencesButton_Click);
			// 
			// migrateButton
			// 
			this.migrateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.migrateButton.Location = new System.Drawing.Point(648, 12);
			this.migrateButton.Name = "migrateButton";
			this.migrateButton.Size = new System.Drawing.Size(76, 23);
			this.migrateButton.TabIndex = 5;
			this.migrateButton.Text = "Migrate";
			this.migrateButton.Click += new System.EventHandler(this.migrateButton_Click);
			// 
			// MainForm
			// 
			this.AcceptButton = this.scanButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(736, 502);
			this.Controls.Add(this.siteFolderLabel);
			this.Controls.Add(this.siteFolderText);
			this.Controls.Add(this.scanButton);
			this.Controls.Add(this.searchButton);
			this.Controls.Add(this.referencesButton);
			this.Controls.Add(this.migrateButton);
			this.Controls.Add(this.reportGrid);
			this.Name = "MainForm";
			this.Text = "ASP Migrator";
			((System.ComponentModel.ISupportInitialize)(this.reportGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.reportTable)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		#endregion

		#region Event Handlers

		private void scanButton_Click(object sender, System.EventArgs e)
		{
			// Directory.Exists is false for an empty or missing path, so Scan only gets a folder
			// that is there.
			if (System.IO.Directory.Exists(siteFolderText.Text))
			{
				// The report is filled unbound: Mono's DataGrid loses its current cell for good
				// when rows arrive in an empty bound report that takes no new rows.
				reportGrid.DataSource		= null;
				migrator.Scan(siteFolderText.Text);
				reportGrid.DataSource		= reportTable;
			}
			else
				MessageBox.Show(this, "Folder '" + siteFolderText.Text + "' does not exist.");
		}
		private void searchButton_Click(object sender, System.EventArgs e)
		{
			searchDialog.ShowDialog(this);
		}
		private void referencesButton_Click(object sender, System.EventArgs e)
		{
			// As in the viewer's grids, the record is found by the row's current directory, name
			// and extension. Mono's grid gives row 0 for an empty report.
			int					row					= reportGrid.CurrentRowIndex;
			// For a row holding C:\site\inc\, header and .inc the key is C:\site\inc\header.inc.
			// GetExistingFileRecord returns the first record whose FilePath matches it ignoring
			// case and separator kind, or null.
			if (row < 0 || reportTable.Rows.Count == 0)
				MessageBox.Show(this, "No file record is selected.");
			else
				referenceViewer.ShowReferences(this, migrator.GetExistingFileRecord(reportGrid[row, 1].ToString() + reportGrid[row, 2].ToString() + reportGrid[row, 3].ToString()));
		}
		private void migrateButton_Click(object sender, System.EventArgs e)
		{
			int					count				= migrator.Migrate();
			// A count of one gives "1 file written."; any other count, zero included, takes the
			// plural.
			MessageBox.Show(this, count.ToString() + " file" + (count != 1 ? "s" : "") + " written.");
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// One scanned file. Its directory, name and extension are its report row's current
		/// values, so editing the row renames or moves it.
		/// </summary>
		public class FileRecord
		{
			private MainForm				_mainForm;
			private DataRow					_row;
			/// <summary>
			/// The migrator's parse fills these lists. The file lists hold each file once, while
			/// the block lists get one entry per block, so a file linked twice appears once in
			/// referencingFiles but twice in referencingUrls.
			/// </summary>
			internal ArrayList				referencingFiles		= new ArrayList();
			internal ArrayList				referencedFiles			= new ArrayList();
			internal ArrayList				includingFiles			= new ArrayList();
			internal ArrayList				includedFiles			= new ArrayList();
			internal ArrayList				referencingUrls			= new ArrayList();
			internal ArrayList				includingIncludeBlocks	= new ArrayList();
			internal ArrayList				parsedUrls				= new ArrayList();
			internal ArrayList				parsedIncludeBlocks		= new ArrayList();

			public FileRecord(MainForm mainForm, DataRow row)
			{
				_mainForm	= mainForm;
				_row		= row;
			}

			public string OriginalFilePath
			{
				// Each getter reads the row as it stands now, so an edit in the grid shows at
				// once.
				get {return _row[_mainForm.originalPathColumn].ToString();}
			}
			public string DirectoryName
			{
				get {return _row[_mainForm.directoryNameColumn].ToString();}
			}
			public string FileNameWithoutExtension
			{
				get {return _row[_mainForm.fileNameColumn].ToString();}
			}
			public string FileExtension
			{
				get {return _row[_mainForm.fileExtensionColumn].ToString();}
			}
			public string FilePath
			{
				// DirectoryName keeps its ending separator from Scan, so plain joining works:
				// C:\site\ + page + .asp gives C:\site\page.asp.
				get {return DirectoryName + FileNameWithoutExtension + FileExtension;}
			}
			public FileRecord[] ReferencingFiles
			{
				// Each call copies the list into a new array, so a caller cannot change the
				// record's lists through it.
				get {return (FileRecord[])referencingFiles.ToArray(typeof(FileRecord));}
			}
			public FileRecord[] ReferencedFiles
			{
				get {return (FileRecord[])referencedFiles.ToArray(typeof(FileRecord));}
			}
			public FileRecord[] IncludingFiles
			{
				get {return (FileRecord[])includingFiles.ToArray(typeof(FileRecord));}
			}
			public FileRecord[] IncludedFiles
			{
				get {return (FileRecord[])includedFiles.ToArray(typeof(FileRecord));}
			}
			public SourceBlock[] ReferencingUrls
			{
				get {return (SourceBlock[])referencingUrls.ToArray(typeof(SourceBlock));}
			}
			public SourceBlock[] IncludingIncludeBlocks
			{
				get {return (SourceBlock[])includingIncludeBlocks.ToArray(typeof(SourceBlock));}
			}
			public SourceBlock[] ParsedUrls
			{
				get {return (SourceBlock[])parsedUrls.ToArray(typeof(SourceBlock));}
			}
			public SourceBlock[] ParsedIncludeBlocks
			{
				get {return (SourceBlock[])parsedIncludeBlocks.ToArray(typeof(SourceBlock));}
			}
		}

		/// <summary>
		/// One URL or #include block of a file: its fragments in the order they stand, and the file
		/// it resolves to, if any.
		/// </summary>
		public class SourceBlock
		{
			/// <summary>
			/// The fragments are sorted by position. The first fragment's Index is where the path
			/// part starts, and the migrator rewrites the text from there.
			/// </summary>
			private SourceFragment[]		_fragments;
			private FileRecord				_sourceFile;
			/// <summary>
			/// This stays null for an absolute URL or one that names no scanned file. rootRelative
			/// marks a URL that starts at the site root.
			/// </summary>
			internal FileRecord				targetFile;
			internal bool					rootRelative;

			public SourceBlock(SourceFragment[] fragments, FileRecord sourceFile)
			{
				_fragments	= fragments;
				_sourceFile	= sourceFile;
			}

			public SourceFragment[] Fragments
			{
				get {return _fragments;}
			}
			public FileRecord SourceFile
			{
				get {return _sourceFile;}
			}
		}

		/// <summary>
		/// One piece of a URL or #include block, URL text or "&lt;% %&gt;" code, and where it
		/// stands in its file's text.
		/// </summary>
		public class SourceFragment
		{
			private string					_fragmentString;
			/// <summary>
			/// This is a character position in the decoded text. #include blocks are blanked with
			/// the same number of spaces before URLs are matched, so URL positions still fit the
			/// file.
			/// </summary>
			private int						_index;

			public SourceFragment(string fragmentString, int index)
			{
				_fragmentString	= fragmentString;
				_index			= index;
			}

			public string FragmentString
			{
				get {return _fragmentString;}
			}
			public int Index
			{
				get {return _index;}
			}
		}

		#endregion
	}
}
