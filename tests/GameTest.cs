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
		dir = Path.Combine(Path.GetTempPath(), "pirates-test-" + Guid.NewGuid().ToString("N"));
		UnityEngine.Random.seed = 1234;
		game = Game.Start(dir, TextWriter.Null);
	}

	/// <summary>Runs typed input lines, as on the start's standard input.</summary>
	protected void Run(params string[] lines) { foreach (string l in lines) game.Run(l); }

	protected bool Printed(string text) { return game.Lines.Any(l => l.Contains(text)); }

	public void Dispose()
	{
		try { Directory.Delete(dir, true); } catch (IOException) { }
	}
}
