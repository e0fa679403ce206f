/*
 * Tests the clocking and config classes directly, without a form: CpuClocker's steps, CpuMonitor's
 * load history, ConfigDB's file handling and ConfigManager's defaults. Settings are written with
 * Helpers.Store. Fields changed later on ConfigManager reach an existing CpuClocker only after
 * readConfigSettings. BusyCore raises the real load where a test needs busy samples.
 */
using System.Collections;
using System.IO;
using System.Linq;
using OmapScaler.Config;
using Xunit;

namespace OmapScaler.Tests
{
	// The rules beneath MainForm. An overclock load below 0 always calls for overclocking, an
	// underclock load above 100 always for underclocking, whatever this machine's real load.
	public class RuleTests
	{
		static int[] Clock(CpuClocker clocker, int calls)
		{
			// Each call runs one clockCpu step and records the clock after it, so the array is the
			// clock's path.
			return Enumerable.Range(0, calls).Select(call => { clocker.clockCpu(); return clocker.getCurrentClock(); }).ToArray();
		}

		[Fact]
		public void ClockStepsAtMostMaxStepAndCrossesThroughTheDefault()
		{
			Helpers.Store(-1, -1, 1, 30, 200, 250, 150);
			CpuClocker clocker = new CpuClocker();
			// Overclock load -1 always overclocks: 200 + 30 = 230, then 260 is held to the
			// overclock frequency 250.
			Assert.Equal(new[] { 230, 250 }, Clock(clocker, 2));
			ConfigManager.ocLoad = 101;
			ConfigManager.ucLoad = 101;
			clocker.readConfigSettings();
			// Overclock load 101 no longer fires and underclock load 101 always does: the first
			// step goes to the default 200, then 170, then the underclock frequency 150.
			Assert.Equal(new[] { 200, 170, 150 }, Clock(clocker, 3));
			ConfigManager.ocLoad = -1;
			clocker.readConfigSettings();
			// With both rules firing, the expectation is that overclocking wins: from 150 the
			// clock returns to the default 200 first, then 230.
			Assert.Equal(new[] { 200, 230 }, Clock(clocker, 2));
			ConfigManager.overclockEnabled = false;
			clocker.readConfigSettings();
			// With overclocking off, the clock is expected to stay at the default 200 even though
			// the underclock load is still 101.
			Assert.Equal(new[] { 200, 200 }, Clock(clocker, 2));
		}

		[Fact]
		public void ClockChangesOnlyWhenTheLastThresholdSamplesAgree()
		{
			// Busy samples are above the overclock load of 20, idle ones below it.
			Helpers.Store(20, -1, 2, 25, 200, 300, 100);
			// Threshold 2 means the last two samples must agree. A busy sample alone keeps 200, an
			// idle one keeps 200, and the second of two busy samples steps to 200 + 25 = 225.
			// Underclock load -1 is expected not to fire.
			CpuClocker clocker = new CpuClocker();
			using (new BusyCore())
				Assert.Equal(new[] { 200 }, Clock(clocker, 1));
			Assert.Equal(new[] { 200 }, Clock(clocker, 1));
			using (new BusyCore())
				Assert.Equal(new[] { 200, 225 }, Clock(clocker, 2));
		}

		[Fact]
		public void MonitorKeepsTheLastEightLoadsOldestFirst()
		{
			CpuMonitor monitor = new CpuMonitor();
			for (int i = 0; i < 8; i++)
				monitor.update();
			object[] before = monitor.pastLoadValues().ToArray();
			ArrayList after;
			using (new BusyCore())
				after = monitor.update();
			// After eight updates the history is full, so one more update drops the oldest load
			// and appends the current one at index 7.
			Assert.Equal(before.Skip(1).Concat(new object[] { monitor.currentLoad() }), after.ToArray());
			Assert.True((double)after[7] > 20);
		}

		[Fact]
		public void ToFilenameJoinsWithOneBackslash()
		{
			Assert.Equal("config.xml", ConfigDB.ToFilename("", "config.xml"));
			// A trailing backslash is not doubled, a missing one is added, and an empty directory
			// gives the name alone.
			Assert.Equal(@"dir\config.xml", ConfigDB.ToFilename(@"dir\", "config.xml"));
			Assert.Equal(@"dir\config.xml", ConfigDB.ToFilename("dir", "config.xml"));
		}

		[Fact]
		public void LoadCreatesAMissingFileAndAddsAMissingValueColumn()
		{
			Helpers.FreshConfig();
			ConfigDB db = new ConfigDB();
			db.Load();
			Assert.True(File.Exists(Helpers.ConfigFile));
			Assert.Empty(db.GetConfig());

			File.WriteAllText(Helpers.ConfigFile, "<config><setting><name>ocFreq</name></setting></config>");
			db = new ConfigDB();
			db.Load();
			// A setting with a name but no value element is read with an empty string as its
			// value.
			Assert.Equal("", db.GetConfig()["ocFreq"]);
		}

		[Fact]
		public void ConfigManagerGivesDefaultsForAbsentKeys()
		{
			Helpers.FreshConfig();
			// Get returns NOT_SET for an absent key, while the typed properties supply their own
			// defaults, from 2000 for the poll period to 30 for the underclock load.
			Assert.Equal(ConfigManager.NOT_SET, ConfigManager.Get(ConfigManager.POLL_PERIOD));
			Assert.Equal(new[] { 2000, 200, 200, 200, 50, 2, 80, 30 }, new[] { ConfigManager.pollPeriod, ConfigManager.overclockFreq,
				ConfigManager.underclockFreq, ConfigManager.defaultFreq, ConfigManager.maxClockStep, ConfigManager.clockThresh, ConfigManager.ocLoad, ConfigManager.ucLoad });
		}
	}
}
