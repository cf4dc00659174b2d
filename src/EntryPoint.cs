#region File Description
//-----------------------------------------------------------------------------
// EntryPoint.cs
// 
// Contains the entrypoint of the application. 
//-----------------------------------------------------------------------------
#endregion

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace AlphaMorph
{
    /// <summary>
    /// Holds only the static Main method and keeps no state of its own.
    /// </summary>
    static class EntryPoint
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game once Run returns, including when Run throws.
            using (AlphaMorphGame game = new AlphaMorphGame()) 
            {
                // Run blocks inside the game loop and returns only after the game has exited.
                game.Run();
            }
        }
    }
}
