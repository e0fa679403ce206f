/*
 * A three-tab window that drives a CpuClocker from a timer and edits the settings held in
 * Config.ConfigManager. On load it creates the clocker, copies the stored settings into the
 * Settings tab and starts the timer. Each tick runs one clocking pass, then shows the state, clock
 * and load readings. Save writes the controls back to the store, persists it and has the clocker
 * reread it. Cancel reloads the controls from the store, dropping unsaved edits.
 */
namespace OmapScaler
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Each Tick runs a clocking pass as well as refreshing the display, so the Interval (in
		/// ms) is also the clocking period.
		/// </summary>
		private System.Windows.Forms.Timer formTimer;
		private System.Windows.Forms.TabPage tabMain;
		private System.Windows.Forms.Label lblCpuLoad;
		private System.Windows.Forms.ProgressBar pbCurrentLoad;
		private System.Windows.Forms.TabPage tabSettings;
		private System.Windows.Forms.NumericUpDown numericUpDownUnderclockFreq;
		private System.Windows.Forms.NumericUpDown numericUpDownOverclockFreq;
		private System.Windows.Forms.Button buttonSettingsSave;
		private System.Windows.Forms.CheckBox checkBoxUnderclock;
		private System.Windows.Forms.CheckBox checkBoxOverclock;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		/// <summary>
		/// No Minimum or Maximum is set on this or the underclock load box, so both keep the
		/// default range of 0 to 100.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numericUpDownOverclockLoad;
		private System.Windows.Forms.NumericUpDown numericUpDownUnderclockLoad;
		private System.Windows.Forms.NumericUpDown numericUpDownDefaultFreq;
		private System.Windows.Forms.NumericUpDown numericUpDownUpdatePeriod;
		private System.Windows.Forms.NumericUpDown numericUpDownClockThreshold;
		private System.Windows.Forms.TabPage tabAbout;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Button buttonConfigCancel;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label lblCpuSpeed;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label20;
		/// <summary>
		/// Minimum is 1 with the default Maximum of 100, so the step can never be zero.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numericUpDownMaxClockStep;
		private System.Windows.Forms.Label lblCurrentState;

		// Member variables
		CpuClocker cpu;

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		static void Main()
		{
			Application.Run(new MainForm());
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.formTimer = new System.Windows.Forms.Timer();
			this.tabMain = new System.Windows.Forms.TabPage();
			this.label18 = new System.Windows.Forms.Label();
			this.lblCpuSpeed = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.lblCpuLoad = new System.Windows.Forms.Label();
			this.pbCurrentLoad = new System.Windows.Forms.ProgressBar();
			this.lblCurrentState = new System.Windows.Forms.Label();
			this.tabSettings = new System.Windows.Forms.TabPage();
			this.buttonConfigCancel = new System.Windows.Forms.Button();
			this.label12 = new System.Windows.Forms.Label();
			this.numericUpDownClockThreshold = new System.Windows.Forms.NumericUpDown();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.numericUpDownUpdatePeriod = new System.Windows.Forms.NumericUpDown();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.numericUpDownDefaultFreq = new System.Windows.Forms.NumericUpDown();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.numericUpDownUnderclockLoad = new System.Windows.Forms.NumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.numericUpDownOverclockLoad = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.numericUpDownUnderclockFreq = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownOverclockFreq = new System.Windows.Forms.NumericUpDown();
			this.buttonSettingsSave = new System.Windows.Forms.Button();
			this.checkBoxUnderclock = new System.Windows.Forms.CheckBox();
			this.checkBoxOverclock = new System.Windows.Forms.CheckBox();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabAbout = new System.Windows.Forms.TabPage();
			this.label16 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.label19 = new System.Windows.Forms.Label();
			this.numericUpDownMaxClockStep = new System.Windows.Forms.NumericUpDown();
			this.label20 = new System.Windows.Forms.Label();
			// 
			// formTimer
			// 
			this.formTimer.Interval = 1000;
			this.formTimer.Tick += new System.EventHandler(this.formTimer_Tick);
			// 
			// tabMain
			// 
			this.tabMain.Controls.Add(this.label18);
			this.tabMain.Controls.Add(this.lblCpuSpeed);
			this.tabMain.Controls.Add(this.label17);
			this.tabMain.Controls.Add(this.lblCpuLoad);
			this.tabMain.Controls.Add(this.pbCurrentLoad);
			this.tabMain.Controls.Add(this.lblCurrentState);
			this.tabMain.Location = new System.Drawing.Point(4, 22);
			this.tabMain.Size = new System.Drawing.Size(227, 263);
			this.tabMain.Text = "Main";
			// 
			// label18
			// 
			this.label18.Location = new System.Drawing.Point(185, 90);
			this.label18.Size = new System.Drawing.Size(29, 20);
			this.label18.Text = "MHz";
			// 
			// lblCpuSpeed
			// 
			this.lblCpuSpeed.Location = new System.Drawing.Point(135, 90);
			this.lblCpuSpeed.Size = new System.Drawing.Size(42, 20);
			// 
			// label17
			// 
			this.label17.Location = new System.Drawing.Point(32, 70);
			this.label17.Text = "Current state:";
			// 
			// lblCpuLoad
			// 
			this.lblCpuLoad.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular);
			this.lblCpuLoad.Location = new System.Drawing.Point(1, 8);
			this.lblCpuLoad.Size = new System.Drawing.Size(225, 20);
			this.lblCpuLoad.Text = "CpuLoad";
			this.lblCpuLoad.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pbCurrentLoad
			// 
			this.pbCurrentLoad.Location = new System.Drawing.Point(32, 32);
			this.pbCurrentLoad.Size = new System.Drawing.Size(160, 20);
			// 
			// lblCurrentState
			// 
			this.lblCurrentState.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblCurrentState.Location = new System.Drawing.Point(32, 90);
			this.lblCurrentState.Text = "Default clock";
			// 
			// tabSettings
			// 
			this.tabSettings.Controls.Add(this.label20);
			this.tabSettings.Controls.Add(this.numericUpDownMaxClockStep);
			this.tabSettings.Controls.Add(this.label19);
			this.tabSettings.Controls.Add(this.buttonConfigCancel);
			this.tabSettings.Controls.Add(this.label12);
			this.tabSettings.Controls.Add(this.numericUpDownClockThreshold);
			this.tabSettings.Controls.Add(this.label11);
			this.tabSettings.Controls.Add(this.label10);
			this.tabSettings.Controls.Add(this.numericUpDownUpdatePeriod);
			this.tabSettings.Controls.Add(this.label9);
			this.tabSettings.Controls.Add(this.label8);
			this.tabSettings.Controls.Add(this.numericUpDownDefaultFreq);
			this.tabSettings.Controls.Add(this.label7);
			this.tabSettings.Controls.Add(this.label6);
			this.tabSettings.Controls.Add(this.numericUpDownUnderclockLoad);
			this.tabSettings.Controls.Add(this.label5);
			this.tabSettings.Controls.Add(this.label4);
			this.tabSettings.Controls.Add(this.label3);
			this.tabSettings.Controls.Add(this.label2);
			this.tabSettings.Controls.Add(this.numericUpDownOverclockLoad);
			this.tabSettings.Controls.Add(this.label1);
			this.tabSettings.Controls.Add(this.numericUpDownUnderclockFreq);
			this.tabSettings.Controls.Add(this.numericUpDownOverclockFreq);
			this.tabSettings.Controls.Add(this.buttonSettingsSave);
			this.tabSettings.Controls.Add(this.checkBoxUnderclock);
			this.tabSettings.Controls.Add(this.checkBoxOverclock);
			this.tabSettings.Location = new System.Drawing.Point(4, 22);
			this.tabSettings.Size = new System.Drawing.Size(227, 263);
			this.tabSettings.Text = "Settings";
			// 
			// buttonConfigCancel
			// 
			this.buttonConfigCancel.Location = new System.Drawing.Point(6, 240);
			this.buttonConfigCancel.Size = new System.Drawing.Size(79, 18);
			this.buttonConfigCancel.Text = "Cancel";
			this.buttonConfigCancel.Click += new System.EventHandler(this.buttonConfigCancel_Click);
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(175, 210);
			this.label12.Size = new System.Drawing.Size(44, 20);
			this.label12.Text = "periods";
			// 
			// numericUpDownClockThreshold
			// 
			this.numericUpDownClockThreshold.Location = new System.Drawing.Point(105, 206);
			this.numericUpDownClockThreshold.Maximum = new decimal(new int[] {
																				 10,
																				 0,
																				 0,
																				 0});
			this.numericUpDownClockThreshold.Minimum = new decimal(new int[] {
																				 1,
																				 0,
																				 0,
																				 0});
			this.numericUpDownClockThreshold.Size = new System.Drawing.Size(65, 20);
			this.numericUpDownClockThreshold.Value = new decimal(new int[] {
																			   10,
																			   0,
																			   0,
																			   0});
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(17, 210);
			this.label11.Text = "Clock threshold";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(175, 182);
			this.label10.Size = new System.Drawing.Size(29, 20);
			this.label10.Text = "ms";
			// 
			// numericUpDownUpdatePeriod
			// 
			this.numericUpDownUpdatePeriod.Increment = new decimal(new int[] {
																				 100,
																				 0,
																				 0,
																				 0});
			this.numericUpDownUpdatePeriod.Location = new System.Drawing.Point(105, 178);
			this.numericUpDownUpdatePeriod.Maximum = new decimal(new int[] {
																			   10000,
																			   0,
																			   0,
																			   0});
			this.numericUpDownUpdatePeriod.Minimum = new decimal(new int[] {
																			   500,
																			   0,
																			   0,
																			   0});
			this.numericUpDownUpdatePeriod.Size = new System.Drawing.Size(65, 20);
			this.numericUpDownUpdatePeriod.Value = new decimal(new int[] {
																			 5000,
																			 0,
																			 0,
																			 0});
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(17, 182);
			this.label9.Text = "Update period";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(175, 130);
			this.label8.Size = new System.Drawing.Size(29, 20);
			this.label8.Text = "MHz";
			// 
			// numericUpDownDefaultFreq
			// 
			this.numericUpDownDefaultFreq.Location = new System.Drawing.Point(105, 126);
			this.numericUpDownDefaultFreq.Maximum = new decimal(new int[] {
																			  300,
																			  0,
																			  0,
																			  0});
			this.numericUpDownDefaultFreq.Minimum = new decimal(new int[] {
																			  50,
																			  0,
																			  0,
																			  0});
			this.numericUpDownDefaultFreq.Size = new System.Drawing.Size(65, 20);
			this.numericUpDownDefaultFreq.Value = new decimal(new int[] {
																			50,
																			0,
																			0,
																			0});
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(17, 130);
			this.label7.Size = new System.Drawing.Size(79, 20);
			this.label7.Text = "Default speed";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(175, 98);
			this.label6.Size = new System.Drawing.Size(48, 20);
			this.label6.Text = "% load";
			// 
			// numericUpDownUnderclockLoad
			// 
			this.numericUpDownUnderclockLoad.Location = new System.Drawing.Point(105, 94);
			this.numericUpDownUnderclockLoad.Size = new System.Drawing.Size(65, 20);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(35, 98);
			this.label5.Size = new System.Drawing.Size(49, 20);
			this.label5.Text = "below";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(175, 69);
			this.label4.Size = new System.Drawing.Size(29, 20);
			this.label4.Text = "MHz";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(175, 38);
			this.label3.Size = new System.Drawing.Size(48, 20);
			this.label3.Text = "% load";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(175, 9);
			this.label2.Size = new System.Drawing.Size(29, 20);
			this.label2.Text = "MHz";
			// 
			// numericUpDownOverclockLoad
			// 
			this.numericUpDownOverclockLoad.Location = new System.Drawing.Point(105, 34);
			this.numericUpDownOverclockLoad.Size = new System.Drawing.Size(65, 20);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(35, 38);
			this.label1.Size = new System.Drawing.Size(49, 20);
			this.label1.Text = "above";
			// 
			// numericUpDownUnderclockFreq
			// 
			this.numericUpDownUnderclockFreq.Location = new System.Drawing.Point(105, 66);
			this.numericUpDownUnderclockFreq.Maximum = new decimal(new int[] {
																				 300,
																				 0,
																				 0,
																				 0});
			this.numericUpDownUnderclockFreq.Minimum = new decimal(new int[] {
																				 50,
																				 0,
																				 0,
																				 0});
			this.numericUpDownUnderclockFreq.Size = new System.Drawing.Size(65, 20);
			this.numericUpDownUnderclockFreq.Value = new decimal(new int[] {
																			   200,
																			   0,
																			   0,
																			   0});
			// 
			// numericUpDownOverclockFreq
			// 
			this.numericUpDownOverclockFreq.Location = new System.Drawing.Point(105, 6);
			this.numericUpDownOverclockFreq.Maximum = new decimal(new int[] {
																				300,
																				0,
																				0,
																				0});
			this.numericUpDownOverclockFreq.Minimum = new decimal(new int[] {
																				50,
																				0,
																				0,
																				0});
			this.numericUpDownOverclockFreq.Size = new System.Drawing.Size(65, 20);
			this.numericUpDownOverclockFreq.Value = new decimal(new int[] {
																			  200,
																			  0,
																			  0,
																			  0});
			// 
			// buttonSettingsSave
			// 
			this.buttonSettingsSave.Location = new System.Drawing.Point(142, 240);
			this.buttonSettingsSave.Size = new System.Drawing.Size(79, 18);
			this.buttonSettingsSave.Text = "Save";
			this.buttonSettingsSave.Click += new System.EventHandler(this.buttonSettingsSave_Click);
			// 
			// checkBoxUnderclock
			// 
			this.checkBoxUnderclock.Location = new System.Drawing.Point(20, 66);
			this.checkBoxUnderclock.Text = "Underclock";
			// 
			// checkBoxOverclock
			// 
			this.checkBoxOverclock.Location = new System.Drawing.Point(20, 6);
			this.checkBoxOverclock.Text = "Overclock";
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabMain);
			this.tabControl1.Controls.Add(this.tabSettings);
			this.tabControl1.Controls.Add(this.tabAbout);
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(235, 289);
			// 
			// tabAbout
			// 
			this.tabAbout.Controls.Add(this.label16);
			this.tabAbout.Controls.Add(this.label15);
			this.tabAbout.Controls.Add(this.label14);
			this.tabAbout.Controls.Add(this.label13);
			this.tabAbout.Location = new System.Drawing.Point(4, 22);
			this.tabAbout.Size = new System.Drawing.Size(227, 263);
			this.tabAbout.Text = "About";
			// 
			// label16
			// 
			this.label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.25F, System.Drawing.FontStyle.Bold);
			this.label16.Location = new System.Drawing.Point(28, 101);
			this.label16.Size = new System.Drawing.Size(186, 20);
			this.label16.Text = "http://www.scalerauthor.example";
			// 
			// label15
			// 
			this.label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.25F, System.Drawing.FontStyle.Bold);
			this.label15.Location = new System.Drawing.Point(40, 20);
			this.label15.Size = new System.Drawing.Size(149, 21);
			this.label15.Text = "OmapScaler v0.1";
			// 
			// label14
			// 
			this.label14.Location = new System.Drawing.Point(42, 44);
			this.label14.Size = new System.Drawing.Size(177, 24);
			this.label14.Text = "by Sam Carter";
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(36, 36);
			this.label13.Size = new System.Drawing.Size(0, 2);
			this.label13.Text = "label13";
			// 
			// label19
			// 
			this.label19.Location = new System.Drawing.Point(17, 156);
			this.label19.Text = "Max clock step";
			// 
			// numericUpDownMaxClockStep
			// 
			this.numericUpDownMaxClockStep.Location = new System.Drawing.Point(105, 152);
			this.numericUpDownMaxClockStep.Minimum = new decimal(new int[] {
																			   1,
																			   0,
																			   0,
																			   0});
			this.numericUpDownMaxClockStep.Size = new System.Drawing.Size(65, 20);
			this.numericUpDownMaxClockStep.Value = new decimal(new int[] {
																			 1,
																			 0,
																			 0,
																			 0});
			// 
			// label20
			// 
			this.label20.Location = new System.Drawing.Point(175, 156);
			this.label20.Size = new System.Drawing.Size(29, 20);
			this.label20.Text = "MHz";
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(234, 288);
			this.Controls.Add(this.tabControl1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Text = "OmapScaler";
			this.Load += new System.EventHandler(this.MainForm_Load);
		}
		#endregion

		/// <summary>
		/// Startup procedure for the application.
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// The clocker must exist before the timer is enabled, because every tick calls into
			// it.
			cpu = new CpuClocker();
			// Settings load before the timer starts, so the first tick already uses the stored
			// poll period rather than the 1000 ms designer value. A stored value outside a box's
			// Minimum/Maximum makes the Value assignment throw.
			loadSettings();
			formTimer.Enabled = true;

		}

		/// <summary>
		/// Triggered when the main form timer interval elapses
		/// </summary>
		private void formTimer_Tick(object sender, System.EventArgs e)
		{
			updateDisplay();
		}

		/// <summary>
		/// clockCpu runs first so that the state, clock and loads shown come from the pass just
		/// made.
		/// </summary>
		private void updateDisplay()
		{
			// First call the main clocking routine
			cpu.clockCpu();

			// Cpu state - alter colours
			switch(cpu.getCurrentState())
			{
				// A state matching none of these cases leaves the label's text and colour as they
				// were.
				case CpuClocker.UNDERCLOCKED:
					lblCurrentState.Text = "Underclocked";
					lblCurrentState.ForeColor = Color.Green;
					break;
				case CpuClocker.DEFAULT_CLOCK:
					lblCurrentState.Text = "Default clock";
					lblCurrentState.ForeColor = Color.Black;
					break;
				case CpuClocker.OVERCLOCKED:
					lblCurrentState.Text = "Overclocked";
					lblCurrentState.ForeColor = Color.Red;
					break;
			}
			
			// Cpu clock
			lblCpuSpeed.Text = cpu.getCurrentClock().ToString();

			// Cpu loads - show all the numbers of more than one cpu
			ArrayList loadValues = cpu.getLoadValues();
			// Each load value is appended after a space, so values 30 and 70 give " 30 70". An
			// empty list leaves the label blank.
			lblCpuLoad.Text = "";
			for(int i=0; i<loadValues.Count; i++)
				lblCpuLoad.Text = lblCpuLoad.Text + " "  + loadValues[i].ToString();
			
			// Progress bar shows total average load
			pbCurrentLoad.Value = (int)Math.Round(cpu.getCurrentLoad());
		}

		private void loadSettings()
		{
			numericUpDownOverclockFreq.Value = Config.ConfigManager.overclockFreq;
			numericUpDownUnderclockFreq.Value = Config.ConfigManager.underclockFreq;
			numericUpDownOverclockLoad.Value = Config.ConfigManager.ocLoad;
			numericUpDownUnderclockLoad.Value = Config.ConfigManager.ucLoad;
			numericUpDownDefaultFreq.Value = Config.ConfigManager.defaultFreq;
			numericUpDownUpdatePeriod.Value = Config.ConfigManager.pollPeriod;
			numericUpDownClockThreshold.Value = Config.ConfigManager.clockThresh;
			numericUpDownMaxClockStep.Value = Config.ConfigManager.maxClockStep;
			checkBoxOverclock.Checked = Config.ConfigManager.overclockEnabled;
			checkBoxUnderclock.Checked = Config.ConfigManager.underclockEnabled;
			// The interval is set here too, so Cancel also restores the period in use.
			formTimer.Interval = Config.ConfigManager.pollPeriod;
		}

		private void buttonSettingsSave_Click(object sender, System.EventArgs e)
		{
			// The boxes show no decimal places, so the casts drop nothing in normal use.
			Config.ConfigManager.overclockFreq = (int)numericUpDownOverclockFreq.Value;
			Config.ConfigManager.underclockFreq = (int)numericUpDownUnderclockFreq.Value;
			Config.ConfigManager.ocLoad = (int)numericUpDownOverclockLoad.Value;
			Config.ConfigManager.ucLoad = (int)numericUpDownUnderclockLoad.Value;
			Config.ConfigManager.defaultFreq = (int)numericUpDownDefaultFreq.Value;
			Config.ConfigManager.pollPeriod = (int)numericUpDownUpdatePeriod.Value;
			Config.ConfigManager.clockThresh = (int)numericUpDownClockThreshold.Value;
			Config.ConfigManager.maxClockStep = (int)numericUpDownMaxClockStep.Value;
			Config.ConfigManager.overclockEnabled = checkBoxOverclock.Checked;
			Config.ConfigManager.underclockEnabled = checkBoxUnderclock.Checked;
			// The store is filled and saved before the clocker rereads its settings, so the reread
			// sees the new values.
			Config.ConfigManager.Save();
			cpu.readConfigSettings();
			// Applies a changed poll period straight away, without a restart.
			formTimer.Interval = Config.ConfigManager.pollPeriod;
		}

		private void buttonConfigCancel_Click(object sender, System.EventArgs e)
		{
			// Only Save writes to the store, so reloading from it restores the last saved values.
			loadSettings();
		}

	}
}
