// Stand-in for Anti-Cheat Toolkit's ObscuredFloat: the value's bits are kept XOR-ed with a random key in memory.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredFloat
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

        public override string ToString() { return Value.ToString(); }
    }
}
