using System;
using System.Collections.Generic;
using kairo.unity.form;
using kairo.unity.ui;

namespace form{
	/// <summary>
	/// The form stack: index 0 is the front form, the only one updated and drawn. A form whose
	/// Update returns false is taken off, and the form under it resumes.
	/// </summary>
	public class FormManager{
		static FormManager instance_;

		List<FormBase> forms_ = new List<FormBase>();
		List<FormBase> pushed_ = new List<FormBase>();

		public static FormManager GetInstance(){
			if(instance_ == null){
				instance_ = new FormManager();
			}
			return instance_;
		}
		/// <summary>
		/// Ends every form and makes form the only one: started with Init, or with Resume when it
		/// comes back after handing over.
		/// </summary>
		public void ChangeCurrentForm(FormBase form, bool resume = false){
			RemoveAllForms();
			lock(this){
				forms_.Add(form);
			}
			if(resume){
				form.Resume();
			}else{
				form.Init();
			}
		}
		/// <summary>
		/// Queues form to go over the front one at the start of the next Update.
		/// </summary>
		public void PushForm(FormBase form){
			lock(this){
				pushed_.Add(form);
			}
		}
		public bool RemoveAllForms(){
			List<FormBase> forms;
			lock(this){
				forms = new List<FormBase>(forms_);
				forms_.Clear();
				pushed_.Clear();
			}
			foreach(FormBase f in forms){
				f.Finish();
			}
			return true;
		}
		public int GetFormsNum(){
			lock(this){
				return forms_.Count;
			}
		}
		public FormBase GetForm(int index){
			lock(this){
				return index < forms_.Count ? forms_[index] : null;
			}
		}
		/// <summary>
		/// The host sets the frame rate.
		/// </summary>
		public void SetTargetFps(int fps){
		}
		public void Update(){
			FormBase[] pushed;
			lock(this){
				pushed = pushed_.ToArray();
				pushed_.Clear();
			}
			foreach(FormBase f in pushed){
				lock(this){
					forms_.Insert(0, f);
				}
				f.Init();
			}
			FormBase front = GetForm(0);
			if(front != null && !front.Update()){
				bool removed;
				lock(this){
					removed = forms_.Remove(front);
				}
				if(removed){
					front.Finish();
					FormBase next = GetForm(0);
					if(next != null){
						next.Resume();
					}
				}
			}
		}
		public void Draw(Graphics g){
			FormBase front = GetForm(0);
			if(front != null){
				front.Draw(g);
			}
		}
	}
}
