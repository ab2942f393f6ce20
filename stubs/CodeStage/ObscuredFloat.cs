// Stand-in for Anti-Cheat Toolkit's ObscuredFloat: the value's bits are kept XOR-ed with a random key in memory.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        private int cryptoKey;
        private int hiddenValue;

        public ObscuredFloat(float value)
        {
            cryptoKey = ObscuredJsonConverter.NewKey();
            hiddenValue = BitConverter.SingleToInt32Bits(value) ^ cryptoKey;
        }

        private float Value { get { return BitConverter.Int32BitsToSingle(hiddenValue ^ cryptoKey); } }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value.Value; }
        public static ObscuredFloat operator ++(ObscuredFloat value) { return new ObscuredFloat(value.Value + 1); }
        public static ObscuredFloat operator --(ObscuredFloat value) { return new ObscuredFloat(value.Value - 1); }

        public bool Equals(ObscuredFloat other) { return Value.Equals(other.Value); }
        public override bool Equals(object obj) { return obj is ObscuredFloat o ? Equals(o) : obj is float f && f.Equals(Value); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }
}
