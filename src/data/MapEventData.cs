/*
 * Describes one map event, filled either from a tab-separated row by Load or from a binary stream
 * by LoadChallenge, plus its saved discovery state. LoadChallenge and SaveChallenge use the same
 * field order. A true chalEmpty_ cuts both short after id_, flag_ and the flag itself. Serialize
 * and Deserialize also skip their state bytes while chalEmpty_ is set, so the challenge data has
 * to be loaded before state is read or written. GetCaption and IsBattle derive display text and
 * the battle test from type_ and the loaded fields.
 */
using System;

using kairo.unity.util;
namespace data{
	public class MapEventData:BaseData{
		static public main.AppData apdat_;

		public const int TYPE_CHARA= 0;
		public const int TYPE_CASKET= 1;
		public const int TYPE_BATTLE= 2;
		public const int TYPE_EVENT= 3;
		public const int TYPE_CHECKPOINT = 4;
		public const int TYPE_RANDOM_FIGHTER = 5;

		public const int FLAG_FORCE_FIND = 1;
		public const int FLAG_FORCE_SUCCESS = 2;
		public const int FLAG_LUXURIOUS = 4;//高級
		public const int FLAG_FORCE_STOP = 8;//強制停止
		public const int FLAG_CHALLENGE = 16;//池袋チャレンジ

		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;
		public const int STATE_FINISH = 2;

		public int type_;
		public int bell_;
		public int chara_;
		public int dice_;
		public string caption_;
		public int bossLevelOffset_;
		public int enemyLevelOffset_;
		public int enemiesNum_;
		public int[][] enemy_;
		public int enemyLeader_;
		public int item_;
		public int itemNum_;

		public int[][] execsScript_;
		public int[][] achieveTermScript_;
		public int[][] successScript_;
		public int[][] failureScript_;
		public int[][] battleScript_;
		public int[][] winScript_;
		public int[][] loseScript_;

		public int state_;
		public bool new_;

		

		/// <summary>
		/// Marks the numeric fields unset with -1 and gives enemy_ an empty array so IsBattle can
		/// read its Length. The (src) constructor does not run this and leaves chalEmpty_ at its
		/// default false.
		/// </summary>
		public MapEventData(){
			type_ = -1;
			bell_ = 0;
			chara_ = -1;
			dice_ = -1;
			caption_ = null;
			bossLevelOffset_ = -1;
			enemyLevelOffset_ = -1;
			enemiesNum_ = -1;
			enemyLeader_ = -1;
			enemy_ = new int[0][];
			item_ = -1;
			itemNum_ = -1;

			chalEmpty_ = false;
		}
		public MapEventData(string src){
			if(apdat_ == null){
				apdat_ = main.AppData.GetInstance();
			}
			Load(src);
		}
		/// <summary>
		/// Reads 21 columns in fixed order: 13 value columns, seven scripts and then the flag. A
		/// shorter row throws IndexOutOfRangeException.
		/// </summary>
		public void Load(string src){
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			id_ = java.lang.JInteger.ParseInt(s[p++]);
			type_ = java.lang.JInteger.ParseInt(s[p++]);
			bell_ = java.lang.JInteger.ParseInt(s[p++]);
			chara_ = java.lang.JInteger.ParseInt(s[p++]);
			dice_ = java.lang.JInteger.ParseInt(s[p++]);
			caption_ = s[p++];
			bossLevelOffset_ = java.lang.JInteger.ParseInt(s[p++]);
			enemyLevelOffset_ = java.lang.JInteger.ParseInt(s[p++]);
			enemiesNum_ = java.lang.JInteger.ParseInt(s[p++]);
			enemy_ = main.Util.GetInt2Array(s[p++]);
			enemyLeader_ = java.lang.JInteger.ParseInt(s[p++]);
			item_ = java.lang.JInteger.ParseInt(s[p++]);
			itemNum_ = java.lang.JInteger.ParseInt(s[p++]);

			execsScript_ = EventData.ReadScript(s[p++]);
			achieveTermScript_ = EventData.ReadScript(s[p++]);
			successScript_ = EventData.ReadScript(s[p++]);
			failureScript_ = EventData.ReadScript(s[p++]);
			battleScript_ = EventData.ReadScript(s[p++]);
			winScript_ = EventData.ReadScript(s[p++]);
			loseScript_ = EventData.ReadScript(s[p++]);

			flag_ = java.lang.JInteger.ParseInt(s[p++]);
		}

