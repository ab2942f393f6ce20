// Stand-in for Anti-Cheat Toolkit's ObscuredLong: the value is kept XOR-ed with a random key in memory.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredLong : IEquatable<ObscuredLong>
    {
        private long cryptoKey;
        private long hiddenValue;

        public ObscuredLong(long value)
        {
            cryptoKey = ObscuredJsonConverter.NewKey();
            hiddenValue = value ^ cryptoKey;
        }

        private long Value { get { return hiddenValue ^ cryptoKey; } }

        public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
        public static implicit operator long(ObscuredLong value) { return value.Value; }
        public static ObscuredLong operator ++(ObscuredLong value) { return new ObscuredLong(value.Value + 1); }
        public static ObscuredLong operator --(ObscuredLong value) { return new ObscuredLong(value.Value - 1); }

        public bool Equals(ObscuredLong other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredLong o ? Equals(o) : obj is long l && l == Value; }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }
}
