/*
 * Drives a real MainForm through its private controls, read by reflection with Helpers.Field, and
 * checks what the window shows and stores. xUnit builds a new instance of the class for each test,
 * so each test gets its own form. Most tests first write config.xml with Helpers.Store or clear it
 * with Helpers.FreshConfig, so the form reads those settings when shown. Timer ticks need the
 * message loop, which these tests run through Helpers.PumpUntil while waiting for the state they
 * expect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OmapScaler.Config;
using Xunit;

namespace OmapScaler.Tests
{
	// What the program does, through MainForm as Main opens it.
	public class MainFormTests : IDisposable
	{
		/// <summary>
		/// Nothing shows this form until a test calls Show.
		/// </summary>
		readonly MainForm form = new MainForm();

		public void Dispose()
		{
			// The timer is stopped first, so no further ticks reach the form while it is disposed
			// or afterwards.
			Helpers.Field<Timer>(form, "formTimer").Enabled = false;
			form.Dispose();
		}

		T Get<T>(string name)
		{
			return Helpers.Field<T>(form, name);
		}

		void ShowTab(string name)
		{
			Get<TabControl>("tabControl1").SelectedTab = Get<TabPage>(name);
		}

		// The eight settings' controls, in the order of Helpers.Store's values and of the keys.
		static readonly string[] controls = { "numericUpDownOverclockLoad", "numericUpDownUnderclockLoad", "numericUpDownClockThreshold",
			"numericUpDownMaxClockStep", "numericUpDownDefaultFreq", "numericUpDownOverclockFreq", "numericUpDownUnderclockFreq", "numericUpDownUpdatePeriod" };
		/// <summary>
		/// Keys line up index by index with controls, so each saved control value can be compared
		/// with the stored string at the same index.
		/// </summary>
		static readonly string[] keys = { ConfigManager.OVERCLOCK_LOAD, ConfigManager.UNDERCLOCK_LOAD, ConfigManager.CLOCK_THRESHOLD,
			ConfigManager.MAX_CLOCK_STEP, ConfigManager.DEFAULT_CLOCK_FREQ, ConfigManager.OVERCLOCK_FREQ, ConfigManager.UNDERCLOCK_FREQ, ConfigManager.POLL_PERIOD };

		int[] SettingsShown()
		{
			return controls.Select(name => (int)Get<NumericUpDown>(name).Value).ToArray();
		}

		[Fact]
		public void StartOpensTheTabsWithTheIconAndCreatesConfig()
		{
			Helpers.FreshConfig();
			form.Show();
			Assert.Equal("OmapScaler", form.Text);
			Assert.Equal(new[] { "Main", "Settings", "About" }, Get<TabControl>("tabControl1").TabPages.Cast<TabPage>().Select(page => page.Text));
			Assert.NotNull(form.Icon);
			Assert.True(File.Exists(Helpers.ConfigFile));
		}

		[Fact]
		public void EachTickShowsTheLoadsAndTheNewestInTheProgressBar()
		{
			Helpers.Store(100, 0, 10, 50, 200, 200, 200);
			form.Show();
			Label lblCpuLoad = Get<Label>("lblCpuLoad");
			// The label reads a space, the first load, a space and the second load, so splitting
			// on spaces gives an empty first part plus the two values: three parts in all.
			Assert.True(Helpers.PumpUntil(() => lblCpuLoad.Text.Split(' ').Length == 3));
			ArrayList loads = Get<CpuClocker>("cpu").getLoadValues();
			Assert.Equal(" " + loads[0] + " " + loads[1], lblCpuLoad.Text);
			Assert.InRange((double)loads[1], 0, 100);
			// The progress bar shows the second, newest load rounded to a whole percent, e.g. 37.6
			// shows as 38.
			Assert.Equal((int)Math.Round((double)loads[1]), Get<ProgressBar>("pbCurrentLoad").Value);
		}

		[Theory]
		[InlineData(0, 0, 250, "Overclocked", "Red")]
		[InlineData(100, 100, 150, "Underclocked", "Green")]
		public void TicksStepTheClockAndStartOmapClock(int ocLoad, int ucLoad, int target, string state, string colour)
		{
			// A recording OmapClock.exe, found first on PATH.
			string dir = Path.Combine(Path.GetTempPath(), "OmapScaler.Tests");
			string log = Path.Combine(dir, "OmapClock.log");
			Directory.CreateDirectory(dir);
			File.Delete(log);
			// The script appends its arguments as one line to the log, so each run of OmapClock
			// leaves a line such as "-clock 225".
			File.WriteAllText(Path.Combine(dir, "OmapClock.exe"), "#!/bin/sh\necho \"$@\" >> '" + log + "'\n");
			// This relies on a Unix-like system: chmod, a sh shell and ':' as the PATH separator.
			Process.Start(new ProcessStartInfo("chmod", "+x " + Path.Combine(dir, "OmapClock.exe")) { UseShellExecute = false }).WaitForExit();
			Environment.SetEnvironmentVariable("PATH", dir + ":" + Environment.GetEnvironmentVariable("PATH"));

			// With threshold 1 a single sample decides, and step 25 covers the distance of 50 from
			// the default 200 to 250 or 150 in exactly two steps.
			Helpers.Store(ocLoad, ucLoad, 1, 25, 200, 250, 150);
			List<string> clocks = new List<string>();
			Label lblCpuSpeed = Get<Label>("lblCpuSpeed");
			// The busy core pushes the real load above an overclock load of 0 in the first case;
			// in the second, loads of 100 are expected to underclock.
			using (new BusyCore())
			{
				form.Show();
				Assert.True(Helpers.PumpUntil(() =>
				{
					// Records each distinct label text in order, so the list is the path the clock
					// took; its expected first entry is the empty text shown before any tick.
					if (clocks.LastOrDefault() != lblCpuSpeed.Text)
						clocks.Add(lblCpuSpeed.Text);
					return lblCpuSpeed.Text == target.ToString();
				}));
			}
			// For the first case middle is (200 + 250) / 2 = 225, for the second (200 + 150) / 2 =
			// 175, one step of 25 from the default.
			int middle = (200 + target) / 2;
			Assert.Equal(new[] { "", middle.ToString(), target.ToString() }, clocks);
			Assert.Equal(state, Get<Label>("lblCurrentState").Text);
			Assert.Equal(Color.FromName(colour), Get<Label>("lblCurrentState").ForeColor);
			Assert.True(Helpers.PumpUntil(() => File.Exists(log) && File.ReadAllLines(log).Length >= 2));
			// Each clock change is expected to run OmapClock once, with -clock and the new value,
			// in step order.
			Assert.Equal(new[] { "-clock " + middle, "-clock " + target }, File.ReadAllLines(log).Take(2));
		}

		[Fact]
		public void SettingsShowTheStoredValuesAndCancelPutsThemBack()
		{
			Helpers.Store(70, 20, 3, 40, 150, 250, 100);
			form.Show();
			ShowTab("tabSettings");
			// The eighth value, 1000, is the poll period that Helpers.Store always writes.
			int[] stored = { 70, 20, 3, 40, 150, 250, 100, 1000 };
			Assert.Equal(stored, SettingsShown());
			// Every control is pushed to its maximum and the checkbox cleared, so Cancel has to
			// restore all eight values and the checkbox from the stored settings.
			foreach (string name in controls)
				Get<NumericUpDown>(name).Value = Get<NumericUpDown>(name).Maximum;
			Get<CheckBox>("checkBoxOverclock").Checked = false;
			Get<Button>("buttonConfigCancel").PerformClick();
			Assert.Equal(stored, SettingsShown());
			Assert.True(Get<CheckBox>("checkBoxOverclock").Checked);
		}

		[Fact]
		public void SaveStoresTheEightValuesAndAppliesThemAtOnce()
		{
			Helpers.FreshConfig();
			form.Show();
			ShowTab("tabSettings");
			int[] saved = { 100, 0, 4, 30, 160, 280, 120, 1500 };
			for (int i = 0; i < controls.Length; i++)
				Get<NumericUpDown>(controls[i]).Value = saved[i];
			Get<CheckBox>("checkBoxUnderclock").Checked = false;
			Get<Button>("buttonSettingsSave").PerformClick();

			// The new poll period reaches the timer at once on Save, before any tick.
			Assert.Equal(1500, Get<Timer>("formTimer").Interval);
			Label lblCpuSpeed = Get<Label>("lblCpuSpeed");
			// With these settings the clock is expected to settle on the new default of 160.
			Assert.True(Helpers.PumpUntil(() => lblCpuSpeed.Text == "160"));
			ConfigDB next = new ConfigDB();
			next.Load();
			Hashtable config = next.GetConfig();
			// A fresh ConfigDB reads the file back; values are stored as strings, so the saved
			// ints are compared as text in the order of keys.
			Assert.Equal(saved.Select(value => value.ToString()), keys.Select(key => config[key]));
			// Enabled flags are stored as the text of a bool.
			Assert.Equal(new[] { "True", "False" }, new[] { config[ConfigManager.OVERCLOCK_ENABLED], config[ConfigManager.UNDERCLOCK_ENABLED] });
		}

		[Fact]
		public void AboutTabShowsItsText()
		{
			form.Show();
			ShowTab("tabAbout");
			Assert.True(Helpers.PumpUntil(() => Get<TabPage>("tabAbout").Visible));
			// Only visible controls are searched, so the text must sit on a label shown on this
			// page.
			Assert.Contains("OmapScaler v0.1", Get<TabPage>("tabAbout").Controls.Cast<Control>().Where(label => label.Visible).Select(label => label.Text));
		}
	}
}
