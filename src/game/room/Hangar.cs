/*
 * Keeps the hangar's floors in build order, numbering each new floor by how many floors of its
 * model already exist, so SearchFloor can find it again by model id and number.
 */
using System;
using java.util;
using data;

namespace game.room{
	/// <summary>
	/// The built floors of the hangar; a floor is found by its model (floor data id) and number.
	/// </summary>
	public class Hangar{
		public Vector floors_ = new Vector();

		public HangarFloor AddFloor(FloorData data){
			// Numbers start at 0: with two floors of this model already built, the new floor gets
			// 2.
			int number = 0;
			for(int i = 0;i < floors_.Size();i ++){
				if(((HangarFloor)floors_.ElementAt(i)).modelId_ == data.id_){
					number ++;
				}
			}
			HangarFloor floor = new HangarFloor(data, number);
			floors_.AddElement(floor);
			return floor;
		}
		/// <summary>
		/// Scans every floor in order and returns the first match, or null when none matches.
		/// </summary>
		public HangarFloor SearchFloor(short modelId, short number){
			for(int i = 0;i < floors_.Size();i ++){
				HangarFloor floor = (HangarFloor)floors_.ElementAt(i);
				if(floor.modelId_ == modelId && floor.number_ == number){
					return floor;
				}
			}
			return null;
		}
	}
	public class HangarFloor{
		public int modelId_;
		public int number_;
		FloorData data_;

		public HangarFloor(FloorData data, int number){
			data_ = data;
			modelId_ = data.id_;
			number_ = number;
		}
		public FloorData GetData(){
			return data_;
		}
		public string GetName(){
			return data_.name_;
		}
	}
}
