using System;
using System.Collections;
using Microsoft.Win32; 
using System.Threading;
using System.Runtime.InteropServices;

namespace OmapScaler
{
	/// <summary>
	/// Keeps the last 8 load percentages, oldest first, measured from idle time against the
	/// performance counter.
	/// </summary>
	public class CpuMonitor
	{


		//dynamic link functionality for WinCE version CoreDll.dll (works best)
		[DllImport("CoreDll.dll")] 
			public static extern int QueryPerformanceFrequency (ref long lpFrequency);
		
		[DllImport("CoreDll.dll")] 
			public static extern int QueryPerformanceCounter (ref long lpPerformanceCount);

		[DllImport("CoreDll.dll")] 
			public static extern int GetIdleTime();


		public ArrayList loadValues;

		public CpuMonitor()
		{

			loadValues  = new ArrayList();

		}


		//easy accessor for current cpu load
		public double currentLoad()
		{
			int count = loadValues.Count;

			// Throws if update has never been called, since the list is empty.
			return (double) loadValues[count-1];
		}

		//easy accessor to your loads vector with old values.
		public ArrayList pastLoadValues()
		{

			return loadValues;

		}


		//update your idle, counter, and CPU load variables.
		//summary always return your load update
		public ArrayList update()
		{

			//pass in a 500ms sample interval to get Idle Time diffs.
			//add the load update to your load vector with old entries
			double currentLoad = this.getLoad(500);
			loadValues.Add(currentLoad);

			//if vector gets too big...roll off head
			if(loadValues.Count > 8)	
				loadValues.RemoveAt(0);

			return loadValues;

		}


		//returns CPU load as a percentage (0 to 100)
		//computes current CPU idle by examining QueryPerfCounter, and GetIdleTime while sleeping for sampleInterval
		private double getLoad(int sampleInterval)
		{

			int idleStart  = CpuMonitor.GetIdleTime();

			long frequency = 0;

			//grab your peformance counter frequency
			if(CpuMonitor.QueryPerformanceFrequency(ref frequency)!=0)
			{

				long counterStart=0;
				long counterEnd=0;

				//grab your performance counter ticks
				if(CpuMonitor.QueryPerformanceCounter(ref counterStart)!=0)
				{

					//sleep for your sampling interval
					Thread.Sleep(sampleInterval);
	                
					//get the performance counter
					CpuMonitor.QueryPerformanceCounter(ref counterEnd);
	
					//get the cpu idle time
					int idleEnd = CpuMonitor.GetIdleTime();

					//find the number of real counter ticks
					long countDiff = ((counterEnd-counterStart)*1000)/frequency;

					//find the number of idle ticks
					int idleDiff = idleEnd-idleStart;

					// If the counter shows no elapsed time, this divides by zero and the result is
					// not a finite number.
					double idlePercent = (double) idleDiff / countDiff;
			
					//multiple by 100 for whole number.
					idlePercent = idlePercent*100;

					//round by 2 for nice rouding
					return Math.Round(100-idlePercent,2);

				}

			}

			//default to no load.
			return 0;
			
		}

		public long getSystemClock()
		{
            
			long frequency = 0;

			//grab your peformance counter frequency
			if(CpuMonitor.QueryPerformanceFrequency(ref frequency)!=0)
			{

				long counterStart=0;
				long counterEnd=0;

				//grab your performance counter ticks
				if(CpuMonitor.QueryPerformanceCounter(ref counterStart)!=0)
				{

					//sleep for any sampling interval
					Thread.Sleep(50);

					//get the performance counter
					CpuMonitor.QueryPerformanceCounter(ref counterEnd);
	
					//get the cpu idle time
					int idleEnd = CpuMonitor.GetIdleTime();

					//find the number of real counter ticks
					long countDiff = (counterEnd - counterStart);
					
					// 50 ms is one twentieth of a second, so ticks times 20 estimates counts per
					// second.
					long frequencyReal = countDiff * 20;

					return frequencyReal;

				}

			}

			//default to zero.
			return 0;
			
		}

	}
}
