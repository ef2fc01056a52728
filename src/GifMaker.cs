using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using Gif.Components;

namespace Obvotia {
	class GifMaker {

		static private byte[] GifAnimation = 
			new byte[] { 0x21, 0xFF, 0x0B, 0x4E, 0x45, 0x54, 0x53, 0x43,
							0x41, 0x50, 0x45, 0x32, 0x2E, 0x30, 0x03, 0x01,
							0x00, 0x00, 0x00 };
		static private byte[] Delay = new byte[] { 0x08, 0x00};

		static bool createGif = false;

		public static bool getGif() {
			return createGif;
		}

		public static void setGifOn() {
			createGif = true;
		}

		public static void setGifOff() {
			createGif = false;
		}

		public static void setup() {
			makeGif();
		}

		// The save folder in the user's Documents, which holds gifFolder and the GIFs made from it.
		public static string getSaveFolder() {
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "iimgerSave");
		}

		// The folder of the frames that the GIFs are made from.
		public static string getGifFolder() {
			return Path.Combine(getSaveFolder(), "gifFolder");
		}

		// Sends test.gif to the FTP host like a capture, with its link and balloon.
		public static void upload() {
			Upload.captureDualScreen(Path.Combine(getSaveFolder(), "test.gif"), Upload.getNotify());
		}

		public static void testGif() {
			string[] filePaths = Directory.GetFiles(getGifFolder(), "*.png");
			string animatedGIF = Path.Combine(getSaveFolder(), "imgtest.gif");

			AnimatedGifEncoder e = new AnimatedGifEncoder();
			e.Start(animatedGIF);
			e.SetDelay(500);
			//-1:no repeat,0:always repeat
			e.SetRepeat(0);
			for (int i = 0, count = filePaths.Length; i < count; i++) {
				using (Image frame = Image.FromFile(filePaths[i]))
					e.AddFrame(frame);
			}
			e.Finish();
		}

		public static void makeGif() {
			string imageDirectory = getGifFolder();
			string animatedGIF = Path.Combine(getSaveFolder(), "test.gif");

			string[] sImageFiles = Directory.GetFiles(imageDirectory, "*.jpg");

			// Frames follow file-name order.
			Array.Sort(sImageFiles, StringComparer.InvariantCulture);

			MemoryStream tm = new MemoryStream();

			// The first image also supplies the 13 header bytes written next. At least one .jpg
			// must exist, or index 0 throws before the output file is opened.
			using (Image first = Image.FromFile(sImageFiles[0]))
				first.Save(tm, ImageFormat.Gif);
			BinaryWriter tw = new BinaryWriter(
				new FileStream(animatedGIF, FileMode.Create));
			Byte[] b = tm.ToArray();
			b[0x0A] &= 0x78;
			tw.Write(b, 0, 13);
			tw.Write(GifAnimation);

			for (int i = 0; i < sImageFiles.Length; i++) {
				// A file that fails to load or encode is skipped, and b keeps the previous frame's
				// bytes.
				try {
					// Truncating lets the stream be reused, so ToArray holds only the current
					// frame.
					tm.SetLength(0);
					using (Image frame = Image.FromFile(sImageFiles[i]))
						frame.Save(tm, ImageFormat.Gif);
					b = tm.ToArray();
					WriteGifImg(b, tw);
				}
				catch {

				}
			}
			// The last byte of the most recent encoding closes the file.
			tw.Write(b[b.Length - 1]);

			tw.Close();
			tm.Dispose();
			upload();
		}

		/// <summary>
		/// B must be long enough for the fixed offsets. The palette slice is 0x0100 * 3 = 768
		/// bytes. B.Length - 0x0320 stops one byte short of the end.
		/// </summary>
		public static void WriteGifImg(Byte[] B, BinaryWriter BW) {
			// Low byte first, so {0x08, 0x00} stores 8.
			B[0x0311] = Delay[0];
			B[0x0312] = Delay[1];
			B[0x031E] |= 0x87;
			BW.Write(B, 0x030D, 18);
			BW.Write(B, 13, 0x0100 * 3);
			BW.Write(B, 0x031F, B.Length - 0x0320);
		}
	}
}
