using System;
using java.util;
using data;
using game.field;
using main;

namespace game{
	/// <summary>
	/// One fighter on the field: a pilot on an airplane (or a creature), its statuses (0 HP,
	/// 1 FP, 2 stealth) with their limits, state and the enchants laid on it.
	/// </summary>
	public class Fighter{
		public const int STATE_FALL = 3;
		public const int STATE_ESCAPING = 4;
		public const int STATE_ESCAPED = 5;
		public const int STATE_COMPLETE_DESTRUCTION = 6;
		public const int STATE_ABSENCE = 7;
		public const int STATUS_NUM = 3;
		public const int ENCHANT_TABLE_NUM = 4;
		// The result row kind FieldForm.ExecuteSkill reads as an enchant to give.
		public const int ENCHANT_ROW = 17;

		public int id_;
		public string name_;
		public int state_;
		public int[] status_ = new int[STATUS_NUM];
		public int[][] statusLimit_ = new int[STATUS_NUM][];
		public Airplane airplane_;
		public Character pilot_;
		public FieldUnit unit_;
		public bool escort_;
		public Vector enchants_ = new Vector();
		public Vector[] enchantTable_ = new Vector[ENCHANT_TABLE_NUM];
		public int enchantTableFrame_;
		public float x_, y_, h_;
		public int dir_;
		public int alpha_ = 255;
		public int scale_ = 100;
		public int shadowAltitude_;
		public int upDownAngle_;

		/// <summary>
		/// Enchant: a skill laid on a fighter for turn_ turns (-1 never ends).
		/// </summary>
		public class Enchant{
			public int skillId_;
			public int level_;
			public int turn_;
			public Fighter from_;
			public int iq_;
			public int useAuraLevel_;
			public ItemData item_;

			public SkillData GetSkill(){
				return AppData.GetInstance().skillData_[skillId_];
			}
			public ItemData GetItem(){
				return item_;
			}
			public string GetName(){
				return item_ != null ? item_.name_ : GetSkill().name_;
			}
		}

