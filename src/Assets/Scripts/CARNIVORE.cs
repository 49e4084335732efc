//What an animal eats, kept in Stats.ANIMAL (0 is a human).
public enum CARNIVORE
{
	herbivore = 2
}
