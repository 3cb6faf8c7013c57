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
}
