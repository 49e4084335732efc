// The start: `dotnet run --project example`, then type input lines (README, "The start"); ends at end of input or "quit".
using System;

namespace Example
{
	static class Program
	{
		static void Main()
		{
			Game game = Game.Start();
			string line;
			while (!game.Quit && (line = Console.In.ReadLine()) != null) game.Run(line);
		}
	}
}
