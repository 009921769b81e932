/*
 * Starts the game by creating a Game1 instance and running its loop.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace AngerManagementTemplate
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game and its resources after Run returns, which happens
            // when the game loop ends.
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }
}
