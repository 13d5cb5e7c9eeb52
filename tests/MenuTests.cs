/*
 * Checks the menu control as it is drawn inside the demo page, where the top menu uses the "a1"
 * class prefix and the example menu uses "a826E". Some tests use PageWith to replace or delete one
 * file of the site, then check the page that comes back: only three submenus drawn, a message
 * table shown in place of a broken menu, and class names added in front of the style sheet's
 * classes.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace SyleTo.Tests;

/// <summary>The menu control as the demo page draws it: top menu "a1", example menu "a826E".</summary>
[Collection("Site")]
public class MenuTests(SiteFixture site)
{
    /// <summary>
    /// There are four top items, each with one child, so the fourth one shows where the limit
    /// falls.
    /// </summary>
    const string FourSubmenus = "<menu><item title=\"One\"><item title=\"1a\"/></item><item title=\"Two\"><item title=\"2a\"/></item>"
        + "<item title=\"Three\"><item title=\"3a\"/></item><item title=\"Four\"><item title=\"4a\"/></item></menu>";

    [Fact]
    public void MenuPageHoldsNoticeSettingsAndPrefixedMarkup()
    {
        var page = site.Page();
        // The notice line and the shared script must appear only once, even though the page draws
        // two menus.
        Assert.Single(Regex.Matches(page, "Status: 000000"));
        Assert.Single(Regex.Matches(page, "function dmOver"));
        Assert.Contains("var a1L = new a1LCn()", page);
        Assert.Contains(".a1Item {", page);
        Assert.Matches("<div id=\"a1_0\" class=\"a1MainDiv\"><table class=\"a1Table\"[^>]*><tr><td class=\"a1Item\"[^>]*>Overview</td>", page);
        Assert.Matches("<div id=\"a1_\\d+\" class=\"a1SubDiv\">.*>Icons</td>", page);
    }

    [Fact]
    public void TrialDrawsOnlyTheFirstThreeSubmenus()
    {
        var page = site.PageWith("MenuStructures/Std_Txt_Icn.xml", FourSubmenus, "?MD=Menu_Exmpl_Icons");
        // Only three submenus are drawn; the fourth item is drawn as a plain cell with no arrow,
        // and its child is left out.
        Assert.Equal(3, Regex.Matches(page, "class=\"a826ESubDiv\"").Count);
        Assert.Contains(">Three<span class=\"a826EArrow\"", page);
        Assert.Contains(">Four</td>", page);
        Assert.DoesNotContain(">4a<", page);
    }

    [Theory]
    [InlineData("MenuStructures/Std_Txt_Icn.xml", null, "Menu_Exmpl_Icons", "ER:0006")]
    [InlineData("MenuStructures/Std_Txt_Icn.xml", "<menu><item title=\"x\"></menu>", "Menu_Exmpl_Icons", "ER:0001")]
    [InlineData("Styles/Images.CSS", null, "Menu_Exmpl_Images", "ER:0005")]
    [InlineData("Images/MyArrow.gif", null, "Menu_Exmpl_Arrow", "ER:0008")]
    [InlineData("Images/MyArrow.gif", "not an image", "Menu_Exmpl_Arrow", "ER:0008")]
    public void BrokenFileGivesMessageTableInPlaceOfMenu(string file, string? text, string md, string code)
    {
        // A null text deletes the file and any other text replaces it: a missing structure gives
        // ER:0006, unclosed XML gives ER:0001, a missing CSS file gives ER:0005, and a missing or
        // non-image arrow gives ER:0008.
        var page = site.PageWith(file, text, "?MD=" + md);
        Assert.Contains("<b>" + code + "</b>", page);
        Assert.DoesNotContain("class=\"a826EMainDiv\"", page);
        // Once the page has been served, no process may still hold the broken file open.
        Assert.False(site.IsOpen(file));
    }

    [Fact]
    public void StyleSheetThatStartsWithAClassHasItPrefixed()
    {
        // Each class selector of the replaced sheet must come out with the menu's prefix in front
        // of it.
        var page = site.PageWith("Styles/Images.CSS", ".Table {background-color:white;}\r\n.Item {padding:0px;}", "?MD=Menu_Exmpl_Images");
        Assert.Contains(".a826ETable {", page);
        Assert.Contains(".a826EItem {", page);
    }
}
