// Stand-in for the maker's framework resource packs (kairo.unity.ui): ResourceManager, Seb (a
// sprite bank) and Sound, over blank placeholder files. Nothing is drawn or played.
//
// Placeholder format (UTF-8 text, one "key value..." a line; blank lines are skipped):
//   seb N        N blank sprite banks
//   img N        N blank images
//   sound N      N sounds
//   size W H     sprite width and height (default 16 16)
// At least one seb, img or sound line is needed. An empty file, an unknown key or a bad number
// throws java.io.IOException ("broken placeholder ..."). A bank has 4 frames of 4 sprites.
//
// Sprite k of frame f is int[8] { x, y, ox, oy, w, h, ax, ay } = { k*W, f*H, 0, 0, W, H, -W/2, -H }:
// its place on the sheet, its offset in the frame, its size and its anchor (bottom centre). The
// bounding rect of a frame or bank is { -W/2, -H, W, H }.
//
// A jar (Load(JarInflater)) holds "seb.inf" and an image list ("img.inf", else "work_img.inf"),
// each line "<number> <file name>"; there are as many banks (images) as the largest number + 1,
// none when the list is missing. A listed bank is named after its file, the others are named "".
using System;
using System.Collections.Generic;
using System.Text;
using kairo.unity.io;
using kairo.unity.util;

namespace kairo.unity.ui {

	public class ResourceManager {
		private const int DEFAULT_FRAMES = 4;
		private const int DEFAULT_SPRITES = 4;
		private const int DEFAULT_SIZE = 16;

		public Seb[] seb = new Seb[0];
		public Image[] img = new Image[0];
		public Sound[] sound = new Sound[0];

		public ResourceManager() {
		}

		/// <summary>The form used before loading a jar; the base path and the six loaders (all
		/// null in the game) are not used here.</summary>
		public ResourceManager(string basePath, object l1, object l2, object l3, object l4, object l5, object l6) {
		}

		/// <summary>How record names map to resources; there are no record names here. Returns
		/// this.</summary>
		public ResourceManager SetRecordNameBits(int bits) {
			return this;
		}

		/// <summary>Loads a placeholder (see the file's header).</summary>
		public void Load(byte[] data) {
			Load(data, "(" + (data == null ? 0 : data.Length) + " bytes)");
		}

		/// <summary>Loads the placeholder file &lt;res root&gt;/&lt;file&gt;.</summary>
		public void Load(string file) {
			Load(Storage.ReadRes(file), Storage.ResPath(file));
		}

		/// <summary>Makes the blank banks and images a jar's lists name (see the file's header).</summary>
		public void Load(JarInflater jar) {
			string imgList = jar.Exist("img.inf") ? "img.inf" : "work_img.inf";
			bool hasSeb = jar.Exist("seb.inf");
			bool hasImg = jar.Exist(imgList);
			string[] sebNames = hasSeb ? main.Util.AdjustIndexedFileList(StringUtil.LoadStringArray(jar, "seb.inf", true)) : new string[0];
			string[] imgNames = hasImg ? main.Util.AdjustIndexedFileList(StringUtil.LoadStringArray(jar, imgList, true)) : new string[0];
			Seb[] sebs = new Seb[sebNames.Length];
			for (int i = 0; i < sebs.Length; i++) {
				sebs[i] = new Seb(sebNames[i] ?? "", DEFAULT_FRAMES, DEFAULT_SPRITES, DEFAULT_SIZE, DEFAULT_SIZE);
			}
			Image[] imgs = new Image[imgNames.Length];
			for (int i = 0; i < imgs.Length; i++) {
				imgs[i] = new Image();
			}
			seb = sebs;
			img = imgs;
			sound = new Sound[0];
		}

		/// <summary>Lets go of everything loaded.</summary>
		public void Dispose() {
			seb = new Seb[0];
			img = new Image[0];
			sound = new Sound[0];
		}

		/// <summary>Draws frame 0 of bank id at (x, y): nothing is drawn.</summary>
		public void DrawSeb(Graphics g, int x, int y, int id) {
		}

		public void DrawSeb(Graphics g, int x, int y, int id, int frame) {
		}

		public void DrawSebAnchor(Graphics g, int x, int y, int id, int frame, int anchor) {
		}

