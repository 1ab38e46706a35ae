// Stand-in for the maker's framework renderer (kairo.unity.ui): Graphics, Font, Image, Matrix,
// TextLayout and Offscreen. Nothing is drawn. Graphics keeps the strings drawn since it was made
// so the host can print the screen's text, and it tracks its origin, colour,
// clip, render mode and matrix so that the push/pop pairs the game makes stay balanced. Images are
// blank and only know their size. Only the members the game's files call are here.
using System;
using System.Collections.Generic;
using System.Text;

namespace kairo.unity.ui {

	/// <summary>A draw target. Draws nothing; collects the text drawn on it, one string a line.</summary>
	public class Graphics {
		private static volatile bool autoTextLayout_;

		private readonly object lock_ = new object();
		private readonly List<string> text_ = new List<string>();
		private readonly Font font_ = new Font();
		private int originX_;
		private int originY_;
		private int color_;
		private int[] clip_;
		private readonly Stack<int[]> clipStack_ = new Stack<int[]>();
		private int[] renderMode_ = { 0, 255, 0 };
		private readonly Stack<int[]> renderStack_ = new Stack<int[]>();
		private Matrix matrix_;
		private readonly Stack<Matrix> matrixStack_ = new Stack<Matrix>();
		private bool sharpness_;

		public Graphics() {
		}

		/// <summary>The strings drawn since construction, one per line in
		/// draw order ("" when none).</summary>
		public string GetText() {
			lock (lock_) {
				return string.Join("\n", text_);
			}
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

		public void SetColor(int r, int g, int b) {
			color_ = GetColorOfRGB(r, g, b);
		}

		/// <summary>Colour as 0xRRGGBB (what GetColorOfRGB returns).</summary>
		public void SetColor(int rgb) {
			color_ = rgb & 0xFFFFFF;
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
			lock (lock_) {
				text_.Add(s);
			}
		}

		public void FillRect(int x, int y, int w, int h) {
		}

		/// <summary>Draws the w x h area at (sx, sy) of img to (dx, dy): nothing is drawn.</summary>
		public void DrawImage(Image img, int dx, int dy, int sx, int sy, int w, int h) {
		}

		/// <summary>Edge smoothing for scaled sprites; the arguments are kept, nothing changes.</summary>
		public void SetSharpnessEnable(bool enable, int mode, int w, int h) {
			sharpness_ = enable;
		}

		public void SetSharpnessEnable(bool enable) {
			sharpness_ = enable;
		}

		/// <summary>Replaces the clip with the rectangle (not pushed).</summary>
		public void SetClip(int x, int y, int w, int h) {
			clip_ = new int[] { x + originX_, y + originY_, w, h };
		}

		/// <summary>Removes the clip (the pushed clips stay).</summary>
		public void ClearClip() {
			clip_ = null;
		}

		/// <summary>Pushes the clip, then clips to the rectangle; with intersect the new clip is
		/// the overlap with the old one. PopClip restores the old clip.</summary>
		public void ClipRect(int x, int y, int w, int h, bool intersect) {
			int[] rect = { x + originX_, y + originY_, w, h };
			clipStack_.Push(clip_);
			if (intersect && clip_ != null) {
				int l = Math.Max(rect[0], clip_[0]);
				int t = Math.Max(rect[1], clip_[1]);
				int r = Math.Min(rect[0] + rect[2], clip_[0] + clip_[2]);
				int btm = Math.Min(rect[1] + rect[3], clip_[1] + clip_[3]);
				rect = new int[] { l, t, Math.Max(0, r - l), Math.Max(0, btm - t) };
			}
			clip_ = rect;
		}

		/// <summary>Restores the clip ClipRect pushed; with nothing pushed it does nothing.</summary>
		public void PopClip() {
			if (clipStack_.Count > 0) {
				clip_ = clipStack_.Pop();
			}
		}

		/// <summary>Blend mode (1 = blend) with source and destination weights 0..255.</summary>
		public void SetRenderMode(int mode, int src, int dst) {
			renderMode_ = new int[] { mode, src, dst };
		}

		/// <summary>Back to plain drawing.</summary>
		public void SetRenderMode() {
			renderMode_ = new int[] { 0, 255, 0 };
		}

		/// <summary>Pushes the render mode, then sets it; PopRenderMode restores it.</summary>
		public void PushRenderMode(int mode, int src, int dst) {
			renderStack_.Push(renderMode_);
			SetRenderMode(mode, src, dst);
		}

		/// <summary>With nothing pushed it does nothing.</summary>
		public void PopRenderMode() {
			if (renderStack_.Count > 0) {
				renderMode_ = renderStack_.Pop();
			}
		}

		/// <summary>Pushes the transform, then applies m on top of it; PopMatrix restores it.</summary>
		public void PushMatrix(Matrix m) {
			matrixStack_.Push(matrix_);
			matrix_ = matrix_ == null ? m : Matrix.Multiply(matrix_, m);
		}

		/// <summary>With nothing pushed it does nothing.</summary>
		public void PopMatrix() {
			if (matrixStack_.Count > 0) {
				matrix_ = matrixStack_.Pop();
			}
		}

		public Font GetFont() {
			return font_;
		}

		/// <summary>Lets DrawString lay out tags such as pictographs; only the switch is kept.</summary>
		public static void SetAutoTextLayout(bool enable) {
			autoTextLayout_ = enable;
		}
	}

