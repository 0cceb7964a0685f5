// Stand-in of Mono.Android's Java.Lang and Java.IO types that the app uses.
using System;

namespace Java.Lang
{
    /// <summary>The root of the Java types; also boxes the .NET values the app stores in View.Tag.</summary>
    public class Object : IConvertible
    {
        internal object Value;

        public static implicit operator Object(int value) => new Object { Value = value };
        public static implicit operator Object(long value) => new Object { Value = value };
        public static implicit operator Object(bool value) => new Object { Value = value };
        public static implicit operator Object(string value) => value == null ? null : new Object { Value = value };
        public static explicit operator int(Object value) => Convert.ToInt32(value.Value);
        public static explicit operator long(Object value) => Convert.ToInt64(value.Value);
        public static explicit operator string(Object value) => value?.ToString();

        /// <summary>
        /// An Object that holds no boxed value prints the .NET type name. Mono.Android instead
        /// returns Java's toString, which is the class name followed by "@" and a hash.
        /// </summary>
        public override string ToString() => Value != null ? Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture) : base.ToString();

        IConvertible Boxed => Value as IConvertible ?? throw new InvalidCastException();
        TypeCode IConvertible.GetTypeCode() => Value is IConvertible c ? c.GetTypeCode() : TypeCode.Object;
        bool IConvertible.ToBoolean(IFormatProvider p) => Boxed.ToBoolean(p);
        byte IConvertible.ToByte(IFormatProvider p) => Boxed.ToByte(p);
        char IConvertible.ToChar(IFormatProvider p) => Boxed.ToChar(p);
        DateTime IConvertible.ToDateTime(IFormatProvider p) => Boxed.ToDateTime(p);
        decimal IConvertible.ToDecimal(IFormatProvider p) => Boxed.ToDecimal(p);
        double IConvertible.ToDouble(IFormatProvider p) => Boxed.ToDouble(p);
        short IConvertible.ToInt16(IFormatProvider p) => Boxed.ToInt16(p);
        int IConvertible.ToInt32(IFormatProvider p) => Boxed.ToInt32(p);
        long IConvertible.ToInt64(IFormatProvider p) => Boxed.ToInt64(p);
        sbyte IConvertible.ToSByte(IFormatProvider p) => Boxed.ToSByte(p);
        float IConvertible.ToSingle(IFormatProvider p) => Boxed.ToSingle(p);
        string IConvertible.ToString(IFormatProvider p) => ToString();
        object IConvertible.ToType(Type t, IFormatProvider p) => Boxed.ToType(t, p);
        ushort IConvertible.ToUInt16(IFormatProvider p) => Boxed.ToUInt16(p);
        uint IConvertible.ToUInt32(IFormatProvider p) => Boxed.ToUInt32(p);
        ulong IConvertible.ToUInt64(IFormatProvider p) => Boxed.ToUInt64(p);
    }

    public static class Math
    {
        public static float Max(float a, float b) => System.Math.Max(a, b);
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public string Path { get; }
    }
}
