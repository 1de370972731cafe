using System;
using System.Threading;

namespace Brireria.Base.Network.Tcp
{
    /// <summary>
    /// Monitors heartbeat signals and tracks exceptions when the interval between heartbeats exceeds a specified timeout.
    /// This class helps detect connection issues or system unresponsiveness in communication protocols.
    /// </summary>
    internal class HeartBeatRecorder
    {
        /// <summary>
        /// This constant defines the debug tag name for the HeartBeatRecorder class.
        /// </summary>
        public const string TAG = "HeartBeatRecorder";
        /// <summary>
        /// Represents the default <b>maximum</b> timeout duration in milliseconds, set to 15000.
        /// </summary>
        private static readonly int DEFAULT_MAX_TIMEOUT = 15000;
        /// <summary>
        /// Represents the default number of consecutive timed-out checks before the exception listener is invoked.
        /// </summary>
        private static readonly int DEFAULT_MAX_ILLEGAL_COUNT = 3;
        /// <summary>
        /// Represents the default check period in <b>milliseconds</b>, set to 5000 milliseconds (5 seconds).
        /// </summary>
        private static readonly int DEFAULT_TICK_COUNT_PERIOD = 5000;
        /// <summary>
        /// Represents the <b>maximum</b> allowed time interval in milliseconds without receiving a heartbeat <b>before</b> a check counts as timed out.
        /// </summary>
        private readonly long mMaxTimeout;
        /// <summary>
        /// Counts the consecutive checks that found the heartbeat timed out.
        /// </summary>
        private int mIllegalCount;
        /// <summary>
        /// Defines the number of consecutive timed-out checks at which the exception listener is invoked.
        /// </summary>
        private readonly int mMaxIllegalCount;
        /// <summary>
        /// The tick count in milliseconds (<see cref="Environment.TickCount"/>) at the last refresh.
        /// </summary>
        private long mCurrentMillisec;
        /// <summary>
        /// Represents a periodic timer <b>task</b> that <br>executes</br> the <b>heartbeat</b> check.
        /// </summary>
        private Timer mPeriodTimerTask;
        /// <summary>
        /// This <b>action</b> listener is invoked when the heartbeat is considered lost.
        /// </summary>
        private readonly Action mExceptionOccursListener;
        /// <summary>
        /// Represents the check period in <b>milliseconds</b>.
        /// </summary>
        private int mPeriod;
        /// <summary>
        /// Represents the <b>number</b> of times the heartbeat was considered lost.
        /// </summary>
        private int mExceptionCount;

		/// <summary>
		/// Initializes a <b>new</b> instance of the HeartBeatRecorder class with specified timeout and monitoring parameters.
		/// </summary>
		/// <param name="maxtimeout">The maximum allowed time in milliseconds between heartbeat pulses.</param>
		/// <param name="maxIllegalCount">The number of consecutive timed-out checks before the listener is invoked.</param>
		/// <param name="period">The interval in milliseconds for performing the <b>heartbeat</b> check.</param>
		/// <param name="listener">A delegate to be invoked when the heartbeat is considered lost.</param>
		public HeartBeatRecorder(long maxtimeout, int maxIllegalCount, int period, Action listener)
		{
			mMaxTimeout = maxtimeout;
			mMaxIllegalCount = maxIllegalCount;
			mExceptionOccursListener = listener;
			mPeriod = period;
			// Starts the clock at construction, so the first check counts from here even if
			// Refresh is never called.
			mCurrentMillisec = Environment.TickCount;
		}

		/// <summary>
		/// Initializes a <b>new</b> instance of the HeartBeatRecorder class with default configuration values and a specified 
		/// <b>exception</b> handler.
		/// </summary>
		/// <param name="listener">The <b>action</b> to execute when the heartbeat is considered lost.</param>
		public HeartBeatRecorder(Action listener)
		: this(DEFAULT_MAX_TIMEOUT, DEFAULT_MAX_ILLEGAL_COUNT, DEFAULT_TICK_COUNT_PERIOD, listener)
		{
			// Reassigns the same listener already set by the chained constructor.
			mExceptionOccursListener = listener;
		}

		/// <summary>
		/// Initiates the <b>heartbeat</b> monitoring process.
		/// </summary>
		/// <remarks>
		/// This <b>method</b> creates a periodic <b>timer</b> that checks the time elapsed <b>since</b> the <b>last</b> heartbeat.
		/// </remarks>
		public void Start()
		{
			// Calling Start twice keeps a single timer; the first check runs one period after
			// start.
			if (mPeriodTimerTask == null)
			{
                mPeriodTimerTask = new Timer(run, null, mPeriod, mPeriod);
			}
		}

       

		/// <summary>
		/// Refreshes the <b>heartbeat</b> timestamp.
		/// <b>If</b> <b>no</b> refresh occurs, the check counts a timeout once the <b>timeout</b> <b>threshold</b> is exceeded.
		/// </summary>
		public void Refresh()
		{
			lock (this)
			{
				mCurrentMillisec = Environment.TickCount;
			}
		}


		/// <summary>
		/// Stops the <b>periodic</b> timer <b>task</b>.
		/// </summary>
		/// <remarks>
		/// The timer is disposed under a lock on the current instance and its reference is set to null.
		/// </remarks>
		public void Cancel()
		{
			lock (this)
			{
				if (mPeriodTimerTask != null)
				{
					mPeriodTimerTask.Dispose();
					mPeriodTimerTask = null;
				}
			}
		}

		/// <summary>
		/// Returns the <b>number</b> of times the heartbeat was considered lost.
		/// </summary>
		/// <returns>An integer <b>representing</b> the <b>total</b> <b>count</b>.</returns>
		public int ExceptionCount()
		{
			return mExceptionCount;
		}

		/// <summary>
		/// Executes a <b>periodic</b> <b>heartbeat</b> check.
		/// </summary>
		/// <param name="obj">The timer state; unused.</param>
		/// <remarks>
		/// This <b>method</b> compares the time elapsed since the last refresh with the maximum timeout, counts consecutive
		/// timed-out checks and invokes the listener when the count reaches the threshold.
		/// </remarks>
		private void run(object obj)
		{
			try
			{
				long currentMillisec = Environment.TickCount;
				long millsTimeout;
				lock (this)
				{
					// Environment.TickCount is a 32-bit value that wraps after about 24.9 days; a
					// wrap between refresh and check gives a large negative elapsed value, which
					// counts as alive.
					millsTimeout = currentMillisec - mCurrentMillisec;
				}
				if (millsTimeout > mMaxTimeout)
				{
					// With the defaults a loss takes three consecutive checks over 15000 ms, about
					// 15 to 30 seconds of silence.
					mIllegalCount++;
				}
				else
				{
					mIllegalCount = 0;
				}
				// Equality rather than greater-or-equal fires the listener once per outage; the
				// count keeps rising and does not fire again until a heartbeat resets it to 0.
				if (mIllegalCount == mMaxIllegalCount)
				{
					mExceptionCount++;
					if (mExceptionOccursListener != null)
						mExceptionOccursListener();					
				}
			}
			catch (Exception)
			{

			}
		}
	}
}
