// Stand-in for Anti-Cheat Toolkit's ObscuredBool: the value is kept XOR-ed with a random key in memory.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private int cryptoKey;
        private int hiddenValue;

        public ObscuredBool(bool value)
        {
            cryptoKey = ObscuredJsonConverter.NewKey();
            hiddenValue = (value ? 1 : 0) ^ cryptoKey;
        }

        private bool Value { get { return (hiddenValue ^ cryptoKey) != 0; } }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.Value; }

        public bool Equals(ObscuredBool other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredBool o ? Equals(o) : obj is bool b && b == Value; }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }
}
