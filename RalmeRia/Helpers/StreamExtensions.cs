using System.IO;

namespace RalmeRia.Helpers
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads the stream from its current position to the end.
        /// </summary>
        public static byte[] ToArray(this Stream stream)
        {
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
