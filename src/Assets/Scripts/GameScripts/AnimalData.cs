//Engine.ANIMNAL_DATA: nothing is kept in it.
public class AnimalData
{
}
