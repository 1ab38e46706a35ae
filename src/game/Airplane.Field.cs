using System;

namespace game{
	/// <summary>
	/// What the field reads of an airplane: the durability limits and the fall.
	/// </summary>
	public partial class Airplane{
		public const int DETACHE = 1;

		public int fallField_;
		public int fallStage_;
		public long fallTime_;

		// Detaching a fallen plane is the renderer's; nothing here reads the state.
		public void ChangeState(int state){
		}
		/// <summary>
		/// The limit with the parts (bar) or the airplane's own (original); no part adds any here.
		/// </summary>
		public int GetDurabilityMax(bool bar){
			return data_.durability_;
		}
	}
}
