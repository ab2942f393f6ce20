// Stand-in for Anti-Cheat Toolkit's ObscuredBool: the value is kept XOR-ed with a random key in memory.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredBool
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
    }
}
