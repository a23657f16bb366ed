// Stand-in for System.Index, which Unity's .NET Standard 2.1 profile holds and .NET Framework 4.8
// lacks: the C# compiler needs it for "from the end" indexing such as list[^1].
namespace System
{
    public readonly struct Index : IEquatable<Index>
    {
        readonly int m_Value;

        public Index(int value, bool fromEnd = false)
        {
            if (value < 0) throw new ArgumentOutOfRangeException(nameof(value), "Non-negative number required.");
            m_Value = fromEnd ? ~value : value;
        }

        public static Index Start => new Index(0);
        public static Index End => new Index(0, true);
        public static Index FromStart(int value) => new Index(value);
        public static Index FromEnd(int value) => new Index(value, true);
        public int Value => m_Value < 0 ? ~m_Value : m_Value;
        public bool IsFromEnd => m_Value < 0;
        public int GetOffset(int length) => IsFromEnd ? length + m_Value + 1 : m_Value;
        public static implicit operator Index(int value) => FromStart(value);
        public bool Equals(Index other) => m_Value == other.m_Value;
        public override bool Equals(object value) => value is Index i && m_Value == i.m_Value;
        public override int GetHashCode() => m_Value;
        public override string ToString() => IsFromEnd ? "^" + Value : Value.ToString();
    }
}