		public Fighter(int id, string name, int hp, int fp, int stealth){
			id_ = id;
			name_ = name;
			int[] v = new int[]{hp, fp, stealth};
			for(int i = 0;i < STATUS_NUM;i ++){
				status_[i] = v[i];
				statusLimit_[i] = new int[]{0, v[i]};
			}
			for(int i = 0;i < ENCHANT_TABLE_NUM;i ++){
				enchantTable_[i] = new Vector();
			}
		}
		/// <summary>
		/// A pilot on an airplane.
		/// </summary>
		public Fighter(int id, Character pilot, Airplane airplane, int hp, int fp, int stealth):this(id, pilot.name_, hp, fp, stealth){
			pilot_ = pilot;
			airplane_ = airplane;
		}
		public int[] GetStatusLimit(int stat){
			return statusLimit_[stat];
		}
		public int GetStatus(int stat){
			return status_[stat];
		}
		public void AddStatus(int stat, int v){
			status_[stat] = AppData.Clamp(status_[stat] + v, statusLimit_[stat][0], statusLimit_[stat][1]);
		}
		/// <summary>
		/// What HP cannot hold comes off the airplane's durability.
		/// </summary>
		public void SubStatus(int stat, int v){
			if(stat == 0 && airplane_ != null && v > status_[0]){
				airplane_.durability_ = Math.Max(airplane_.durability_ - (v - status_[0]), 0);
			}
			AddStatus(stat, -v);
		}
		/// <summary>
		/// Damage from an accident; no attribute changes it here.
		/// </summary>
		public int GetAccidentDamage(int attribute, int dmg){
			return dmg;
		}
		public string GetNameP(){
			return name_;
		}
		/// <summary>
		/// The airplane's durability; a fighter without one holds as long as its HP.
		/// </summary>
		public int GetDurability(){
			return airplane_ != null ? airplane_.durability_ : status_[0];
		}
		public void ChangeState(int state){
			state_ = state;
		}
		public bool IsShootDown(){
			return state_ == STATE_FALL || GetDurability() <= 0;
		}
		public bool IsFlying(){
			return airplane_ != null && !IsShootDown();
		}
		public void SetDirection(int dir){
			dir_ = dir;
		}
		/// <summary>
		/// False when the same skill is already laid on.
		/// </summary>
		public bool CheckEnchantPossible(int skillId, object from){
			for(int i = 0;i < enchants_.Size();i ++){
				if(((Enchant)enchants_.ElementAt(i)).skillId_ == skillId){
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Lays a skill on; the table slot is the skill's aura group (0 without one).
		/// </summary>
		public Enchant AddEnchant(Fighter from, int skillId, int level, int auraLevel, ItemData item){
			if(!CheckEnchantPossible(skillId, null)){
				return null;
			}
			SkillData sd = AppData.GetInstance().skillData_[skillId];
			Enchant e = new Enchant();
			e.skillId_ = skillId;
			e.level_ = level;
			e.turn_ = sd.turn_;
			e.from_ = from;
			e.useAuraLevel_ = auraLevel;
			e.item_ = item;
			enchants_.AddElement(e);
			enchantTable_[AppData.Clamp(sd.auraGroup_, 0, ENCHANT_TABLE_NUM - 1)].AddElement(e);
			return e;
		}
		public void DelEnchant(Enchant e){
			enchants_.RemoveElement(e);
			for(int i = 0;i < ENCHANT_TABLE_NUM;i ++){
				enchantTable_[i].RemoveElement(e);
			}
		}
		/// <summary>
		/// The skill id of the first bad enchant (skill flag 2), or -1.
		/// </summary>
		public int GetBadEnchant(){
			for(int i = 0;i < enchants_.Size();i ++){
				Enchant e = (Enchant)enchants_.ElementAt(i);
				if(e.GetSkill().Check(2)){
					return e.skillId_;
				}
			}
			return -1;
		}
		public int[][] ExecuteSkill(FieldUnit from, int iq, SkillData skill, int level, int useAuraLevel, bool tick, ItemData item){
			return ExecuteSkill(from, skill, level, useAuraLevel, tick, item);
		}
		/// <summary>
		/// Applies the skill's rows (SkillData.effects_): a status row {stat, value} changes the
		/// status by value times the level, an enchant row {17, skill, ...} stays when the enchant
		/// can be laid (the field lays it), any other row is passed on. The result holds what took
		/// effect as {kind, value...}: empty is a miss, null a fighter already shot down.
		/// </summary>
		public int[][] ExecuteSkill(FieldUnit from, SkillData skill, int level, int auraLevel, bool tick, ItemData item){
			if(IsShootDown()){
				return null;
			}
			Vector ret = new Vector();
			foreach(int[] row in skill.effects_){
				if(row[0] < STATUS_NUM){
					int before = status_[row[0]];
					int v = row[1] * Math.Max(level, 1);
					if(v < 0){
						SubStatus(row[0], -v);
					}else{
						AddStatus(row[0], v);
					}
					if(status_[row[0]] != before){
						ret.AddElement(new int[]{row[0], status_[row[0]] - before});
					}
				}else if(row[0] != ENCHANT_ROW || CheckEnchantPossible(row[1], null)){
					ret.AddElement(row);
				}
			}
			int[][] a = new int[ret.Size()][];
			for(int i = 0;i < a.Length;i ++){
				a[i] = (int[])ret.ElementAt(i);
			}
			return a;
		}
		/// <summary>
		/// Once a turn: no part or skill here heals by itself.
		/// </summary>
		public void AutoHeal(){
		}
		/// <summary>
		/// Fuel is FP: the field's fuel events read status 1 as it falls.
		/// </summary>
		public void SubFuel(int v){
			SubStatus(1, v);
		}
		public int GetFuelConsumeMove(){
			return 1;
		}
		public int GetFuelConsumeSkill(SkillData skill){
			return skill.fuels_.Length > 0 ? skill.fuels_[0] : 0;
		}
		public int GetUseAuraLevel(int type){
			return pilot_ != null && pilot_.useAuraType_ == type ? pilot_.useAuraLevel_ : -1;
		}
		/// <summary>
		/// {x, y, w, h} of the drawn piece at scale (percent), anchored at its feet.
		/// </summary>
		public int[] GetRenderRect(int scale){
			int w = 40 * scale / 100;
			int h = 40 * scale / 100;
			return new int[]{(int)x_ - w / 2, (int)(y_ - h_) - h, w, h};
		}
		/// <summary>
		/// Draws the piece at x_, y_, h_ moved by the offset.
		/// </summary>
		public void Render(int ofsX, int ofsY){
			AppData ap = AppData.GetInstance();
			ap.resField_.DrawSeb(ap.g_, ofsX + (int)x_, ofsY + (int)(y_ - h_), 0, dir_);
		}
	}
}
