namespace FlatBuffers {
    /// <summary>
    /// This class stores useful FlatBuffers constants.
    /// </summary>
    public static class FlatBufferConstants {
        public const int FileIdentifierLength = 4;
        public const int SizePrefixLength = 4;
    }
}