		public bool chalEmpty_;
		public void LoadChallenge(java.io.InputStream stream){
			id_ = StreamUtil.ReadInt(stream);
			flag_ = StreamUtil.ReadInt(stream);
			chalEmpty_ = StreamUtil.ReadBoolean(stream);
			// An empty challenge stops after this header, so every field after it keeps its
			// earlier value.
			if(chalEmpty_){return;}
			type_ = StreamUtil.ReadInt(stream);
			bell_ = StreamUtil.ReadInt(stream);
			chara_ = StreamUtil.ReadInt(stream);
			dice_ = StreamUtil.ReadInt(stream);
			caption_ = StreamUtil.ReadString(stream);
			bossLevelOffset_ = StreamUtil.ReadInt(stream);
			enemyLevelOffset_ = StreamUtil.ReadInt(stream);
			enemiesNum_ = StreamUtil.ReadInt(stream);
			enemy_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			enemyLeader_ = StreamUtil.ReadInt(stream);
			item_ = StreamUtil.ReadInt(stream);
			itemNum_ = StreamUtil.ReadInt(stream);

			execsScript_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			achieveTermScript_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			successScript_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			failureScript_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			battleScript_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			winScript_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			loseScript_ = StreamUtil.ReadArray<int[][]>(stream, 4);
		}
		/// <summary>
		/// Must mirror LoadChallenge field for field, including the early return on chalEmpty_.
		/// Otherwise a later read falls out of step with the bytes.
		/// </summary>
		public void SaveChallenge(java.io.OutputStream stream){
			StreamUtil.WriteInt(stream, id_);
			StreamUtil.WriteInt(stream, flag_);
			StreamUtil.WriteBoolean(stream, chalEmpty_);
			if(chalEmpty_){return;}
			StreamUtil.WriteInt(stream, type_);
			StreamUtil.WriteInt(stream, bell_);
			StreamUtil.WriteInt(stream, chara_);
			StreamUtil.WriteInt(stream, dice_);
			StreamUtil.WriteString(stream, caption_);
			StreamUtil.WriteInt(stream, bossLevelOffset_);
			StreamUtil.WriteInt(stream, enemyLevelOffset_);
			StreamUtil.WriteInt(stream, enemiesNum_);
			StreamUtil.WriteArray(stream, enemy_, 4);
			StreamUtil.WriteInt(stream, enemyLeader_);
			StreamUtil.WriteInt(stream, item_);
			StreamUtil.WriteInt(stream, itemNum_);
			
			StreamUtil.WriteArray(stream, execsScript_, 4);
			StreamUtil.WriteArray(stream, achieveTermScript_, 4);
			StreamUtil.WriteArray(stream, successScript_, 4);
			StreamUtil.WriteArray(stream, failureScript_, 4);
			StreamUtil.WriteArray(stream, battleScript_, 4);
			StreamUtil.WriteArray(stream, winScript_, 4);
			StreamUtil.WriteArray(stream, loseScript_, 4);
		}
		/// <summary>
		/// new_ goes up only on the unfound-to-found change. Moving to STATE_FINISH leaves it as it
		/// was.
		/// </summary>
		public void ChangeState(int state){
			if(state_ == STATE_UNFINDED && state == STATE_FINDED){
				new_ = true;
			}
			state_ = state;
		}
		public override void NewGame(){
			state_ = STATE_UNFINDED;
			new_ = false;
		}
		public override void Deserialize(java.io.InputStream stream){
			// Nothing is stored for an empty challenge event, so chalEmpty_ must already match its
			// value when Serialize ran.
			if(chalEmpty_){return;}
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
		}
		public override void Serialize(java.io.OutputStream os){
			if(chalEmpty_){return;}
			StreamUtil.WriteByte(os, (sbyte) state_);
			StreamUtil.WriteBoolean(os, new_);
		}
		public string GetCaption(){
			string name = string.Empty;
			if(type_ == TYPE_CHARA){
				// Only character events look up a name, indexing characters_ by chara_. Every
				// other type passes an empty name to the template.
				name = apdat_.characters_[chara_].name_;
			}
			return StringUtil.Replace(GetCaption(type_), name);
		}
		/// <summary>
		/// Casket events get their own text. Every other type shares the template with the
		/// &lt;0&gt; placeholder that the instance overload fills.
		/// </summary>
		static public string GetCaption(int type){
			string caption = "<0>的挑战";
			if(type == TYPE_CASKET){
				caption = "挑战解除宝箱的锁";//開錠にチャレンジ
			}
			return caption;
		}
		public bool IsBattle(){
			if(type_ == TYPE_BATTLE){
				return true;
			}
			//1体目の敵を持っていればバトル用のイベント
			if(type_ == TYPE_CHECKPOINT){
				if(enemy_.Length > 0){
					return true;
				}
			}
			return false;
		}
	}
}
