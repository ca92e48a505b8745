/*
 * Searches one column of the main form's report grid for a keyword, either as a plain substring or
 * as a regular expression, with or without case sensitivity. Each of the three buttons first
 * rejects an empty keyword, adds it to the combo box history and, when the regex box is checked,
 * builds the pattern; an invalid pattern is reported and focus returns to the combo box. Search Up
 * and Search Down then walk the rows cyclically from the current row and move the current cell to
 * the first match. Select All marks every matching row in that column and unmarks the rest.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace BelsaVan.Utilities.AspMigrator
{
	public class SearchDialog : Form
	{
		private System.Windows.Forms.Label keywordLabel;
		private System.Windows.Forms.Button searchUpButton;
		private System.Windows.Forms.Button searchDownButton;
		private System.Windows.Forms.Button selectAllButton;
		private System.Windows.Forms.CheckBox matchCaseCheck;
		private System.Windows.Forms.CheckBox regularExpressionCheck;
		private System.Windows.Forms.ComboBox keywordCombo;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Gives the handlers the report grid, whose current cell and row selection they change,
		/// and the report table, whose row count bounds the search.
		/// </summary>
		private MainForm _mainForm;

		#region Constructor and Destructor
		public SearchDialog( MainForm mainForm )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_mainForm = mainForm;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.keywordCombo = new System.Windows.Forms.ComboBox();
			this.keywordLabel = new System.Windows.Forms.Label();
			this.matchCaseCheck = new System.Windows.Forms.CheckBox();
			this.regularExpressionCheck = new System.Windows.Forms.CheckBox();
			this.searchUpButton = new System.Windows.Forms.Button();
			this.searchDownButton = new System.Windows.Forms.Button();
			this.selectAllButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// keywordCombo
			// 
			this.keywordCombo.Location = new System.Drawing.Point(80, 16);
			this.keywordCombo.Name = "keywordCombo";
			this.keywordCombo.Size = new System.Drawing.Size(264, 21);
			this.keywordCombo.TabIndex = 1;
			// 
			// keywordLabel
			// 
			this.keywordLabel.Location = new System.Drawing.Point(16, 16);
			this.keywordLabel.Name = "keywordLabel";
			this.keywordLabel.Size = new System.Drawing.Size(64, 20);
			this.keywordLabel.TabIndex = 0;
			this.keywordLabel.Text = "Search for ";
			// 
			// matchCaseCheck
			// 
			this.matchCaseCheck.Location = new System.Drawing.Point(20, 56);
			this.matchCaseCheck.Name = "matchCaseCheck";
			this.matchCaseCheck.Size = new System.Drawing.Size(152, 24);
			this.matchCaseCheck.TabIndex = 5;
			this.matchCaseCheck.Text = "Match Case";
			// 
			// regularExpressionCheck
			// 
			this.regularExpressionCheck.Location = new System.Drawing.Point(192, 56);
			this.regularExpressionCheck.Name = "regularExpressionCheck";
			this.regularExpressionCheck.Size = new System.Drawing.Size(152, 24);
			this.regularExpressionCheck.TabIndex = 6;
			this.regularExpressionCheck.Text = "Regular Expression";
			// 
			// searchUpButton
			// 
			this.searchUpButton.Location = new System.Drawing.Point(360, 13);
			this.searchUpButton.Name = "searchUpButton";
			this.searchUpButton.Size = new System.Drawing.Size(88, 23);
			this.searchUpButton.TabIndex = 2;
			this.searchUpButton.Text = "Search Up";
			this.searchUpButton.Click += new System.EventHandler(this.searchUpButton_Click);
			// 
			// searchDownButton
			// 
			this.searchDownButton.Location = new System.Drawing.Point(360, 37);
			this.searchDownButton.Name = "searchDownButton";
			this.searchDownButton.Size = new System.Drawing.Size(88, 23);
			this.searchDownButton.TabIndex = 3;
			this.searchDownButton.Text = "Search Down";
			this.searchDownButton.Click += new System.EventHandler(this.searchDownButton_Click);
			// 
			// selectAllButton
			// 
			this.selectAllButton.Location = new System.Drawing.Point(360, 61);
			this.selectAllButton.Name = "selectAllButton";
			this.selectAllButton.Size = new System.Drawing.Size(88, 23);
			this.selectAllButton.TabIndex = 4;
			this.selectAllButton.Text = "Select All";
			this.selectAllButton.Click += new System.EventHandler(this.selectAllButton_Click);
			// 
			// SearchDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(464, 95);
			this.Controls.Add(this.searchUpButton);
			this.Controls.Add(this.regularExpressionCheck);
			this.Controls.Add(this.matchCaseCheck);
			this.Controls.Add(this.keywordLabel);
			this.Controls.Add(this.keywordCombo);
			this.Controls.Add(this.searchDownButton);
			this.Controls.Add(this.selectAllButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SearchDialog";
			this.ShowInTaskbar = false;
			this.Text = "Search";
			this.ResumeLayout(false);
		}
		#endregion

		#region Public properties
		public MainForm MainForm
		{
			get { return _mainForm; }
		}

		public bool MatchCase
		{
			get { return matchCaseCheck.Checked; }
		}

		public bool UseRegularExpression
		{
			get { return regularExpressionCheck.Checked; }
		}

		public string Keyword
		{
			get { return keywordCombo.Text; }
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Inserts the keyword at the top of the history unless it is already the first item. Only
		/// the first item is compared, so a keyword further down can appear twice: with items "a",
		/// "b", storing "b" gives "b", "a", "b".
		/// </summary>
		private void StoreKeyword( string keyword )
		{
			if( keywordCombo.Items.Count == 0 || keywordCombo.Items[0].ToString() != keyword )
				keywordCombo.Items.Insert( 0, keyword );
		}
		#endregion

		#region Event handlers
		private void searchUpButton_Click(object sender, EventArgs e)
		{
			string keyword = keywordCombo.Text;
			if( keyword.Length > 0 )
			{
				StoreKeyword( keyword );

				bool useRegularExpression = regularExpressionCheck.Checked;
				bool matchCase            = matchCaseCheck.Checked;
				// Stays null unless the regex box is checked, and is only used in the branches
				// that test that same flag.
				Regex regex = null;
				// A keyword that is not a valid pattern is reported, and focus returns to the combo
				// box.
				try
				{
					if( useRegularExpression )
					{
						if( matchCase )
							regex = new Regex( keyword, RegexOptions.Compiled );
						else
							regex = new Regex( keyword, RegexOptions.Compiled | RegexOptions.IgnoreCase );
					}
				}
				catch( ArgumentException ex )
				{
					MessageBox.Show( this, ex.Message );
					keywordCombo.Select();
					return;
				}

				DataGrid reportGrid = _mainForm.reportGrid;
				int row = reportGrid.CurrentRowIndex;
				// The search is confined to the column of the current cell; other columns are
				// never examined.
				int col = reportGrid.CurrentCell.ColumnNumber;
				int rowNum = _mainForm.reportTable.Rows.Count;
				// CurrentRowIndex is -1 when the grid has no current row, and Mono's grid gives 0
				// for an empty report, so nothing is searched.
				if( row < 0 || rowNum == 0 )
				{
					MessageBox.Show( this, "No file record exists for search." );
					return;
				}

				// Starts one row above the current row and stops on returning to it, so the
				// current row is skipped. With 5 rows and current row 2, the checks run on rows 1,
				// 0, 4, 3. With a single row, -1 wraps to 0 and that row is checked once.
				int checkRow = row - 1;
				do
				{
					if( checkRow == -1 )
						checkRow = rowNum - 1;

					string checkValue = reportGrid[checkRow, col].ToString();
					if( useRegularExpression )
					{
						if( regex.IsMatch( checkValue ) )
						{
							reportGrid.CurrentCell = new DataGridCell( checkRow, col );
							return;
						}
					}
					else if( matchCase )
					{
						if( checkValue.IndexOf( keyword ) >= 0 )
						{
							reportGrid.CurrentCell = new DataGridCell( checkRow, col );
							return;
						}
					}
					else
					{
						// Case is ignored by lowering both strings before the substring search.
						if( checkValue.ToLower().IndexOf( keyword.ToLower() ) >= 0 )
						{
							reportGrid.CurrentCell = new DataGridCell( checkRow, col );
							return;
						}
					}

					// The wrap is repeated here so that the loop test compares against a valid row
					// index.
					checkRow--;
					if( checkRow == -1 )
						checkRow = rowNum - 1;
				}
				while( checkRow != row );

				// Reached only after every other row in the column failed to match; the current
				// cell is left unchanged.
				MessageBox.Show( this, "No more matches of keyword can be found." );
			}
			else
			{
				MessageBox.Show( this, "The keyword can not be empty." );
				keywordCombo.Select();
			}
		}

		/// <summary>
		/// Mirrors searchUpButton_Click, but walks downwards and wraps from the last row to row 0.
		/// </summary>
		private void searchDownButton_Click(object sender, EventArgs e)
		{
			string keyword = keywordCombo.Text;
			if( keyword.Length > 0 )
			{
				StoreKeyword( keyword );

				bool useRegularExpression = regularExpressionCheck.Checked;
				bool matchCase            = matchCaseCheck.Checked;
				Regex regex = null;
				try
				{
					if( useRegularExpression )
					{
						if( matchCase )
							regex = new Regex( keyword, RegexOptions.Compiled );
						else
							regex = new Regex( keyword, RegexOptions.Compiled | RegexOptions.IgnoreCase );
					}
				}
				catch( ArgumentException ex )
				{
					MessageBox.Show( this, ex.Message );
					keywordCombo.Select();
					return;
				}

				DataGrid reportGrid = _mainForm.reportGrid;
				int row = reportGrid.CurrentRowIndex;
				int col = reportGrid.CurrentCell.ColumnNumber;
				int rowNum = _mainForm.reportTable.Rows.Count;
				if( row < 0 || rowNum == 0 )
				{
					MessageBox.Show( this, "No file record exists for search." );
					return;
				}

				// With 5 rows and current row 2, the checks run on rows 3, 4, 0, 1. With a single
				// row, 1 equals rowNum and wraps to 0, so that row is checked.
				int checkRow = row + 1;
				do
				{
					if( checkRow == rowNum )
						checkRow = 0;

					string checkValue = reportGrid[checkRow, col].ToString();
					if( useRegularExpression )
					{
						if( regex.IsMatch( checkValue ) )
						{
							reportGrid.CurrentCell = new DataGridCell( checkRow, col );
							return;
						}
					}
					else if( matchCase )
					{
						if( checkValue.IndexOf( keyword ) >= 0 )
						{
							reportGrid.CurrentCell = new DataGridCell( checkRow, col );
							return;
						}
					}
					else
					{
						if( checkValue.ToLower().IndexOf( keyword.ToLower() ) >= 0 )
						{
							reportGrid.CurrentCell = new DataGridCell( checkRow, col );
							return;
						}
					}

					checkRow++;
					if( checkRow == rowNum )
						checkRow = 0;
				}
				while( checkRow != row );

				MessageBox.Show( this, "No more matches of keyword can be found." );
			}
			else
			{
				MessageBox.Show( this, "The keyword can not be empty." );
				keywordCombo.Select();
			}
		}

		/// <summary>
		/// Scans every row of the current column from the top and does not move the current cell.
		/// </summary>
		private void selectAllButton_Click(object sender, EventArgs e)
		{
			string keyword = keywordCombo.Text;
			if( keyword.Length > 0 )
			{
				StoreKeyword( keyword );

				bool useRegularExpression = regularExpressionCheck.Checked;
				bool matchCase            = matchCaseCheck.Checked;
				Regex regex = null;
				try
				{
					if( useRegularExpression )
					{
						if( matchCase )
							regex = new Regex( keyword, RegexOptions.Compiled );
						else
							regex = new Regex( keyword, RegexOptions.Compiled | RegexOptions.IgnoreCase );
					}
				}
				catch( ArgumentException ex )
				{
					MessageBox.Show( this, ex.Message );
					keywordCombo.Select();
					return;
				}

				DataGrid reportGrid = _mainForm.reportGrid;
				int row = reportGrid.CurrentRowIndex;
				int col = reportGrid.CurrentCell.ColumnNumber;
				int rowNum = _mainForm.reportTable.Rows.Count;
				// Although row is not used below, an empty report or a missing current row still
				// stops the selection.
				if( row < 0 || rowNum == 0 )
				{
					MessageBox.Show( this, "No file record exists for search." );
					return;
				}

				int checkRow;
				for( checkRow = 0; checkRow < rowNum; checkRow++ )
				{
					string checkValue = reportGrid[checkRow, col].ToString();
					if( useRegularExpression )
					{
						// Every row is explicitly selected or unselected, so selections left from
						// an earlier search are cleared for rows that no longer match. When
						// nothing matches, no message is shown.
						if( regex.IsMatch( checkValue ) )
							reportGrid.Select( checkRow );
						else
							reportGrid.UnSelect( checkRow );
					}
					else if( matchCase )
					{
						if( checkValue.IndexOf( keyword ) >= 0 )
							reportGrid.Select( checkRow );
						else
							reportGrid.UnSelect( checkRow );
					}
					else
					{
						if( checkValue.ToLower().IndexOf( keyword.ToLower() ) >= 0 )
							reportGrid.Select( checkRow );
						else
							reportGrid.UnSelect( checkRow );
					}
				}
			}
			else
			{
				MessageBox.Show( this, "The keyword can not be empty." );
				keywordCombo.Select();
			}
		}
		#endregion
	}
}
