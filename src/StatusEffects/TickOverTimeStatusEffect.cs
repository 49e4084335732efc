using System;
using UnityEngine;

/// <summary>
/// SE that fires a number of ticks spread evenly over its duration
/// </summary>
public class TickOverTimeStatusEffect : StatusEffect
{
	public float DurationInSeconds;
	public int NumberOfTicks;
	protected float remainingTimeInSeconds;
	protected float tickInterval;
	protected int remainingTicks;
	protected bool ReduceStacksOnTimeout;

	public TickOverTimeStatusEffect()
    {
    }

    public TickOverTimeStatusEffect(string Name, float durationInSeconds, int numberOfTicks)
    {
		this.Name = Name;
		NumberOfTicks = numberOfTicks;
		remainingTicks = NumberOfTicks;
		// This is float division. Zero ticks gives an infinite interval, and no tick ever fires
		// because remainingTicks is zero.
		tickInterval = durationInSeconds / numberOfTicks;
		DurationInSeconds = durationInSeconds;
		remainingTimeInSeconds = DurationInSeconds;
    }

	public float RemainingTimePrc
	{
		get
		{
			// Falls in 0..1 because of the clamp in Update. A zero duration gives NaN.
			return remainingTimeInSeconds / DurationInSeconds;
		}
	}

	// Event called when it's time to damage target, or heal, or do something else not straightforward
	public Action OnTick;

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);

		// A tick fires once the remaining time drops below the mark for the ticks still due. With
		// 10 s and 10 ticks (interval 1), the first tick fires on the Update after time falls
		// under 10. At most one tick fires per Update, however large deltaTime is.
		if (remainingTicks > 0 && remainingTimeInSeconds < (remainingTicks) * tickInterval)
		{
			remainingTicks--;
			if (OnTick != null)
				OnTick();
		}

		// The clamp keeps the remaining time from going negative.
		remainingTimeInSeconds = Mathf.Clamp(remainingTimeInSeconds - deltaTime, 0, 99999);
		if (remainingTimeInSeconds <= 0)
		{
			// With ReduceStacksOnTimeout, each timeout drops one stack and restarts the timer;
			// only the last stack expires.
			if (ReduceStacksOnTimeout && CurrentStacks > 1)
			{
				CurrentStacks--;
				Refresh();

				Debug.Log("TickOverTimeStatusEffect: Refresh, reduced one stack");
			}
			else
			{
				Expired = true;			
			}
		}
	}

	public virtual void Refresh()
	{
		remainingTimeInSeconds = DurationInSeconds;
	}

}
