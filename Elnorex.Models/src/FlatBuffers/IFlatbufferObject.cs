namespace FlatBuffers {
    /// <summary>
    /// Common interface for FlatBuffers objects.
    /// </summary>
    public interface IFlatbufferObject {
        /// <summary>
        /// Initializes the object internally
        /// </summary>
        /// <param name="_i">An index into the byte buffer</param>
        /// <param name="_bb">A <see cref="ByteBuffer"/> that contains the object</param>
        void __init(int _i, ByteBuffer _bb);

        /// <summary>
        /// The associated ByteBuffer instance.
        /// </summary>
        /// <returns>Returns byte buffer associated with the object</returns>
        ByteBuffer ByteBuffer { get; }
    }
}
