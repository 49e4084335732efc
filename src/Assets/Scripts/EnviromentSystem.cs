using UnityEngine;

//Day and night. The time of day is Simulation's clock (minute, hour, day, month, year): it runs here
//while playing, and the scene's lights (Simulation's) follow it.
public class EnviromentSystem : MonoBehaviour
{
	public enum CurrentTime { Morning, Day, Evening, Night }

	public static EnviromentSystem instance;
	public static CurrentTime CURRENT = CurrentTime.Day;

	public GameObject Sun;
	public GameObject Moon;
	public float MinutesPerSecond = 2f;	//game minutes per second: a day lasts 12 minutes
	private float minutes;

	private Simulation sky;	//holds the scene's lights: Sun, SunLight, Moon, Night, Stars

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		sky = (Simulation)FindObjectOfType(typeof(Simulation));
		Sun = sky.Sun.gameObject;	//the scene's sun and moon are Simulation's
		Moon = sky.Moon.gameObject;
		sky.defaultdaycolor = Engine.instance.WeatherSystem.CurrentSunColor = sky.SunLight.LightColor;	//the day's light until the weather turns it
		UpdateSky(true);
	}

	void Update()
	{
		Simulation sim = Simulation.instance;
		if (sim == null || sim.menu) return;
		minutes += Time.deltaTime * MinutesPerSecond;
		sim.minute += (int)minutes;
		minutes -= (int)minutes;
		sim.hour += sim.minute / 60;
		sim.minute %= 60;
		if (sim.hour >= 24) { sim.hour -= 24; sim.day++; }
		if (sim.day > 30) { sim.day = 1; sim.month++; }
		if (sim.month > 12) { sim.month = 1; sim.year++; }
		UpdateSky(false);
		sim.UpdateTime();
		Engine.instance.WeatherSystem.UpdateSunlightColor();
		sim.SunLight.LightColor = Engine.instance.WeatherSystem.CurrentSunColor;
	}

	//a new place, a new time of day; the date stays
	public void SetRandomTime()
	{
		if (Simulation.instance == null) return;
		Simulation.instance.hour = Random.Range(0, 24);
		Simulation.instance.minute = Random.Range(0, 60);
		UpdateSky(false);
		Simulation.instance.UpdateTime();
	}

	private void UpdateSky(bool force)
	{
		int hour = Simulation.instance != null ? Simulation.instance.hour % 24 : 12;
		CurrentTime now = hour < 5 || hour >= 21 ? CurrentTime.Night : hour < 8 ? CurrentTime.Morning : hour < 18 ? CurrentTime.Day : CurrentTime.Evening;
		if (now == CURRENT && !force) return;
		CURRENT = now;
		Sun.SetActive(now != CurrentTime.Night);
		Moon.SetActive(now == CurrentTime.Night);
		//night: the moon, the night overlay and the stars; day: the sun and its light
		sky.SunLight.gameObject.SetActive(now != CurrentTime.Night);
		sky.Night.SetActive(now == CurrentTime.Night);
		if (now == CurrentTime.Night) sky.Stars.Play(); else sky.Stars.Stop();
	}
}
