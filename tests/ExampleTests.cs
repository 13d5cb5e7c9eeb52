/*
 * Fetches WebForm.aspx through the shared site fixture, picking a page with the LM and MD query
 * values, and checks the HTML that comes back by plain substring. Most tests check a page's
 * heading and the menu markup it should hold, and some also check the script settings or styles
 * that an example menu writes out. Vendor pages are expected to answer with a redirect, and
 * refused or unknown MD values to show the overview page.
 */
using System.Net;
using Xunit;

namespace SyleTo.Tests;

/// <summary>The pages of the demo site that the menus and links reach.</summary>
[Collection("Site")]
public class ExampleTests(SiteFixture site)
{
    /// <summary>
    /// The start page shows this heading, and so does any page whose MD value is refused or
    /// unknown.
    /// </summary>
    const string Overview = "<h3>ASP.NET DHTML Menu</h3>";

    [Fact]
    public void StartPageShowsTopMenuLeftBoxAndOverview()
    {
        var page = site.Page();
        // Both the top menu's items and its arrow spans carry the "a1" class prefix.
        Assert.Contains(">Examples<span class=\"a1Arrow\"", page);
        Assert.Contains("<b>Main Menu</b></div>", page);
        Assert.Contains("class=\"a2MainDiv\"", page);
        Assert.Contains("href=\"WebForm.aspx?LM=Menu_Examples&MD=Menu_Exmpl_Absolute\"", page);
        Assert.Contains(Overview, page);
    }

    [Theory]
    [InlineData("Contacts", "on our company")]
    [InlineData("Menu_Contacts", "on the ASP.NET DHTML Menu")]
    public void ContactsPagesShowTheirIntroduction(string md, string introduction)
    {
        // MD alone picks either Contacts page; both share one heading and differ only in their
        // introduction.
        var page = site.Page("?MD=" + md);
        Assert.Contains("<h3>Contacts</h3>\n<p>For questions " + introduction, page);
    }

    [Theory]
    [InlineData("Menu_Exmpl_Icons", "Icons", "src=\"./Images/Icn_Doc.gif\" width=\"16\" height=\"16\"")]
    [InlineData("Menu_Exmpl_BgImage", "Background Image", "Rock(T)/Bg.gif", "<img src=\"./Styles/ASPNetDHTMLMenu/Gray/Rock(T)/Arrow.gif\" width=\"7\" height=\"7\">")]
    [InlineData("Menu_Exmpl_Images", "Images", "src=\"./Images/Img_Include.gif\" width=\"120\" height=\"20\"")]
    [InlineData("Menu_Exmpl_Arrow", "Arrow", "this.a826Ea='./Images/MyArrow.gif';\r\nthis.a826Eao='./Images/MyArrowOver.gif';", "width=\"10\" height=\"10\"")]
    [InlineData("Menu_Exmpl_Shadow", "Shadow", "Microsoft.Shadow(direction=135,color=", ",strength=4);")]
    [InlineData("Menu_Exmpl_Overlaying", "Overlaying", "<select size=\"1\">")]
    [InlineData("Menu_Exmpl_ClientSideProc", "Client Side Procedure", "this.a826Ecsp='ClientSideProcedure';", "function ClientSideProcedure(url)")]
    [InlineData("Menu_Exmpl_StructureXMLDocument", "Structure XML Document", ">Item 2_2_1</td>")]
    [InlineData("Menu_Exmpl_Horizontal", "Horizontal", "this.a826Eo=1;")]
    [InlineData("Menu_Exmpl_Vertical_Left", "Vertical, Left To Right", "this.a826Eo=2;\r\nthis.a826Eed=1;")]
    [InlineData("Menu_Exmpl_Vertical_Right", "Vertical, Right To Left", "this.a826Eo=2;\r\nthis.a826Eed=2;")]
    [InlineData("Menu_Exmpl_Absolute", "Absolute Position", "POSITION:Absolute;\r\nLEFT:100px;\r\nTOP:10px;", "this.a826Eo=2;")]
    public void ExampleShowsItsPageAndMenu(string md, string title, params string[] expected)
    {
        var page = site.Page("?LM=Menu_Examples&MD=" + md);
        Assert.Contains("<h3>" + title + "</h3>", page);
        Assert.Contains("class=\"a826EMainDiv\"", page);
        // The page must not still contain the $Example$ marker.
        Assert.DoesNotContain("$Example$", page);
        foreach (var text in expected) Assert.Contains(text, page);
    }

    [Theory]
    [InlineData("&TE=Fade", "Fade(duration=0.2)", "<option value=\"Fade\" selected>", "Next: GradientWipe")]
    [InlineData("", "Barn(motion=out", "<option value=\"Barn\" selected>", "Next: Blinds")]
    public void TransitionsPageShowsEffectSelectAndNext(string query, string filter, string selected, string next)
    {
        // With no TE value the page selects Barn and offers Blinds next; with TE=Fade it selects
        // Fade and offers GradientWipe.
        var page = site.Page("?LM=Menu_Examples&MD=Menu_Exmpl_Transitions" + query);
        Assert.Contains(filter, page);
        Assert.Contains("<form name=frmTransition>Effect: <select name=Trans", page);
        Assert.Contains(selected, page);
        Assert.Contains(next, page);
    }

    [Theory]
    [InlineData("", "<p>Main text.</p>")]
    [InlineData("&NewText=GetDate", "<p>The current date is: ")]
    [InlineData("&SetColor=Red", "<p><font color=Red>Main text.</font></p>")]
    public void ServerSideProcedureSetsTheResult(string query, string result)
    {
        // With no query the main text is plain, NewText=GetDate replaces it with a date line, and
        // SetColor=Red wraps it in a font tag.
        Assert.Contains(result, site.Page("?LM=Menu_Examples&MD=Menu_Exmpl_ServerSideProc" + query));
    }

    [Theory]
    [InlineData("Menu_StylesLibrary")]
    [InlineData("Menu_Purchase")]
    [InlineData("Menu_Downloads")]
    public void VendorPagesRedirectToTheVendor(string md)
    {
        // Get is used here instead of Page because the fixture's client does not follow redirects,
        // so the 302 status and the Location header can be checked directly.
        var response = site.Get("WebForm.aspx?LM=Menu_Main&MD=" + md);
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.Equal("www.menu-vendor.example", response.Headers.Location!.Host);
    }

    [Theory]
    [InlineData("Includes/Contacts")]
    [InlineData("..Contacts")]
    [InlineData("Menu_Unknown")]
    public void RefusedOrUnknownPageFallsBackToTheOverview(string md)
    {
        // MD is escaped so that the slash and dots reach the server as data, and neither a
        // path-like value nor an unknown name may show anything but the overview.
        Assert.Contains(Overview, site.Page("?MD=" + Uri.EscapeDataString(md)));
    }
}
