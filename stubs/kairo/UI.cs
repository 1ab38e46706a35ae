// Stand-in for the maker's UI framework: the dialog, the canvas (key state and pulses) and the
// application hook (kairo.unity.ui), the form base (kairo.unity.form), touch options and events
// (kairo.unity.surface) and the interstitial advert (kairo.unity.ad). Nothing is shown on a
// screen: the dialog and the advert print a line to standard output.
using System;
using System.Threading;
using kairo.unity.ui;
using kairo.unity.util;

namespace kairo.unity.ui {

	/// <summary>A modal dialog. Show prints "[title] text" to standard output and returns the
	/// default answer, 0 (never 4, which would make the game open its web site).</summary>
	public class Dialog {
		private const int ANSWER_DEFAULT = 0;

		private readonly string title_;
		private string text_ = "";

		/// <summary>type: the dialog's buttons; the answer is always the default.</summary>
		public Dialog(int type, string title) {
			title_ = title ?? "";
		}

		public void SetText(string text) {
			text_ = text ?? "";
		}

		public int Show() {
			Console.Out.WriteLine("[" + title_ + "] " + text_);
			Console.Out.Flush();
			return ANSWER_DEFAULT;
		}
	}

	/// <summary>The game canvas: the keys held this frame and the key pulses.
	/// main.Application calls SetKeypadState once a frame with the keys held in that frame. A key
	/// pulses on the frame it goes from up to down, and again every repeat-interval frames while it
	/// stays held (SetKeyRepeatInterval; 0 = no repeat). CheckKeyPulse(key) is true during the
	/// whole frame of the pulse, for every caller; besides, a pulse that no caller has read yet stays
	/// latched for up to LATCH_FRAMES more frames, so a thread that polls less often than once a
	/// frame (BootForm's loader) still sees it. Reading a pulse clears its latch. Safe to use from
	/// any thread.</summary>
	public class Canvas {
		public const int KEY_LEFT = 1 << 16;
		public const int KEY_UP = 1 << 17;
		public const int KEY_RIGHT = 1 << 18;
		public const int KEY_DOWN = 1 << 19;
		public const int KEY_SELECT = 1 << 20;
		public const int KEY_SOFT1 = 1 << 21;
		public const int KEY_SOFT2 = 1 << 25;

		private const int LATCH_FRAMES = 8;

		private static readonly Canvas instance_ = new Canvas();

		private readonly object lock_ = new object();
		private int state_;
		private int framePulse_;
		/// <summary>Unread pulses; [0] is this frame's, [i] those of i frames ago.</summary>
		private readonly int[] latch_ = new int[LATCH_FRAMES + 1];
		/// <summary>Frames each key bit has been held since it went down.</summary>
		private readonly int[] held_ = new int[32];
		private int repeatInterval_;

		public static Canvas GetInstance() {
			return instance_;
		}

		/// <summary>Opens url in a browser: here it is only logged.</summary>
		public static void OpenBrowser(string url) {
			Log.Info("OpenBrowser " + url, null);
		}

		/// <summary>Starts a frame with the keys held in it.</summary>
		public void SetKeypadState(int bits) {
			lock (lock_) {
				int pulse = 0;
				for (int i = 0; i < 32; i++) {
					int bit = 1 << i;
					if ((bits & bit) == 0) {
						held_[i] = 0;
					}
					else if ((state_ & bit) == 0) {
						held_[i] = 0;
						pulse |= bit;
					}
					else {
						held_[i]++;
						if (repeatInterval_ > 0 && held_[i] % repeatInterval_ == 0) {
							pulse |= bit;
						}
					}
				}
				state_ = bits;
				framePulse_ = pulse;
				for (int i = latch_.Length - 1; i > 0; i--) {
					latch_[i] = latch_[i - 1];
				}
				latch_[0] = pulse;
			}
		}

		/// <summary>The keys held this frame.</summary>
		public int GetKeypadState() {
			lock (lock_) {
				return state_;
			}
		}

		/// <summary>True if any bit of key pulsed this frame or has an unread latched pulse.</summary>
		public bool CheckKeyPulse(int key) {
			lock (lock_) {
				bool hit = (framePulse_ & key) != 0;
				for (int i = 0; i < latch_.Length; i++) {
					if ((latch_[i] & key) != 0) {
						hit = true;
						latch_[i] &= ~key;
					}
				}
				return hit;
			}
		}

