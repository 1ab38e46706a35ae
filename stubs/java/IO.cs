// Stand-in for the Java class library (java.io): byte streams as the ported code uses them.
// Only the members the game's files call are here; they behave like their Java originals.
using System;

namespace java.io {

	/// <summary>java.io.IOException: a read or write that failed (a stream that ended early, a
	/// missing file or record, damaged save data).</summary>
	public class IOException : System.IO.IOException {
		public IOException(string message) : base(message) {
		}
	}

	/// <summary>java.io.InputStream.</summary>
	public abstract class InputStream {
		/// <summary>Returns the next byte as 0..255, or -1 at the end of the stream.</summary>
		public abstract int Read();

		/// <summary>Reads up to len bytes into b[off..]; returns how many were read, or -1 if the
		/// stream was already at its end (0 when len is 0).</summary>
		public abstract int Read(byte[] b, int off, int len);

		public virtual void Close() {
		}
	}

	/// <summary>java.io.OutputStream.</summary>
	public abstract class OutputStream {
		/// <summary>Writes the low 8 bits of b.</summary>
		public abstract void Write(int b);

		public abstract void Write(byte[] b, int off, int len);

		public virtual void Write(byte[] b) {
			Write(b, 0, b.Length);
		}
	}

	/// <summary>java.io.ByteArrayInputStream: reads a byte array (not copied).</summary>
	public class ByteArrayInputStream : InputStream {
		private readonly byte[] buf_;
		private int pos_;

		public ByteArrayInputStream(byte[] buf) {
			buf_ = buf;
			pos_ = 0;
		}

		public override int Read() {
			return pos_ < buf_.Length ? buf_[pos_++] : -1;
		}

		public override int Read(byte[] b, int off, int len) {
			if (len == 0) {
				return 0;
			}
			int left = buf_.Length - pos_;
			if (left <= 0) {
				return -1;
			}
			int n = Math.Min(left, len);
			Array.Copy(buf_, pos_, b, off, n);
			pos_ += n;
			return n;
		}
	}

	/// <summary>java.io.ByteArrayOutputStream: collects bytes in a growing buffer.</summary>
	public class ByteArrayOutputStream : OutputStream {
		private readonly System.IO.MemoryStream buf_ = new System.IO.MemoryStream();

		public override void Write(int b) {
			buf_.WriteByte((byte)b);
		}

		public override void Write(byte[] b, int off, int len) {
			buf_.Write(b, off, len);
		}

		/// <summary>A copy of the bytes written so far.</summary>
		public byte[] ToByteArray() {
			return buf_.ToArray();
		}
	}
}
