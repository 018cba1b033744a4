using Microsoft.Xna.Framework;

namespace MidaRo.QuadaTor
{
    /// <summary>
    /// A Collection of General Structures
    /// </summary>
    public struct GeneralStructure
    {
        /// <summary>
        /// Frame Rate (Frames Per Second)
        /// </summary>
        public int fps;

    }
}
