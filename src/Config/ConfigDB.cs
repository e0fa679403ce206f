/*
 * Persists name/value string settings in an XML file beside the running assembly, using a DataSet
 * with one "setting" table that has "name" and "value" columns. Load must run first: it reads or
 * creates the file and binds dtConfig, which Clear, both Add overloads and GetConfig use. Changes
 * stay in memory until Save rewrites the whole DataSet to the same file.
 */
using System;
using System.Data;
using System.Reflection;
using System.Collections;
using System.IO;

namespace OmapScaler.Config
{
	public class ConfigDB
	{
		public ConfigDB()
		{

		}

		// Returns the directory where the dll is installed.
		public static string DBPath
		{
			get
			{
				return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			}
		}


		// Filename for configuration
		private const string filename = "config.xml";

		// Member Variables
		DataSet dsData = new DataSet("config");

		/// <summary>
		/// Joins with a backslash unless path already ends in one: ("\\Windows", "config.xml")
		/// gives "\\Windows\\config.xml", and an empty path returns file alone.
		/// </summary>
		public static string ToFilename(string path, string file)
		{
			if (path == "")
				return file;

			if (path[path.Length-1] == '\\')
				return path + file;
			else
				return path + '\\' + file;

		}

		public void Load()
		{
			string fullname = ToFilename(DBPath, filename) ;
			// A missing file is created at once, holding only the empty table schema.
			if (! File.Exists(fullname))
			{
				// No DB exits. Create one
				dtConfig = setupConfigDB(dsData) ;
				dsData.WriteXml(fullname) ;	  
			} 
			else
			{
				// DB exits, read from it.
				dsData.ReadXml(fullname);
				dtConfig = setupConfigDB(dsData);
			}
		}

		public void Save()
		{
			string fullname = ToFilename(DBPath, filename) ;
			dsData.WriteXml(fullname) ;	  
		}

		DataTable dtConfig = null;

		/// <summary>
		/// Reuses a "setting" table that was read from the XML and adds only the columns it lacks,
		/// so a file missing either column still loads.
		/// </summary>
		private DataTable setupConfigDB(DataSet ds)
		{
			DataTable dt = null;
			if (ds.Tables.Contains("setting"))
				dt = ds.Tables["setting"];
			else
			{
				dt = new DataTable("setting") ;
				ds.Tables.Add(dt);
			}
			if (!dt.Columns.Contains("name"))
				dt.Columns.Add("name", typeof(string));
			if (!dt.Columns.Contains("value"))
				dt.Columns.Add("value", typeof(string));
			return dt;
		}

		public void Clear()
		{
			dtConfig.BeginLoadData();
			dtConfig.Clear();
			dtConfig.EndLoadData();
		}

		public void Add(string name, string val)
		{
			DataRow dr = dtConfig.NewRow();
			dr["name"] = name ;
			dr["value"] = val ;
			dtConfig.Rows.Add(dr);
		}

		public void Add(Hashtable ht)
		{
			IEnumerator ienum = ht.Keys.GetEnumerator();
		
			while (ienum.MoveNext())
			{
				string name = ienum.Current.ToString() ;
				Add(name, ht[name].ToString()) ;
			}
		}


		/// <summary>
		/// A name that appears in two rows makes Hashtable.Add throw.
		/// </summary>
		public Hashtable GetConfig()
		{
		  Hashtable ht = new Hashtable();

			foreach (DataRow dr in dtConfig.Rows)
				ht.Add(dr["name"].ToString(), dr["value"].ToString()) ;

			return ht ;
			
		}
	}
}
