using System;
using kairo.unity.io;

namespace main{
	/// <summary>
	/// When the record store comes back after the program was paused, the system save is read
	/// again.
	/// </summary>
	public class RecordStoreResume:IRecordStoreListener{
		public void OnResume(){
			AppData.GetInstance().LoadSystem();
		}
	}
}
