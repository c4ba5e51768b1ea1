/*
 * Creates the game, runs its loop, then disposes it afterward.
 */
namespace JetPackPhysicsBase
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }
}
