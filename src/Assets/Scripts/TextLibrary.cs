/*
 * Keeps phrase lists as public serialized fields and random-name parts as static arrays shared by
 * every instance. Each name generator picks one entry, uniformly, from each of one or two arrays
 * and joins them with a space. The language members store nothing here: TranslationsSystem builds
 * a new list from Language.AllLanguages on every read, and LANGUAGE reads and writes Language's
 * current language directly.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Engine.LIBRARY: the game's phrase lists (English source text, callers translate), biographies and name generators,
/// and the main menu's view of the languages that the static Language class loaded.
/// </summary>
public class TextLibrary : MonoBehaviour
{
	/// <summary>
	/// These lists are public fields of a MonoBehaviour, so Unity serializes them, and the values
	/// saved on the scene or prefab object replace these initializers.
	/// </summary>
	public List<string> AgreeMessages = new List<string> { "Aye aye, captain!", "Right away!", "Consider it done!" };
	public List<string> NegativeMessages = new List<string> { "No way, captain!", "I won't do that!", "Forget it!" };
	// [0] is said when the player sails before picking a destination (UICommands, RadialController).
	public List<string> ActionInfos = new List<string> { "Pick a destination on the world map first, captain!" };
	public List<string> CaptainChairMessages = new List<string> { "I have the helm!", "Steady as she goes." };
	public List<string> CombatMessages = new List<string> { "For the ship!", "Have at you!", "No quarter!" };
	public List<string> CaptureMessages = new List<string> { "This ship is ours now!", "Strike your colours!" };
	public List<string> MountMessages = new List<string> { "Giddy up!", "Hold still, beast!" };
	public List<string> ReprimandMessages = new List<string> { "Sorry, captain...", "It won't happen again." };
	public List<string> OrderMessages = new List<string> { "On my way!", "Moving!", "Aye!" };
	public List<string> PlunderMessages = new List<string> { "Grab the loot!", "Gold! Gold everywhere!" };
	public List<string> FireMessages = new List<string> { "Fire!", "Fire at will!" };
	public List<string> HungerMessages = new List<string> { "I'm starving!", "When do we eat?" };
	public List<string> SailMessages = new List<string> { "Hoist the sails!", "Anchors aweigh!" };
	public List<string> StopSailMessages = new List<string> { "Lower the sails!", "Drop anchor!" };
	public List<string> IdleMessages = new List<string> { "Nice weather today.", "I could use some rum.", "Yo ho ho!" };
	public List<string> IdleTribal = new List<string> { "The spirits are watching.", "Strangers on our island!" };
	public List<string> IdleImperialMessages = new List<string> { "For the Empire!", "Keep the peace." };
	public List<string> IdleChineseMessages = new List<string> { "The Dynasty sees all.", "Tea is ready." };
	public List<string> IdleVikingMessages = new List<string> { "By Odin!", "More mead!" };
	/// <summary>
	/// Each list here is one set of lines to choose from; the per-nation idle lists differ only in
	/// content, not in how they are stored.
	/// </summary>
	public List<string> IdleSpanishMessages = new List<string> { "Ole!", "For the King of Spain!" };

	// Talk between crewmates: [X] is replaced with the other one's name (or the weapon's).
	public List<string> friend_hello = new List<string> { "Hello [X]!", "Ahoy [X]!" };
	public List<string> friend_negative = new List<string> { "Get lost, [X]!", "I don't like you, [X]." };
	public List<string> friend_neutral = new List<string> { "How are you, [X]?", "Nice day, [X]." };
	public List<string> friend_happy = new List<string> { "You're a true friend, [X]!", "Good to see you, [X]!" };
	public List<string> friend_bad = new List<string> { "You again, [X]?", "Stay away from me, [X]!" };
	public List<string> friend_thief = new List<string> { "Thief! Give it back, [X]!", "[X] stole my gold!" };
	public List<string> friend_impressed = new List<string> { "Impressive, [X]!", "Well fought, [X]!" };
	/// <summary>
	/// The tavern lines and the merchant's reply have no [X], so replacing [X] leaves them
	/// unchanged.
	/// </summary>
	public List<string> friend_tavernrum = new List<string> { "A mug of rum, please!", "Barkeep, a drink!" };
	public List<string> friend_tavernagree = new List<string> { "Here you go!", "Coming right up!" };
	public List<string> friend_weaponupgrade = new List<string> { "Can you sharpen my [X]?", "Make my [X] better!" };
	public List<string> friend_weaponupgrade_merchant = new List<string> { "Good as new!", "That will be 100 gold." };

	// Biographies: pirates keep indices into these (Stats.BIO_*, saved), so only append. bio_past: "JOB, story".
	public List<string> bio_past = new List<string> { "FISHERMAN, HE SPENT HIS YOUTH AT SEA", "BANKER, HE COUNTED COINS FOR A LIVING", "FARMER, HE GREW POTATOES", "SOLDIER, HE SERVED IN THE NAVY" };
	public List<string> bio_build = new List<string> { "HE IS TALL AND SKINNY", "HE IS SHORT AND STRONG", "HE IS BIG AND ROUND" };
	public List<string> bio_attitude = new List<string> { "HE IS ALWAYS CHEERFUL", "HE IS GRUMPY", "HE IS BRAVE BUT RECKLESS" };

	/// <summary>
	/// Being static readonly, these arrays are not serialized and cannot be edited on the object;
	/// changing the name pools means changing code.
	/// </summary>
	private static readonly string[] MaleNames = { "Jack", "William", "Henry", "Edward", "Thomas", "Bartholomew", "Samuel", "John" };
	private static readonly string[] FemaleNames = { "Anne", "Mary", "Grace", "Elizabeth", "Charlotte", "Jacquotte" };
	private static readonly string[] Surnames = { "Rackham", "Kidd", "Morgan", "Teach", "Roberts", "Bonny", "Flint", "Silver" };
	private static readonly string[] CrewAdjectives = { "Crimson", "Black", "Iron", "Salty", "Golden", "Howling" };
	private static readonly string[] CrewNouns = { "Brotherhood", "Raiders", "Corsairs", "Buccaneers", "Sea Dogs" };
	private static readonly string[] IslandFirst = { "Skull", "Turtle", "Parrot", "Coral", "Rum", "Shark" };
	private static readonly string[] IslandLast = { "Isle", "Key", "Cay", "Rock", "Island" };
	private static readonly string[] TownFirst = { "Port", "San", "Fort", "Saint" };
	private static readonly string[] TownLast = { "Royal", "Mercy", "Haven", "Luna", "Tortuga", "Esperanza" };
	private static readonly string[] WantedReasons = { "piracy on the high seas", "stealing the governor's parrot", "sinking a merchant fleet", "mutiny" };

	private static string Pick(string[] list)
	{
		// With int arguments Random.Range leaves out the upper bound, so for the eight surnames it
		// returns an index from 0 to 7, each equally likely.
		return list[Random.Range(0, list.Length)];
	}

	/// <summary>
	/// Both parts are picked independently, so "Jack Kidd" can come out of any call and repeated
	/// names are possible; there are 8 × 8 = 64 combinations.
	/// </summary>
	public string GenerateRandomName() { return Pick(MaleNames) + " " + Pick(Surnames); }
	public string GenerateRandomNameFemale() { return Pick(FemaleNames) + " " + Pick(Surnames); }
	/// <summary>
	/// Uses the same pool as full male names, so a single name can match the first name of a full
	/// one.
	/// </summary>
	public string GenerateRandomSingleName() { return Pick(MaleNames); }
	public string GenerateRandomNameFemaleSingle() { return Pick(FemaleNames); }
	public string GetRandomSurname() { return Pick(Surnames); }
	/// <summary>
	/// 6 adjectives × 5 nouns gives 30 crew names, such as "The Iron Raiders".
	/// </summary>
	public string GenerateRandomCrewName() { return "The " + Pick(CrewAdjectives) + " " + Pick(CrewNouns); }
	/// <summary>
	/// 6 × 5 gives 30 island names, such as "Coral Cay".
	/// </summary>
	public string GenerateRandomIslandName() { return Pick(IslandFirst) + " " + Pick(IslandLast); }
	/// <summary>
	/// 4 × 6 gives 24 town names, such as "Fort Haven".
	/// </summary>
	public string GenerateRandomTownName() { return Pick(TownFirst) + " " + Pick(TownLast); }
	public string GetRandomWantedReason() { return Pick(WantedReasons); }

	/// <summary>
	/// The languages that Language loaded (main menu's language button cycles through them).
	/// </summary>
	public List<Translation> TranslationsSystem
	{
		get
		{
			// A fresh list with fresh Translation objects on each read, so changes to the returned
			// list never reach Language, and the order follows how Language.AllLanguages
			// enumerates its keys.
			List<Translation> list = new List<Translation>();
			foreach (string name in Language.AllLanguages.Keys)
			{
				Translation t = new Translation();
				// Only trans is set, to the language's key; any other field of Translation keeps
				// its default.
				t.trans = name;
				list.Add(t);
			}
			return list;
		}
	}

	/// <summary>
	/// The current language: the one Language.GetTranslation uses.
	/// </summary>
	public string LANGUAGE
	{
		get { return Language.CurrentLanguage; }
		// Nothing is cached in this class, so a read after a set returns whatever
		// Language.CurrentLanguage holds at that time, and the new language applies to every later
		// Language.GetTranslation call.
		set { Language.SetLanguage(value); }
	}
}
