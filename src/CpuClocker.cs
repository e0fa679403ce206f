using System;
using Microsoft.Win32; 
using System.Collections;
using System.Runtime.InteropServices ;

namespace OmapScaler
{
	/// <summary>
	/// Moves the clock toward an overclock, underclock or default target, at most maxClockStep MHz
	/// per call, after loadThresh samples agree.
	/// </summary>
	public class CpuClocker
	{

		//states of the cpu
		public const int UNDERCLOCKED = 0;
		public const int DEFAULT_CLOCK = 1;
		public const int OVERCLOCKED = 2;
		
		//states where the cpu should go
		public const int UNDERCLOCK = 0;
		public const int NO_CHANGE = 1;
		public const int OVERCLOCK = 2;
		
		private int currentState;
		
		//CPU load percentages for overclocking/underclocking
		//These values must be supplied by configuration
		private int ocLoad = 0;
		private int ucLoad = 0;
		//maximum number of CPU load updates needed to signal a clock state change
		private int loadThresh = 0;
		//MHz clock frequency for overclocking/underclocking levels
		private int ocClock = 0;
		private int ucClock = 0;
		private int defaultClock= 0;
		private int maxClockStep= 0;
	
		private int currentClock;
		
		private int nextState;
		private CpuMonitor cpu;

		
		public CpuClocker()
		{
     		cpu = new CpuMonitor();
			// Starts in the default state and clock; readConfigSettings sets currentClock to
			// defaultClock.
			currentState = DEFAULT_CLOCK;
			nextState = DEFAULT_CLOCK;
			readConfigSettings();

		}

		
		public void readConfigSettings()
		{
		    ocLoad =  OmapScaler.Config.ConfigManager.ocLoad;
			ucLoad = OmapScaler.Config.ConfigManager.ucLoad;
			//maximum number of CPU load updates needed to signal a clock state change
			loadThresh = OmapScaler.Config.ConfigManager.clockThresh;
			maxClockStep= OmapScaler.Config.ConfigManager.maxClockStep;
			ocClock = OmapScaler.Config.ConfigManager.overclockFreq;
			ucClock= OmapScaler.Config.ConfigManager.underclockFreq;
			defaultClock= OmapScaler.Config.ConfigManager.defaultFreq;
			// With overclocking or underclocking switched off, that target is the default clock.
			if (!OmapScaler.Config.ConfigManager.overclockEnabled)
				ocClock = defaultClock;
			if (!OmapScaler.Config.ConfigManager.underclockEnabled)
				ucClock = defaultClock;
			currentClock = defaultClock;

		}



		[StructLayout(LayoutKind.Sequential)]
			public class ProcessInfo
		{
			public int Process;
			public int Thread;
			public int ProcessID;
			public int ThreadID;
		};
		
		[DllImport("coredll.Dll")]
			private static extern int CreateProcess(string strImageName, string strCmdLine, IntPtr pProcessAttributes, IntPtr pThreadAttributes, int bInheritsHandle, 
			int wCreationFlags, IntPtr pEnvironment, IntPtr pCurrentDir, byte[] bArray, ProcessInfo oProc );

		[DllImport("coredll.Dll")]
			private static extern int CloseHandle(int hObject);
		
		/// <summary>
		/// Changes the clock by starting OmapClock.exe with "-clock &lt;MHz&gt;"; the result is not
		/// checked, and the process and thread handles are closed.
		/// </summary>
		private void omapClock(int clockFreq)
		{ 
			ProcessInfo procInfo = new ProcessInfo(); 
			CreateProcess("OmapClock.exe", "-clock " + clockFreq, 
				System.IntPtr.Zero,System.IntPtr.Zero,0,0,
				System.IntPtr.Zero,System.IntPtr.Zero,new byte[128], procInfo);
			CloseHandle(procInfo.Process);
			CloseHandle(procInfo.Thread);
		}
		

		public void clockCpu()
		{
			
			getNextState();

			// if the cpu state changes then update the clock.
			if ( nextState != NO_CHANGE ) 
			{
				int nextClock = currentClock; 
				
				// Going up from underclocked, or down from overclocked, targets the default clock
				// first, so the clock stops at default before crossing to the other extreme.
				if (nextState == OVERCLOCK){
					//if we're underclocked, and we detect we need to overclock...we actually need to get to default
					if (currentState == UNDERCLOCKED)
						nextClock = defaultClock;
					else
						nextClock = ocClock;
				}
				else
				{
					//if we're overclocked, and we detect we need to underclock...we actually need to get to default
					if (currentState==OVERCLOCKED)
						nextClock=defaultClock;
					else
						nextClock=ucClock;
				}
                
				// Example: current 200, target 300, step 50 gives 250 now and 300 on a later call;
				// a gap of 50 or less jumps straight to the target.
				int clockFreq =currentClock;
				//if the clock step between our current clock the next clock is greater than maxClockStep, then 
				//update the clock frequency by maxClockStep
				if (Math.Abs(nextClock-currentClock)>maxClockStep)
					clockFreq+=maxClockStep*Math.Sign(nextClock-currentClock);
				else
					clockFreq=nextClock;
				
				omapClock(clockFreq);
				currentClock = clockFreq;
				// The state comes from where the clock ended up, so a partial step past default
				// already counts as over- or underclocked.
				this.setCurrentState();

			}
		}
		
		public void setCurrentState()
		{
			if(currentClock>defaultClock)
				currentState=OVERCLOCKED;
			else if(currentClock<defaultClock)
				currentState=UNDERCLOCKED;
			else
				currentState=DEFAULT_CLOCK;

		}

		public int getCurrentState()
		{
			if(currentClock>defaultClock)
				return OVERCLOCKED;
			else if(currentClock<defaultClock)
				return UNDERCLOCKED;
			else
				return DEFAULT_CLOCK;

		}


		public int getSystemClock()
		{
			return (int) cpu.getSystemClock();
		}


		/// <summary>
		/// Takes one new sample per call, so each call blocks for about the 500 ms sampling
		/// interval.
		/// </summary>
		private void getNextState()
		{
			ArrayList myLoads = cpu.update();

			int count = myLoads.Count;
			//most recent load value
			double load = (double) myLoads[count-1];
			//see if we need to overclock/underclock
			int next = NO_CHANGE;
			if(load > ocLoad)
				next=OVERCLOCK;
			else if (load < ucLoad)
				next = UNDERCLOCK;

			//now look at the last loadThresh updates and see if everything is the same.
			int start = count-loadThresh;
			if (start < 0)
				nextState = NO_CHANGE;
			else
			{
				// Every checked sample must be on the same side as the newest one; a single sample
				// in between cancels the change.
				for (int i=start; i<count; i++)
				{
					load = (double) myLoads[i];
					//make sure all of them match
					if(load > ocLoad && next == OVERCLOCK)
						next=OVERCLOCK;
					else if (load < ucLoad && next == UNDERCLOCK)
						next=UNDERCLOCK;
					else
					{
						next=NO_CHANGE;
						break;
					}
				}
				nextState=next;
		
			}

		}
		

		public int getCurrentClock()
		{
			return this.currentClock;
		}

		
		public ArrayList getLoadValues()
		{
			return cpu.pastLoadValues();
		}

		public double getCurrentLoad()
		{
			return cpu.currentLoad();
		}
	}
}
