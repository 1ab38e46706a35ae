using System;
using java.io;
using java.util;
using kairo.unity.io;
using kairo.unity.util;
using data;
using game;
using game.room;
using game.field;

namespace main{
	/// <summary>
	/// New game, save and continue: every table's state goes through its own NewGame, Serialize
	/// and Deserialize, in one order.
	/// </summary>
	public partial class AppData{
		/// <summary>
		/// The save format's version, kept in save_.ints[12]; from 3 on, LotData's free draw is in
		/// the stream.
		/// </summary>
		public const int SAVE_VERSION = 3;
		/// <summary>
		/// The game save is the second record of store 0; the system save is the first.
		/// </summary>
		public const int RECORD_GAME = 2;
		/// <summary>
		/// The timing at which unfound records check their terms: a field's end.
		/// </summary>
		public const int TIMING_FIELD_END = 0;

		BaseData[][] GetSaveTables(){
			return new BaseData[][]{jobData_, lotData_, mapEventData_, photoBonusData_, randomEventData_,
				residentTalkData_, specialEffectData_, townData_, trainingData_, wappenData_, creatureData_,
				partsCategoryData_, reinforceGroupData_};
		}

		/// <summary>
		/// Every table record to its NewGame state, nothing owned, then the starting party and the
		/// first field.
		/// </summary>
		public void NewGame(){
			foreach(BaseData[] table in GetSaveTables()){
				foreach(BaseData d in table){
					if(d != null){
						d.NewGame();
					}
				}
			}
			save_ = NewGameSave();
			foreach(Item item in items_){
				item.stock_ = 0;
			}
			parts_.RemoveAllElements();
			airplanes_.RemoveAllElements();
			salvageAirplanes_.RemoveAllElements();
			members_.RemoveAllElements();
			hangar_ = new Hangar();
			doneEvents_.Clear();
			medal_ = 0;
			NewGameField();
		}

		/// <summary>
		/// At a timing, the records still unfound check their terms; a met term finds the record
		/// and runs its find script.
		/// </summary>
		public void CheckTiming(int timing){
			foreach(BaseData[] table in GetSaveTables()){
				foreach(BaseData d in table){
					if(d != null && d.GetTiming() == timing && d.CheckNotFind()){
						d.CheckTerm();
					}
				}
			}
		}

		/// <summary>
		/// A field has ended: the terms of its timing are checked and the game is saved.
		/// </summary>
		public void EndField(){
			CheckTiming(TIMING_FIELD_END);
			SaveGame();
		}

		/// <summary>
		/// Writes save_, each table's records, the owned items, parts, airplanes, members, floors
		/// and events, then the party: its pilot and airplane as DataPack references and its HP
		/// and FP.
		/// </summary>
		public void SaveGame(){
			save_.ints[12] = SAVE_VERSION;
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			byte[] head = save_.Save();
			StreamUtil.WriteInt(os, head.Length);
			os.Write(head);
			foreach(BaseData[] table in GetSaveTables()){
				foreach(BaseData d in table){
					if(d != null){
						d.Serialize(os);
					}
				}
			}
			foreach(Item item in items_){
				StreamUtil.WriteInt(os, item.stock_);
			}
			StreamUtil.WriteInt(os, parts_.Size());
			for(int i = 0;i < parts_.Size();i ++){
				((Parts)parts_.ElementAt(i)).Serialize(os);
			}
			foreach(Vector planes in new Vector[]{airplanes_, salvageAirplanes_}){
				StreamUtil.WriteInt(os, planes.Size());
				for(int i = 0;i < planes.Size();i ++){
					((Airplane)planes.ElementAt(i)).Serialize(os);
				}
			}
			StreamUtil.WriteInt(os, members_.Size());
			for(int i = 0;i < members_.Size();i ++){
				new DataPack((Character)members_.ElementAt(i)).Serialize(os);
			}
			StreamUtil.WriteInt(os, hangar_.floors_.Size());
			for(int i = 0;i < hangar_.floors_.Size();i ++){
				new DataPack(((HangarFloor)hangar_.floors_.ElementAt(i)).GetData()).Serialize(os);
			}
			StreamUtil.WriteInt(os, doneEvents_.Count);
			foreach(int id in doneEvents_){
				StreamUtil.WriteInt(os, id);
			}
			StreamUtil.WriteInt(os, medal_);
			StreamUtil.WriteInt(os, myGroup_.units_.Length);
			foreach(FieldUnit unit in myGroup_.units_){
				Fighter f = unit.fighter_;
				new DataPack(f.pilot_).Serialize(os);
				new DataPack(f.airplane_).Serialize(os);
				StreamUtil.WriteInt(os, f.status_[0]);
				StreamUtil.WriteInt(os, f.status_[1]);
			}
			RecordStore.WriteRecord(0, RECORD_GAME, os.ToByteArray());
		}

