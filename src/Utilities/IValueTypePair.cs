using System;

namespace Intel.Utilities
{
    /// <summary>
    /// A value and its type, as ValueTypePair implements it.
    /// </summary>
    public interface IValueTypePair
    {
        /// <summary>
        /// Part of equality: 5 as int differs from 5 as long.
        /// </summary>
        Type Type { get; }

        IComparable Value { get; }
    }

}
