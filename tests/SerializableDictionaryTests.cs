/*
 * Round-trips the three dictionary types through XmlSerializer and BinaryFormatter in memory,
 * comparing each result with a freshly built original. The tests check that values typed only as
 * object keep their runtime types and that null values survive. One test checks that reading XML
 * into a dictionary with the wrong value type fails before any foreign value object is
 * constructed.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using Intel.Utilities;
using Xunit;

namespace Intel.Utilities.Tests
{
    public class SerializableDictionaryTests
    {
        private static T XmlRoundTrip<T>(T dict)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, dict);
            return (T)serializer.Deserialize(new StringReader(writer.ToString()));
        }

        /// <summary>
        /// This helper is internal so that ValueTypePairTests can reuse it.
        /// </summary>
        internal static T BinaryRoundTrip<T>(T graph)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, graph);
            // Serialize leaves the stream at its end, so it is rewound before reading.
            stream.Position = 0;
            return (T)formatter.Deserialize(stream);
        }

        /// <summary>
        /// Holds values of three types behind object, so a round trip has to record each value's
        /// type. A new dictionary is built for each comparison.
        /// </summary>
        private static SerializableDictionary<string, object> Mixed()
        {
            SerializableDictionary<string, object> dict = new SerializableDictionary<string, object>();
            dict.Add("int", 42);
            dict.Add("string", "text");
            dict.Add("double", 2.5);
            return dict;
        }

        [Fact]
        public void XmlRoundTripKeepsEachValueWithItsType()
        {
            SerializableDictionary<string, object> back = XmlRoundTrip(Mixed());

            Assert.Equal(Mixed(), back);
            // The value must come back as int, not as a string or another numeric type.
            Assert.IsType<int>(back["int"]);
            Assert.IsType<double>(back["double"]);
            // An empty dictionary must also come back empty.
            Assert.Empty(XmlRoundTrip(new SerializableDictionary<string, object>()));
        }

        [Fact]
        public void BinaryRoundTripKeepsEachValueWithItsType()
        {
            SerializableDictionary<string, object> back = BinaryRoundTrip(Mixed());

            Assert.Equal(Mixed(), back);
            Assert.IsType<int>(back["int"]);
        }

        /// <summary>
        /// Made counts constructions. The class is public so XmlSerializer can write it.
        /// </summary>
        public class Recorder
        {
            public static int Made;
            public Recorder() { Made++; }
        }

        [Fact]
        public void XmlRefusesAValueTypeThatIsNotTValueBeforeMakingIt()
        {
            SerializableDictionary<string, object> dict = new SerializableDictionary<string, object>();
            dict.Add("key", new Recorder());
            StringWriter xml = new StringWriter();
            new XmlSerializer(typeof(SerializableDictionary<string, object>)).Serialize(xml, dict);
            Recorder.Made = 0;
            // This serializer expects string values, but the XML holds a Recorder value.
            XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionary<string, string>));

            Assert.Throws<InvalidOperationException>(() => serializer.Deserialize(new StringReader(xml.ToString())));
            // Zero here shows the value type was refused before a Recorder was constructed.
            Assert.Equal(0, Recorder.Made);
        }

        [Fact]
        public void ClassValuesKeepNullThroughXmlAndBinary()
        {
            SerializableDictionaryTValueClass<int, string> dict = new SerializableDictionaryTValueClass<int, string>();
            dict.Add(1, "one");
            // A null value for a class-typed TValue.
            dict.Add(2, null);
            dict.Add(3, "three");

            Assert.Equal(dict, XmlRoundTrip(dict));
            Assert.Equal(dict, BinaryRoundTrip(dict));
        }

        [Fact]
        public void NullableValuesKeepNullThroughXmlAndBinary()
        {
            SerializableDictionaryNullableValue<string, int> dict = new SerializableDictionaryNullableValue<string, int>();
            dict.Add("set", 7);
            // A null Nullable<int> value.
            dict.Add("unset", null);

            Assert.Equal(dict, XmlRoundTrip(dict));
            Assert.Equal(dict, BinaryRoundTrip(dict));
        }
    }
}
