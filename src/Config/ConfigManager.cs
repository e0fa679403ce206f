/*
 * Gives the rest of the program static, typed access to the settings stored by ConfigDB, keeping
 * one process-wide ConfigDB and a Hashtable copy of its rows. The first Get or Set loads the file
 * and fills the cache, and later reads and writes touch only the cache. Save pushes the cache back
 * by clearing the table, re-adding every pair and rewriting the file. Refresh replaces the cache
 * from the table and drops unsaved Sets. Refresh and Save assume a Get or Set has already run,
 * since configDB starts null.
 */
using System;
using System.Reflection ;
using System.IO ;
using System.Collections;

namespace OmapScaler.Config
{
	
	public class ConfigManager
	{

		public const string NOT_SET       = "" ;
		public const string DB_LOCATION   = "dbLocation" ;
		public const string OVERCLOCK_FREQ= "ocFreq" ;
		public const string UNDERCLOCK_FREQ= "ucFreq" ;
		public const string DEFAULT_CLOCK_FREQ= "defaultFreq" ;
		public const string MAX_CLOCK_STEP= "maxClockStep" ;
		public const string POLL_PERIOD= "pollPeriod" ;
		public const string UNDERCLOCK_LOAD= "ucLoad" ;
		public const string OVERCLOCK_LOAD= "ocLoad" ;
		public const string CLOCK_THRESHOLD= "clockThresh" ;
		public const string OVERCLOCK_ENABLED= "ocEnabled" ;
		public const string UNDERCLOCK_ENABLED= "ucEnabled" ;

		// the directory where the settings file will be (should be the directory where this dll is).
		public static string dbLocDefault = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName); 


		/// <summary>
		/// Created and loaded lazily by setupConfigDB, then shared by all callers.
		/// </summary>
		static ConfigDB  configDB = null;

		/// <summary>
		/// In-memory cache that Set edits and Save writes out; it is null until first access.
		/// </summary>
		static Hashtable ht = null;
		
		// Gets the value associated with the specified key.
		//    If the key does not exist - returns NOT_SET.
		public static string Get(string key)
		{
			if (configDB == null)
				setupConfigDB();

			
			if (ht == null)
				ht = configDB.GetConfig();
	        
			if (ht.ContainsKey(key))
				return ht[key].ToString();
			else
				return NOT_SET ;

		}
		
		// Gets the value associated with the specified key.
		//    If the key does not exist - returns the supplied dflt.
		private static string Get(string key, string dflt)
		{
			if (configDB == null)
				setupConfigDB();
			
			if (ht == null)
				ht = configDB.GetConfig();
	        
			if (ht.ContainsKey(key))
				return ht[key].ToString();
			else
				return dflt;
		}
		
		// If key already exsit sets the associated value to specified value.
		//  If key does not then a new pair is added.
		public static void Set(string key, string val)
		{
			if (configDB == null)
				setupConfigDB();

			if (ht == null)
				ht = configDB.GetConfig();

			// Set never reaches the file; only a later Save persists it.
			if (! ht.ContainsKey(key))
				ht.Add(key, val) ;
			else
				ht[key] = val;
		}

		// Explicitly refreshes the configuration data.
		public static void Refresh()
		{
			ht = configDB.GetConfig();
		}

		private static void setupConfigDB()
		{
		    configDB = new ConfigDB();
			configDB.Load();
		}

		// Saves the current settings in hashtable to the config files.
		public static void Save()
		{
			configDB.Clear();
			configDB.Add(ht);
			configDB.Save();
		}

		/// <summary>
		/// Each typed property falls back to its default string only when the key is absent. A
		/// stored value that is not a number, such as an empty string, makes Convert.ToInt32 throw
		/// FormatException. With no pollPeriod key, this getter returns 2000.
		/// </summary>
		public static int pollPeriod
		{
			get
			{
				return Convert.ToInt32(Get(ConfigManager.POLL_PERIOD, "2000")) ;
			}
			set
			{
				ConfigManager.Set(ConfigManager.POLL_PERIOD, value.ToString()) ;
			}
		}
		
		public static int overclockFreq
		{
			get
			{
				return Convert.ToInt32(Get(ConfigManager.OVERCLOCK_FREQ, "200")) ;
			}
			set
			{
				ConfigManager.Set(ConfigManager.OVERCLOCK_FREQ, value.ToString()) ;
			}
		}

		public static int underclockFreq
		{
			get
			{
				return Convert.ToInt32(Get(ConfigManager.UNDERCLOCK_FREQ, "200")) ;
			}
			set
			{
				ConfigManager.Set(ConfigManager.UNDERCLOCK_FREQ, value.ToString()) ;
			}
		}

		public static int defaultFreq
		{
			get
			{
				return Convert.ToInt32(Get(ConfigManager.DEFAULT_CLOCK_FREQ, "200")) ;
			}
			set
			{
				ConfigManager.Set(ConfigManager.DEFAULT_CLOCK_FREQ, value.ToString()) ;
			}
		}
		
		public static int maxClockStep
		{
			get
			{
				return Convert.ToInt32(Get(ConfigManager.MAX_CLOCK_STEP, "50")) ;
			}
			set
			{
				ConfigManager.Set(ConfigManager.MAX_CLOCK_STEP, value.ToString()) ;
			}
		}

		public static int clockThresh
		{
			get
			{
				return Convert.ToInt32(Get(ConfigManager.CLOCK_THRESHOLD, "2")) ;
			}
			set
			{
				ConfigManager.Set(ConfigManager.CLOCK_THRESHOLD, value.ToString()) ;
			}
		}

		public static int ocLoad
		{
			get
			{
				return Convert.ToInt32(Get(ConfigManager.OVERCLOCK_LOAD, "80")) ;
			}
			set
			{
				ConfigManager.Set(ConfigManager.OVERCLOCK_LOAD, value.ToString()) ;
			}
		}

		public static int ucLoad
		{
			get
			{
				return Convert.ToInt32(Get(ConfigManager.UNDERCLOCK_LOAD, "30")) ;
			}
			set
			{
				ConfigManager.Set(ConfigManager.UNDERCLOCK_LOAD, value.ToString()) ;
			}
		}

		/// <summary>
		/// bool.ToString writes "True" or "False", which Convert.ToBoolean reads back.
		/// </summary>
		public static bool overclockEnabled
		{
			get
			{
				return Convert.ToBoolean(Get(ConfigManager.OVERCLOCK_ENABLED, "True")) ;
			}
			set
			{
				ConfigManager.Set(ConfigManager.OVERCLOCK_ENABLED, value.ToString()) ;
			}
		}

		public static bool underclockEnabled
		{
			get
			{
				return Convert.ToBoolean(Get(ConfigManager.UNDERCLOCK_ENABLED, "True")) ;
			}
			set
			{
				ConfigManager.Set(ConfigManager.UNDERCLOCK_ENABLED, value.ToString()) ;
			}
		}

		/// <summary>
		/// Defaults to the assembly directory, the same path ConfigDB.DBPath computes, when no
		/// dbLocation key is stored.
		/// </summary>
		public static string DBLocation
		{
			get
			{
				return Get(ConfigManager.DB_LOCATION, dbLocDefault) ;
			}
			set
			{
				Set(DB_LOCATION, value);
			}
		}
	}
}
