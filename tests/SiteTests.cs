/*
 * Checks only that the host started by the fixture answers the start page with 200.
 */
using System.Net;
using Xunit;

namespace SyleTo.Tests;

[Collection("Site")]
public class SiteTests(SiteFixture site)
{
    [Fact]
    public void StartPageAnswersThroughTheHost()
    {
        Assert.Equal(HttpStatusCode.OK, site.Get("WebForm.aspx").StatusCode);
    }
}
