using System;
using java.io;
using kairo.unity.util;
using data;
using main;

namespace game{
	/// <summary>
	/// One owned airplane: its master data, durability and the parts in its slots
	/// (parts_[row][column], null for an empty slot).
	/// </summary>
	public partial class Airplane{
		AirplaneData data_;
		public Parts[][] parts_;
		public int durability_;

		public Airplane(){
			parts_ = new Parts[0][];
		}
		public Airplane(AirplaneData data){
			SetData(data);
			durability_ = data.durability_;
		}
		void SetData(AirplaneData data){
			data_ = data;
			parts_ = new Parts[data.slots_.Length][];
			for(int i = 0;i < parts_.Length;i ++){
				parts_[i] = new Parts[data.slots_[i]];
			}
		}
		public AirplaneData GetData(){
			return data_;
		}
		public string GetName(){
			return data_.GetName();
		}
		/// <summary>
		/// Data id and durability, then each slot: a flag and, when filled, the part.
		/// </summary>
		public void Serialize(OutputStream os){
			StreamUtil.WriteInt(os, data_.id_);
			StreamUtil.WriteInt(os, durability_);
			for(int i = 0;i < parts_.Length;i ++){
				for(int j = 0;j < parts_[i].Length;j ++){
					StreamUtil.WriteBoolean(os, parts_[i][j] != null);
					if(parts_[i][j] != null){
						parts_[i][j].Serialize(os);
					}
				}
			}
		}
		public void Deserialize(InputStream stream){
			SetData(AppData.GetInstance().airplaneData_[StreamUtil.ReadInt(stream)]);
			durability_ = StreamUtil.ReadInt(stream);
			for(int i = 0;i < parts_.Length;i ++){
				for(int j = 0;j < parts_[i].Length;j ++){
					if(StreamUtil.ReadBoolean(stream)){
						parts_[i][j] = new Parts();
						parts_[i][j].Deserialize(stream);
					}
				}
			}
		}
	}
}
