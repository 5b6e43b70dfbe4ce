/*
 * Checks ValueTypePair equality through IEquatable<IValueTypePair> and checks that a binary round
 * trip keeps both the type and the value.
 */
using System;
using Intel.Utilities;
using Xunit;

namespace Intel.Utilities.Tests
{
    public class ValueTypePairTests
    {
        private static bool PairEquals(ValueTypePair pair, IValueTypePair other)
        {
            // The interface cast makes the call reach the IEquatable<IValueTypePair>
            // implementation, even when it is explicit.
            return ((IEquatable<IValueTypePair>)pair).Equals(other);
        }

        [Fact]
        public void EqualOnlyWhenTypeAndValueAreEqual()
        {
            ValueTypePair pair = new ValueTypePair { Type = typeof(int), Value = 5 };

            Assert.True(PairEquals(pair, new ValueTypePair { Type = typeof(int), Value = 5 }));
            Assert.False(PairEquals(pair, new ValueTypePair { Type = typeof(int), Value = 6 }));
            // An equal value with a different Type still makes the pairs unequal.
            Assert.False(PairEquals(pair, new ValueTypePair { Type = typeof(long), Value = 5 }));
        }

        [Fact]
        public void BinaryRoundTripGivesTheSamePair()
        {
            ValueTypePair pair = new ValueTypePair { Type = typeof(double), Value = 1.25 };

            ValueTypePair back = SerializableDictionaryTests.BinaryRoundTrip(pair);

            Assert.True(PairEquals(pair, back));
            // The value must come back as double, not only as something equal to it.
            Assert.IsType<double>(back.Value);
        }
    }
}
