/*
 * Drives the main form on a scanned test site. The tests step through matches with the search
 * dialog, then open the reference viewer on default.asp to check its lists, selection syncing, and
 * back and forward navigation. The form, the site path and the control lookup come from the
 * SiteTests base. The constructor fills the folder box and clicks Scan before each test. Checks
 * that must run while a modal window is open are posted with BeginInvoke and run from that
 * window's message loop.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using BelsaVan.Utilities.AspMigrator;
using Xunit;

namespace BelsaVan.Tests
{
	public class FormTests : SiteTests
	{
		public FormTests()
		{
			_form.Show();
			Site.Find<TextBox>(_form, "siteFolderText").Text = _site;
			Site.Find<Button>(_form, "scanButton").PerformClick();
		}

		[Fact]
		public void SearchFindsDownAndUpWithWrapAndSelectsAll()
		{
			DataGrid grid = _form.reportGrid;
			// Column 2 is File Name, and the search starts after row 0.
			grid.CurrentCell = new DataGridCell(0, 2);
			SearchDialog search = _form.searchDialog;
			search.Show(_form);
			Site.Find<ComboBox>(search, "keywordCombo").Text = "DE";

			// Rows: about, default, detail, logo, header, style, page.
			Button down = Site.Find<Button>(search, "searchDownButton");
			// DE matches default, detail and header ignoring case, so four steps down visit rows
			// 1, 2 and 4 and then wrap to 1. One step up from 1 wraps round to 4.
			int[] found = Enumerable.Range(0, 4).Select(i => {down.PerformClick(); return grid.CurrentRowIndex;}).ToArray();
			Assert.Equal(new[] {1, 2, 4, 1}, found);
			Site.Find<Button>(search, "searchUpButton").PerformClick();
			Assert.Equal(new DataGridCell(4, 2), grid.CurrentCell);

			Site.Find<CheckBox>(search, "regularExpressionCheck").Checked = true;
			Site.Find<ComboBox>(search, "keywordCombo").Text = "^d";
			Site.Find<Button>(search, "selectAllButton").PerformClick();
			Assert.Equal(new[] {1, 2}, Enumerable.Range(0, 7).Where(grid.IsSelected));
			// Each keyword used is added to the list, newest first.
			Assert.Equal(new object[] {"^d", "DE"}, Site.Find<ComboBox>(search, "keywordCombo").Items.Cast<object>());

			// A pattern that does not parse is shown in a message box, and the current cell stays.
			Form shown = null;
			// The message box is modal, so the close is queued and runs from the box's own loop,
			// which lets PerformClick return.
			_form.BeginInvoke(new MethodInvoker(delegate
			{
				shown = Application.OpenForms.Cast<Form>().Last();
				shown.Close();
			}));
			Site.Find<ComboBox>(search, "keywordCombo").Text = "a(b";
			down.PerformClick();
			Assert.Contains("MessageBox", shown.GetType().Name);
			Assert.Equal(new DataGridCell(4, 2), grid.CurrentCell);
			search.Hide();
		}

		[Fact]
		public void ReferenceViewerShowsRelatedFilesAndNavigates()
		{
			MainForm.FileRecord home = _form.migrator.GetExistingFileRecord(_site + "default.asp");
			ReferenceViewer viewer = _form.referenceViewer;
			Label label = Site.Find<Label>(viewer, "filePathLabel");
			ExceptionDispatchInfo failure = null;
			viewer.VisibleChanged += delegate
			{
				if (viewer.Visible)
					viewer.BeginInvoke(new MethodInvoker(delegate
					{
						try
						{
							Assert.Equal(home.FilePath, label.Text);
							DataGrid referenced = Site.Find<DataGrid>(viewer, "referencedFilesGrid");
							// Column 2 is File Name, and the list holds each referenced file once.
							Assert.Equal(new[] {"about", "detail", "logo"}, ((DataView)referenced.DataSource).Cast<DataRowView>().Select(r => r[2]));
							Assert.Equal(2, ((DataView)Site.Find<DataGrid>(viewer, "referencingFilesGrid").DataSource).Count);
							Assert.Equal("detail.asp?id=<%=id%>&amp;y=2", Site.Find<ListBox>(viewer, "parsedUrlsList").Items[2]);
							// An item is the referring file's path, a tab, and the URL text as
							// written. Default.asp resolves to default.asp because paths compare
							// ignoring case.
							Assert.Equal(_site + "about.asp\tDefault.asp", Site.Find<ListBox>(viewer, "referencingUrlsList").Items[0]);

							// An empty grid takes the focus.
							Site.Find<TabControl>(viewer, "referenceTabs").SelectedIndex = 2;
							Assert.True(Site.Find<DataGrid>(viewer, "includingFilesGrid").Focus());

							// Synchronize Selection selects the same files in the report.
							Site.Find<TabControl>(viewer, "referenceTabs").SelectedIndex = 1;
							referenced.Select(0);
							referenced.Select(2);
							Site.Find<Button>(viewer, "selectButton").PerformClick();
							// Rows 0 and 2 of the referenced grid are about and logo, which are
							// rows 0 and 3 of the report.
							Assert.Equal(new[] {0, 3}, Enumerable.Range(0, 7).Where(_form.reportGrid.IsSelected));

							typeof(ReferenceViewer).GetMethod("includedFilesGrid_DoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewer, new object[] {null, EventArgs.Empty});
							Assert.Equal(_site + "inc/header.inc", label.Text);
							Assert.Equal(2, Site.Find<ListBox>(viewer, "includingIncludeBlocksList").Items.Count);
							Site.Find<Button>(viewer, "backButton").PerformClick();
							Assert.Equal(home.FilePath, label.Text);
							Site.Find<Button>(viewer, "forwardButton").PerformClick();
							Assert.Equal(_site + "inc/header.inc", label.Text);
						}
						catch (Exception e)
						{
							// The failure is captured here rather than thrown, then rethrown with
							// its stack on the test's thread once ShowReferences returns.
							failure = ExceptionDispatchInfo.Capture(e);
						}
						viewer.Close();
					}));
			};

			viewer.ShowReferences(_form, home);

			if (failure != null)
				failure.Throw();
		}
	}
}
