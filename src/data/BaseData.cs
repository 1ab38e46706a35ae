using System;

namespace data{
	/// <summary>
	/// Base of every table record: the id, the flag bits of the last column, and the save and
	/// discovery hooks that a record overrides when it has such state.
	/// </summary>
	public abstract class BaseData{
		public int id_;
		public int flag_;

		public bool Check(int bit){
			return (flag_ & bit) != 0;
		}
		public virtual void NewGame(){
		}
		public virtual void Serialize(java.io.OutputStream os){
		}
		public virtual void Deserialize(java.io.InputStream stream){
		}
		/// <summary>
		/// The timing at which CheckTerm is evaluated; -1 for a record that is never checked.
		/// </summary>
		public virtual int GetTiming(){
			return -1;
		}
		public virtual bool CheckTerm(){
			return false;
		}
		public virtual bool CheckNotFind(){
			return false;
		}
	}
}
