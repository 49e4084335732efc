// Starts the game through the start (example/) in a folder of its own, as a player would.
using System;
using System.IO;
using System.Linq;
using Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly Game game;
	readonly string dir;

	protected GameTest()
	{
		// A new folder for each test keeps one test's files from reaching the next.
		dir = Path.Combine(Path.GetTempPath(), "pirates-test-" + Guid.NewGuid().ToString("N"));
		// The seed is set before the game starts, so every test's draws begin the same way.
		UnityEngine.Random.seed = 1234;
		game = Game.Start(dir, TextWriter.Null);
	}

	/// <summary>Runs typed input lines, as on the start's standard input.</summary>
	protected void Run(params string[] lines) { foreach (string l in lines) game.Run(l); }

	/// <summary>Main menu → New Game → slot 1 → Start Game → the story questions (first answers) → Begin Game.</summary>
	protected void NewGame()
	{
		Run("click New Game", "wait 1", "click customgame_slots/1", "wait 1", "click Start Game", "wait 5");
		for (int i = 0; i < 6; i++) Run("click STORY/1", "wait 3");
		Run("click STORY/2", "wait 10");
	}

	protected bool Printed(string text) { return game.Lines.Any(l => l.Contains(text)); }

	public void Dispose()
	{
		// A folder still in use is left behind rather than failing the test.
		try { Directory.Delete(dir, true); } catch (IOException) { }
	}
}
