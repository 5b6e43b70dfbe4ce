/*
 * Extends Dictionary with XML (IXmlSerializable) and binary (ISerializable) serialization that
 * records each key's and value's runtime type, so entries holding derived types can be read back.
 * In XML each entry becomes a KeyValuePair element with Key.Type, Key, Value.Type and Value
 * children, and the type names are assembly-qualified. In binary each entry becomes indexed K and
 * V entries along with their types. A null value is written as an empty Value.Type or as a
 * typeof(object) type marker. On reading, such an entry goes to the virtual _AddNull, which the
 * base leaves empty so the entry is dropped; the two subclasses override it to store the key with
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Intel.Utilities
{
	[Serializable, XmlRoot("SerializableDictionary", Namespace="urn:schemas-intel-com:Intel-Utilities-SerializableDictionary")]
	public class SerializableDictionary<TKey, TValue>
			: Dictionary<TKey, TValue>, IXmlSerializable, ISerializable {

		public SerializableDictionary() { }

		public SerializableDictionary(int capacity) : base(capacity) { }
        public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict) { }

		#region IXmlSerializable Members

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return (null);
		}


        /// <summary>
        /// Both readers call this for an entry whose value was written as null; the base does
        /// nothing, so the key is not added.
        /// </summary>
        protected virtual void _AddNull(TKey key) { }

        /// <summary>
        /// A stored type name must resolve and be assignable to TKey or TValue. Otherwise an
        /// InvalidCastException carrying the name is thrown, and that includes an unknown name, for
        /// which Type.GetType gives null. A duplicate key makes Add throw.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            XmlSerializer type_serializer = new XmlSerializer(typeof(string));
            // The wrapper element's empty flag must be captured before Read moves past it; an
            // empty wrapper means an empty dictionary.
            bool was_empty = reader.IsEmptyElement;
            reader.Read();
            if (was_empty) return;

            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                reader.ReadStartElement("KeyValuePair");
                reader.ReadStartElement("Key.Type");
                string key_type_name = (string)type_serializer.Deserialize(reader);
                Type key_type = System.Type.GetType(key_type_name);
                if (!typeof(TKey).IsAssignableFrom(key_type))
                    throw new InvalidCastException(key_type_name);
                reader.ReadEndElement();
                // A serializer is built for the stored runtime type rather than for TKey, matching
                // how WriteXml wrote the key.
                XmlSerializer key_serializer = new XmlSerializer(key_type);
                reader.ReadStartElement("Key");
                TKey key = (TKey)key_serializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("Value.Type");

                // check for empty value (which means the value is null)
                if (reader.IsEmptyElement)
                {
                    _AddNull(key);
                }
                else
                {
                    string value_type_name = (string)type_serializer.Deserialize(reader);

                    // A type name that deserializes to null is also treated as a null value.
                    if (value_type_name != null)
                    {
                        Type value_type = System.Type.GetType(value_type_name);
                        if (!typeof(TValue).IsAssignableFrom(value_type))
                            throw new InvalidCastException(value_type_name);
                        // Value.Type is closed only on this branch, after the type name has been
                        // read.
                        reader.ReadEndElement();
                        XmlSerializer value_serializer = new XmlSerializer(value_type);
                        reader.ReadStartElement("Value");
                        TValue value = (TValue)value_serializer.Deserialize(reader);
                        reader.ReadEndElement();
                        Add(key, value);
                    }
                    else
                        this._AddNull(key);
                }
                reader.ReadEndElement();
                // Skips whitespace so the loop test sees the next KeyValuePair or the wrapper's
                // end tag.
                reader.MoveToContent();
            }
            // Consumes the wrapper's end tag, leaving the reader positioned after this dictionary.
            reader.ReadEndElement();
        }

		/// <summary>
		/// Writes no wrapper element of its own, because the caller's XmlSerializer supplies it.
		/// Entries follow the dictionary's enumeration order.
		/// </summary>
		public void WriteXml(System.Xml.XmlWriter writer) {

            XmlSerializer type_serializer = new XmlSerializer(typeof(string));
			foreach (TKey key in this.Keys) {
				writer.WriteStartElement("KeyValuePair");
				Type key_type = key.GetType();
				writer.WriteStartElement("Key.Type");

				type_serializer.Serialize(writer, key_type.AssemblyQualifiedName);
				writer.WriteEndElement();
				XmlSerializer key_serializer = new XmlSerializer(key_type);
				writer.WriteStartElement("Key");
				key_serializer.Serialize(writer, key);
				writer.WriteEndElement();
				// Boxing lets one null test cover any TValue: a value type is never null here,
				// while an empty Nullable boxes to null.
				object valueObj = this[key];

                // if valueObj is non-null
                if (valueObj != null)
                {
                    TValue value = this[key];
                    Type value_type = value.GetType();

                    writer.WriteStartElement("Value.Type");


                    type_serializer.Serialize(writer, value_type.AssemblyQualifiedName);
                    writer.WriteEndElement();
                    XmlSerializer value_serializer = new XmlSerializer(value_type);
                    writer.WriteStartElement("Value");
                    value_serializer.Serialize(writer, value);
                    writer.WriteEndElement();
                }
                else
                {
                    // write empty Value.Type
                    writer.WriteStartElement("Value.Type");
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
			}
		}

		#endregion

		#region ISerializable Members

		/// <summary>
		/// Reads back what GetObjectData wrote: Count, then for each index i the key type as
		/// Ki.Type, the key as Ki, and Vi.Type. A Vi.Type of object marks a null value with no Vi
		/// entry, so _AddNull is called instead of reading one. For example, two entries give
		/// K0.Type, K0, V0.Type, V0, K1.Type, K1, V1.Type, V1.
		/// </summary>
		protected SerializableDictionary(SerializationInfo info, StreamingContext context) {
			int count = info.GetInt32("Count");
            Type key_type;
			for (int i = 0; i < count; i++) {
				string keyStr = "K" + i.ToString();
				key_type = (Type)info.GetValue(keyStr + ".Type", typeof(Type));
				TKey key = (TKey)info.GetValue(keyStr, key_type);
				string valueStr = "V" + i.ToString();
				Type value_type = (Type)info.GetValue(valueStr + ".Type", typeof(Type));
                if (value_type == typeof(object))
                {
                    this._AddNull(key);
                }
                else
                {
                    TValue value = (TValue)info.GetValue(valueStr, value_type);
                    this.Add(key, value);
                }
			}
        }

		[SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("Count", this.Keys.Count);
			int i = 0;
            Type key_type;
			foreach (TKey key in this.Keys) {
                key_type = key.GetType();
                String key_str = "K" + i.ToString();
                info.AddValue(key_str + ".Type", key_type);
				info.AddValue(key_str, key);
                // For a null value only the typeof(object) marker is written, so the constructor
                // must check Vi.Type before asking for Vi.
                String value_str = "V" + i.ToString();
                
                //if the value is null, use the type of System.Object
                if (this[key] == null)
                    info.AddValue(value_str + ".Type", typeof(object));
                else
                {
                    Type value_type = this[key].GetType();
                    info.AddValue(value_str + ".Type", value_type);
                    info.AddValue(value_str, this[key]);
                }

				i++;
			}
		}
		#endregion
	}

    //This guy limits the use to class BUT it doesn't support nullable value.
    [Serializable, XmlRoot("SerializableDictionaryTValueClass", Namespace="urn:schemas-intel-com:Intel-Utilities-SerializableDictionaryTValueClass")]
    public class SerializableDictionaryTValueClass<TKey, TValue>
        : SerializableDictionary<TKey, TValue>, IXmlSerializable, ISerializable
        where TValue : class
    {

        public SerializableDictionaryTValueClass() { }

        public SerializableDictionaryTValueClass(int capacity)
            : base(capacity) { }

        #region ISerializable members
        /// <summary>
        /// The deserialization constructor is declared on each type because binary deserialization
        /// calls it on the concrete class; here it only forwards to the base.
        /// </summary>
        protected SerializableDictionaryTValueClass(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        // specific handling of null objects
        protected override void _AddNull(TKey key)
        {
            // TValue is a reference type here, so entries written as null read back with their
            // keys kept.
            this.Add(key, null);
        }
        #endregion
    }

    //another concern is that we'd like our table to be typesafe. Thus we'd like to enforce the value to be nullable value type
    [Serializable, XmlRoot("SerializableDictionaryNullableValue", Namespace="urn:schemas-intel-com:Intel-Utilities-SerializableDictionaryNullableValue")]
    public class SerializableDictionaryNullableValue<TKey, TValue>
        : SerializableDictionary<TKey, Nullable<TValue>>, IXmlSerializable, ISerializable
        where TValue : struct
    {
        public SerializableDictionaryNullableValue() { }

        public SerializableDictionaryNullableValue(int capacity)
            : base(capacity) { }

        #region ISerializable members
        protected SerializableDictionaryNullableValue(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        // specific handling of null objects
        protected override void _AddNull(TKey key)
        {
            // The stored value type is Nullable<TValue>, so a null entry reads back as an empty
            // Nullable under its key.
            this.Add(key, null);
        }
        #endregion
    }

}
