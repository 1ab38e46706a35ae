using System;
using kairo.unity.util;
using java.lang;

namespace data{
	/// <summary>
	/// One row of parts.txt: id, name, category, arms attribute names (',' list, empty for
	/// none), arms attribute sources ('/' rows of ',' lists, empty for none), explain, flag.
	/// </summary>
	public class PartsData:BaseData{
		public string name_;
		public int category_;
		public int sort_;
		public string[] attrArmsName_;
		public string[][] attrArmsSource_;
		public string explain_;

		public PartsData(string src){
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(s[p++]);
			name_ = s[p++];
			category_ = JInteger.ParseInt(s[p++]);
			string names = s[p++];
			attrArmsName_ = names.Length == 0 ? null : StringUtil.Split(names, ",");
			string sources = s[p++];
			if(sources.Length > 0){
				string[] rows = StringUtil.Split(sources, "/");
				attrArmsSource_ = new string[rows.Length][];
				for(int i = 0;i < rows.Length;i ++){
					attrArmsSource_[i] = StringUtil.Split(rows[i], ",");
				}
			}
			explain_ = s[p++];
			flag_ = JInteger.ParseInt(s[p++]);
		}
	}
}
