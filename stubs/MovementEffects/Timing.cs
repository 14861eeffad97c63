// Stand-in for More Effective Coroutines (MovementEffects.Timing): coroutines written as IEnumerator<float>, run on
// the game's frames from the Unity stand-in's frame hook (after the Update messages). A coroutine's first step runs
// at once; a value it yields is the time (on Timing's clock, which follows scaled time) before which it is not
// stepped again, so WaitForSeconds(t) pauses it for t seconds and 0 for one frame. A coroutine may carry a tag to
// kill it by.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
	public static class Timing
	{
		class Process
		{
			public IEnumerator<float> coroutine;
			public string tag;
			public float resumeTime;
		}

		static bool hooked;
		static float localTime = 0f;
		static readonly List<Process> processes = new List<Process>();

		public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine)
		{
			return RunCoroutine(coroutine, null);
		}

		public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine, string tag)
		{
			if (coroutine == null)
			{
				return null;
			}
			if (!hooked)
			{
				hooked = true;
				Engine.frameUpdate += Update;
			}
			Process process = new Process();
			process.coroutine = coroutine;
			process.tag = tag;
			processes.Add(process);
			StepProcess(process);
			return coroutine;
		}

		public static float WaitForSeconds(float waitTime)
		{
			return localTime + waitTime;
		}

		public static int KillCoroutines(string tag)
		{
			return processes.RemoveAll(process => process.tag == tag);
		}

		public static int KillCoroutines(IEnumerator<float> coroutine)
		{
			return processes.RemoveAll(process => process.coroutine == coroutine);
		}

		static void StepProcess(Process process)
		{
			bool running;
			try
			{
				running = process.coroutine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				running = false;
			}
			if (!running)
			{
				processes.Remove(process);
				return;
			}
			process.resumeTime = process.coroutine.Current;
		}

		static void Update()
		{
			localTime += Time.deltaTime;
			foreach (Process process in processes.ToArray())
			{
				if (processes.Contains(process) && localTime >= process.resumeTime)
				{
					StepProcess(process);
				}
			}
		}
	}
}
