/*
 * Checks that an AjaxResult written by Web API's JSON formatter gives the browser Status, Message
 * and a nested Json object, in that order.
 */
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using PelleVia.Common;
using Xunit;

namespace PelleVia.Tests
{
    public class AjaxResultTests
    {
        [Fact]
        public async Task WrittenAsJsonForTheBrowser()
        {
            var content = new ObjectContent<AjaxResult>(new AjaxResult(true, "Saved", new { Id = 5 }), new JsonMediaTypeFormatter());

            Assert.Equal("{\"Status\":true,\"Message\":\"Saved\",\"Json\":{\"Id\":5}}", await content.ReadAsStringAsync());
        }
    }
}