		private void Load(byte[] data, string source) {
			if (data == null || data.Length == 0) {
				throw Broken(source, "empty");
			}
			string text = Encoding.UTF8.GetString(data);
			Dictionary<string, int[]> keys = new Dictionary<string, int[]>(StringComparer.Ordinal);
			foreach (string raw in text.Split('\n')) {
				string line = raw.Trim();
				if (line.Length == 0) {
					continue;
				}
				string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				string key = parts[0];
				int want = key == "size" ? 2 : 1;
				if (key != "seb" && key != "img" && key != "sound" && key != "size") {
					throw Broken(source, "unknown line \"" + line + "\"");
				}
				if (parts.Length != want + 1) {
					throw Broken(source, "bad line \"" + line + "\"");
				}
				int[] values = new int[want];
				for (int i = 0; i < want; i++) {
					int v;
					if (!int.TryParse(parts[i + 1], System.Globalization.NumberStyles.None, null, out v)) {
						throw Broken(source, "bad number in \"" + line + "\"");
					}
					values[i] = v;
				}
				keys[key] = values;
			}
			if (!keys.ContainsKey("seb") && !keys.ContainsKey("img") && !keys.ContainsKey("sound")) {
				throw Broken(source, "no seb, img or sound line");
			}
			int w = Get(keys, "size", 0, DEFAULT_SIZE);
			int h = Get(keys, "size", 1, DEFAULT_SIZE);
			if (w < 1 || h < 1) {
				throw Broken(source, "size must be at least 1");
			}
			Seb[] sebs = new Seb[Get(keys, "seb", 0, 0)];
			for (int i = 0; i < sebs.Length; i++) {
				sebs[i] = new Seb("", DEFAULT_FRAMES, DEFAULT_SPRITES, w, h);
			}
			Image[] imgs = new Image[Get(keys, "img", 0, 0)];
			for (int i = 0; i < imgs.Length; i++) {
				imgs[i] = new Image();
			}
			Sound[] sounds = new Sound[Get(keys, "sound", 0, 0)];
			for (int i = 0; i < sounds.Length; i++) {
				sounds[i] = new Sound();
			}
			seb = sebs;
			img = imgs;
			sound = sounds;
		}

		private static int Get(Dictionary<string, int[]> keys, string key, int i, int def) {
			int[] v;
			return keys.TryGetValue(key, out v) ? v[i] : def;
		}

		private static java.io.IOException Broken(string source, string why) {
			return new java.io.IOException("broken placeholder " + source + ": " + why);
		}
	}

	/// <summary>A blank sprite bank: frames of sprites (see the file's header).</summary>
	public class Seb {
		private readonly string name_;
		private readonly int[][][] frames_;

		internal Seb(string name, int frames, int sprites, int w, int h) {
			name_ = name;
			frames_ = new int[frames][][];
			for (int f = 0; f < frames; f++) {
				frames_[f] = new int[sprites][];
				for (int k = 0; k < sprites; k++) {
					frames_[f][k] = new int[] { k * w, f * h, 0, 0, w, h, -(w / 2), -h };
				}
			}
		}

		/// <summary>Sprite idx of frame (the bank's own array: copy it before changing it).</summary>
		public int[] GetSprite(int frame, int idx) {
			return frames_[frame][idx];
		}

		public int[][] GetSprites(int frame) {
			return frames_[frame];
		}

		/// <summary>The file the bank came from, "" for a placeholder bank.</summary>
		public string GetName() {
			return name_;
		}

		public int GetMaxFrame() {
			return frames_.Length;
		}

		/// <summary>{ x, y, w, h } around every sprite of every frame.</summary>
		public int[] GetBoundingRect() {
			int[] r = null;
			for (int f = 0; f < frames_.Length; f++) {
				r = Union(r, frames_[f]);
			}
			return r ?? new int[4];
		}

		/// <summary>{ x, y, w, h } around the sprites of frame.</summary>
		public short[] GetBoundingRect(int frame) {
			int[] r = Union(null, frames_[frame]) ?? new int[4];
			return new short[] { (short)r[0], (short)r[1], (short)r[2], (short)r[3] };
		}

		private static int[] Union(int[] r, int[][] sprites) {
			foreach (int[] s in sprites) {
				int l = s[6];
				int t = s[7];
				int rt = l + s[4];
				int b = t + s[5];
				if (r != null) {
					l = Math.Min(l, r[0]);
					t = Math.Min(t, r[1]);
					rt = Math.Max(rt, r[0] + r[2]);
					b = Math.Max(b, r[1] + r[3]);
				}
				r = new int[] { l, t, rt - l, b - t };
			}
			return r;
		}
	}

	/// <summary>A sound: no audio, so its settings change nothing.</summary>
	public class Sound {
		/// <summary>0 = music, 1 = effect.</summary>
		public void SetSoundType(int type) {
		}

		/// <summary>Times to repeat; -1 = forever.</summary>
		public void SetLoop(int loop) {
		}
	}
}
