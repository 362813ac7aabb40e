/*
 * Uploads two file parts and one plain field through CustomMultipartFormDataStreamProvider into a
 * fresh temporary folder, then checks each stored file's folder, name and bytes.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using PelleVia.Common;
using Xunit;

namespace PelleVia.Tests
{
    public class CustomMultipartFormDataStreamProviderTests
    {
        [Fact]
        public async Task UploadsAreStoredUnderAGuidAndTheDateWithTheirExtension()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var content = new MultipartFormDataContent();
            content.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), "file", "a.pdf");
            content.Add(new ByteArrayContent(new byte[] { 4, 5 }), "file", "b.txt");
            content.Add(new StringContent("note"), "comment");

            var provider = await content.ReadAsMultipartAsync(new CustomMultipartFormDataStreamProvider(folder));

            var expected = new[] { (".pdf", new byte[] { 1, 2, 3 }), (".txt", new byte[] { 4, 5 }) };
            Assert.Equal(2, provider.FileData.Count);
            for (var i = 0; i < 2; i++)
            {
                var stored = provider.FileData[i].LocalFileName;
                var name = Path.GetFileName(stored);
                Assert.Equal(folder, Path.GetDirectoryName(stored));
                // A "D" format GUID is exactly 36 characters, so the rest of the name starts at
                // index 36.
                Assert.True(Guid.TryParseExact(name.Substring(0, 36), "D", out _));
                // The rest is the local date as yyyy-MM-dd plus the upload's extension, so "b.txt"
                // ends in ".txt".
                Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd") + expected[i].Item1, name.Substring(36));
                Assert.Equal(expected[i].Item2, File.ReadAllBytes(stored));
            }
            // The comment part has no file name, so it lands in FormData, not FileData.
            Assert.Equal("note", provider.FormData["comment"]);
            Directory.Delete(folder, true);
        }
    }
}
