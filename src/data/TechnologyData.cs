using System;
using kairo.unity.util;
using java.lang;

namespace data{
	/// <summary>
	/// One row of technology.txt (the id is the row index): name, flag.
	/// </summary>
	public class TechnologyData:BaseData{
		public string name_;

		public TechnologyData(int index, string src){
			id_ = index;
			string[] s = StringUtil.Split(src, "\t");
			name_ = s[0];
			flag_ = JInteger.ParseInt(s[1]);
		}
	}
}
