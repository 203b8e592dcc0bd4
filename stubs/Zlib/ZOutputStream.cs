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

		// Inflates what was written into the output.
		public override void Flush()
		{
			if (m_input.Length == 0 || !m_output.CanWrite)
			{
				return;
			}
			m_input.Position = 0;
			using (ZLibStream z = new ZLibStream(m_input, CompressionMode.Decompress, true))
			{
				z.CopyTo(m_output);
			}
			m_input.SetLength(0);
			m_output.Flush();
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
