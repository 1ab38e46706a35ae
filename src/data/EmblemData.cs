using System;
using kairo.unity.util;
using java.lang;

namespace data{
	/// <summary>
	/// One row of emblems.txt (the id is the row index): image ids (',' list, 0..255, -1 for
	/// none), flag.
	/// </summary>
	public class EmblemData:BaseData{
		public int[] images_;

		public EmblemData(int index, string src){
			id_ = index;
			Load(src);
		}
		public void Load(string src){
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			images_ = main.Util.GetIntArray(s[p++]);
			flag_ = JInteger.ParseInt(s[p++]);
		}
	}
}
