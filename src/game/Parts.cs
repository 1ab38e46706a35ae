/*
 * Wraps one part's master data; saving writes only its data id, and loading turns that id back
 * into the shared row from AppData's parts table.
 */
using System;
using java.io;
using kairo.unity.util;
using data;
using main;

namespace game{
	/// <summary>
	/// One owned part, made from its master data.
	/// </summary>
	public class Parts{
		PartsData data_;

		/// <summary>
		/// Leaves data_ null until Deserialize fills it, so GetName and GetData are only useful
		/// after loading.
		/// </summary>
		public Parts(){}
		public Parts(PartsData data){
			data_ = data;
		}
		public PartsData GetData(){
			return data_;
		}
		public string GetName(){
			return data_.name_;
		}
		public void Serialize(OutputStream os){
			StreamUtil.WriteInt(os, data_.id_);
		}
		public void Deserialize(InputStream stream){
			data_ = AppData.GetInstance().partsData_[StreamUtil.ReadInt(stream)];
		}
	}
}
