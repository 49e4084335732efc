/*
 * Tracks the active weather and drives particle systems, looping ambient sounds and the sun color
 * from it. A Weather pairs a type with a Timer and sets Expired once that timer's Tick reports
 * true. WeatherController.Update ticks the current Weather and, every frame, plays or stops the
 * Simulation's clouds, rain, fog, wind and storm systems to match its type. It also starts the
 * type's ambient clip when that clip is not already playing. SetWeather and RandomWeather replace
 * the Weather and restart the color timer, which UpdateSunlightColor uses to blend between the sun
 * and rain colors.
 */
using UnityEngine;

public class Weather
{
	public enum WeatherTypes
	{
		Clear = 0,
		Rain = 1,
		Fog = 2,
		Storm = 3,
		Windy = 4,
		NoWind = 5
	}

	public Weather.WeatherTypes WeatherType;

	/// <summary>
	/// Set once the duration timer's Tick returns true; nothing in Weather clears it again.
	/// </summary>
	public bool Expired;

	public Timer WeatherDuration;

	public Weather(Weather.WeatherTypes WeatherType, float duration)
	{
		this.WeatherDuration = new Timer(duration, false);
		this.WeatherType = WeatherType;
	}

	public void Update(float deltaTime)
	{
		if (this.WeatherDuration.Tick(Time.deltaTime))
		{
			this.Expired = true;
		}
	}
}

public class WeatherController : MonoBehaviour
{
	public static WeatherController instance;

	public Weather CurrentWeather;

	internal Color CurrentSunColor;

	public Color SunColor;

	public Color RainColor = Color.gray;

	/// <summary>
	/// A blend timer built with a length of 5 and shared by both color directions; SetWeather
	/// restarts it so each weather change begins a fresh blend.
	/// </summary>
	private Timer ColorLerpTimer = new Timer(5f, false);

	/// <summary>
	/// Time.time at or after which the next storm one-shot sound and effect may fire.
	/// </summary>
	private float delay;

	private void Start()
	{
		WeatherController.instance = this;
		// The first weather is always Clear, with a random duration between 180 and 480, unlike
		// the fixed 1000 that RandomWeather uses.
		this.CurrentWeather = new Weather(Weather.WeatherTypes.Clear, UnityEngine.Random.Range(180f, 480f));
	}

	public void RandomWeather()
	{
		// Range with int bounds excludes the maximum, so num is 0 to 99. The chances are Clear
		// 40%, Rain 10%, Windy 20%, NoWind 10%, Fog 10% and Storm 10%; for example, num 65 falls
		// in 50..69 and gives Windy. The final bound of 101 takes every remaining value.
		int num = UnityEngine.Random.Range(0, 0x64);
		if (num < 40)
		{
			this.SetWeather(Weather.WeatherTypes.Clear, 1000f);
			UnityEngine.Debug.Log("Weather - Clear");
		}
		else if (num < 50)
		{
			this.SetWeather(Weather.WeatherTypes.Rain, 1000f);
			UnityEngine.Debug.Log("Weather - Raining");
		}
		else if (num < 70)
		{
			this.SetWeather(Weather.WeatherTypes.Windy, 1000f);
			UnityEngine.Debug.Log("Weather - Wind");
		}
		else if (num < 80)
		{
			this.SetWeather(Weather.WeatherTypes.NoWind, 1000f);
			UnityEngine.Debug.Log("Weather - No Wind");
		}
		else if (num < 90)
		{
			this.SetWeather(Weather.WeatherTypes.Fog, 1000f);
			UnityEngine.Debug.Log("Weather - Fog");
		}
		else if (num < 101)
		{
			this.SetWeather(Weather.WeatherTypes.Storm, 1000f);
			UnityEngine.Debug.Log("Weather - Storm");
		}
	}

	public void UpdateSunlightColor()
	{
		// Blends only while the colors still differ, so the timer stops ticking once the target
		// color is reached. Weather types other than Clear and Rain leave CurrentSunColor
		// unchanged.
		if (Engine.instance.WeatherSystem.CurrentWeather.WeatherType == Weather.WeatherTypes.Clear && this.CurrentSunColor != this.SunColor)
		{
			this.ColorLerpTimer.Tick(Time.deltaTime);
			this.CurrentSunColor = Color.Lerp(this.RainColor, this.SunColor, 1f - this.ColorLerpTimer.Remaining);
		}
		if (Engine.instance.WeatherSystem.CurrentWeather.WeatherType == Weather.WeatherTypes.Rain && this.CurrentSunColor != this.RainColor)
		{
			this.ColorLerpTimer.Tick(Time.deltaTime);
			this.CurrentSunColor = Color.Lerp(this.SunColor, this.RainColor, 1f - this.ColorLerpTimer.Remaining);
		}
	}

