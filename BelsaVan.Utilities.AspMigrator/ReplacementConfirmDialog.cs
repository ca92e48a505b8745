/*
 * Asks the user whether an existing file should be replaced by another, in a fixed-size modal
 * dialog with Yes, No and Retry buttons. A caller passes both paths to
 * ShowReplacementConfirmation, which writes them into the two labels, shows the dialog and returns
 * the DialogResult of the button pressed.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace BelsaVan.Utilities.AspMigrator
{
	public class ReplacementConfirmDialog : Form
	{
		private System.Windows.Forms.Button yesButton;
		private System.Windows.Forms.Button noButton;
		private System.Windows.Forms.Button retryButton;
		private System.Windows.Forms.Label existenceLabel;
		private System.Windows.Forms.Label replacementLabel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Only handed back through the MainForm property; nothing else in this class reads it.
		/// </summary>
		private MainForm _mainForm;

		#region Constructor and Destructor
		public ReplacementConfirmDialog( MainForm mainForm )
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
			this.existenceLabel = new System.Windows.Forms.Label();
			this.replacementLabel = new System.Windows.Forms.Label();
			this.yesButton = new System.Windows.Forms.Button();
			this.noButton = new System.Windows.Forms.Button();
			this.retryButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// existenceLabel
			// 
			this.existenceLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.existenceLabel.Location = new System.Drawing.Point(25, 16);
			this.existenceLabel.Name = "existenceLabel";
			this.existenceLabel.Size = new System.Drawing.Size(432, 40);
			this.existenceLabel.TabIndex = 0;
			this.existenceLabel.Text = "File \'<FilePath>\' already exits.";
			// 
			// replacementLabel
			// 
			this.replacementLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.replacementLabel.Location = new System.Drawing.Point(25, 64);
			this.replacementLabel.Name = "replacementLabel";
			this.replacementLabel.Size = new System.Drawing.Size(432, 40);
			this.replacementLabel.TabIndex = 1;
			this.replacementLabel.Text = "Would you like to replace it with \'<FilePath>\'?";
			// 
			// yesButton
			// 
			this.yesButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom));
			this.yesButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.yesButton.Location = new System.Drawing.Point(100, 120);
			this.yesButton.Name = "yesButton";
			this.yesButton.TabIndex = 2;
			this.yesButton.Text = "Yes";
			// 
			// noButton
			// 
			this.noButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom));
			this.noButton.DialogResult = System.Windows.Forms.DialogResult.No;
			this.noButton.Location = new System.Drawing.Point(196, 120);
			this.noButton.Name = "noButton";
			this.noButton.TabIndex = 2;
			this.noButton.Text = "No";
			// 
			// retryButton
			// 
			this.retryButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom));
			this.retryButton.DialogResult = System.Windows.Forms.DialogResult.Retry;
			this.retryButton.Location = new System.Drawing.Point(292, 120);
			this.retryButton.Name = "retryButton";
			this.retryButton.TabIndex = 2;
			this.retryButton.Text = "Retry";
			// 
			// ReplacementConfirmDialog
			// 
			this.AcceptButton = this.retryButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.noButton;
			this.ClientSize = new System.Drawing.Size(482, 159);
			this.Controls.Add(this.yesButton);
			this.Controls.Add(this.replacementLabel);
			this.Controls.Add(this.existenceLabel);
			this.Controls.Add(this.noButton);
			this.Controls.Add(this.retryButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ReplacementConfirmDialog";
			this.ShowInTaskbar = false;
			this.Text = "Confirm File Replacement";
			this.ResumeLayout(false);
		}
		#endregion

		#region Public properties
		public MainForm MainForm
		{
			get { return _mainForm; }
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Both labels are rewritten on each call, so one instance can be reused for many files.
		/// Enter returns Retry and Escape returns No, because those buttons are the accept and
		/// cancel buttons.
		/// </summary>
		public DialogResult ShowReplacementConfirmation( IWin32Window owner, string existingFile, string replacementFile )
		{
			existenceLabel.Text   = "File '" + existingFile + "' already exists.";
			replacementLabel.Text = "Would you like to replace it with '" + replacementFile + "'?";
			return ShowDialog( owner );
		}
		#endregion
	}
}
