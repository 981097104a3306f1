/*
 * Lets the user pick a file, runs it through DataCheckAndStore.CheckAndStore, and shows the
 * outcome in two places: the condition on the IlluminateSignal lamp and the stored size in the
 * label. A file must be loaded before anything can be written. The Write button is enabled only
 * when CheckAndStore returns true, and WriteFile writes whatever StoreArea holds at that moment.
 * Both dialogs open in the folder last used for their job, which ProjectDataSet keeps.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ProjectPRIRATIX
/* The main window: select an MP3 file, show its condition and write its stored data. */
{
	public class MainForm : System.Windows.Forms.Form
	{
		private ProjectDataSet DataSet;
		private DataCheckAndStore CheckStore;
		private IlluminateSignal Signal;
		private System.Windows.Forms.Button btnSelect;
		private System.Windows.Forms.Button btnWrite;
		private System.Windows.Forms.Label lblFile;

		/// <summary>
		/// Filled by CheckAndStore through ref, then written to disk byte for byte by WriteFile.
		/// </summary>
		private Byte[] StoreArea;
		private DataCheckAndStore.MPEGFrame Frame;

		/* Constructor. */
		public MainForm()
		{
			this.DataSet = new ProjectDataSet();
			this.CheckStore = new DataCheckAndStore();
			InitializeComponent();
		}

		/* Lay out the controls. */
		private void InitializeComponent()
		{
			this.Signal = new IlluminateSignal();
			this.btnSelect = new System.Windows.Forms.Button();
			this.btnWrite = new System.Windows.Forms.Button();
			this.lblFile = new System.Windows.Forms.Label();
			this.SuspendLayout();

			this.Signal.Location = new System.Drawing.Point(8, 8);
			this.Signal.Name = "Signal";

			this.btnSelect.Location = new System.Drawing.Point(144, 8);
			this.btnSelect.Name = "btnSelect";
			this.btnSelect.Size = new System.Drawing.Size(96, 24);
			this.btnSelect.Text = "Select";
			this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);

			this.btnWrite.Enabled = false;
			this.btnWrite.Location = new System.Drawing.Point(144, 40);
			this.btnWrite.Name = "btnWrite";
			this.btnWrite.Size = new System.Drawing.Size(96, 24);
			this.btnWrite.Text = "Write";
			this.btnWrite.Click += new System.EventHandler(this.btnWrite_Click);

			this.lblFile.Location = new System.Drawing.Point(8, 144);
			this.lblFile.Name = "lblFile";
			this.lblFile.Size = new System.Drawing.Size(232, 40);

			this.ClientSize = new System.Drawing.Size(248, 192);
			this.Controls.Add(this.Signal);
			this.Controls.Add(this.btnSelect);
			this.Controls.Add(this.btnWrite);
			this.Controls.Add(this.lblFile);
			this.Name = "MainForm";
			this.Text = "PRIRATIX";
			this.ResumeLayout(false);
		}

		private void btnSelect_Click(object sender, System.EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog()) {
				dlg.InitialDirectory = this.DataSet.strSelectFolder;
				dlg.Filter = "MP3 files (*.mp3)|*.mp3|All files (*.*)|*.*";
				if (dlg.ShowDialog(this) == DialogResult.OK) {
					LoadFile(dlg.FileName);
				}
			}
		}

		private void btnWrite_Click(object sender, System.EventArgs e)
		{
			using (SaveFileDialog dlg = new SaveFileDialog()) {
				dlg.InitialDirectory = this.DataSet.strWriteFolder;
				if (dlg.ShowDialog(this) == DialogResult.OK) {
					WriteFile(dlg.FileName);
				}
			}
		}

		/* Check the file, store its data and show the outcome. */
		public void LoadFile(string strFilePath)
		{
			this.DataSet.strSelectFolder = Path.GetDirectoryName(strFilePath);
			// The lamp shows cdRead while the check runs, and is then replaced by the condition
			// the check leaves in Frame.
			this.Signal.SetCondition(IlluminateSignal.Condition.cdRead);
			// A new Frame for each load keeps values from the previous file out of this result.
			this.Frame = new DataCheckAndStore.MPEGFrame();
			// Write is enabled only when the check returns true, so a refused file turns it off
			// again.
			this.btnWrite.Enabled = this.CheckStore.CheckAndStore(strFilePath, ref this.StoreArea, ref this.Frame);
			this.Signal.SetCondition(this.Frame.Condition);
			this.lblFile.Text = Path.GetFileName(strFilePath) + ": " + this.Frame.iFrameSize + " bytes";
		}

		/* Write the stored data as it is. */
		public void WriteFile(string strFilePath)
		{
			File.WriteAllBytes(strFilePath, this.StoreArea);
			// The folder is saved only after the write returns; if WriteAllBytes throws, the
			// previous folder stays.
			this.DataSet.strWriteFolder = Path.GetDirectoryName(strFilePath);
		}
	}
}
