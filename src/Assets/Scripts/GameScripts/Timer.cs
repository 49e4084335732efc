using System;

//A countdown ticked with the frame time: Tick is true on the tick the time runs out,
//a repeating timer then starts again, a single one stays run out until Restart.
[Serializable]
public class Timer
{
	public float Duration;
	public bool Repeat;
	public float Elapsed;

	public Timer(float seconds, bool repeat = false)
	{
		Duration = seconds;
		Repeat = repeat;
	}

	//Part of the time still to run: 1 at the start, 0 when it has run out.
	public float Remaining
	{
		get { return Duration <= 0f ? 0f : Math.Clamp(1f - Elapsed / Duration, 0f, 1f); }
	}

	public bool Tick(float dt)
	{
		if (!Repeat && Elapsed >= Duration)
		{
			return false;
		}
		Elapsed += dt;
		if (Elapsed < Duration)
		{
			return false;
		}
		if (Repeat)
		{
			Elapsed = Duration > 0f ? Elapsed % Duration : 0f;
		}
		return true;
	}

	public void Restart()
	{
		Elapsed = 0f;
	}
}