		/// <summary>Frames between repeat pulses of a held key (0 = no repeat).</summary>
		public void SetKeyRepeatInterval(int frames) {
			lock (lock_) {
				repeatInterval_ = frames;
			}
		}

		/// <summary>Frames within which two presses count as a double press; no caller asks for
		/// double presses, so it changes nothing.</summary>
		public void SetKeyDoubleInterval(int frames) {
		}
	}

	/// <summary>The running application (main.Application sets itself). RunOnUiThread runs action
	/// on the frame thread; with wait it returns only after the action has run.</summary>
	public interface IApplication {
		void RunOnUiThread(Action action, bool wait);

		private static IApplication current_;

		static IApplication GetCurrentApp() {
			return Volatile.Read(ref current_);
		}

		static void SetCurrentApp(IApplication app) {
			Volatile.Write(ref current_, app);
		}
	}
}

namespace kairo.unity.form {

	/// <summary>A form (one screen) of the framework. The defaults do nothing and return true.</summary>
	public class FormBase {
		private readonly int id_;

		protected FormBase(int id) {
			id_ = id;
		}

		public int GetId() {
			return id_;
		}

		public virtual bool Init() {
			return true;
		}

		public virtual bool Update() {
			return true;
		}

		public virtual void Draw(Graphics g) {
		}

		public virtual bool Resume() {
			return true;
		}

		public virtual bool Finish() {
			return true;
		}

		// Touch hooks the forms override: no main window check, no touch value, touches pass on.
		public virtual bool CheckMainWindow() { return true; }
		public virtual int GetTouchValue(int type, int index) { return int.MinValue; }
		public virtual void SetTouchValue(int type, int value) {}
		public virtual bool OnTouchEvent(kairo.unity.surface.TouchEvent e) { return true; }
	}
}

namespace kairo.unity.surface {

	/// <summary>How a touch rect reacts: a margin that widens the rect.</summary>
	public class TouchOption {
		internal int left_;
		internal int top_;
		internal int right_;
		internal int bottom_;

		/// <summary>flags: how the rect reacts; a drag reaches it whatever they are.</summary>
		public static TouchOption Create(int flags) {
			return new TouchOption();
		}

		/// <summary>Sets the margins and returns this.</summary>
		public TouchOption Margin(int left, int top, int right, int bottom) {
			left_ = left;
			top_ = top;
			right_ = right;
			bottom_ = bottom;
			return this;
		}
	}

	/// <summary>A touch on a registered rect: the event type and the touched component (the rect's
	/// id as GameView.AddTouch registered it, and the value the sender packs: for a drag,
	/// dx | dy &lt;&lt; 16).</summary>
	public class TouchEvent {
		public class Component {
			public int id;
			public int value;
		}

		public int type;
		public Component component;

		public TouchEvent(int type, int id, int value) {
			this.type = type;
			component = new Component();
			component.id = id;
			component.value = value;
		}
	}
}

namespace kairo.unity.ad {

	/// <summary>An interstitial advert. Load finishes at once (state Loaded); Show prints
	/// "[advert]" to standard output and returns once it is shown (state Closed). Only BootForm's
	/// loader thread uses it.</summary>
	public class InterstitialAd {
		public enum State { None, Loading, Loaded, Closed }

		private State state_ = State.None;

		/// <summary>The advert unit: there is only the blank advert.</summary>
		public void SetAdUnitId(string id) {
		}

		public void Load() {
			if (state_ == State.None || state_ == State.Closed) {
				state_ = State.Loaded;
			}
		}

		public State GetState() {
			return state_;
		}

		/// <summary>Shows a loaded advert; an advert that is not loaded shows nothing.</summary>
		public void Show() {
			if (state_ != State.Loaded) {
				return;
			}
			Console.Out.WriteLine("[advert]");
			Console.Out.Flush();
			state_ = State.Closed;
		}

		/// <summary>Drops the advert (state None).</summary>
		public void Dispose() {
			state_ = State.None;
		}
	}
}
