
/*
 * Entry point: creates the game, runs it, and disposes it on exit.
 */
namespace MidaRo.RedBall
{
	static class Program
	{
		private static void Main (string [] args)
		{
			using (var game = new Game1 ()) {
				game.Run ();
			}
		}
	}
}
