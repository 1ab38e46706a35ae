// Stand-in for the maker's cross-promotion lineup (system.lineup): MyLineup and LineupForm. The
// lineup is blank: once started it can be shown, and its form shows the word LINEUP until the
// player closes it with the confirm key.
using kairo.unity.form;
using kairo.unity.ui;

namespace system.lineup {

	public class MyLineup {
		private static readonly MyLineup instance_ = new MyLineup();

		private volatile bool started_;

		public static MyLineup GetInstance() {
			return instance_;
		}

		/// <summary>Fetches the lineup: here a blank one, ready at once.</summary>
		public void Start() {
			started_ = true;
		}

		/// <summary>True once Start has run.</summary>
		public bool CheckShowableLineup() {
			return started_;
		}
	}

	/// <summary>Shows the lineup. Usable (CheckUsable) until the confirm key closes it; its Update
	/// then returns false, so the form manager takes it off the stack.</summary>
	public class LineupForm : FormBase {
		private const int FORM_ID = 90;

		private volatile bool closed_;

		/// <summary>type: which lineup (the game passes 0); there is only the blank one.</summary>
		public LineupForm(int type) : base(FORM_ID) {
		}

		public bool CheckUsable() {
			return !closed_;
		}

		/// <summary>The confirm key closes the form.</summary>
		public override bool Update() {
			if (!closed_ && Canvas.GetInstance().CheckKeyPulse(Canvas.KEY_SELECT)) {
				closed_ = true;
			}
			return !closed_;
		}

		public override void Draw(Graphics g) {
			g.DrawString("LINEUP", 120, 180, 2);
			g.DrawString("(confirm to close)", 120, 200, 2);
		}
	}
}
