// Stand-in for AnimatedGifEncoder of the Gif.Components library, which no package registry
// serves. It holds only the members that GifMaker calls. System.Drawing encodes each frame as a
// GIF, and the blocks of that encoding are joined into one animated GIF89a file.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Gif.Components {
	public class AnimatedGifEncoder {
		private FileStream fs;
		private int delay = 0;
		private int repeat = -1;
		private bool firstFrame;

		public void Start(string file) {
			fs = new FileStream(file, FileMode.Create);
			firstFrame = true;
		}

		// The file keeps the delay in hundredths of a second.
		public void SetDelay(int ms) {
			delay = ms / 10;
		}

		//-1:no repeat,0:always repeat
		public void SetRepeat(int iter) {
			repeat = iter;
		}

		public void AddFrame(Image im) {
			MemoryStream ms = new MemoryStream();
			im.Save(ms, ImageFormat.Gif);
			byte[] b = ms.ToArray();

			// The global color table, if any, follows the 13-byte header. It becomes the frame's
			// local table, so that every frame keeps its own colors.
			int globalSize = (b[10] & 0x80) != 0 ? 3 << ((b[10] & 7) + 1) : 0;
			if (firstFrame) {
				fs.Write(Encoding.ASCII.GetBytes("GIF89a"), 0, 6);
				fs.Write(b, 6, 4);
				fs.WriteByte((byte)(b[10] & 0x70));
				fs.Write(b, 11, 2);
				if (repeat >= 0) {
					fs.Write(new byte[] { 0x21, 0xFF, 0x0B }, 0, 3);
					fs.Write(Encoding.ASCII.GetBytes("NETSCAPE2.0"), 0, 11);
					fs.Write(new byte[] { 0x03, 0x01, (byte)repeat, (byte)(repeat >> 8), 0x00 }, 0, 5);
				}
				firstFrame = false;
			}

			// Walks the extensions up to the image descriptor, keeping a graphic control extension.
			byte[] control = { 0x21, 0xF9, 0x04, 0x00, 0x00, 0x00, 0x00, 0x00 };
			int p = 13 + globalSize;
			while (b[p] == 0x21) {
				if (b[p + 1] == 0xF9)
					Array.Copy(b, p, control, 0, 8);
				p = skipBlocks(b, p + 2);
			}
			control[4] = (byte)delay;
			control[5] = (byte)(delay >> 8);
			fs.Write(control, 0, 8);

			int localSize = (b[p + 9] & 0x80) != 0 ? 3 << ((b[p + 9] & 7) + 1) : 0;
			if (localSize == 0 && globalSize > 0) {
				fs.Write(b, p, 9);
				fs.WriteByte((byte)(b[p + 9] | 0x80 | (b[10] & 7)));
				fs.Write(b, 13, globalSize);
			}
			else {
				fs.Write(b, p, 10 + localSize);
			}
			// The LZW code size, then the data blocks up to their terminator.
			int start = p + 10 + localSize;
			fs.Write(b, start, skipBlocks(b, start + 1) - start);
		}

		public void Finish() {
			fs.WriteByte(0x3B);
			fs.Close();
		}

		// Returns the position after the sub-blocks that start at p and their zero terminator.
		private static int skipBlocks(byte[] b, int p) {
			while (b[p] != 0)
				p += b[p] + 1;
			return p + 1;
		}
	}
}
