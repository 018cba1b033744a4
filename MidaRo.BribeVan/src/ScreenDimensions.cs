/*
 * Holds process-wide screen and client sizes: InitDisplay reads the desktop's current display
 * mode, sizes the back buffer slightly smaller than the screen, and stores the client rectangle
 * that GetScreenSize and PercentToClient read. Until InitDisplay runs, that rectangle is all
 * zeros, so GetScreenSize returns SML and PercentToClient returns (0, 0).
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLog;

namespace MidaRo.BribeVan
{
    public static class ScreenDimensions
    {
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        public enum ScreenSize { SML, LAP, MED, LRG, UNKNOWN };

        public const int SMALL_WIDTH = 1024;
        public const int SMALL_HEIGHT = 768;

        public const int LAP_WIDTH = 1700;
        public const int LAP_HEIGHT = 850;

        public const int LARGE_WIDTH = 3840;
        public const int LARGE_HEIGHT = 2400;

        /// <summary>
        /// These defaults stand only until InitDisplay overwrites them; mClientArea is not derived
        /// from them.
        /// </summary>
        public static int mScreenWidth = SMALL_WIDTH;
        public static int mScreenHeight = SMALL_HEIGHT;
        public static int mClientWidth = 900;
        public static int mClientHeight = 900;

        // Client area for my window
        public static Rectangle mClientArea;

        public static void InitDisplay(GraphicsDeviceManager graphics)
        {
            DisplayMode displayMode;
            displayMode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
            mScreenWidth = displayMode.Width;
            mScreenHeight = displayMode.Height;
            // A 1920 x 1080 display gives a 1870 x 980 client area and back buffer.
            mClientWidth = mScreenWidth - 50;
            mClientHeight = mScreenHeight - 100;
            mClientArea = new Rectangle(0, 0, mClientWidth, mClientHeight);

            graphics.PreferredBackBufferWidth = mClientWidth;
            graphics.PreferredBackBufferHeight = mClientHeight;
            graphics.ApplyChanges();

            logger.Info("InitDisplay: scrn (" + mScreenWidth + "," + mScreenHeight + "), client (" + mClientWidth + "," + mClientHeight + "), Size=" + GetScreenSize());
        }

        /// <summary>
        /// SML is returned if either side is at most the small limit, and LRG only if both sides
        /// reach the large limits; anything else is MED, so a 1870 x 980 client is MED.
        /// </summary>
        public static ScreenSize GetScreenSize()
        {
            if (mClientArea.Width <= SMALL_WIDTH ||
                mClientArea.Height <= SMALL_HEIGHT)
            {
                return ScreenSize.SML;
            }
            else if (mClientArea.Width >= LARGE_WIDTH &&
                mClientArea.Height >= LARGE_HEIGHT)
            {
                return ScreenSize.LRG;
            }
            else
            {
                return ScreenSize.MED;
            }
        }
        /// <summary>
        /// Percentages scale the client width and height and truncate toward zero; on a 1870 x 980
        /// client, (50, 25) gives (935, 245).
        /// </summary>
        public static Microsoft.Xna.Framework.Point PercentToClient(int aXPercent, int aYPercent)
        {
            return new Microsoft.Xna.Framework.Point(
                (int)((aXPercent / 100.0) * mClientArea.Width),
                (int)((aYPercent / 100.0) * mClientArea.Height));
        }
    }
}
