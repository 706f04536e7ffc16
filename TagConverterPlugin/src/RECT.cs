/*
 * Holds a rectangle as four integer edges: left, top, right and bottom.
 */
namespace TagConverterPlugin
{
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