	private void Update()
	{
		// Every branch sets all five particle systems each frame, so a change of CurrentWeather
		// takes effect on the next frame without separate teardown.
		this.CurrentWeather.Update(Time.deltaTime);
		if (this.CurrentWeather.WeatherType == Weather.WeatherTypes.Fog)
		{
			Simulation.instance.Clouds.Play();
			Simulation.instance.Rain.Stop();
			Simulation.instance.Fog.Play();
			Simulation.instance.Wind.Stop();
			Simulation.instance.Storm.Stop();
			// Fog reuses the wind ambient (Ambients[1]) and the same name check as Windy; the
			// check keeps the looping clip from restarting every frame.
			if (!MusicPlayer.instance.IsPlaying("wind"))
			{
				MusicPlayer.instance.PlayMusic(MusicPlayer.instance.Ambients[1], true, Vector3.zero);
			}
		}
		else if (this.CurrentWeather.WeatherType == Weather.WeatherTypes.Rain)
		{
			Simulation.instance.Clouds.Play();
			Simulation.instance.Rain.Play();
			Simulation.instance.Fog.Stop();
			Simulation.instance.Wind.Stop();
			Simulation.instance.Storm.Stop();
			if (!MusicPlayer.instance.IsPlaying("rain"))
			{
				MusicPlayer.instance.PlayMusic(MusicPlayer.instance.Ambients[0], true, Vector3.zero);
			}
		}
		else if (this.CurrentWeather.WeatherType == Weather.WeatherTypes.Storm)
		{
			Simulation.instance.Clouds.Play();
			Simulation.instance.Rain.Stop();
			Simulation.instance.Fog.Play();
			Simulation.instance.Wind.Play();
			Simulation.instance.Storm.Play();
			// Storm deactivates both the sun and the moon objects.
			EnviromentSystem.instance.Sun.SetActive(false);
			EnviromentSystem.instance.Moon.SetActive(false);
			if (!MusicPlayer.instance.IsPlaying("storm"))
			{
				MusicPlayer.instance.PlayMusic(MusicPlayer.instance.Ambients[2], true, Vector3.zero);
			}
			// Fires after a delay picked at random between 0.5 and 5 each time. It plays
			// Ambients[3] once, not looped, and spawns effect 0x48 at a random x in -20..20 with y
			// -7 and z 15, turned 90 degrees about x.
			if (this.delay < Time.time)
			{
				this.delay = Time.time + UnityEngine.Random.Range(0.5f, 5f);
				MusicPlayer.instance.PlayMusic(MusicPlayer.instance.Ambients[3], false, Vector3.zero);
				Engine.instance.OtherEffect(new Vector3(UnityEngine.Random.Range(-20f, 20f), -7f, 15f), 0x48).transform.localEulerAngles = new Vector3(90f, 0f, 0f);
			}
		}
		else if (this.CurrentWeather.WeatherType == Weather.WeatherTypes.Clear)
		{
			// Clear starts no ambient, and this branch does not stop a clip that an earlier
			// weather began.
			Simulation.instance.Clouds.Play();
			Simulation.instance.Rain.Stop();
			Simulation.instance.Fog.Stop();
			Simulation.instance.Wind.Stop();
			Simulation.instance.Storm.Stop();
		}
		else if (this.CurrentWeather.WeatherType == Weather.WeatherTypes.NoWind)
		{
			// NoWind is the only type that also stops the clouds; it starts no ambient clip.
			Simulation.instance.Clouds.Stop();
			Simulation.instance.Rain.Stop();
			Simulation.instance.Fog.Stop();
			Simulation.instance.Wind.Stop();
			Simulation.instance.Storm.Stop();
		}
		else if (this.CurrentWeather.WeatherType == Weather.WeatherTypes.Windy)
		{
			Simulation.instance.Clouds.Play();
			Simulation.instance.Rain.Stop();
			Simulation.instance.Fog.Stop();
			Simulation.instance.Wind.Play();
			Simulation.instance.Storm.Stop();
			if (!MusicPlayer.instance.IsPlaying("wind"))
			{
				MusicPlayer.instance.PlayMusic(MusicPlayer.instance.Ambients[1], true, Vector3.zero);
			}
		}
	}

	public void SetWeather(Weather.WeatherTypes Type, float Duration)
	{
		this.CurrentWeather = new Weather(Type, Duration);
		// Restarting the blend timer lets UpdateSunlightColor blend afresh toward the new type's
		// color.
		this.ColorLerpTimer.Restart();
	}
}
