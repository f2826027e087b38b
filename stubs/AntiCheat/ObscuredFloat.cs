// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredFloat: a float whose bits are kept XOR-ed with a key of its own, converted to and from float.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes {
	[Serializable]
	public struct ObscuredFloat {
		static int nextKey = 0x1C3B77;

		int key;
		int hiddenBits;

		ObscuredFloat(float value) {
			key = nextKey++;
			hiddenBits = BitConverter.SingleToInt32Bits(value) ^ key;
		}

		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
		public static implicit operator float(ObscuredFloat value) { return BitConverter.Int32BitsToSingle(value.hiddenBits ^ value.key); }

		public override bool Equals(object obj) { return obj is ObscuredFloat o && (float)o == (float)this; }
		public override int GetHashCode() { return ((float)this).GetHashCode(); }
		public override string ToString() { return ((float)this).ToString(); }
	}
}
