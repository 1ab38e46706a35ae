// Stand-in for the maker's framework renderer (kairo.unity.ui): Graphics, Font, Image, Matrix,
// TextLayout and Offscreen. Nothing is drawn. Graphics keeps the strings drawn since it was made
// so the host can print the screen's text, and its origin, which the touch rects use. Images and
// matrices are blank and hold nothing. Only the members the game's files call are here.
using System.Collections.Generic;

namespace kairo.unity.ui {

	/// <summary>A draw target. Draws nothing; collects the text drawn on it, one string a line.</summary>
	public class Graphics {
		private readonly List<string> text_ = new List<string>();
		private readonly Font font_ = new Font();
		private int originX_;
		private int originY_;

		/// <summary>The strings drawn since construction, one per line in
		/// draw order ("" when none).</summary>
		public string GetText() {
			return string.Join("\n", text_);
		}

		/// <summary>Origin added to the coordinates of later draws (the touch rects use it).</summary>
		public void SetOrigin(int x, int y) {
			originX_ = x;
			originY_ = y;
		}

		internal int GetOriginX() {
			return originX_;
		}

		internal int GetOriginY() {
			return originY_;
		}

		// The colour, sharpness, clip, render mode and transform setters below keep nothing: with
		// nothing drawn, none of them changes anything, and the pops have nothing to restore.

		public void SetColor(int r, int g, int b) {
		}

		/// <summary>Colour as 0xRRGGBB (what GetColorOfRGB returns).</summary>
		public void SetColor(int rgb) {
		}

		/// <summary>Packs r, g and b (each 0..255, wider values are masked) into 0xRRGGBB.</summary>
		public static int GetColorOfRGB(int r, int g, int b) {
			return ((r & 255) << 16) | ((g & 255) << 8) | (b & 255);
		}

		/// <summary>Records s (a null string records nothing).</summary>
		public void DrawString(string s, int x, int y) {
			DrawString(s, x, y, 0);
		}

		/// <summary>Records s; the anchor (where x, y sits on the text) changes nothing here.</summary>
		public void DrawString(string s, int x, int y, int anchor) {
			if (s == null) {
				return;
			}
			text_.Add(s);
		}

		public void FillRect(int x, int y, int w, int h) {
		}

		/// <summary>Draws the w x h area at (sx, sy) of img to (dx, dy): nothing is drawn.</summary>
		public void DrawImage(Image img, int dx, int dy, int sx, int sy, int w, int h) {
		}

		public void SetSharpnessEnable(bool enable, int mode, int w, int h) {
		}

		public void SetSharpnessEnable(bool enable) {
		}

		public void SetClip(int x, int y, int w, int h) {
		}

		public void ClearClip() {
		}

		public void ClipRect(int x, int y, int w, int h, bool intersect) {
		}

		public void PopClip() {
		}

		public void SetRenderMode(int mode, int src, int dst) {
		}

		public void SetRenderMode() {
		}

		public void PushRenderMode(int mode, int src, int dst) {
		}

		public void PopRenderMode() {
		}

		public void PushMatrix(Matrix m) {
		}

		public void PopMatrix() {
		}

		public Font GetFont() {
			return font_;
		}

		/// <summary>Lets DrawString lay out tags such as pictographs; nothing is laid out here.</summary>
		public static void SetAutoTextLayout(bool enable) {
		}
	}

	/// <summary>The draw font: a fixed width of CHAR_WIDTH pixels a character.</summary>
	public class Font {
		private const int CHAR_WIDTH = 12;

		public int StringWidth(string s) {
			return s == null ? 0 : s.Length * CHAR_WIDTH;
		}
	}

	/// <summary>A blank image: it holds nothing.</summary>
	public class Image {
		public enum Format { ARGB_8888 }

		public enum Filter { FILTER_LINEAR }

		public static Image CreateImage(int w, int h, Format format, Filter filter) {
			return new Image();
		}

		/// <summary>Largest source image to load, in pixels: no image is loaded here.</summary>
		public static void SetSourceImageMaxPixels(int pixels) {
		}
	}

	/// <summary>A 2D transform: nothing is drawn, so it holds nothing.</summary>
	public class Matrix {
		/// <summary>Scales by sx, sy about the point (cx, cy).</summary>
		public static Matrix Scale(float sx, float sy, float cx, float cy) {
			return new Matrix();
		}
	}

	/// <summary>Text layout: a pictograph is a sprite that stands in text for a tag; nothing is
	/// drawn, so only its transform is kept.</summary>
	public class TextLayout {
		public class Pictograph {
			public Matrix Transform { get; set; }
		}

		public static Pictograph AddPictograph(string tag, Seb seb, int p0, int p1, int p2, int p3, int p4) {
			return new Pictograph();
		}
	}

	/// <summary>Draws into an image: nothing is drawn, and the method gets a fresh Graphics, so
	/// text drawn there does not reach the screen.</summary>
	public class Offscreen {
		public delegate bool RenderMethod(Graphics g, Offscreen o);

		/// <summary>Runs m on a fresh Graphics and Offscreen; returns what m returns.</summary>
		public static bool Render(Image target, RenderMethod m) {
			return m(new Graphics(), new Offscreen());
		}
	}
}
