/*
 * Starts the program by running the GameMain singleton and disposing it when Run returns. The
 * three static hooks are empty.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace JaldaVel
{
	public class AppMain
	{
		public static void Main (string[] args)
		{
            using (GameMain main = GameMain.I)
                main.Run(args);
		}

        public static void Initialize()
        {
        }

        public static void Update()
        {
        }

        public static void Render()
        {
        }
    }
}
