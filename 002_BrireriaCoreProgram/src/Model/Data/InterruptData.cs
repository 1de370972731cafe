/*
 * Holds the settings for an interrupt as a bindable model: background color, play and delay
 * values, a start time of day, a play mode and whether the normal program pauses. The three mode
 * flags and the pause flag are the editable inputs. A change handler, subscribed in the
 * constructor, turns them into SpotsType and NormalProgramStatus. InitData fills every value,
 * either with defaults or from another instance, and should run before the values are read, since
 * the fields start empty.
 */
using Brireria.Base.Uitls.Models;
namespace Brireria.Core.Program.Model.Data;

public class InterruptData : ViewModelBase
{
	private string _senceBackgroundColor;
	/// <summary>
	/// Starts true and stays true until the first InitData finishes; InitData sets it to true again
	/// at its start.
	/// </summary>
	private bool isLoading = true;
	private long _playTime;

	private long _delayTime;
	private long _starTime;
	private SpotsType _spotsType;

	private NormalProgramStatus _normalProgramStatus;

	private bool _isPauseNomalSolution;
	private bool _isImmediateMode;
	private bool _isDelayMode;
	private bool _IsTimingMode;
    /// <summary>
    /// Created in the constructor and never replaced here, so it is non-null after construction;
    /// InitData does not touch it, so its values survive re-initialisation.
    /// </summary>
    public ConfirmedInfos confirmedInfos;
	public InterruptData()
	{
        confirmedInfos = new ConfirmedInfos();
		// Subscribing here means every later flag change, including those made inside InitData, is
		// mapped onto SpotsType or NormalProgramStatus.
		this.PropertyChanged += InterruptData_PropertyChanged;
	}

	private void InterruptData_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		switch (e.PropertyName)
		{
			case nameof(IsImmediateMode):
			case nameof(IsDelayMode):
			case nameof(IsTimingMode):
				// Priority is Immediate, then Delay, then Timing: with IsImmediateMode false and
				// both IsDelayMode and IsTimingMode true, SpotsType becomes DELAYED. If all three
				// flags are false, SpotsType keeps its previous value.
				if (this.IsImmediateMode)
				{
					SpotsType = SpotsType.IMMEDIATELY;
				}
				else
				{
					if (this.IsDelayMode)
					{
						SpotsType = SpotsType.DELAYED;
					}
					else
					{
						if (this.IsTimingMode)
						{
							SpotsType = SpotsType.TIMING;
						}
					}
				}
				break;
			case nameof(IsPauseNomalSolution):
				// True maps to PAUSE and false to NORMAL, so the pause flag alone decides
				// NormalProgramStatus.
				if (IsPauseNomalSolution)
				{
					NormalProgramStatus = NormalProgramStatus.PAUSE;
				}
				else
				{
					NormalProgramStatus = NormalProgramStatus.NORMAL;
				}
				break;
			case nameof(SenceBackgroundColor):
			case nameof(PlayTime):
			case nameof(StarTime):
			case nameof(DelayTime):
			case nameof(SpotsType):
			case nameof(NormalProgramStatus):
				if (isLoading)
				{
					return;
				}
				break;
			default: break;
		}



	}

	public void InitData(InterruptData interruptData = null)
	{
		isLoading = true;
		if (interruptData == null)
		{
			// Defaults: a fixed color string, 600 for both PlayTime and DelayTime, immediate mode
			// and normal status.
			SenceBackgroundColor = "#00000000";
			PlayTime = 600;
			DelayTime = 600;
			var now = DateTime.Now;

            now=now.AddMinutes(30);
            // Seconds since midnight of the time 30 minutes from now; at 23:50 the clock moves to
            // 00:20, so StarTime is 1200, not a value past 86400.
            StarTime = System.Convert.ToInt64(now.TimeOfDay.TotalSeconds);
			IsImmediateMode = true;
			IsDelayMode = false;
			IsTimingMode = false;
			SpotsType = SpotsType.IMMEDIATELY;
			NormalProgramStatus = NormalProgramStatus.NORMAL;
		}
		else
		{
			SenceBackgroundColor = interruptData.SenceBackgroundColor;
			PlayTime = interruptData.PlayTime;
			DelayTime = interruptData.DelayTime;
            var now = DateTime.Now;

            now=now.AddMinutes(30);
            // StarTime is not taken from the source; it is recomputed from the clock exactly as in
            // the default branch.
            StarTime = System.Convert.ToInt64(now.TimeOfDay.TotalSeconds);
			// SpotsType is copied first and the flags are written afterwards. Once all three are
			// written they agree with the copied value, so any handler run they trigger ends on
			// the same SpotsType. A SpotsType outside the three known values leaves the flags as
			// they were.
			this.SpotsType = interruptData.SpotsType;
			if (this.SpotsType == SpotsType.IMMEDIATELY)
			{
				IsImmediateMode = true;
				IsDelayMode = false;
				IsTimingMode = false;
			}
			else if (this.SpotsType == SpotsType.DELAYED)
			{
				IsImmediateMode = false;
				IsDelayMode = true;
				IsTimingMode = false;
			}
			else if (this.SpotsType == SpotsType.TIMING)
			{
				IsImmediateMode = false;
				IsDelayMode = false;
				IsTimingMode = true;
			}
			// Setting the pause flag after copying the status keeps both in step, because the
			// handler maps the flag back to the same PAUSE or NORMAL value.
			this.NormalProgramStatus = interruptData.NormalProgramStatus;
			if (this.NormalProgramStatus == NormalProgramStatus.PAUSE)
			{
				IsPauseNomalSolution = true;
			}
			else
			{
				IsPauseNomalSolution = false;
			}
		}
		// Cleared only at the very end, so it stays true if any assignment above throws.
		isLoading = false;
	}
	public string SenceBackgroundColor
	{
		get => _senceBackgroundColor;
		set
		{
			if (SetProperty(ref _senceBackgroundColor, value))
			{
			}
		}
	}

	public long PlayTime
	{
		get => _playTime;
		set
		{
			if (SetProperty(ref _playTime, value))
			{

			}
		}
	}
	public long DelayTime
	{
		get => _delayTime;
		set
		{
			if (SetProperty(ref _delayTime, value))
			{

			}
		}
	}
	public long StarTime
	{
		get => _starTime;
		set
		{
			if (SetProperty(ref _starTime, value))
			{

			}
		}
	}
	public SpotsType SpotsType
	{
		get => _spotsType;
		set
		{
			if (SetProperty(ref _spotsType, value))
			{

			}
		}
	}
	public NormalProgramStatus NormalProgramStatus
	{
		get => _normalProgramStatus;
		set
		{
			if (SetProperty(ref _normalProgramStatus, value))
			{

			}
		}
	}

	public bool IsPauseNomalSolution
	{
		get => _isPauseNomalSolution;
		set
		{
			if (SetProperty(ref _isPauseNomalSolution, value))
			{

			}
		}
	}
	public bool IsImmediateMode
	{
		get => _isImmediateMode;
		set
		{
			if (SetProperty(ref _isImmediateMode, value))
			{

			}
		}
	}
	public bool IsDelayMode
	{
		get => _isDelayMode;
		set
		{
			if (SetProperty(ref _isDelayMode, value))
			{

			}
		}
	}

	public bool IsTimingMode
	{
		get => _IsTimingMode;
		set
		{
			if (SetProperty(ref _IsTimingMode, value))
			{

			}
		}
	}
}

/// <summary>
/// Holds three public string fields with no change notification; each starts null.
/// </summary>
public class ConfirmedInfos
{   public string identifier;
    public string planListUrl;
    public string name;

}
