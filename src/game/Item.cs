using System;
using java.io;
using kairo.unity.util;
using data;
using main;

namespace game{
	/// <summary>
	/// One stocked item: its master data, quality (0..2) and stock; id_ is its index in
	/// AppData.items_.
	/// </summary>
	public class Item{
		public int id_;
		public int quality_;
		public int stock_;
		ItemData data_;

		public Item(){}
		public Item(ItemData data){
			data_ = data;
		}
		public ItemData GetData(){
			return data_;
		}
		public string GetName(){
			return data_.name_;
		}
		/// <summary>
		/// The data's category; 5 is money.
		/// </summary>
		public int GetCategoryId(){
			return data_.category_;
		}
		/// <summary>
		/// A count with the item's unit, e.g. "3个".
		/// </summary>
		public string GetNumText(int n){
			return n + data_.unit_;
		}
		public void AddStock(int n){
			stock_ += n;
		}
		public void Serialize(OutputStream os){
			StreamUtil.WriteInt(os, data_.id_);
			StreamUtil.WriteInt(os, id_);
			StreamUtil.WriteByte(os, (sbyte)quality_);
			StreamUtil.WriteInt(os, stock_);
		}
		public void Deserialize(InputStream stream){
			data_ = AppData.GetInstance().itemData_[StreamUtil.ReadInt(stream)];
			id_ = StreamUtil.ReadInt(stream);
			quality_ = StreamUtil.ReadByte(stream);
			stock_ = StreamUtil.ReadInt(stream);
		}
	}
}
