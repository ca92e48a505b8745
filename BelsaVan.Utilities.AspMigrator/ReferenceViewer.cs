/*
 * Shows a modal dialog for one file record from the main form. It lists the files that reference
 * it, are referenced by it, include it or are included by it, plus the URL and #include text
 * matched for it. ShowReferences clears a browser-style history and views the first file. Each
 * later view goes through ViewFile, Back or Forward, which move an index into that history and
 * call BindDataSource to rebuild every grid and list. The form reads the main form's reportTable,
 * column objects, reportGrid and migrator directly. Open and Synchronize act on the row or rows of
 * whichever grid tab is showing.
 */
#region Using Directives

using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using BelsaVan.Library.Common;
using BelsaVan.Library.RegularExpressions;

#endregion

namespace BelsaVan.Utilities.AspMigrator
{
	public class ReferenceViewer : Form
	{
		#region Declarations

		/// <summary>
		/// Supplies the report table, the directory, name and extension columns, the report grid
		/// and the migrator; it is set only in the constructor.
		/// </summary>
		private MainForm					_mainForm; 
		/// <summary>
		/// Holds FileRecord objects in the order they were viewed; entries after _fileIndex are the
		/// ones Forward can return to.
		/// </summary>
		private ArrayList					_fileHistoryList		= new ArrayList();
		/// <summary>
		/// Is -1 while the history is empty, otherwise the position of the shown file, from 0 to
		/// Count - 1.
		/// </summary>
		private int							_fileIndex				= -1;

		private System.Windows.Forms.TabPage referencingFilesTab;
		private System.Windows.Forms.TabPage referencedFilesTab;
		private System.Windows.Forms.TabPage referencingUrlsTab;
		private System.Windows.Forms.TabPage includingFilesTab;
		private System.Windows.Forms.TabPage includedFilesTab;
		private System.Windows.Forms.Label filePathLabel;
		private System.Windows.Forms.TabControl referenceTabs;
		private System.Windows.Forms.Button backButton;
		private System.Windows.Forms.Button forwardButton;
		private System.Windows.Forms.DataGrid referencingFilesGrid;
		private System.Windows.Forms.DataGrid referencedFilesGrid;
		private System.Windows.Forms.DataGrid includingFilesGrid;
		private System.Windows.Forms.DataGrid includedFilesGrid;
		private System.Windows.Forms.ListBox referencingUrlsList;
		private System.Windows.Forms.ListBox parsedUrlsList;
		private System.Windows.Forms.TabPage parsedUrlsTab;
		private System.Windows.Forms.TabPage parsedIncludeBlocksTab;
		private System.Windows.Forms.ListBox parsedIncludeBlocksList;
		private System.Windows.Forms.TabPage includingIncludeBlocksTab;
		private System.Windows.Forms.ListBox includingIncludeBlocksList;
		private System.Windows.Forms.Button openButton;
		private System.Windows.Forms.Button selectButton;
		/// <summary>
		/// Nothing shown here assigns this container, so it stays null and Dispose skips it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Constructors

