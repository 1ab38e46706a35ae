using System;
using kairo.unity.util;
using java.lang;

namespace data{
	/// <summary>
	/// One row of attributes.txt (the id is the row index): name, flag.
	/// </summary>
	public class AttributeData:BaseData{
		public AttributeData(int index, string src){
			id_ = index;
			Load(src);
		}
		public void Load(string src){
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			p++;
			flag_ = JInteger.ParseInt(s[p++]);
		}
	}
}
