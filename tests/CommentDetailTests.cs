/*
 * Checks the comment detail page, which shows a details table for one comment and a table of its
 * direct replies. The tests filter the replies by author and by date, move to a reply and back to
 * its parent, and delete a reply together with its own replies. In the seed, comment First has two
 * direct replies, and one of those has a further reply of its own. That nested reply is listed
 * only on the page of its direct parent.
 */
using Ixtetor.CmsKit.Admin.Comments;
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Tests;

public class CommentDetailTests : PageTestContext
{
    private static readonly Guid First = Guid.Parse("00000000-0000-0000-0000-000000000301");
    private static readonly Guid ByBob = Guid.Parse("00000000-0000-0000-0000-000000000302");
    private static readonly Guid ToBob = Guid.Parse("00000000-0000-0000-0000-000000000304");

    /// <summary>
    /// Opens First and waits until both of its replies are listed, so each test starts from a
    /// loaded page.
    /// </summary>
    private IRenderedComponent<ContainerFragment> RenderFirst()
    {
        var cut = RenderPage<CommentDetail>(("Id", First));
        cut.WaitForAssertion(() => Assert.Equal(2, Replies(cut).Count));
        return cut;
    }

    /// <summary>
    /// Reads the row texts of the replies table in order; the body class keeps rows of other tables
    /// out of the count.
    /// </summary>
    private static List<string> Replies(IRenderedComponent<ContainerFragment> cut) =>
        cut.FindAll("tbody.mud-table-body tr").Select(row => row.TextContent).ToList();

    /// <summary>
    /// The details are taken from the first simple table on the page.
    /// </summary>
    private static string Details(IRenderedComponent<ContainerFragment> cut) => cut.Find(".mud-simple-table").TextContent;

    /// <summary>
    /// Formats the date with the current culture's short pattern and types it into the field with
    /// that label.
    /// </summary>
    private static void SetDate(IRenderedComponent<ContainerFragment> cut, string label, DateTime date) =>
        Fill(cut, label, date.ToShortDateString());

    [Fact]
    public void Shows_the_comment_and_its_direct_replies()
    {
        var cut = RenderFirst();

        Assert.Contains("First!", Details(cut));
        Assert.Contains("ann", Details(cut));
        Assert.Contains("BlogPost", Details(cut));
        // A reply to a reply is not a direct reply of First, so it must not be listed here.
        Assert.DoesNotContain(Replies(cut), reply => reply.Contains("Reply to bob"));
    }

    [Fact]
    public void Filters_replies_by_author()
    {
        var cut = RenderFirst();
        Fill(cut, "Username", "cid");
        Click(cut, "Search");

        cut.WaitForAssertion(() => Assert.Contains("Reply by cid", Assert.Single(Replies(cut))));
    }

    [Fact]
    public void Filters_replies_by_date_range()
    {
        var cut = RenderFirst();
        SetDate(cut, "Start date", new DateTime(2025, 2, 3));
        Click(cut, "Search");
        // A start date alone leaves a single reply. Adding the end date below then removes that
        // reply too, leaving the list empty.
        cut.WaitForAssertion(() => Assert.Contains("Reply by cid", Assert.Single(Replies(cut))));

        SetDate(cut, "End date", new DateTime(2025, 2, 4));
        Click(cut, "Search");
        cut.WaitForAssertion(() => Assert.Empty(Replies(cut)));
    }

    [Fact]
    public void Opening_a_reply_shows_it_with_its_own_replies()
    {
        var cut = RenderFirst();
        ClickRowAction(cut, "Reply by bob", "Details");

        cut.WaitForAssertion(() => Assert.Contains("Reply by bob", Details(cut)));
        // A reply's details show the id of its parent comment.
        Assert.Contains(First.ToString(), Details(cut));
        cut.WaitForAssertion(() => Assert.Contains("Reply to bob", Assert.Single(Replies(cut))));
    }

    [Fact]
    public void The_reply_to_link_shows_the_parent_comment_with_its_replies()
    {
        var cut = RenderPage<CommentDetail>(("Id", ByBob));
        cut.WaitForAssertion(() => Assert.Contains("Reply to bob", Assert.Single(Replies(cut))));

        // The router sets the new Id on the page it already shows.
        cut.FindComponent<CommentDetail>().Render(parameters => parameters.Add(page => page.Id, First));

        // After the parameter change, the page reloads for the new id. It now lists First's two
        // replies instead of the single reply it showed before.
        cut.WaitForAssertion(() => Assert.Equal(2, Replies(cut).Count));
        Assert.Contains("First!", Details(cut));
        Assert.Contains(Replies(cut), reply => reply.Contains("Reply by bob"));
    }

    [Fact]
    public async Task Deleting_a_reply_removes_it_and_its_replies()
    {
        var cut = RenderFirst();
        ClickRowAction(cut, "Reply by bob", "Delete");
        cut.WaitForAssertion(() => Assert.Contains("Are you sure you want to delete this comment?", cut.Markup));
        Click(cut, "Delete");

        // Deleting the reply also deletes its nested reply, so only the other direct reply stays
        // and both ids are gone on the server.
        cut.WaitForAssertion(() => Assert.Contains("Reply by cid", Assert.Single(Replies(cut))));
        Assert.Empty(cut.FindAll(".mud-dialog"));
        await Assert.ThrowsAsync<KeyNotFoundException>(() => Server<ICommentAdminAppService>().GetAsync(ByBob));
        await Assert.ThrowsAsync<KeyNotFoundException>(() => Server<ICommentAdminAppService>().GetAsync(ToBob));
    }
}
