/*
 * Tests GifMaker on a frames folder emptied before each test: testGif joins PNG frames into
 * imgtest.gif, makeGif joins JPG frames into test.gif and uploads it, and WriteGifImg is fed a
 * synthetic byte array so that each copied range can be located in its output. makeFrames writes
 * three seeded, noisy 32 by 32 images.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Obvotia.Tests
{
    public class GifMakerTests : ProgramTest
    {
        /// <summary>
        /// The same folder that MainForm.capture fills in GIF mode.
        /// </summary>
        private readonly string frames = GifMaker.getGifFolder();

        public GifMakerTests()
        {
            // Removes frames left by earlier tests, so each test counts only the ones it writes.
            if (Directory.Exists(frames))
                Directory.Delete(frames, true);
            Directory.CreateDirectory(frames);
        }

        // Noisy frames, so that each one's own GIF encoding carries a full palette.
        private void makeFrames(string ext, ImageFormat format)
        {
            // A fixed seed gives the same pixels on every run; Next(0x1000000) picks a 24-bit
            // color and OR-ing -0x1000000 sets the alpha byte to 0xFF.
            Random random = new Random(1);
            for (int i = 0; i < 3; i++)
                using (Bitmap frame = new Bitmap(32, 32))
                {
                    for (int p = 0; p < 32 * 32; p++)
                        frame.SetPixel(p % 32, p / 32, Color.FromArgb(random.Next(0x1000000) | -0x1000000));
                    frame.Save(Path.Combine(frames, i + ext), format);
                }
        }

        [Fact]
        public void testGifMakesAFrameOfEachPng()
        {
            makeFrames(".png", ImageFormat.Png);
            GifMaker.testGif();

            // GetFrameCount on the time dimension counts animation frames, so three PNGs must give
            // three frames.
            using (Image gif = Image.FromFile(Path.Combine(GifMaker.getSaveFolder(), "imgtest.gif")))
                Assert.Equal(3, gif.GetFrameCount(FrameDimension.Time));
        }

        [Fact]
        public void makeGifWritesEveryJpgAsAFrameAndUploadsTheGif()
        {
            Upload.setNotify(new NotifyIcon());
            makeFrames(".jpg", ImageFormat.Jpeg);
            GifMaker.makeGif();

            // The header with the loop extension, then for each frame the 18 bytes of its control
            // extension and descriptor, its palette and its data, then the trailer.
            long length = 13 + 19 + 1;
            foreach (string jpg in Directory.GetFiles(frames))
                using (MemoryStream own = new MemoryStream())
                {
                    Image.FromFile(jpg).Save(own, ImageFormat.Gif);
                    // Each frame adds 18 + 768 - 0x320 = -14 bytes to its own encoded length, so a
                    // frame that encodes to 5000 bytes on its own contributes 4986.
                    length += 18 + 768 + own.Length - 0x320;
                }
            byte[] gif = File.ReadAllBytes(Path.Combine(GifMaker.getSaveFolder(), "test.gif"));
            Assert.Equal(length, gif.Length);
            // The uploaded copy is expected byte for byte in the anonymous folder, under the name
            // getFileName gives.
            Assert.Equal(gif, File.ReadAllBytes(hosts + "anonymous/" + Upload.getFileName() + ".gif"));
        }

        [Fact]
        public void writeGifImgWritesTheDelayTheLocalTableAndTheSlices()
        {
            // Filled with i % 251 so that the ranges copied from different offsets hold different
            // values; a clone is passed so this array stays as generated for the comparisons.
            byte[] frame = new byte[0x320 + 10];
            for (int i = 0; i < frame.Length; i++)
                frame[i] = (byte)(i % 251);
            MemoryStream output = new MemoryStream();
            GifMaker.WriteGifImg((byte[])frame.Clone(), new BinaryWriter(output));
            byte[] written = output.ToArray();

            Assert.Equal(18 + 768 + 10, written.Length);
            Assert.Equal(frame.Skip(0x30D).Take(4), written.Take(4));
            Assert.Equal(new byte[] { 0x08, 0x00 }, written.Skip(4).Take(2));
            // OR-ing 0x87 sets the local table flag and size bits 7, which in the encoder's
            // formula gives 3 << 8 = 768 bytes of table, matching the 768 bytes copied from offset
            // 13.
            Assert.Equal(frame[0x31E] | 0x87, written[17]);
            Assert.Equal(frame.Skip(13).Take(768), written.Skip(18).Take(768));
            Assert.Equal(frame.Skip(0x31F).Take(10), written.Skip(786));
        }
    }
}