		/// <summary>
		/// The controls are built before _mainForm is stored; nothing in InitializeComponent reads
		/// _mainForm, so this order is harmless.
		/// </summary>
		public ReferenceViewer(MainForm mainForm)
		{
			InitializeComponent();
			_mainForm = mainForm;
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

		#region Public Properties

		public MainForm MainForm
		{
			get {return _mainForm;}
		}
		public DataGrid CurrentDataGrid
		{
			get
			{
				// Only the first four tabs hold grids; the list-box tabs return null, and Open and
				// Synchronize then do nothing. These indexes must follow the order the tabs are
				// added in InitializeComponent.
				switch (referenceTabs.SelectedIndex)
				{
					case 0 : return referencingFilesGrid;
					case 1 : return referencedFilesGrid;
					case 2 : return includingFilesGrid;
					case 3 : return includedFilesGrid;
					default : return null;
				}
			}
		}

		#endregion

		#region Private Methods - Initialization

		#region Designer Generated

		/// <summary>
		/// The order in which the tabs are added sets their SelectedIndex values, which
		/// CurrentDataGrid relies on. Only the four grids get DoubleClick handlers, and the Open
		/// button is the AcceptButton, so Enter opens the current row's file.
		/// </summary>
		private void InitializeComponent()
		{
			this.referenceTabs = new System.Windows.Forms.TabControl();
			this.referencingFilesTab = new System.Windows.Forms.TabPage();
			this.referencingFilesGrid = new System.Windows.Forms.DataGrid();
			this.referencedFilesTab = new System.Windows.Forms.TabPage();
			this.referencedFilesGrid = new System.Windows.Forms.DataGrid();
			this.includingFilesTab = new System.Windows.Forms.TabPage();
			this.includingFilesGrid = new System.Windows.Forms.DataGrid();
			this.includedFilesTab = new System.Windows.Forms.TabPage();
			this.includedFilesGrid = new System.Windows.Forms.DataGrid();
			this.referencingUrlsTab = new System.Windows.Forms.TabPage();
			this.referencingUrlsList = new System.Windows.Forms.ListBox();
			this.includingIncludeBlocksTab = new System.Windows.Forms.TabPage();
			this.includingIncludeBlocksList = new System.Windows.Forms.ListBox();
			this.parsedUrlsTab = new System.Windows.Forms.TabPage();
			this.parsedUrlsList = new System.Windows.Forms.ListBox();
			this.parsedIncludeBlocksTab = new System.Windows.Forms.TabPage();
			this.parsedIncludeBlocksList = new System.Windows.Forms.ListBox();
			this.filePathLabel = new System.Windows.Forms.Label();
			this.backButton = new System.Windows.Forms.Button();
			this.openButton = new System.Windows.Forms.Button();
			this.forwardButton = new System.Windows.Forms.Button();
			this.selectButton = new System.Windows.Forms.Button();
			this.referenceTabs.SuspendLayout();
			this.referencingFilesTab.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.referencingFilesGrid)).BeginInit();
			this.referencedFilesTab.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.referencedFilesGrid)).BeginInit();
			this.includingFilesTab.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.includingFilesGrid)).BeginInit();
			this.includedFilesTab.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.includedFilesGrid)).BeginInit();
			this.referencingUrlsTab.SuspendLayout();
			this.includingIncludeBlocksTab.SuspendLayout();
			this.parsedUrlsTab.SuspendLayout();
			this.parsedIncludeBlocksTab.SuspendLayout();
			this.SuspendLayout();
			// 
			// referenceTabs
			// 
			this.referenceTabs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.referenceTabs.Controls.Add(this.referencingFilesTab);
			this.referenceTabs.Controls.Add(this.referencedFilesTab);
			this.referenceTabs.Controls.Add(this.includingFilesTab);
			this.referenceTabs.Controls.Add(this.includedFilesTab);
			this.referenceTabs.Controls.Add(this.referencingUrlsTab);
			this.referenceTabs.Controls.Add(this.includingIncludeBlocksTab);
			this.referenceTabs.Controls.Add(this.parsedUrlsTab);
			this.referenceTabs.Controls.Add(this.parsedIncludeBlocksTab);
			this.referenceTabs.Location = new System.Drawing.Point(13, 40);
			this.referenceTabs.Name = "referenceTabs";
			this.referenceTabs.SelectedIndex = 0;
			this.referenceTabs.ShowToolTips = true;
			this.referenceTabs.Size = new System.Drawing.Size(606, 317);
			this.referenceTabs.TabIndex = 1;
			// 
			// referencingFilesTab
			// 
			this.referencingFilesTab.Controls.Add(this.referencingFilesGrid);
			this.referencingFilesTab.Location = new System.Drawing.Point(4, 22);
			this.referencingFilesTab.Name = "referencingFilesTab";
			this.referencingFilesTab.Size = new System.Drawing.Size(598, 291);
			this.referencingFilesTab.TabIndex = 0;
			this.referencingFilesTab.Text = "Referencing Files";
			// 
			// referencingFilesGrid
			// 
			this.referencingFilesGrid.DataMember = "";
			this.referencingFilesGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.referencingFilesGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.referencingFilesGrid.Location = new System.Drawing.Point(0, 0);
			this.referencingFilesGrid.Name = "referencingFilesGrid";
			this.referencingFilesGrid.ReadOnly = true;
			this.referencingFilesGrid.Size = new System.Drawing.Size(598, 291);
			this.referencingFilesGrid.TabIndex = 0;
			this.referencingFilesGrid.DoubleClick += new System.EventHandler(this.referencingFilesGrid_DoubleClick);
			// 
			// referencedFilesTab
			// 
			this.referencedFilesTab.Controls.Add(this.referencedFilesGrid);
			this.referencedFilesTab.Location = new System.Drawing.Point(4, 22);
			this.referencedFilesTab.Name = "referencedFilesTab";
			this.referencedFilesTab.Size = new System.Drawing.Size(598, 291);
			this.referencedFilesTab.TabIndex = 1;
			this.referencedFilesTab.Text = "Referenced Files";
			// 
			// referencedFilesGrid
			// 
			this.referencedFilesGrid.DataMember = "";
			this.referencedFilesGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.referencedFilesGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.referencedFilesGrid.Location = new System.Drawing.Point(0, 0);
			this.referencedFilesGrid.Name = "referencedFilesGrid";
			this.referencedFilesGrid.ReadOnly = true;
			this.referencedFilesGrid.Size = new System.Drawing.Size(598, 291);
			this.referencedFilesGrid.TabIndex = 0;
			this.referencedFilesGrid.DoubleClick += new System.EventHandler(this.referencedFilesGrid_DoubleClick);
			// 
			// includingFilesTab
			// 
			this.includingFilesTab.Controls.Add(this.includingFilesGrid);
			this.includingFilesTab.Location = new System.Drawing.Point(4, 22);
			this.includingFilesTab.Name = "includingFilesTab";
			this.includingFilesTab.Size = new System.Drawing.Size(598, 291);
			this.includingFilesTab.TabIndex = 2;
			this.includingFilesTab.Text = "Including Files";
			// 
			// includingFilesGrid
			// 
			this.includingFilesGrid.DataMember = "";
			this.includingFilesGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.includingFilesGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.includingFilesGrid.Location = new System.Drawing.Point(0, 0);
			this.includingFilesGrid.Name = "includingFilesGrid";
			this.includingFilesGrid.ReadOnly = true;
			this.includingFilesGrid.Size = new System.Drawing.Size(598, 291);
			this.includingFilesGrid.TabIndex = 0;
			this.includingFilesGrid.DoubleClick += new System.EventHandler(this.includingFilesGrid_DoubleClick);
			// 
			// includedFilesTab
			// 
			this.includedFilesTab.Controls.Add(this.includedFilesGrid);
			this.includedFilesTab.Location = new System.Drawing.Point(4, 22);
			this.includedFilesTab.Name = "includedFilesTab";
			this.includedFilesTab.Size = new System.Drawing.Size(598, 291);
			this.includedFilesTab.TabIndex = 3;
			this.includedFilesTab.Text = "Included Files";
			// 
			// includedFilesGrid
			// 
			this.includedFilesGrid.DataMember = "";
			this.includedFilesGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.includedFilesGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.includedFilesGrid.Location = new System.Drawing.Point(0, 0);
			this.includedFilesGrid.Name = "includedFilesGrid";
			this.includedFilesGrid.ReadOnly = true;
			this.includedFilesGrid.Size = new System.Drawing.Size(598, 291);
			this.includedFilesGrid.TabIndex = 0;
			this.includedFilesGrid.DoubleClick += new System.EventHandler(this.includedFilesGrid_DoubleClick);
			// 
			// referencingUrlsTab
			// 
			this.referencingUrlsTab.Controls.Add(this.referencingUrlsList);
			this.referencingUrlsTab.Location = new System.Drawing.Point(4, 22);
			this.referencingUrlsTab.Name = "referencingUrlsTab";
			this.referencingUrlsTab.Size = new System.Drawing.Size(598, 291);
			this.referencingUrlsTab.TabIndex = 4;
			this.referencingUrlsTab.Text = "Referencing URLs";
			// 
			// referencingUrlsList
			// 
			this.referencingUrlsList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.referencingUrlsList.Location = new System.Drawing.Point(0, 0);
			this.referencingUrlsList.Name = "referencingUrlsList";
			this.referencingUrlsList.Size = new System.Drawing.Size(598, 291);
			this.referencingUrlsList.TabIndex = 0;
			// 
			// includingIncludeBlocksTab
			// 
			this.includingIncludeBlocksTab.Controls.Add(this.includingIncludeBlocksList);
			this.includingIncludeBlocksTab.Location = new System.Drawing.Point(4, 22);
			this.includingIncludeBlocksTab.Name = "includingIncludeBlocksTab";
			this.includingIncludeBlocksTab.Size = new System.Drawing.Size(598, 291);
			this.includingIncludeBlocksTab.TabIndex = 5;
			this.includingIncludeBlocksTab.Text = "Including #Includes";
			// 
			// includingIncludeBlocksList
			// 
			this.includingIncludeBlocksList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.includingIncludeBlocksList.Location = new System.Drawing.Point(0, 0);
			this.includingIncludeBlocksList.Name = "includingIncludeBlocksList";
			this.includingIncludeBlocksList.Size = new System.Drawing.Size(598, 291);
			this.includingIncludeBlocksList.TabIndex = 0;
			// 
			// parsedUrlsTab
			// 
			this.parsedUrlsTab.Controls.Add(this.parsedUrlsList);
			this.parsedUrlsTab.Location = new System.Drawing.Point(4, 22);
			this.parsedUrlsTab.Name = "parsedUrlsTab";
			this.parsedUrlsTab.Size = new System.Drawing.Size(598, 291);
			this.parsedUrlsTab.TabIndex = 6;
			this.parsedUrlsTab.Text = "Parsed URLs";
			// 
			// parsedUrlsList
			// 
			this.parsedUrlsList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.parsedUrlsList.Location = new System.Drawing.Point(0, 0);
			this.parsedUrlsList.Name = "parsedUrlsList";
			this.parsedUrlsList.Size = new System.Drawing.Size(598, 291);
			this.parsedUrlsList.TabIndex = 0;
			// 
			// parsedIncludeBlocksTab
			// 
			this.parsedIncludeBlocksTab.Controls.Add(this.parsedIncludeBlocksList);
			this.parsedIncludeBlocksTab.Location = new System.Drawing.Point(4, 22);
			this.parsedIncludeBlocksTab.Name = "parsedIncludeBlocksTab";
			this.parsedIncludeBlocksTab.Size = new System.Drawing.Size(598, 291);
			this.parsedIncludeBlocksTab.TabIndex = 7;
			this.parsedIncludeBlocksTab.Text = "Parsed #Includes";
			// 
			// parsedIncludeBlocksList
			// 
			this.parsedIncludeBlocksList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.parsedIncludeBlocksList.Location = new System.Drawing.Point(0, 0);
			this.parsedIncludeBlocksList.Name = "parsedIncludeBlocksList";
			this.parsedIncludeBlocksList.Size = new System.Drawing.Size(598, 291);
			this.parsedIncludeBlocksList.TabIndex = 0;
			// 
			// filePathLabel
			// 
			this.filePathLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.filePathLabel.Location = new System.Drawing.Point(12, 16);
			this.filePathLabel.Name = "filePathLabel";
			this.filePathLabel.Size = new System.Drawing.Size(607, 24);
			this.filePathLabel.TabIndex = 1;
			this.filePathLabel.Text = "<FilePath>";
			// 
			// backButton
			// 
			this.backButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.backButton.Location = new System.Drawing.Point(31, 366);
			this.backButton.Name = "backButton";
			this.backButton.Size = new System.Drawing.Size(136, 23);
			this.backButton.TabIndex = 2;
			this.backButton.Text = "<< Back";
			this.backButton.Click += new System.EventHandler(this.backButton_Click);
			// 
			// openButton
			// 
			this.openButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.openButton.Location = new System.Drawing.Point(175, 366);
			this.openButton.Name = "openButton";
			this.openButton.Size = new System.Drawing.Size(136, 23);
			this.openButton.TabIndex = 2;
			this.openButton.Text = "Open File";
			this.openButton.Click += new System.EventHandler(this.openButton_Click);
			// 
			// forwardButton
			// 
			this.forwardButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.forwardButton.Location = new System.Drawing.Point(463, 366);
			this.forwardButton.Name = "forwardButton";
			this.forwardButton.Size = new System.Drawing.Size(136, 23);
			this.forwardButton.TabIndex = 2;
			this.forwardButton.Text = "Forward >>";
			this.forwardButton.Click += new System.EventHandler(this.forwardButton_Click);
			// 
			// selectButton
			// 
			this.selectButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.selectButton.Location = new System.Drawing.Point(319, 366);
			this.selectButton.Name = "selectButton";
			this.selectButton.Size = new System.Drawing.Size(136, 23);
			this.selectButton.TabIndex = 2;
			this.selectButton.Text = "Synchronize Selection";
			this.selectButton.Click += new System.EventHandler(this.selectButton_Click);
			// 
			// ReferenceViewer
			// 
			this.AcceptButton = this.openButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(631, 401);
			this.Controls.Add(this.backButton);
			this.Controls.Add(this.filePathLabel);
			this.Controls.Add(this.referenceTabs);
			this.Controls.Add(this.openButton);
			this.Controls.Add(this.forwardButton);
			this.Controls.Add(this.selectButton);
			this.MinimizeBox = false;
			this.Name = "ReferenceViewer";
			this.ShowInTaskbar = false;
			this.Text = "Reference Viewer";
			this.Load += new System.EventHandler(this.ReferenceViewer_Load);
			this.referenceTabs.ResumeLayout(false);
			this.referencingFilesTab.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.referencingFilesGrid)).EndInit();
			this.referencedFilesTab.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.referencedFilesGrid)).EndInit();
			this.includingFilesTab.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.includingFilesGrid)).EndInit();
			this.includedFilesTab.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.includedFilesGrid)).EndInit();
			this.referencingUrlsTab.ResumeLayout(false);
			this.includingIncludeBlocksTab.ResumeLayout(false);
			this.parsedUrlsTab.ResumeLayout(false);
			this.parsedIncludeBlocksTab.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		#endregion

		#region Public Methods

		/// <summary>
		/// ViewFile runs before ShowDialog, so the grids and lists are filled when the form
		/// appears. The file must not be null, since BindDataSource reads its path at once.
		/// </summary>
		public DialogResult ShowReferences(IWin32Window owner, MainForm.FileRecord file)
		{
			// The history is cleared before each showing, so Back and Forward never reach files
			// from an earlier time the dialog was opened.
			ResetHistoryList();
			// Adds the file as history entry 0, because the reset just set the index to -1.
			ViewFile(file);
			return base.ShowDialog(owner);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Clearing the list and resetting the index together keeps CurrentFile from returning a
		/// record from an earlier showing.
		/// </summary>
		private void ResetHistoryList()
		{
			_fileHistoryList.Clear();
			_fileIndex = -1;
		}
		public MainForm.FileRecord CurrentFile
		{
			get
			{
				// An index of -1 means nothing has been viewed yet, so this returns null;
				// BindDataSource must not be handed that null because it reads file.FilePath at
				// once.
				if (_fileIndex >= 0)
					return (MainForm.FileRecord)_fileHistoryList[_fileIndex];
				else
					return null;
			}
		}
		/// <summary>
		/// On an empty history the index is -1 and Count - 1 is also -1, so nothing is removed and
		/// the file becomes entry 0.
		/// </summary>
		private void ViewFile(MainForm.FileRecord file)
		{
			// Navigating to a new file after going back drops every entry ahead of the current
			// index, as a browser does. Example: history A,B,C at index 0, viewing D leaves A,D at
			// index 1.
			if (_fileIndex < _fileHistoryList.Count -1)
				_fileHistoryList.RemoveRange(_fileIndex + 1, _fileHistoryList.Count - (_fileIndex + 1));

			_fileHistoryList.Add(file);
			// The new file is always last, so the index points at it; Back then steps to the entry
			// before it.
			_fileIndex = _fileHistoryList.Count -1;

			// Binding happens after the index moves, so CurrentFile already returns this file
			// while the views are rebuilt.
			BindDataSource(file);
		}
		private void ViewBack()
		{
			// Index 0 is the first entry, so Back does nothing there; it also does nothing at -1,
			// when the history is empty.
			if (_fileIndex > 0)
			{
				_fileIndex --;
				BindDataSource(this.CurrentFile);
			}
		}
		/// <summary>
		/// Forward works only while entries lie after the index. Example: history A,B,C at index 1
		/// moves to C; at index 2 nothing happens.
		/// </summary>
		private void ViewForward()
		{
			if (_fileIndex < _fileHistoryList.Count -1)
			{
				_fileIndex++;
				BindDataSource(this.CurrentFile);
			}
		}
		/// <summary>
		/// Every grid view and list is replaced on each call, so nothing from the previous file is
		/// left showing. The four grids share one sort and row-state filter and differ only in
		/// which FileRecord array builds the row filter.
		/// </summary>
		private void BindDataSource(MainForm.FileRecord file)
		{
			// The label shows the record's path as the FileRecord stores it.
			filePathLabel.Text						= file.FilePath;

			// Sorting by directory, then name, then extension keeps rows grouped by folder; the
			// column names are bracketed so names with spaces still parse.
			string						sort		= "[" + _mainForm.directoryNameColumn.ColumnName +
														"], [" + _mainForm.fileNameColumn.ColumnName +
														"], [" + _mainForm.fileExtensionColumn.ColumnName + "]";

			// The row state filter leaves out deleted and original-version rows, so each file
			// appears once with its current values.
			DataView					referencingView	= new DataView(_mainForm.reportTable, GetRowFilter(file.ReferencingFiles), sort, DataViewRowState.Added | DataViewRowState.ModifiedCurrent | DataViewRowState.Unchanged);
			// The grids are read-only, so the views take no new rows; an empty view that allowed
			// them would make the grid edit a row that is not there when it gets the focus.
			referencingView.AllowNew				= false;
			// Assigning a new view replaces the grid's rows, and the grid's current row follows
			// the new view.
			referencingFilesGrid.DataSource			= referencingView;
			// The plural "s" is added only when the count is above 1, so both 0 and 1 read as
			// singular, e.g. "0 referencing file.".
			referencingFilesTab.ToolTipText			= referencingView.Count.ToString() + " referencing file" + (referencingView.Count > 1 ? "s" : "") + ".";

			// The referenced, including and included views repeat the referencing view's steps
			// with their own record arrays.
			DataView					referencedView	= new DataView(_mainForm.reportTable, GetRowFilter(file.ReferencedFiles), sort, DataViewRowState.Added | DataViewRowState.ModifiedCurrent | DataViewRowState.Unchanged);
			referencedView.AllowNew					= false;
			referencedFilesGrid.DataSource			= referencedView;
			referencedFilesTab.ToolTipText			= referencedView.Count.ToString() + " referenced file" + (referencedView.Count > 1 ? "s" : "") + ".";

			DataView					includingView	= new DataView(_mainForm.reportTable, GetRowFilter(file.IncludingFiles), sort, DataViewRowState.Added | DataViewRowState.ModifiedCurrent | DataViewRowState.Unchanged);
			includingView.AllowNew					= false;
			includingFilesGrid.DataSource			= includingView;
			includingFilesTab.ToolTipText			= includingView.Count.ToString() + " including file" + (includingView.Count > 1 ? "s" : "") + ".";
														   
			DataView					includedView	= new DataView(_mainForm.reportTable, GetRowFilter(file.IncludedFiles), sort, DataViewRowState.Added | DataViewRowState.ModifiedCurrent | DataViewRowState.Unchanged);
			includedView.AllowNew					= false;
			includedFilesGrid.DataSource			= includedView;
			includedFilesTab.ToolTipText			= includedView.Count.ToString() + " included file" + (includedView.Count > 1 ? "s" : "") + ".";

			referencingUrlsList.Items.Clear();
			// Each entry in ReferencingUrls carries its own fragments and the FileRecord of the
			// file where it was found.
			for (int i = 0; i < file.ReferencingUrls.Length; i++)
			{
				MainForm.SourceFragment[] fragments = file.ReferencingUrls[i].Fragments;
				
				// A URL or include can be parsed into several fragments; they are joined with
				// nothing between them to rebuild the text as it was found.
				string fragmentString = string.Empty;
				for (int j = 0; j < fragments.Length; j++)
					fragmentString += fragments[j].FragmentString;
				
				// A tab separates the source file's path from the matched text, so each entry
				// reads as its origin followed by the fragment.
				referencingUrlsList.Items.Add(file.ReferencingUrls[i].SourceFile.FilePath + "\t" + fragmentString);
			}
			// The count comes from the list after filling, so it equals the number of
			// ReferencingUrls entries.
			referencingUrlsTab.ToolTipText			= referencingUrlsList.Items.Count.ToString() + " referencing URL" + (referencingUrlsList.Items.Count > 1 ? "s" : "") + ".";

			includingIncludeBlocksList.Items.Clear();
			for (int i = 0; i < file.IncludingIncludeBlocks.Length; i++)
			{
				MainForm.SourceFragment[] fragments = file.IncludingIncludeBlocks[i].Fragments;
				
				string fragmentString = string.Empty;
				for (int j = 0; j < fragments.Length; j++)
					fragmentString += fragments[j].FragmentString;
				
				// Uses the same path, tab and fragment format as the referencing URL list, so a
				// reader can see which file holds each #include.
				includingIncludeBlocksList.Items.Add(file.IncludingIncludeBlocks[i].SourceFile.FilePath + "\t" + fragmentString);
			}
			includingIncludeBlocksTab.ToolTipText	= includingIncludeBlocksList.Items.Count.ToString() + " including #include block" + (includingIncludeBlocksList.Items.Count > 1 ? "s" : "") + ".";

			parsedUrlsList.Items.Clear();
			for (int i = 0; i < file.ParsedUrls.Length; i++)
			{
				MainForm.SourceFragment[] fragments = file.ParsedUrls[i].Fragments;
				
				string fragmentString = string.Empty;
				for (int j = 0; j < fragments.Length; j++)
					fragmentString += fragments[j].FragmentString;
				
				// Parsed entries show only the joined fragment text, with no source path, unlike
				// the two lists above.
				parsedUrlsList.Items.Add(fragmentString);
			}
			parsedUrlsTab.ToolTipText				= parsedUrlsList.Items.Count.ToString() + " parsed URL" + (parsedUrlsList.Items.Count > 1 ? "s" : "") + ".";

			parsedIncludeBlocksList.Items.Clear();
			for (int i = 0; i < file.ParsedIncludeBlocks.Length; i++)
			{
				MainForm.SourceFragment[] fragments = file.ParsedIncludeBlocks[i].Fragments;
				
				string fragmentString = string.Empty;
				for (int j = 0; j < fragments.Length; j++)
					fragmentString += fragments[j].FragmentString;
				
				// As with parsed URLs, only the rebuilt text is listed.
				parsedIncludeBlocksList.Items.Add(fragmentString);
			}
			parsedIncludeBlocksTab.ToolTipText		= parsedIncludeBlocksList.Items.Count.ToString() + " parsed #include block" + (parsedIncludeBlocksList.Items.Count > 1 ? "s" : "") + ".";
		}

		#region Get Row Filter & File Path, Get Current Values From Grids Methods

		/// <summary>
		/// Example: one file with directory "web/", name "index" and extension ".asp" gives "0 = 1
		/// OR ([dir] = 'web/' AND [name] = 'index' AND [ext] = '.asp')", where the bracketed names
		/// are the main form's column names. The capacity 543 is only a starting size; the builder
		/// grows as needed.
		/// </summary>
		private string GetRowFilter(MainForm.FileRecord[] files)
		{
			// Starting with the always-false term "0 = 1" lets every file be appended as " OR
			// (...)" with no special first case; an empty array yields a filter that matches no
			// rows, so the grid shows nothing rather than every row.
			StringBuilder		rowFilter	= new StringBuilder("0 = 1", 543);
			for (int i = 0; i < files.Length; i++)
			{
				rowFilter.Append(" OR ");
				rowFilter.Append("(");
				// Each value goes through SQLStrEncode before being wrapped in single quotes, so a
				// directory or file name containing a quote cannot end the literal early and break
				// the filter expression.
				rowFilter.Append("[" + _mainForm.directoryNameColumn.ColumnName +"] = '" + StringOperator.SQLStrEncode(files[i].DirectoryName) + "'");
				rowFilter.Append(" AND ");
				// The name is matched without its extension, because the extension is compared in
				// its own column.
				rowFilter.Append("[" + _mainForm.fileNameColumn.ColumnName +"] = '" + StringOperator.SQLStrEncode(files[i].FileNameWithoutExtension)  + "'");
				rowFilter.Append(" AND ");
				rowFilter.Append("[" + _mainForm.fileExtensionColumn.ColumnName +"] = '" + StringOperator.SQLStrEncode(files[i].FileExtension)  + "'");
				rowFilter.Append(")");
			}
			return rowFilter.ToString();
		}
		private string GetCurrentFilePathFromGrid(DataGrid grid)
		{
			// The path is rebuilt from grid columns 1, 2 and 3, directory, name and extension
			// joined with no separator, so it depends on the directory value ending in a separator
			// and the extension keeping its dot. Column 0 is read separately as the original path.
			if (grid.CurrentRowIndex < 0)
				return null;
			else
				return	grid[grid.CurrentRowIndex, 1].ToString() +
						grid[grid.CurrentRowIndex, 2].ToString() +
						grid[grid.CurrentRowIndex, 3].ToString();
		}
		/// <summary>
		/// Column 0 holds the path Open launches and the value Synchronize compares with the main
		/// grid's column 0.
		/// </summary>
		private string GetOriginalFilePathFromGrid(DataGrid grid)
		{
			if (grid.CurrentRowIndex < 0)
				return null;
			else
				return grid[grid.CurrentRowIndex, 0].ToString();
		}
		/// <summary>
		/// Returns an empty array when no row is selected, so Synchronize then clears every
		/// selection in the main grid.
		/// </summary>
		private string[] GetSelectedStringValuesFromGrid(DataGrid grid, int columnIndex)
		{
			// DataSource here is the DataView that BindDataSource assigned to this grid.
			DataView				view		= (DataView)grid.DataSource;
			ArrayList				values		= new ArrayList();

			// Rows are walked over the view's count and not the table's, because the grid shows
			// the filtered and sorted view and IsSelected takes view positions.
			for (int rowIndex = 0; rowIndex < view.Count; rowIndex ++)
				if (grid.IsSelected(rowIndex))
					values.Add(grid[rowIndex, columnIndex].ToString());

			return (string[])values.ToArray(typeof(string));
		}

		#endregion
		#region Event Handlers

		private void ReferenceViewer_Load(object sender, System.EventArgs e)
		{
		}
		/// <summary>
		/// Double-clicking a row moves the viewer to that file and adds it to history. A null path,
		/// when no row is current, leaves the view as it is.
		/// </summary>
		private void referencingFilesGrid_DoubleClick(object sender, System.EventArgs e)
		{
			// The rebuilt path, not column 0, is what the migrator looks up to find the record to
			// view next.
			string				filePath			= GetCurrentFilePathFromGrid(referencingFilesGrid);
			if (filePath != null) 
				ViewFile(_mainForm.migrator.GetExistingFileRecord(filePath));
		}
		private void referencedFilesGrid_DoubleClick(object sender, System.EventArgs e)
		{
			string				filePath			= GetCurrentFilePathFromGrid(referencedFilesGrid);
			if (filePath != null) 
				ViewFile(_mainForm.migrator.GetExistingFileRecord(filePath));
		}
		private void includingFilesGrid_DoubleClick(object sender, System.EventArgs e)
		{
			string				filePath			= GetCurrentFilePathFromGrid(includingFilesGrid);
			if (filePath != null) 
				ViewFile(_mainForm.migrator.GetExistingFileRecord(filePath));
		}
		private void includedFilesGrid_DoubleClick(object sender, System.EventArgs e)
		{
			string				filePath			= GetCurrentFilePathFromGrid(includedFilesGrid);
			if (filePath != null) 
				ViewFile(_mainForm.migrator.GetExistingFileRecord(filePath));
		}
		/// <summary>
		/// Has no effect at the first history entry.
		/// </summary>
		private void backButton_Click(object sender, System.EventArgs e)
		{
			ViewBack();
		}
		/// <summary>
		/// Has no effect once the last history entry is shown.
		/// </summary>
		private void forwardButton_Click(object sender, System.EventArgs e)
		{
			ViewForward();
		}
		/// <summary>
		/// Nothing happens on the list-box tabs or when the grid has no current row.
		/// </summary>
		private void openButton_Click(object sender, System.EventArgs e)
		{
			DataGrid			currentGrid			= this.CurrentDataGrid;
			if (currentGrid != null && currentGrid.CurrentRowIndex >= 0)
			{
				string			origFilePath		= GetOriginalFilePathFromGrid(currentGrid);
				// The existence check gives a clear message for a missing file; Process.Start can
				// still fail, for example when no program is registered for the extension, so its
				// message is shown as well.
				if (System.IO.File.Exists(origFilePath))
				{
					try 
					{
						// Starts the file through the shell with its associated program, not
						// inside this tool.
						System.Diagnostics.Process.Start(origFilePath);
					}
					catch(Exception ex)
					{
						MessageBox.Show(this, ex.Message);
					}
				}
				else
				{
					MessageBox.Show(this, "File '" + origFilePath + "' does not exist, so it can not be opened.");
				}
			}
		}
		/// <summary>
		/// Selection is copied by value: rows of the current grid are matched to main grid rows
		/// whose column 0 text is the same.
		/// </summary>
		private void selectButton_Click(object sender, System.EventArgs e)
		{
			DataGrid			currentGrid			= this.CurrentDataGrid;
			if (currentGrid != null)
			{
				// Column 0 is read because it is the value the main grid's column 0 is compared
				// against.
				string[]		selectedValues		= GetSelectedStringValuesFromGrid(currentGrid, 0);

				// Every report row is first unselected and then reselected only if its column 0
				// value matches a selected value, so the main grid ends up with exactly the
				// matching rows selected.
				for (int reportGridRowIndex = 0; reportGridRowIndex < _mainForm.reportTable.Rows.Count; reportGridRowIndex ++)
				{
					// The loop runs over reportTable's row count but reads reportGrid by position,
					// so it assumes the grid shows the rows in the table's order and number.
					string			reportFilePath	= _mainForm.reportGrid[reportGridRowIndex, 0].ToString();
					_mainForm.reportGrid.UnSelect(reportGridRowIndex);
					for (int i = 0; i < selectedValues.Length; i ++)
					{
						// String == compares ordinally, so paths that differ only in letter case
						// do not match.
						if (reportFilePath == selectedValues[i])
						{
							_mainForm.reportGrid.Select(reportGridRowIndex);
							// Stops after the first match, since the row is already selected and
							// later values cannot change that.
							break;
						}
					}
				}
			}
		}

		#endregion

		#endregion
	}
}
