// Stand-in for Anti-Cheat Toolkit's ObscuredInt: the value is kept XOR-ed with a random key in memory.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredInt
    {
        private int cryptoKey;
        private int hiddenValue;

        public ObscuredInt(int value)
        {
            cryptoKey = ObscuredJsonConverter.NewKey();
            hiddenValue = value ^ cryptoKey;
        }

        private int Value { get { return hiddenValue ^ cryptoKey; } }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.Value; }
        public static ObscuredInt operator ++(ObscuredInt value) { return new ObscuredInt(value.Value + 1); }

        public override string ToString() { return Value.ToString(); }
    }
}
