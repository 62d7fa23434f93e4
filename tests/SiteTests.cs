/*
 * Exercises a web video-clip module end to end over HTTP through one Site fixture, which xUnit
 * shares across every test in this class. Each test fetches a page, posts form fields (and
 * sometimes files) back together with the page it came from, then checks the returned HTML with
 * regexes and checks the video folder or database through Site helpers. Tests that create clips
 * first call NewModule, so their grid and player assertions see only that module's clips. The
 * grid's id, file and name cells are scraped from the markup to build later edit URLs and
 * expectations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.Site;

namespace Tests;

public class SiteTests : IClassFixture<Site>
{
    /// <summary>
    /// The fixture instance handed in by xUnit, shared by all tests here, so files and rows from
    /// one test remain visible to the others.
    /// </summary>
    readonly Site site;

    public SiteTests(Site site) => this.site = site;

    /// <summary>
    /// Returns the 36-character lowercase id from the grid cell just before the cell holding name,
    /// or an empty string when no row matches; name is used as regex text, and the names passed
    /// here are plain letters and digits.
    /// </summary>
    static string Guid(string page, string name) => Regex.Match(page, "<td>([0-9a-f-]{36})</td><td>" + name + "</td>").Groups[1].Value;

    [Fact]
    public void HostPageShowsModuleWithEditLinkToTheEditPage()
    {
        // The host page for page id 1 must show the module title with an edit link.
        string page = site.Get("/Default.aspx?pageid=1");
        Match title = Regex.Match(page, "<h2 class=\"moduletitle\">Video <a class=\"ModuleEditLink\" href=\"([^\"]*)\">Edit</a>");
        Assert.True(title.Success, page);
        // The href is HTML-encoded in the markup, so it is decoded before comparing and before
        // following it.
        Assert.Equal("/VideoClip/Admin/VideoEdit.aspx?pageid=1&mid=1", WebUtility.HtmlDecode(title.Groups[1].Value));

        string edit = site.Get(WebUtility.HtmlDecode(title.Groups[1].Value));
        Assert.Contains("<h2>Add Edit Video Item</h2>", edit);
        Assert.Contains("for=\"ctl00_main_txtName\">Name</label>", edit);
        Assert.Contains("value=\"Save\"", edit);
        // The form must post as multipart so the video and image file inputs can upload.
        Assert.Contains("enctype=\"multipart/form-data\"", edit);
    }

    [Fact]
    public void AddClipStoresFilesAndShrinksOnlyLargeThumbnails()
    {
        int mid = site.NewModule();
        // The 500×400 image should come back as 250×200, halved with its aspect ratio kept, while
        // the 100×50 image is stored unchanged.
        string page = site.AddClip(mid, "Large", image: Png(500, 400));
        site.AddClip(mid, "Small", image: Png(100, 50));

        page = site.Get(EditUrl(mid));
        Assert.Contains("<td>Large</td><td>Large text</td>", page);
        Assert.Matches("<td>[0-9a-f-]{36}</td><td>Large</td><td>[0-9A-F]{32}\\.mp4</td><td>[0-9A-F]{32}\\.png</td>", page);
        string[] images = Regex.Matches(page, "<td>([0-9A-F]{32}\\.png)</td>").Select(m => m.Groups[1].Value).ToArray();
        // The grid lists the later clip first, so images[0] is the Small clip's thumbnail and
        // images[1] the Large one's.
        Assert.Equal((100, 50), PngSize(Path.Combine(site.VideoFolder, images[0])));
        Assert.Equal((250, 200), PngSize(Path.Combine(site.VideoFolder, images[1])));
        // Every mp4 name shown in the grid must exist as a stored file.
        foreach (Match video in Regex.Matches(page, "<td>([0-9A-F]{32}\\.mp4)</td>")) Assert.Contains(video.Groups[1].Value, site.VideoFiles());
    }

    [Fact]
    public void SaveRefusesMissingWrongOrLargeFilesAndSavesNothing()
    {
        int mid = site.NewModule();
        string url = EditUrl(mid);
        // Saving with only a name and no files must be refused.
        string page = site.Post(url, site.Get(url), new() { [Main + "txtName"] = "None", [Main + "btnSave"] = "Save" });
        Assert.Contains("No item was selected for uploading.", page);

        Assert.Contains("Only Flash and image files are accepted", site.AddClip(mid, "Exe", videoName: "clip.exe"));
        // A 150 KB video passes the 100 KB video limit, and a 2000×2000 PNG padded with 60 KB of
        // zeros passes the 50 KB image limit.
        Assert.Contains("The file size exceeds the limits.100 KB", site.AddClip(mid, "Big", videoSize: 150 * 1024));
        Assert.Contains("The file size exceeds the limits.50 KB", site.AddClip(mid, "Big image", image: Png(2000, 2000).Concat(new byte[60 * 1024]).ToArray()));
        // No id cell in the grid means none of the refused uploads left a row behind.
        Assert.DoesNotMatch("<td>[0-9a-f-]{36}</td>", site.Get(url));
    }

    [Fact]
    public void EditFromGridFillsFormAndSaveReplacesOnlyUploadedFiles()
    {
        int mid = site.NewModule();
        site.AddClip(mid, "Before", image: Png(60, 40));
        string url = EditUrl(mid), page = site.Get(url);
        string oldVideo = Regex.Match(page, "<td>([0-9A-F]{32}\\.mp4)</td>").Groups[1].Value;
        string oldImage = Regex.Match(page, "<td>([0-9A-F]{32}\\.png)</td>").Groups[1].Value;

        // Image buttons post click coordinates as .x and .y; ctl02 names the first data row, which
        // opens that item in the form.
        page = site.Post(url, page, new() { [Main + "gvItems$ctl02$ibtnEdit.x"] = "1", [Main + "gvItems$ctl02$ibtnEdit.y"] = "1" });
        Assert.Contains("value=\"Before\"", page);
        Assert.Contains("Before text</textarea>", page);
        Assert.Contains("class=\"media {width:250, height:250}\" href=\"/Data/Video/" + oldVideo + "\"", page);
        Assert.Contains("src=\"../../Data/Video/" + oldImage + "\"", page);
        // The itemid query parameter keeps later posts bound to the same item.
        string editUrl = url + "&itemid=" + Guid(page, "Before");

        // Only a new name, a null publish checkbox and a new video are sent; the image field is
        // left out.
        page = site.Post(editUrl, page, new() { [Main + "txtName"] = "After", [Main + "chkPublish"] = null, [Main + "btnSave"] = "Save" },
            new() { ["nifVideo"] = ("new.webm", new byte[500]) });
        // The row must show the new name and webm video while keeping the old image and text.
        Assert.Matches("<td>After</td><td>[0-9A-F]{32}\\.webm</td><td>" + oldImage + "</td><td>Before text</td><td><span[^>]*><input[^>]*disabled=\"disabled\" /></span>", page);
        // Replacing the video removes the old video file, while the untouched image file stays.
        Assert.DoesNotContain(oldVideo, site.VideoFiles());
        Assert.Contains(oldImage, site.VideoFiles());

        page = site.Get(editUrl);
        // Wrong extensions on either upload, against an existing item, must be refused.
        Assert.Contains("Only Flash and image files are accepted", site.Post(editUrl, page,
            new() { [Main + "txtName"] = "Wrong", [Main + "btnSave"] = "Save" }, new() { ["nifVideo"] = ("bad.exe", new byte[500]) }));
        Assert.Contains("Only Flash and image files are accepted", site.Post(editUrl, page,
            new() { [Main + "btnSave"] = "Save" }, new() { ["nuImageUrl"] = ("bad.txt", new byte[500]) }));
        // After both refusals the saved name is still After.
        Assert.Contains("<td>After</td>", site.Get(url));
    }

    [Fact]
    public void DeleteFromGridAndFromEditFormRemovesRowAndVideo()
    {
        int mid = site.NewModule();
        site.AddClip(mid, "One");
        site.AddClip(mid, "Two");
        string url = EditUrl(mid), page = site.Get(url);
        string[] videos = Regex.Matches(page, "<td>([0-9A-F]{32}\\.mp4)</td>").Select(m => m.Groups[1].Value).ToArray();
        // Both clips' video files are on disk before any delete.
        Assert.Equal(2, videos.Intersect(site.VideoFiles()).Count());

        // The first data row holds the newest clip, Two, so deleting it leaves One.
        page = site.Post(url, page, new() { [Main + "gvItems$ctl02$ibtnDelete.x"] = "1", [Main + "gvItems$ctl02$ibtnDelete.y"] = "1" });
        Assert.DoesNotContain("<td>Two</td>", page);
        Assert.Contains("<td>One</td>", page);

        string editUrl = url + "&itemid=" + Guid(page, "One");
        // Deleting through the edit form's own button removes the last row.
        page = site.Post(editUrl, site.Get(editUrl), new() { [Main + "btnDelete"] = "Delete" });
        Assert.DoesNotMatch("<td>[0-9a-f-]{36}</td>", page);
        // Neither clip's video file is left after both deletes.
        Assert.Empty(videos.Intersect(site.VideoFiles()));
    }

    [Fact]
    public void DeleteThumbnailInUpdatePanelRemovesImage()
    {
        int mid = site.NewModule();
        site.AddClip(mid, "Thumb", image: Png(60, 40));
        string url = EditUrl(mid), page = site.Get(url);
        string image = Regex.Match(page, "<td>([0-9A-F]{32}\\.png)</td>").Groups[1].Value, editUrl = url + "&itemid=" + Guid(page, "Thumb");

        // A partial postback to the updImgDel update panel fired by btnDeleteImg; the reply is an
        // AJAX delta, not a full page.
        string delta = site.PostAsync(editUrl, site.Get(editUrl), "updImgDel", "btnDeleteImg", new() { [Main + "btnDeleteImg.x"] = "1", [Main + "btnDeleteImg.y"] = "1" });
        Assert.Contains("|updatePanel|ctl00_main_updImgDel|", delta);
        Assert.DoesNotContain(image, site.VideoFiles());
        // The emptied image cell renders as &nbsp; while the video stays.
        Assert.Matches("<td>Thumb</td><td>[0-9A-F]{32}\\.mp4</td><td>&nbsp;</td>", site.Get(url));
    }

    [Fact]
    public void NewReturnsToEmptyFormAndPagerMovesBetweenPages()
    {
        int mid = site.NewModule();
        // Eleven rows are inserted straight into the table, bypassing uploads, so only the grid's
        // paging is tested.
        for (int i = 1; i <= 11; i++)
            site.Scalar("INSERT INTO seltaTec_VideoClip VALUES (@p0, @p1, @p2, 'v.mp4', '', '', 1, @p3)", System.Guid.NewGuid().ToString(), mid, "Clip" + i, i);
        string url = EditUrl(mid), page = site.Get(url);
        string editUrl = url + "&itemid=" + Guid(page, "Clip11");

        // New clears the form; the delete button only appears while an item is being edited.
        page = site.Post(editUrl, site.Get(editUrl), new() { [Main + "btnNew"] = "New" });
        Assert.Contains("name=\"ctl00$main$txtName\" id=\"ctl00_main_txtName\"", page);
        Assert.DoesNotContain("ctl00_main_btnDelete", page);

        // With eleven rows, Clip1 is not on the first grid page.
        Assert.DoesNotContain("<td>Clip1</td><td>", Regex.Match(page, "id=\"ctl00_main_gvItems\".*?</table>", RegexOptions.Singleline).Value);
        // A pager click is a postback with the grid as event target and Page$2 as argument.
        page = site.Post(url, page, new() { ["__EVENTTARGET"] = Main + "gvItems", ["__EVENTARGUMENT"] = "Page$2" });
        Assert.Contains("<td>Clip1</td><td>", Regex.Match(page, "id=\"ctl00_main_gvItems\".*?</table>", RegexOptions.Singleline).Value);
    }

    [Fact]
    public void ModuleWithDefaultSettingsPlaysNewestPublishedClipAndFollowsSettings()
    {
        int mid = site.NewModule(), other = site.NewModule();
        // The fixture serves each module's host page at id 100 plus its module id.
        string host = "/Default.aspx?pageid=" + (100 + mid);
        // A module without clips renders no player script.
        Assert.DoesNotContain("jwplayer(", site.Get(host));

        site.AddClip(mid, "Oldest");
        site.AddClip(mid, "Older", image: Png(60, 40));
        site.AddClip(mid, "Hidden", published: false);
        site.AddClip(other, "Elsewhere");
        string edit = site.Get(EditUrl(mid));
        // Older is the newest published clip of this module: Hidden is unpublished and Elsewhere
        // belongs to another module. Result builds the expected file and image fragment from its
        // grid cells.
        string video = Regex.Match(edit, "<td>Older</td><td>([0-9A-F]{32}\\.mp4)</td><td>([0-9A-F]{32}\\.png)</td>").Result("'file': '/Data/Video/$1','image': '/Data/Video/$2'");

        string page = site.Get(host);
        // Defaults are 250 by 200 with no autostart, and the wrapper carries the per-module class.
        Assert.Contains("'width': '250','height': '200'," + video + "});", page);
        Assert.DoesNotContain("autostart", page);
        Assert.Contains("class=\"module" + mid + "\"", page);

        // Each setting is posted through the host, then the page is fetched again to see it
        // applied.
        foreach (var (name, value) in new[] { ("WidthSetting", "320"), ("HeightSetting", "180"), ("AutoStartSetting", "true"), ("CustomCssClassSetting", "wide") })
            site.PostHost("mid", mid.ToString(), "setting", name, "value", value);
        page = site.Get(host);
        Assert.Contains("'autostart': 'true','width': '320','height': '180'," + video, page);
        Assert.Matches("class=\"module" + mid + " +wide\"", page);
    }

    [Fact]
    public void ModuleWithListAndDropDownOffersClipsThatSwitchThePlayer()
    {
        // Settings are passed as name/value pairs when the module is created.
        int mid = site.NewModule("UseListSetting", "true", "UseDropDownListSetting", "true", "NumberVideoSetting", "2", "ClickAutoStartSetting", "true");
        foreach (string name in new[] { "A", "B", "C" }) site.AddClip(mid, name);
        site.AddClip(mid, "Draft", published: false);
        string page = site.Get("/Default.aspx?pageid=" + (100 + mid));

        string[] options = Regex.Matches(page, "<option value=\"[0-9A-F]{32}\\.mp4\">(\\w+)</option>").Select(m => m.Groups[1].Value).ToArray();
        // The drop-down lists all four clips newest first, including the unpublished Draft.
        Assert.Equal(new[] { "Draft", "C", "B", "A" }, options);
        Assert.Matches("<select name=\"[^\"]*\" class=\"listvideo" + mid + "\">", page);
        var items = Regex.Matches(page, "<span class=\"(videoitem[^\"]*)\" relvideo=\"[0-9A-F]{32}\\.mp4\" relimage=\"\">(\\w+)</span>").Select(m => m.Groups[1].Value + ":" + m.Groups[2].Value);
        // The span list holds only two clips, matching NumberVideoSetting, skips Draft, and marks
        // the first one selected; relimage is empty because no images were uploaded.
        Assert.Equal(new[] { "videoitem selected video" + mid + ":C", "videoitem video" + mid + ":B" }, items);
        Assert.Contains("$('.listvideo" + mid + "').change(function(){jwplayer(", page);
        Assert.Contains("$('.video" + mid + "').click(function(){jwplayer(", page);
        // ClickAutoStartSetting makes the switched player start and load the chosen file.
        Assert.Contains("'autostart': 'true','file': '/Data/Video/' +$(this).val()", page);
        Assert.Contains("$('.module" + mid + " .videoitem').removeClass('selected');$(this).addClass('selected');", page);
    }

    [Fact]
    public void DeletingModuleThroughHostRemovesOnlyItsMetadataAndFriendlyUrls()
    {
        int mid = site.NewModule(), kept = site.NewModule();
        // Module guids are read so metadata and friendly-URL rows can be tied to each module.
        string guid = (string)site.Scalar("SELECT ModuleGuid FROM mp_Modules WHERE ModuleID = @p0", mid), other = (string)site.Scalar("SELECT ModuleGuid FROM mp_Modules WHERE ModuleID = @p0", kept);
        foreach (string g in new[] { guid, other })
            site.Scalar("INSERT INTO mp_ContentMeta VALUES (@p0, 'keywords', 'x'); INSERT INTO mp_FriendlyUrls VALUES (@p0, @p0, 'Default.aspx')", g);

        Assert.True(site.PostHost("deletemodule", mid.ToString()).IsSuccessStatusCode);
        foreach (string table in new[] { "mp_ContentMeta WHERE ModuleGuid", "mp_FriendlyUrls WHERE PageGuid" })
        {
            // count(*) comes back as a long, so the expected counts are long literals; the deleted
            // module's rows are gone while the kept module's row remains.
            Assert.Equal(0L, site.Scalar("SELECT count(*) FROM " + table + " = @p0", guid));
            Assert.Equal(1L, site.Scalar("SELECT count(*) FROM " + table + " = @p0", other));
        }
        Assert.Equal(0L, site.Scalar("SELECT count(*) FROM mp_Modules WHERE ModuleID = @p0", mid));
    }
}
