// Stand-in for the zlib library's ZOutputStream: built without a level it inflates zlib data written to it into the output stream.
using System;
using System.IO;
using System.IO.Compression;

namespace ComponentAce.Compression.Libs.zlib
{
	public class ZOutputStream : Stream
	{
		Stream m_output;
		MemoryStream m_input = new MemoryStream();

		public ZOutputStream(Stream output)
		{
			m_output = output;
		}

		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return true; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

		// Written bytes are kept until Flush or Close inflates them.
		public override void Write(byte[] buffer, int offset, int count)
		{
			m_input.Write(buffer, offset, count);
		}

		// Inflates the kept bytes into the output once they form a whole zlib stream.
		public override void Flush()
		{
			if (m_input.Length == 0 || !m_output.CanWrite)
			{
				return;
			}
			MemoryStream inflated = new MemoryStream();
			try
			{
				m_input.Position = 0;
				using (ZLibStream z = new ZLibStream(m_input, CompressionMode.Decompress, true))
				{
					z.CopyTo(inflated);
				}
			}
			catch (InvalidDataException)
			{
				inflated = null;
			}
			if (inflated == null || !EndsWithChecksum(inflated))
			{
				// Not whole yet: keep the bytes for later.
				m_input.Position = m_input.Length;
				return;
			}
			m_input.SetLength(0);
			inflated.Position = 0;
			inflated.CopyTo(m_output);
			m_output.Flush();
		}

		// A whole zlib stream ends with the Adler-32 sum of the inflated bytes (big-endian).
		bool EndsWithChecksum(MemoryStream inflated)
		{
			byte[] input = m_input.GetBuffer();
			int n = (int)m_input.Length;
			if (n < 6)
			{
				return false;
			}
			uint a = 1, b = 0;
			byte[] data = inflated.GetBuffer();
			for (int i = 0; i < inflated.Length; i++)
			{
				a = (a + data[i]) % 65521;
				b = (b + a) % 65521;
			}
			uint sum = (uint)(input[n - 4] << 24 | input[n - 3] << 16 | input[n - 2] << 8 | input[n - 1]);
			return sum == (b << 16 | a);
		}

		protected override void Dispose(bool disposing)
		{
			// The output may already be closed; Flush then does nothing.
			Flush();
			base.Dispose(disposing);
		}

		public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
	}
}
