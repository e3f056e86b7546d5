using ByteSizeLib;

namespace CalbeLia.Models
{
    /// <summary>
    /// A size in bytes that displays in the largest fitting unit, e.g. "1.5 GB".
    /// </summary>
    public class ByteValue
    {
        public double Bytes { get; private set; }

        public static ByteValue FromBytes(double bytes) => new ByteValue { Bytes = bytes };

        public static ByteValue Zero() => FromBytes(0);

        public override string ToString() => ByteSize.FromBytes(Bytes).ToString();
    }
}
