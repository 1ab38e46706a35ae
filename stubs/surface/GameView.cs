// Stand-in for the maker's game view (surface.GameView): the size of the game screen and the
// touch rects the forms register while they draw. Nothing is shown.
using System.Collections.Generic;
using kairo.unity.surface;
using kairo.unity.ui;

namespace surface {

	public class GameView {
		private const int GAME_WIDTH = 240;
		private const int GAME_HEIGHT = 400;

		/// <summary>A touch rect in screen coordinates (the Graphics origin applied).</summary>
		public class Touch {
			public readonly int id;
			public readonly int x;
			public readonly int y;
			public readonly int w;
			public readonly int h;
			public readonly TouchOption option;

			internal Touch(int id, int x, int y, int w, int h, TouchOption option) {
				this.id = id;
				this.x = x;
				this.y = y;
				this.w = w;
				this.h = h;
				this.option = option;
			}

			/// <summary>Whether (px, py) is in the rect widened by the option's margins.</summary>
			public bool Contains(int px, int py) {
				int l = 0, t = 0, r = 0, b = 0;
				if (option != null) {
					l = option.left_;
					t = option.top_;
					r = option.right_;
					b = option.bottom_;
				}
				return px >= x - l && px < x + w + r && py >= y - t && py < y + h + b;
			}
		}

		private static readonly GameView instance_ = new GameView();
		private static readonly List<Touch> touches_ = new List<Touch>();

		public static GameView GetInstance() {
			return instance_;
		}

		public int GetGameWidth() {
			return GAME_WIDTH;
		}

		public int GetGameHeight() {
			return GAME_HEIGHT;
		}

		/// <summary>Registers a touch rect for this frame (main.Application clears them each
		/// frame). value is not kept: a touch event carries what its sender packs.</summary>
		public static void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value, TouchOption opt) {
			touches_.Add(new Touch(id, x + g.GetOriginX(), y + g.GetOriginY(), w, h, opt));
		}

		public static void ClearTouches() {
			touches_.Clear();
		}

		/// <summary>The rects registered since the last ClearTouches, in order.</summary>
		public static Touch[] GetTouches() {
			return touches_.ToArray();
		}
	}
}
