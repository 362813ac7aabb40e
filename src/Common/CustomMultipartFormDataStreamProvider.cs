using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace PelleVia.Common
{
    public class CustomMultipartFormDataStreamProvider : MultipartFormDataStreamProvider
    {
        public CustomMultipartFormDataStreamProvider(string path) : base(path) { }

        /// <summary>
        /// Gives each upload a unique stored name that keeps its original extension.
        /// </summary>
        public override string GetLocalFileName(HttpContentHeaders headers)
        {
            string fileName = headers.ContentDisposition.FileName.Replace("\"", string.Empty);
            // For "a.pdf" the result is a GUID, then the local date such as 2024-05-01, then
            // ".pdf".
            return Guid.NewGuid().ToString() + DateTime.Now.ToString("yyyy-MM-dd") + Path.GetExtension(fileName);
        }
    }
}
