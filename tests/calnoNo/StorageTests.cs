/*
 * Tests IsolatedStorageTools in one round trip. Two copies of a small PNG are saved under .jpg and
 * .png paths, read back and one deleted, then a setting is stored and read. The .jpg copy comes
 * back as JPEG data, and the .png copy keeps its exact pixels.
 */
using System.Collections.Generic;
using System.IO;
using Prironor.calnoNo.WindowsPhone.Tools;
using SkiaSharp;
using Xunit;

namespace Tests.calnoNo
{
    /// <summary>The SDK's storage tools: pictures saved as jpg and png, read back, deleted; settings.</summary>
    public class StorageTests
    {
        [Fact]
        public void PicturesSaveAsJpgAndPngReadBackAndDeleteAndSettingsKeepValues()
        {
            // Calling into TestPhone first runs its static constructor, which sets XDG_DATA_HOME
            // before storage is touched.
            TestPhone.Requests(); // the tests' own isolated store
            var picture = new SKBitmap(4, 3);
            picture.Erase(new SKColor(10, 20, 30));
            // One pixel differs from the fill, so the PNG check shows that pixel data survives and
            // not only the size.
            picture.SetPixel(1, 2, new SKColor(200, 100, 50));
            var png = new MemoryStream(picture.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            var paths = new[] { "calnono/res/a.jpg", "calnono/res/b.png" };

            IsolatedStorageTools.SaveResourceFiles(new List<Stream> { png, new MemoryStream(png.ToArray()) }, new List<string>(paths));
            var read = IsolatedStorageTools.ReadResourceFiles(new List<string>(paths));
            Assert.Equal(2, read.Count);
            var jpg = SKCodec.Create(read[0]);
            Assert.Equal((SKEncodedImageFormat.Jpeg, 4, 3), (jpg.EncodedFormat, jpg.Info.Width, jpg.Info.Height));
            var back = SKBitmap.Decode(read[1]);
            Assert.Equal(new SKColor(200, 100, 50), back.GetPixel(1, 2));
            Assert.Equal(new SKColor(10, 20, 30), back.GetPixel(0, 0));

            IsolatedStorageTools.DeleteFile(paths[0]);
            // Reading both paths after the delete returns only the remaining file, so a missing
            // file is skipped rather than failing the read.
            Assert.Single(IsolatedStorageTools.ReadResourceFiles(new List<string>(paths)));

            IsolatedStorageTools.SetIsolatedSetting("calnono_test", "kept");
            Assert.Equal("kept", IsolatedStorageTools.GetIsolatedSetting<string>("calnono_test"));
            // A key that was never set yields null.
            Assert.Null(IsolatedStorageTools.GetIsolatedSetting<string>("calnono_none"));
        }
    }
}
