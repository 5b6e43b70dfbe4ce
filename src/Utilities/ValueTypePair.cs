/*
 * Holds an IComparable value together with a Type that is set separately and never checked against
 * it. Equality is reachable only through IEquatable<IValueTypePair>, and it compares Type first
 * and then Value using their own Equals. Binary serialization stores the type under "type" and the
 * value under "value". Reading uses the stored type to fetch the value.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Intel.Utilities
{
    /// <summary>
    /// Implement a pair of value and its type.
    /// Setter of type always succeeds regardless of what the type is!
    /// </summary>
    [Serializable]
    public class ValueTypePair : IValueTypePair, ISerializable, IEquatable<IValueTypePair>
    {
        public ValueTypePair() { }

        /// <summary>
        /// Calls Equals on the other pair's Type and Value, so the argument and both of those must
        /// be non-null.
        /// </summary>
        bool IEquatable<IValueTypePair>.Equals(IValueTypePair vtp)
        {
            bool retVal = true;
            if (!vtp.Type.Equals(Type))
            {
                retVal = false;
            }
            else if (!vtp.Value.Equals(Value))
            {
                retVal = false;
            }

            return retVal;
        }

        #region ISerializable Members

        protected ValueTypePair(SerializationInfo info, StreamingContext context)
        {
            m_Type = (Type)info.GetValue("type", typeof(Type));

            // The type must be read first because it tells GetValue what type to convert the value
            // to.
            m_Value = (IComparable)info.GetValue("value", m_Type);
        }

        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("type", m_Type);
            info.AddValue("value", m_Value, m_Type);
        }
        #endregion


        #region Setters and getters
        private IComparable m_Value;
        private Type m_Type;
        public IComparable Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                m_Value = value;
            }
        }

        public Type Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }
        #endregion
    }

}
