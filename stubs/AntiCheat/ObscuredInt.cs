// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt: an int kept XOR-ed with a key of its own, converted to and from int.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes {
	[Serializable]
	public struct ObscuredInt {
		static int nextKey = 0x2A5F31;

		int key;
		int hiddenValue;

		ObscuredInt(int value) {
			key = nextKey++;
			hiddenValue = value ^ key;
		}

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.hiddenValue ^ value.key; }

		public override bool Equals(object obj) { return obj is ObscuredInt o && (int)o == (int)this; }
		public override int GetHashCode() { return ((int)this).GetHashCode(); }
		public override string ToString() { return ((int)this).ToString(); }
	}
}
