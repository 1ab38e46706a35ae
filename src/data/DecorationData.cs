using System;
using kairo.unity.util;
using java.lang;

namespace data{
	/// <summary>
	/// One row of decorations.txt: id, name, flag.
	/// </summary>
	public class DecorationData:BaseData{
		public int sort_;

		public DecorationData(string src){
			Load(src);
		}
		public void Load(string src){
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(s[p++]);
			p++;
			flag_ = JInteger.ParseInt(s[p++]);
		}
	}
}
