using System;
using kairo.unity.util;
using java.lang;
using java.util;

namespace data{
	/// <summary>
	/// One row of stages.txt (the id is the row index): name, attribute (1..5), boss rows, flag.
	/// </summary>
	public class StageData:BaseData{
		public string name_;
		public int attribute_;
		public int[][] boss_;
		// The field: map rows of chip kinds (0 none, 1 cell, 2 way), event rows {x, y, event id,
		// flag}, the start {x, y}, the fog range from the start, enemy rows {creature id, HP, FP,
		// stealth}, the turn limit (0 none), the encounter gauge maxima (x100, -1 none), the
		// packed drops and the dice tables of chips 6, 5 and 4 ({random event id, value}).
		public int[][] map_ = new int[0][];
		public int[][] events_ = new int[0][];
		public int[] start_ = new int[]{0, 0};
		public int fog_ = 99;
		public int[][] enemies_ = new int[0][];
		public int turnLimit_;
		public int[] encount_ = new int[]{-1};
		public Vector fieldDropItems_ = new Vector();
		public int[][][] randomEvents_ = new int[][][]{new int[0][], new int[0][], new int[0][]};

		public StageData(int index, string src){
			id_ = index;
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			name_ = s[p++];
			attribute_ = JInteger.ParseInt(s[p++]);
			boss_ = main.Util.GetInt2Array(s[p++]);
			flag_ = JInteger.ParseInt(s[p++]);
			if(s.Length < p + 9){
				return;
			}
			map_ = main.Util.GetInt2Array(s[p++]);
			events_ = main.Util.GetInt2Array(s[p++]);
			start_ = main.Util.GetIntArray(s[p++]);
			fog_ = JInteger.ParseInt(s[p++]);
			enemies_ = main.Util.GetInt2Array(s[p++]);
			turnLimit_ = JInteger.ParseInt(s[p++]);
			encount_ = main.Util.GetIntArray(s[p++]);
			foreach(int d in main.Util.GetIntArray(s[p++])){
				fieldDropItems_.AddElement(main.AppData.GetInstance().UnpackElements(d));
			}
			randomEvents_ = main.Util.GetInt3Array(s[p++]);
		}
		public int GetAttribute(){
			return attribute_;
		}
	}
}
