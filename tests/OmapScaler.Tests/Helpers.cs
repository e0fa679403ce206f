using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using OmapScaler.Config;

namespace OmapScaler.Tests
{
	internal static class Helpers
	{
		public static string ConfigFile
		{
			get { return Path.Combine(ConfigDB.DBPath, "config.xml"); }
		}

		// As on a first start: no config.xml, and nothing cached by ConfigManager.
		public static void FreshConfig()
		{
			File.Delete(ConfigFile);
			foreach (string name in new string[] { "configDB", "ht" })
				typeof(ConfigManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		// Stores settings in config.xml. Under Mono, DoEvents returns only once no timer is due, so
		// the poll period leaves room beside the half second that each tick takes.
		public static void Store(int ocLoad, int ucLoad, int clockThresh, int maxClockStep, int defaultFreq, int overclockFreq, int underclockFreq)
		{
			FreshConfig();
			ConfigManager.pollPeriod = 1000;
			ConfigManager.ocLoad = ocLoad;
			ConfigManager.ucLoad = ucLoad;
			ConfigManager.clockThresh = clockThresh;
			ConfigManager.maxClockStep = maxClockStep;
			ConfigManager.defaultFreq = defaultFreq;
			ConfigManager.overclockFreq = overclockFreq;
			ConfigManager.underclockFreq = underclockFreq;
			ConfigManager.Save();
		}

		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		// Handles the window's messages, its timer's ticks among them, until done holds or 30 s pass.
		public static bool PumpUntil(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(30);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			return done();
		}
	}

	// Keeps one processor busy until disposed, so that the machine's real load rises.
	internal sealed class BusyCore : IDisposable
	{
		volatile bool busy = true;
		readonly Thread thread;

		public BusyCore()
		{
			thread = new Thread(() => { while (busy) { } });
			thread.Start();
		}

		public void Dispose()
		{
			busy = false;
			thread.Join();
		}
	}
}
