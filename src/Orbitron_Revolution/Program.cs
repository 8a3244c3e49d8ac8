/*
 * Starts the game: creates one OrbitronGame, runs it inside a using block so it is disposed on
 * exit, and shows a message box for any exception that escapes Run.
 */
using System;
using System.Windows.Forms;

using Microsoft.Xna.Framework.Graphics;

namespace Orbitron
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main( string[] args )
        {
            using( OrbitronGame game = new OrbitronGame() )
            {
                try
                {
                    game.Run();
                }
                catch( NoSuitableGraphicsDeviceException )
                {
                    // A missing graphics device gets its own explanation, so the general catch
                    // below only receives other exceptions and shows their full text.
                    MessageBox.Show( "This application requires Shader Model 3.0.  If your video card supports Shader Model 3.0 please make sure XNA is installed and your drivers are up to date.",
                        "Shader Model 3.0 Required",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information );
                }
                catch( Exception exception )
                {
                    MessageBox.Show( exception.ToString() );
                }
            }
        }
    }
}
