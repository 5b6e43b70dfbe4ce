using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Intel.Utilities;
using Xunit;

namespace Intel.Utilities.Tests
{
    public class ValueTypePairTests
    {
        private static bool PairEquals(ValueTypePair pair, IValueTypePair other)
        {
            return ((IEquatable<IValueTypePair>)pair).Equals(other);
        }

        [Fact]
        public void EqualOnlyWhenTypeAndValueAreEqual()
        {
            ValueTypePair pair = new ValueTypePair { Type = typeof(int), Value = 5 };

            Assert.True(PairEquals(pair, new ValueTypePair { Type = typeof(int), Value = 5 }));
            Assert.False(PairEquals(pair, new ValueTypePair { Type = typeof(int), Value = 6 }));
            Assert.False(PairEquals(pair, new ValueTypePair { Type = typeof(long), Value = 5 }));
        }

        [Fact]
        public void BinaryRoundTripGivesTheSamePair()
        {
            ValueTypePair pair = new ValueTypePair { Type = typeof(double), Value = 1.25 };
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, pair);
            stream.Position = 0;

            ValueTypePair back = (ValueTypePair)formatter.Deserialize(stream);

            Assert.True(PairEquals(pair, back));
            Assert.IsType<double>(back.Value);
        }
    }
}
