using System;
using kairo.unity.util;
using java.lang;

namespace data{
	/// <summary>
	/// One row of floors.txt: id, name, explain, flag.
	/// </summary>
	public class FloorData:BaseData{
		public string name_;
		public string explain_;

		public FloorData(string src){
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(s[p++]);
			name_ = s[p++];
			explain_ = s[p++];
			flag_ = JInteger.ParseInt(s[p++]);
		}
	}
}
