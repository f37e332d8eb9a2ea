/*
 * Pairs a ByteBuffer with a position in it, which locates a FlatBuffers struct.
 */
namespace FlatBuffers
{
    public struct Struct
    {
        public int bb_pos;
        public ByteBuffer bb;
    }
}
