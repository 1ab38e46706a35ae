using System;
using kairo.unity.util;
using java.lang;

namespace data{
	/// <summary>
	/// One row of bullets.txt (the id is the row index): text, flag.
	/// </summary>
	public class BulletData:BaseData{
		public string text_;

		public BulletData(int index, string src){
			id_ = index;
			Load(src);
		}
		public void Load(string src){
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			text_ = s[p++];
			flag_ = JInteger.ParseInt(s[p++]);
		}
	}
}