		/// <summary>
		/// True when a game save is there and its head reads.
		/// </summary>
		public bool HasGameSave(){
			try{
				ReadSaveHead(new ByteArrayInputStream(RecordStore.ReadRecord(0, RECORD_GAME)));
				return true;
			}catch(Exception){
				return false;
			}
		}
		SecureProperty ReadSaveHead(InputStream stream){
			byte[] head = new byte[StreamUtil.ReadInt(stream)];
			if(stream.Read(head, 0, head.Length) != head.Length){
				throw new java.io.IOException("short save head");
			}
			SecureProperty save = NewGameSave();
			save.Load(head);
			return save;
		}

		/// <summary>
		/// Reads the game save back in SaveGame's order, the references resolved at
		/// EndDeserialize, then opens the first quest's field with the party; false, with the
		/// failure logged, when it cannot be read.
		/// </summary>
		public bool LoadGame(){
			try{
				InputStream stream = new ByteArrayInputStream(RecordStore.ReadRecord(0, RECORD_GAME));
				save_ = ReadSaveHead(stream);
				DataPack.BeginDeserialize();
				foreach(BaseData[] table in GetSaveTables()){
					foreach(BaseData d in table){
						if(d != null){
							// A new start has run no NewGame: it makes what the record reads into.
							d.NewGame();
							d.Deserialize(stream);
						}
					}
				}
				foreach(Item item in items_){
					item.stock_ = StreamUtil.ReadInt(stream);
				}
				parts_.RemoveAllElements();
				for(int n = StreamUtil.ReadInt(stream);n > 0;n --){
					Parts parts = new Parts();
					parts.Deserialize(stream);
					parts_.AddElement(parts);
				}
				foreach(Vector planes in new Vector[]{airplanes_, salvageAirplanes_}){
					planes.RemoveAllElements();
					for(int n = StreamUtil.ReadInt(stream);n > 0;n --){
						Airplane plane = new Airplane();
						plane.Deserialize(stream);
						planes.AddElement(plane);
					}
				}
				DataPack[] members = ReadPacks(stream);
				DataPack[] floors = ReadPacks(stream);
				doneEvents_.Clear();
				for(int n = StreamUtil.ReadInt(stream);n > 0;n --){
					doneEvents_.Add(StreamUtil.ReadInt(stream));
				}
				medal_ = StreamUtil.ReadInt(stream);
				int units = StreamUtil.ReadInt(stream);
				int[][] status = new int[units][];
				DataPack[] party = new DataPack[units * 2];
				for(int i = 0;i < units;i ++){
					party[i * 2] = new DataPack();
					party[i * 2].Deserialize(stream);
					party[i * 2 + 1] = new DataPack();
					party[i * 2 + 1].Deserialize(stream);
					status[i] = new int[]{StreamUtil.ReadInt(stream), StreamUtil.ReadInt(stream)};
				}
				DataPack.EndDeserialize();
				members_.RemoveAllElements();
				foreach(DataPack p in members){
					members_.AddElement(p.GetChara());
				}
				hangar_ = new Hangar();
				foreach(DataPack p in floors){
					hangar_.AddFloor(p.GetFloorData());
				}
				FieldUnit[] list = new FieldUnit[units];
				for(int i = 0;i < units;i ++){
					list[i] = MakeUnit(i, party[i * 2].GetChara(), party[i * 2 + 1].GetPlane());
					list[i].fighter_.status_[0] = status[i][0];
					list[i].fighter_.status_[1] = status[i][1];
				}
				myGroup_ = new FieldGroup(list);
				MakeFirstField();
				return true;
			}catch(Exception e){
				Log.Info("读取失败。 " + e, null);
				return false;
			}
		}
		DataPack[] ReadPacks(InputStream stream){
			DataPack[] packs = new DataPack[StreamUtil.ReadInt(stream)];
			for(int i = 0;i < packs.Length;i ++){
				packs[i] = new DataPack();
				packs[i].Deserialize(stream);
			}
			return packs;
		}
	}
}
