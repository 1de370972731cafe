/*
 * Polling waits that block the calling thread until integer flags written elsewhere reach an
 * expected value. Each loop sleeps first and then checks, so even a flag that is already set costs
 * one step. With the defaults of 100 steps of 100 ms, a wait gives up after about 10 seconds and
 * returns false.
 */
using System.Threading;

namespace Brireria.Base.Utils.Helper;

public static class WaitForFlag
{
	private static readonly int AsynchronousWaitingStep = 100;
	private static readonly int AsynchronousWaitingTimes = 100;
	 
	/// <summary>
	/// Returns true once every value in flags equals 1; an empty array returns true after the first
	/// step.
	/// </summary>
	public static bool WaitForSomeFlag(params int[] flags)
	{
		var waitCount = 0;
		while (waitCount < AsynchronousWaitingTimes)
		{
			Thread.Sleep(AsynchronousWaitingStep);
			waitCount++;
			var anyNotSet = false;
			foreach (var f in flags)
			{
				if (f != 1)
				{
					anyNotSet = true;
				}
			}
			if (!anyNotSet)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true when flag equals key, and false as soon as flag passes key. Otherwise it
	/// returns false after asynchronousWaitingTimes steps. Taking flag by ref is what lets writes
	/// from another thread be seen.
	/// </summary>
	public static bool WaitForSomeFlagNoDoEvents(int key,ref int flag ,int asynchronousWaitingStep=100,int asynchronousWaitingTimes=100)
	{
		var waitCount = 0;
		while (waitCount < asynchronousWaitingTimes)
		{
			Thread.Sleep(asynchronousWaitingStep);
			waitCount++;
			if (flag == key)
			{
				return true;
			}
			if (flag > key)
			{
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// Behaves exactly like WaitForSomeFlagNoDoEvents.
	/// </summary>
	public static bool WaitForSomeFlag(int key, ref int flag, int asynchronousWaitingStep=100, int asynchronousWaitingTimes=100)
	{
		var waitCount = 0;
		while (waitCount < asynchronousWaitingTimes)
		{
			Thread.Sleep(asynchronousWaitingStep);
			waitCount++;
			if (flag == key)
			{
				return true;
			}
			if (flag > key)
			{
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// key is also read by reference, so the target value can change while waiting.
	/// </summary>
	public static bool WaitForSomeFlag(ref int key, ref int flag, int asynchronousWaitingStep=100, int asynchronousWaitingTimes=100)
	{
		var waitCount = 0;
		while (waitCount < asynchronousWaitingTimes)
		{
			Thread.Sleep(asynchronousWaitingStep);
			waitCount++;
			if (flag == key)
			{
				return true;
			}
			if (flag > key)
			{
				return false;
			}
		}
		return false;
	}

	public static bool WaitForSomeFlag(int key, ref int flag)
	{
		var waitCount = 0;
		while (waitCount < AsynchronousWaitingTimes)
		{
			Thread.Sleep(AsynchronousWaitingStep);
			waitCount++;
			if (flag == key)
			{
				return true;
			}
			if (flag > key)
			{
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// The arguments are swapped so a flag can be awaited with the default target of 1.
	/// </summary>
	public static bool WaitForSomeFlag(ref int flag, int key = 1)
	{
		return WaitForSomeFlag(key, ref flag);
	}

	/// <summary>
	/// The list elements are re-read each round, and all of them must equal 1.
	/// </summary>
	public static bool WaitForSomeFlag(ref List<int> flags)
	{
		var waitCount = 0;
		while (waitCount < AsynchronousWaitingTimes)
		{
			Thread.Sleep(AsynchronousWaitingStep);
			waitCount++;
			var anyNotSet = false;
			foreach (var f in flags)
			{
				if (f != 1)
				{
					anyNotSet = true;
				}
			}
			if (!anyNotSet)
			{
				return true;
			}
		}
		return false;
	}
}
