/*
 * Tests the Counter page in two ways. One test fetches /counter from the whole app running in
 * memory. The rest render Counter in bUnit with an HttpClient whose handler, SinaPages, serves
 * fixture pages from a sina folder beside the test binaries. Analyze fills the two address inputs
 * and the bets textarea, then clicks the primary button. Some tests then assign SinaPages.Change,
 * so that every later fetch returns altered pages and the error paths run.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp.Dom;
using Bunit;
using blazor2.Pages;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace blazor2.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with its own bUnit context
    /// and its own SinaPages whose Change is the identity.
    /// </summary>
    public class CounterTests : BunitContext
    {
        private const string Article = "https://sports.sina.com.cn/l/2019-05-17/doc-ihvhiews2553952.shtml";
        private const string Arena = "https://sports.sina.com.cn/l/zucaileitai/19069.html";
        private readonly SinaPages sina = new SinaPages();

        public CounterTests()
        {
            // Registered before any Render call, so an HttpClient resolved by rendered components
            // sends its requests to the fixture handler, not the network.
            Services.AddSingleton(new HttpClient(sina));
        }

        [Fact]
        public async Task ServesTheCounterPageThroughHostRouterAndLayout()
        {
            // The request runs through _Host, the Router and MainLayout, so the container div
            // directly enclosing the input group proves that the layout wrapped the page.
            using var factory = new WebApplicationFactory<Program>();
            var html = await factory.CreateClient().GetStringAsync("/counter");
            Assert.Contains("css/bootstrap/bootstrap.min.css", html);
            Assert.Contains("<div class=\"container\"><div class=\"input-group mb-3\">", html);
            Assert.Contains("开始分析", html);
        }

        [Fact]
        public void AnalyzesTheArticleMarkingPicksThatSomeExpertMade()
        {
            // SinaPages answers only https, yet the expert rows still appear, so the http form of
            // the address must reach the handler as https. The empty line adds no bet row, and the
            // third bet has 15 digits and gets 15 cells.
            var cut = Analyze(Article.Replace("https", "http"), "", "03333033313310\n\n13333033313310\n033330333133100");
            Assert.Equal(new[] { "王一-1", "李二-1", "你自己" }, Texts(cut, "tbody th"));
            // One header cell per match, 14 in all.
            Assert.Equal(14, cut.FindAll("thead th").Count);
            Assert.Equal("曼城 vs 沃特福德", cut.Find("thead th").TextContent);
            Assert.Equal("31", cut.FindAll("tbody tr")[4].Children[0].TextContent);
            // Rows from index 6 on are the typed bets. In the first one, G marks the first and
            // third cells and Y every other cell.
            var own = cut.FindAll("tbody tr").Skip(6).Select(Colours);
            Assert.Equal(new[] { "GYGYYYYYYYYYYY", "YYGYYYYYYYYYYY", "GYGYYYYYYYYYYYG" }, own);
            Assert.Equal(new[] { "", "1 (1注)", "2 (1注)", "3 (1注)" }, Texts(cut, "#inputGroupSelect01 option"));

            // The inserted x names a file the handler lacks, so the 404 yields the address-1
            // error.
            cut.FindAll("input")[0].Change(Article.Replace(".shtml", "x.shtml"));
            cut.Find("button.btn-primary").Click();
            Assert.Equal("网址1打不开或者没有专家推荐的表格！", cut.Find("pre").TextContent);

            cut.FindAll("input")[0].Change(Article);
            // Turning tbody tags into tr breaks the page's table; the analysis fails, yet the
            // button is enabled again afterwards.
            sina.Change = page => page.Replace("tbody>", "tr>");
            cut.Find("button.btn-primary").Click();
            Assert.StartsWith("分析失败：", cut.Find("pre").TextContent);
            Assert.False(cut.Find("button.btn-primary").HasAttribute("disabled"));
        }

        [Fact]
        public void AnalyzesTheArenaWithOneBetPerPlayer()
        {
            // The -2 suffix marks players read from the second address, as the combined test pairs
            // -1 with the first.
            var cut = Analyze("", Arena, "03333033313310");
            Assert.Equal(new[] { "张三-2", "赵四-2", "孙五-2", "你自己" }, Texts(cut, "tbody th"));
            // Without the first address, the header keeps the arena page's unspaced text.
            Assert.Equal("曼城vs沃特福德", cut.Find("thead th").TextContent);
            var rows = cut.FindAll("tbody tr");
            Assert.Equal(8, rows.Count);
            // The cells of rows[1], joined, read as one player's 14 digits.
            Assert.Equal("33103130311303", string.Concat(rows[1].Children.Select(td => td.TextContent)));

            cut.FindAll("input")[1].Change(Arena.Replace("19069", "1"));
            cut.Find("button.btn-primary").Click();
            Assert.Equal("网址2打不开或者没有媒体擂台的表格！", cut.Find("pre").TextContent);
        }

        [Fact]
        public void ComparesTheMatchesOfBothAddresses()
        {
            var cut = Analyze(Article, Arena, "03333033313310");
            Assert.Equal(new[] { "王一-1", "李二-1", "张三-2", "赵四-2", "孙五-2", "你自己" }, Texts(cut, "tbody th"));
            Assert.Equal("曼城 vs 沃特福德", cut.Find("thead th").TextContent);

            // Only the arena page has the unspaced text, so only its match changes. The mismatch
            // error then replaces the tables.
            sina.Change = page => page.Replace("曼城vs", "利物浦vs");
            cut.Find("button.btn-primary").Click();
            Assert.Equal("网址1和网址2的比赛不一样！你确定都是同一期的足彩嘛？", cut.Find("pre").TextContent);
            Assert.Empty(cut.FindAll("table"));
        }

        [Fact]
        public void FillsInTheSampleWhenBothAddressesAreEmpty()
        {
            var cut = Render<Counter>();
            // With both addresses empty, the click fills in the two sample addresses and runs the
            // analysis.
            cut.Find("button.btn-primary").Click();
            Assert.Equal(Article, cut.FindAll("input")[0].GetAttribute("value"));
            Assert.Equal(Arena, cut.FindAll("input")[1].GetAttribute("value"));
            Assert.Equal(new[] { "GYGYYYYYYYYYYY", "GYYYGYYYYGYYYY", "GYGYGYYYYGYYYY" }, cut.FindAll("tbody tr").Skip(12).Select(Colours));
            Assert.Equal(new[] { "", "2 (1注)", "3 (1注)", "4 (1注)" }, Texts(cut, "#inputGroupSelect01 option"));
        }

        [Fact]
        public void ExportsTheBetsWhoseMissesLieInTheRange()
        {
            var cut = Render<Counter>();
            cut.Find("button.btn-primary").Click();
            // The first select sets the lower bound and the second the upper bound; the export
            // writes each bet in that range, each followed by a newline, into the second textarea.
            cut.Find("#inputGroupSelect01").Change("2");
            cut.Find("#inputGroupSelect02").Change("3");
            cut.Find("button.btn-outline-secondary").Click();
            Assert.Equal("03333033313310\n01111011131130\n", cut.FindAll("textarea")[1].GetAttribute("value"));

            // Raising the lower bound to 3 removes the upper options below it and clears the upper
            // choice, so the next export writes nothing.
            cut.Find("#inputGroupSelect01").Change("3");
            Assert.Equal(new[] { "", "3 (1注)", "4 (1注)" }, Texts(cut, "#inputGroupSelect02 option"));
            Assert.Equal("", cut.Find("#inputGroupSelect02").GetAttribute("value"));
            cut.Find("button.btn-outline-secondary").Click();
            Assert.Equal("", cut.FindAll("textarea")[1].GetAttribute("value"));
        }

        /// <summary>
        /// The inputs at index 0 and 1 are the two addresses; it returns the rendered component so
        /// that a test can click again after changing Change or an input.
        /// </summary>
        private IRenderedComponent<Counter> Analyze(string url1, string url2, string bets)
        {
            var cut = Render<Counter>();
            cut.FindAll("input")[0].Change(url1);
            cut.FindAll("input")[1].Change(url2);
            cut.Find("textarea").Change(bets);
            cut.Find("button.btn-primary").Click();
            return cut;
        }

        private static string[] Texts(IRenderedComponent<Counter> cut, string selector)
        {
            return cut.FindAll(selector).Select(e => e.TextContent).ToArray();
        }

        private static string Colours(IElement row)
        {
            // Y marks a cell with the table-warning class, and G marks any other class or no
            // class.
            return string.Concat(row.Children.Select(td => td.ClassName == "table-warning" ? 'Y' : 'G'));
        }
    }

    /// <summary>
    /// Answers https requests only, with the stub's page at the request path, or 404 where there is none.
    /// </summary>
    internal class SinaPages : HttpMessageHandler
    {
        /// <summary>
        /// Applied to each served page's text at the moment of the request, so a new assignment
        /// affects only later fetches.
        /// </summary>
        public Func<string, string> Change = page => page;

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // TrimStart keeps the path relative; otherwise Path.Combine would drop the folder in
            // front of a rooted path. For example, /l/zucaileitai/19069.html maps to
            // BaseDirectory/sina/l/zucaileitai/19069.html, and the host is ignored.
            var file = Path.Combine(AppContext.BaseDirectory, "sina", request.RequestUri.AbsolutePath.TrimStart('/'));
            // Change runs only for pages that exist; an http request or a missing file gets a 404
            // without content.
            var response = request.RequestUri.Scheme == "https" && File.Exists(file)
                ? new HttpResponseMessage { Content = new StringContent(Change(File.ReadAllText(file))) }
                : new HttpResponseMessage(HttpStatusCode.NotFound);
            return Task.FromResult(response);
        }
    }
}
