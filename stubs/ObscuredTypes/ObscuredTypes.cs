// Stand-in for the anti-cheat value types (CodeStage.AntiCheat.ObscuredTypes), not the library itself.
// Each type holds its value in the clear and converts, compares and prints exactly like the plain
// type: nothing is hidden, encrypted or decoded here.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        private readonly string _value;
        private ObscuredString(string value) { _value = value; }

        public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
        public static implicit operator string(ObscuredString value) { return ReferenceEquals(value, null) ? null : value._value; }

        public bool Equals(ObscuredString other) { return !ReferenceEquals(other, null) && string.Equals(_value, other._value); }
        public override bool Equals(object obj)
        {
            if (obj is ObscuredString o) return Equals(o);
            if (obj is string s) return string.Equals(_value, s);
            return false;
        }
        public override int GetHashCode() { return _value.GetHashCode(); }
        public override string ToString() { return _value; }
    }

    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private readonly bool _value;
        private ObscuredBool(bool value) { _value = value; }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value._value; }

        public bool Equals(ObscuredBool other) { return _value == other._value; }
        public override bool Equals(object obj)
        {
            if (obj is ObscuredBool o) return Equals(o);
            if (obj is bool b) return _value == b;
            return false;
        }
        public override int GetHashCode() { return _value.GetHashCode(); }
        public override string ToString() { return _value.ToString(); }
    }

    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>
    {
        private readonly int _value;
        private ObscuredInt(int value) { _value = value; }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value._value; }
        public static ObscuredInt operator ++(ObscuredInt v) { return new ObscuredInt(v._value + 1); }
        public static ObscuredInt operator --(ObscuredInt v) { return new ObscuredInt(v._value - 1); }

        public bool Equals(ObscuredInt other) { return _value == other._value; }
        public override bool Equals(object obj)
        {
            if (obj is ObscuredInt o) return Equals(o);
            if (obj is int i) return _value == i;
            return false;
        }
        public override int GetHashCode() { return _value.GetHashCode(); }
        public int CompareTo(ObscuredInt other) { return _value.CompareTo(other._value); }
        public override string ToString() { return _value.ToString(); }
        public string ToString(string format) { return _value.ToString(format); }
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>
    {
        private readonly float _value;
        private ObscuredFloat(float value) { _value = value; }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value._value; }

        public bool Equals(ObscuredFloat other) { return _value.Equals(other._value); }
        public override bool Equals(object obj)
        {
            if (obj is ObscuredFloat o) return Equals(o);
            if (obj is float f) return _value.Equals(f);
            return false;
        }
        public override int GetHashCode() { return _value.GetHashCode(); }
        public int CompareTo(ObscuredFloat other) { return _value.CompareTo(other._value); }
        public override string ToString() { return _value.ToString(); }
        public string ToString(string format) { return _value.ToString(format); }
    }
}
