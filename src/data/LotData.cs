/*
 * Holds one lottery entry parsed from a tab-separated row, together with saved draw counters and a
 * one-time free flag. Load sets the definition fields. NewGame resets the counters and takes free_
 * from FLAG_ONE_FREE, and Serialize and Deserialize persist all three. The point cost is derived
 * from pointCount_.
 */
using System;

using kairo.unity.util;
namespace data{
	public class LotData:BaseData{
		static public main.AppData apdat_;

		public const int TYPE_ITEM = 0;
		public const int TYPE_AIRPLANE = 1;
		public const int ID_ITEM = 0;
		public const int ID_PLANE = 1;
		public const int ID_PARTS = 2;
		public const int ID_PLANE_DX = 3;
		public const int FLAG_ONE_FREE = 1;

		public string name_;
		public int type_;
		public int rare_;
		int medal_;
		public string explain_;

		public int totalCount_;
		public int pointCount_;
		public bool free_;

		public LotData(){}
		public LotData(string src){
			if(apdat_ == null){
				apdat_ = main.AppData.GetInstance();
			}
			Load(src);
		}
		public void Load(string src){
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			id_ = java.lang.JInteger.ParseInt(s[p++]);
			name_ = s[p++];
			type_ = java.lang.JInteger.ParseInt(s[p++]);
			rare_ = java.lang.JInteger.ParseInt(s[p++]);
			medal_ = java.lang.JInteger.ParseInt(s[p++]);
			explain_ = s[p++];
			flag_ = java.lang.JInteger.ParseInt(s[p++]);
		}
		public int GetMedalCost(){
			return medal_;
		}
		/// <summary>
		/// Chooses by id_, not type_. ID_ITEM costs 4 plus pointCount_/3 with integer division, so
		/// 7 gives 6. ID_PLANE costs 8 plus three per count, so 2 gives 14. Any other id returns
		/// -1.
		/// </summary>
		public int GetPointCost(){
			if(id_ == ID_ITEM){
				return 4 + pointCount_ / 3;
			}else if(id_ == ID_PLANE){
				return 8 + pointCount_ * 3;
			}
			return -1;
		}
		/// <summary>
		/// Airplane-type entries allow 3, and every other type allows 5.
		/// </summary>
		public int GetMaxCount(){
			if(type_ == TYPE_AIRPLANE){
				return 3;
			}
			return 5;
		}
		public override void NewGame(){
			totalCount_ = 0;
			pointCount_ = 0;
			free_ = Check(FLAG_ONE_FREE);
		}
		public override void Deserialize(java.io.InputStream stream){
			totalCount_ = StreamUtil.ReadInt(stream);
			pointCount_ = StreamUtil.ReadInt(stream);
			// free_ is read only when that saved value is at least 3. Otherwise it keeps whatever
			// NewGame or an earlier load set, while Serialize always writes it.
			if(apdat_.save_.ints[12] >= 3){
				free_ = StreamUtil.ReadBoolean(stream);
			}
		}
		public override void Serialize(java.io.OutputStream os){
			StreamUtil.WriteInt(os, totalCount_);
			StreamUtil.WriteInt(os, pointCount_);
			StreamUtil.WriteBoolean(os, free_);
		}
	}
}
