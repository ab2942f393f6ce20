// Stand-in for Anti-Cheat Toolkit's ObscuredString: the characters are kept XOR-ed with a random key in memory.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredString
    {
        private int cryptoKey;
        private char[] hiddenValue;

        public ObscuredString(string value)
        {
            cryptoKey = ObscuredJsonConverter.NewKey();
            hiddenValue = value == null ? null : Xor(value.ToCharArray(), cryptoKey);
        }

        private string Value { get { return hiddenValue == null ? null : new string(Xor((char[])hiddenValue.Clone(), cryptoKey)); } }

        private static char[] Xor(char[] chars, int key)
        {
            for (int i = 0; i < chars.Length; i++)
                chars[i] = (char)(chars[i] ^ (char)(key + i));
            return chars;
        }

        public static ObscuredString[] CreateArray(string[] values)
        {
            if (values == null)
                return null;
            ObscuredString[] result = new ObscuredString[values.Length];
            for (int i = 0; i < values.Length; i++)
                result[i] = values[i];
            return result;
        }

        public static implicit operator ObscuredString(string value) { return new ObscuredString(value); }
        public static implicit operator string(ObscuredString value) { return value.Value; }

        public override string ToString() { return Value; }
    }
}
