using System;
using kairo.unity.util;
using java.lang;

namespace data{
	/// <summary>
	/// One row of effects.txt: id, name, flag.
	/// </summary>
	public class EffectData:BaseData{
		public string name_;

		public EffectData(string src){
			Load(src);
		}
		public void Load(string src){
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(s[p++]);
			name_ = s[p++];
			flag_ = JInteger.ParseInt(s[p++]);
		}
	}
}
