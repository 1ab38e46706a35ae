using System;
using kairo.unity.util;
using java.lang;

namespace data{
	/// <summary>
	/// One row of stages.txt (the id is the row index): name, attribute (1..5), boss rows, flag.
	/// </summary>
	public class StageData:BaseData{
		public string name_;
		public int attribute_;
		public int[][] boss_;

		public StageData(int index, string src){
			id_ = index;
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			name_ = s[p++];
			attribute_ = JInteger.ParseInt(s[p++]);
			boss_ = main.Util.GetInt2Array(s[p++]);
			flag_ = JInteger.ParseInt(s[p++]);
		}
		public int GetAttribute(){
			return attribute_;
		}
	}
}
