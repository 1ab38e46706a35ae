using System;
using kairo.unity.util;
using java.lang;

namespace data{
	/// <summary>
	/// One row of areas.txt: id, name, type, base landform (0..9), explain, flag.
	/// </summary>
	public class AreaData:BaseData{
		public const int FLAG_CHALLENGE = 1;

		public int type_;
		public int baseLandform_;
		public string explain_;

		public AreaData(string src){
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(s[p++]);
			p++;
			type_ = JInteger.ParseInt(s[p++]);
			baseLandform_ = JInteger.ParseInt(s[p++]);
			explain_ = s[p++];
			flag_ = JInteger.ParseInt(s[p++]);
		}
		public bool IsChallenge(){
			return Check(FLAG_CHALLENGE);
		}
	}
}
