using System;
using java.util;
using data;
using game.field;

namespace game{
	/// <summary>
	/// A quest taken: its data row and the client who asked for it.
	/// </summary>
	public class Quest{
		public int id_;
		public QuestData data_;
		public int client_;

		public Quest(QuestData data){
			data_ = data;
			id_ = data.id_;
			client_ = data.chara_;
		}
		public int GetChara(){
			return data_.chara_;
		}
		/// <summary>
		/// The name the adventure script's popups show.
		/// </summary>
		public string GetScriptArgument(){
			return data_.name_;
		}
	}
	/// <summary>
	/// A move card: value_ is the move distance.
	/// </summary>
	public class Card{
		public int value_;

		public Card(int value){
			value_ = value;
		}
	}
	/// <summary>
	/// The units a skill is used on.
	/// </summary>
	public class BattleTarget{
		public Vector units_ = new Vector();
	}
}
