using System;
using kairo.unity.util;
using java.lang;

namespace data{
	/// <summary>
	/// One row of airplanes.txt: id, name, model, parts slots per row, status (HP, FP,
	/// stealth), durability, explain, flag.
	/// </summary>
	public class AirplaneData:BaseData{
		/// <summary>
		/// The colour suffixes of an airplane's image files, model + "_" + suffix + ".png".
		/// </summary>
		public static readonly string[] COLORFILE = new string[]{
			"00","01","02","03","04","05","06","07","08","09","10","11","12","13","14","15"
		};

		public string name_;
		public int[] slots_;
		public int[] status_;
		public int durability_;
		public int sort_;
		public string originalModel_;
		public string originalName_;
		public string explain_;

		public AirplaneData(string src){
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(s[p++]);
			name_ = s[p++];
			p++;
			slots_ = main.Util.GetIntArray(s[p++]);
			status_ = main.Util.GetIntArray(s[p++]);
			durability_ = JInteger.ParseInt(s[p++]);
			explain_ = s[p++];
			flag_ = JInteger.ParseInt(s[p++]);
		}
		public string GetName(){
			return name_;
		}
	}
}
