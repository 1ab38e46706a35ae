using System;
using kairo.unity.util;
using java.lang;

namespace data{
	/// <summary>
	/// One row of charas.txt (no id column; the id is the row index): name, short name, resident
	/// talk (-1 none), motions, group bits, skill levels, aura level, used aura type and level,
	/// flag.
	/// </summary>
	public class Character:BaseData{
		public string name_;
		public string omit_;
		public int talk_;
		public int[] motions_;
		public int groupBits_;
		public int[] skillLevel_;
		public int auraLevel_;
		public int useAuraType_;
		public int useAuraLevel_;

		public Character(int id){
			id_ = id;
			talk_ = -1;
			motions_ = new int[4];
			skillLevel_ = new int[0];
		}
		public Character(int id, string src){
			id_ = id;
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			name_ = s[p++];
			omit_ = s[p++];
			talk_ = JInteger.ParseInt(s[p++]);
			motions_ = main.Util.GetIntArray(s[p++]);
			groupBits_ = JInteger.ParseInt(s[p++]);
			skillLevel_ = main.Util.GetIntArray(s[p++]);
			auraLevel_ = JInteger.ParseInt(s[p++]);
			useAuraType_ = JInteger.ParseInt(s[p++]);
			useAuraLevel_ = JInteger.ParseInt(s[p++]);
			flag_ = JInteger.ParseInt(s[p++]);
		}
	}
}