	/// <summary>The draw font: a fixed width of CHAR_WIDTH pixels a character.</summary>
	public class Font {
		public const int CHAR_WIDTH = 12;

		public int StringWidth(string s) {
			return s == null ? 0 : s.Length * CHAR_WIDTH;
		}
	}

	/// <summary>A blank image: only its size.</summary>
	public class Image {
		public enum Format { ARGB_8888 }

		public enum Filter { FILTER_LINEAR }

		private static volatile int sourceImageMaxPixels_;

		internal readonly int width_;
		internal readonly int height_;

		internal Image(int w, int h) {
			if (w <= 0 || h <= 0) {
				throw new ArgumentException("image size " + w + "x" + h);
			}
			width_ = w;
			height_ = h;
		}

		public static Image CreateImage(int w, int h, Format format, Filter filter) {
			return new Image(w, h);
		}

		/// <summary>Largest source image to load, in pixels. Kept only: blank images are tiny.</summary>
		public static void SetSourceImageMaxPixels(int pixels) {
			sourceImageMaxPixels_ = pixels;
		}
	}

	/// <summary>A 2D affine transform: x' = a x + c y + tx, y' = b x + d y + ty.</summary>
	public class Matrix {
		private readonly float a_;
		private readonly float b_;
		private readonly float c_;
		private readonly float d_;
		private readonly float tx_;
		private readonly float ty_;

		private Matrix(float a, float b, float c, float d, float tx, float ty) {
			a_ = a;
			b_ = b;
			c_ = c;
			d_ = d;
			tx_ = tx;
			ty_ = ty;
		}

		/// <summary>Scales by sx, sy about the point (cx, cy).</summary>
		public static Matrix Scale(float sx, float sy, float cx, float cy) {
			return new Matrix(sx, 0, 0, sy, cx - sx * cx, cy - sy * cy);
		}

		/// <summary>outer after inner: applies inner first.</summary>
		internal static Matrix Multiply(Matrix outer, Matrix inner) {
			return new Matrix(
					outer.a_ * inner.a_ + outer.c_ * inner.b_,
					outer.b_ * inner.a_ + outer.d_ * inner.b_,
					outer.a_ * inner.c_ + outer.c_ * inner.d_,
					outer.b_ * inner.c_ + outer.d_ * inner.d_,
					outer.a_ * inner.tx_ + outer.c_ * inner.ty_ + outer.tx_,
					outer.b_ * inner.tx_ + outer.d_ * inner.ty_ + outer.ty_);
		}
	}

	/// <summary>Text layout: a pictograph is a sprite that stands in text for a tag; nothing is
	/// drawn, so only its transform is kept.</summary>
	public class TextLayout {
		public class Pictograph {
			public Matrix Transform { get; set; }
		}

		public TextLayout() {
		}

		public static Pictograph AddPictograph(string tag, Seb seb, int p0, int p1, int p2, int p3, int p4) {
			return new Pictograph();
		}
	}

	/// <summary>Draws into an image: the method gets a fresh Graphics, so text drawn there does not
	/// reach the screen. An Offscreen also serves as the holder of its target image.</summary>
	public class Offscreen {
		public delegate bool RenderMethod(Graphics g, Offscreen o);

		public Image Image { get; }

		/// <summary>Holds a new blank image of w x h.</summary>
		public Offscreen(int w, int h) : this(Image.CreateImage(w, h, Image.Format.ARGB_8888, Image.Filter.FILTER_LINEAR)) {
		}

		public Offscreen(Image target) {
			if (target == null) {
				throw new ArgumentNullException("target");
			}
			Image = target;
		}

		/// <summary>Runs m on a fresh Graphics; returns what m returns.</summary>
		public bool Render(RenderMethod m) {
			return m(new Graphics(), this);
		}

		public static bool Render(Image target, RenderMethod m) {
			return new Offscreen(target).Render(m);
		}
	}
}
