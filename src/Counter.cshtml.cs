/*
 * A Blazor page at /counter that downloads two web pages, scrapes other players' bets from their
 * HTML tables with HtmlAgilityPack, and scores the user's own bet lines against them. Clicking the
 * analyze button runs DoAnalyze. It resets every result field, parses each given address into a
 * list of Provider objects, and picks the match headers. It then turns each line of the user's
 * bets into a Bet with a parallel Prediction that marks which picks some provider also chose. Bets
 * are grouped by their number of unmatched picks into ExportSelect entries. BuildRenderTree reads
 * all these fields on every render, and ExportData copies the bets of a chosen range of groups
 * into an output text box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using HtmlAgilityPack;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;

namespace blazor2.Pages
{
    [Route("/counter")]
    [Layout(typeof(blazor2.Shared.MainLayout))]
    public class Counter : ComponentBase
    {

        [Inject]
        NavigationManager UriHelper { get; set; }
        /// <summary>
        /// Client used by DoAnalyze to fetch both pages; like UriHelper, it is assigned by
        /// dependency injection before the component renders.
        /// </summary>
        [Inject]
        HttpClient Http { get; set; }

        /// <summary>
        /// Address of the first page, bound to the first input; DoAnalyze may rewrite it to https
        /// or fill in a sample address.
        /// </summary>
        private string sinaUrl1;
        private string sinaUrl2;
        /// <summary>
        /// Raw text of the user's bets, one bet per line and one character per pick, bound to the
        /// textarea.
        /// </summary>
        private string myBets;

        /// <summary>
        /// Status or error text rendered in the pre block at the bottom; cleared at the start of
        /// each analysis.
        /// </summary>
        private string debugInfo = string.Empty;
        /// <summary>
        /// Players parsed from the first page; DoAnalyze replaces this list on every run, and the
        /// results table lists these rows before those of providers2.
        /// </summary>
        private List<Provider> providers1 = new List<Provider>();
        private List<Provider> providers2 = new List<Provider>();
        /// <summary>
        /// Column headers for the results table, taken from the first provider's Teams.
        /// </summary>
        private List<string> matches = new List<string>();
        /// <summary>
        /// Holds the user's parsed bets and their scores; BuildRenderTree shows the results area
        /// only when Bets is non-empty.
        /// </summary>
        private Consumer consumer = new Consumer
        {
            Bets = new List<Bet>(),
            Predictions = new List<Prediction>()
        };
        /// <summary>
        /// True while DoAnalyze is running, rendered as the button's disabled attribute.
        /// </summary>
        private bool disableAnalyzeButton;
        /// <summary>
        /// One entry per miss count that at least one user bet has, in ascending order; it feeds
        /// both dropdowns and ExportData.
        /// </summary>
        private List<ExportSelect> exportSelects = new List<ExportSelect>();
        /// <summary>
        /// Selected option values of the two dropdowns, kept as strings; an empty string means
        /// nothing is chosen, and both are parsed with int.Parse when used.
        /// </summary>
        private string exportNumMissesMin;
        private string exportNumMissesMax;
        /// <summary>
        /// Output text produced by ExportData and shown in the last textarea.
        /// </summary>
        private string exportBets;

        /// <summary>
        /// Builds the whole page by hand. The sequence numbers are fixed per source position so the
        /// renderer can match frames between renders, and inside the loops the same numbers repeat
        /// for each item.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // First url: recommended bets of the experts.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "input-group mb-3");
            builder.AddMarkupContent(2, "<div class=\"input-group-prepend\"><span class=\"input-group-text\">复式推荐</span></div>");
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "class", "form-control");
            builder.AddAttribute(5, "type", "url");
            builder.AddAttribute(6, "placeholder", "比如 https://sports.sina.com.cn/l/2019-05-17/doc-ihvhiews2553952.shtml");
            builder.AddAttribute(7, "value", BindConverter.FormatValue(sinaUrl1));
            // The binder writes the typed text into sinaUrl1 on the change event, and the
            // component re-renders after the callback runs.
            builder.AddAttribute(8, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => sinaUrl1 = value, sinaUrl1));
            builder.CloseElement();
            builder.CloseElement();

            // Second url: media arena.
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "input-group mb-3");
            builder.AddMarkupContent(12, "<div class=\"input-group-prepend\"><span class=\"input-group-text\">媒体擂台</span></div>");
            builder.OpenElement(13, "input");
            builder.AddAttribute(14, "class", "form-control");
            builder.AddAttribute(15, "type", "url");
            builder.AddAttribute(16, "placeholder", "比如 https://sports.sina.com.cn/l/zucaileitai/19069.html");
            builder.AddAttribute(17, "value", BindConverter.FormatValue(sinaUrl2));
            builder.AddAttribute(18, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => sinaUrl2 = value, sinaUrl2));
            builder.CloseElement();
            builder.CloseElement();

            // Own bets, one per line.
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "input-group mb-3");
            builder.OpenElement(22, "textarea");
            builder.AddAttribute(23, "class", "form-control");
            builder.AddAttribute(24, "placeholder", "自己的下注一行一注");
            builder.AddAttribute(25, "value", BindConverter.FormatValue(myBets));
            builder.AddAttribute(26, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => myBets = value, myBets));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "input-group mb-3");
            builder.OpenElement(32, "button");
            builder.AddAttribute(33, "class", "btn btn-primary btn-lg");
            // Disabled while an analysis is running, so a second click cannot start an overlapping
            // run.
            builder.AddAttribute(34, "disabled", disableAnalyzeButton);
            // The callback awaits DoAnalyze. The component renders once the first await yields,
            // which shows the disabled button, and renders again when the task finishes.
            builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            {
                try
                {
                    await DoAnalyze();
                }
                catch (Exception e)
                {
                    // DoAnalyze re-enables the button only on its own return paths. Any exception
                    // thrown while fetching or parsing lands here, so this handler reports the
                    // message and re-enables the button itself.
                    debugInfo = "分析失败：" + e.Message;
                    disableAnalyzeButton = false;
                }
            }));
            builder.AddMarkupContent(36, "开始分析");
            builder.CloseElement();
            builder.CloseElement();

            // The table, dropdowns and output box appear only after an analysis has produced at
            // least one user bet.
            if (consumer.Bets.Count > 0)
            {
                builder.OpenElement(40, "div");
                builder.OpenElement(41, "table");
                builder.AddAttribute(42, "class", "table table-sm table-striped");

                builder.OpenElement(43, "thead");
                builder.AddAttribute(44, "class", "thead-dark");
                builder.OpenElement(45, "tr");
                foreach (var match in matches)
                {
                    builder.OpenElement(46, "th");
                    builder.AddAttribute(47, "scope", "col");
                    builder.AddContent(48, match);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(50, "tbody");
                // Provider defines no equality members, so Union compares by reference. The result
                // is every provider of both lists, with providers1 first.
                foreach (var provider in providers1.Union(providers2))
                {
                    builder.OpenElement(51, "tr");
                    builder.OpenElement(52, "th");
                    builder.AddAttribute(53, "scope", "row");
                    builder.AddAttribute(54, "align", "center");
                    // The player's name row spans every match column.
                    builder.AddAttribute(55, "colspan", matches.Count);
                    builder.AddContent(56, provider.Player);
                    builder.CloseElement();
                    builder.CloseElement();
                    // Each bet of the provider gets its own row, one cell per pick.
                    foreach (var providerBet in provider.Bets)
                    {
                        builder.OpenElement(57, "tr");
                        foreach (var choice in providerBet.Choices)
                        {
                            builder.OpenElement(58, "td");
                            builder.AddContent(59, choice);
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                }

                builder.OpenElement(60, "tr");
                builder.OpenElement(61, "th");
                builder.AddAttribute(62, "scope", "row");
                builder.AddAttribute(63, "align", "center");
                builder.AddAttribute(64, "colspan", matches.Count);
                builder.AddMarkupContent(65, "你自己");
                builder.CloseElement();
                builder.CloseElement();
                // Index i walks consumer.Bets and consumer.Predictions together, since DoAnalyze
                // always adds to both in the same step.
                for (int i = 0; i < consumer.Bets.Count; i++)
                {
                    builder.OpenElement(66, "tr");
                    for (int j = 0; j < consumer.Bets[i].Choices.Count; j++)
                    {
                        // Picks guessed by some expert are yellow, the others green.
                        builder.OpenElement(67, "td");
                        // Guesses[j] is true when at least one provider's bet at position j
                        // contains this pick.
                        builder.AddAttribute(68, "class", consumer.Predictions[i].Guesses[j] ? "table-warning" : "table-success");
                        builder.AddContent(69, consumer.Bets[i].Choices[j]);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "class", "input-group mb-3");
                builder.AddMarkupContent(72, "<div class=\"input-group-prepend\">\r\n            <label class=\"input-group-text\" for=\"inputGroupSelect01\">输出:专家没有猜中(绿色)个数<strong>大于等于</strong></label>\r\n        </div>");
                builder.OpenElement(73, "select");
                builder.AddAttribute(74, "class", "custom-select");
                builder.AddAttribute(75, "id", "inputGroupSelect01");
                // The value comes from the string field directly; an empty string selects the
                // blank first option.
                builder.AddAttribute(76, "value", exportNumMissesMin);
                // Choosing a new minimum also clears the maximum, since the second list only
                // offers values at or above the minimum and an older choice might no longer be
                // among them.
                builder.AddAttribute(77, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) =>
                {
                    exportNumMissesMin = e.Value.ToString();
                    exportNumMissesMax = string.Empty;
                }));
                // The blank first option lets the select report an empty value when nothing is
                // chosen.
                builder.AddMarkupContent(78, "<option selected></option>");
                foreach (var export in exportSelects)
                {
                    builder.OpenElement(79, "option");
                    // The option value is the group's miss count, and the label adds how many bets
                    // have that count.
                    builder.AddAttribute(80, "value", export.NumMisses);
                    builder.AddContent(81, export.NumMisses + " (" + export.NumBets + "注)");
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.AddMarkupContent(82, "<div class=\"input-group-append\">\r\n            <label class=\"input-group-text\" for=\"inputGroupSelect01\">并且<strong>小于等于</strong></label>\r\n        </div>");
                builder.OpenElement(83, "select");
                builder.AddAttribute(84, "class", "custom-select");
                builder.AddAttribute(85, "id", "inputGroupSelect02");
                builder.AddAttribute(86, "value", BindConverter.FormatValue(exportNumMissesMax));
                builder.AddAttribute(87, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => exportNumMissesMax = value, exportNumMissesMax));
                builder.AddMarkupContent(88, "<option selected></option>");
                // The second list stays empty until a minimum is chosen, then offers only groups
                // whose miss count is at least that minimum. For example, with groups 1, 2 and 4
                // and a minimum of 2, it offers 2 and 4.
                if (!string.IsNullOrEmpty(exportNumMissesMin))
                {
                    foreach (var export in exportSelects)
                    {
                        if (export.NumMisses >= int.Parse(exportNumMissesMin))
                        {
                            builder.OpenElement(89, "option");
                            builder.AddAttribute(90, "value", export.NumMisses);
                            builder.AddContent(91, export.NumMisses + " (" + export.NumBets + "注)");
                            builder.CloseElement();
                        }
                    }
                }
                builder.CloseElement();

                builder.OpenElement(92, "div");
                builder.AddAttribute(93, "class", "input-group-append");
                builder.OpenElement(94, "button");
                builder.AddAttribute(95, "class", "btn btn-outline-secondary");
                builder.AddAttribute(96, "type", "button");
                // ExportData runs on click and fills exportBets, which the textarea below shows
                // after the re-render.
                builder.AddAttribute(97, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportData));
                builder.AddMarkupContent(98, "个的每一个注");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(100, "div");
                builder.AddAttribute(101, "class", "input-group mb-3");
                builder.OpenElement(102, "textarea");
                builder.AddAttribute(103, "class", "form-control");
                builder.AddAttribute(104, "value", BindConverter.FormatValue(exportBets));
                // The output box is bound both ways, so the user can edit the exported text before
                // copying it.
                builder.AddAttribute(105, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => exportBets = value, exportBets));
                builder.CloseElement();
                builder.CloseElement();
            }

            // Always rendered, even before any analysis, so error messages from DoAnalyze or the
            // button handler show up.
            builder.OpenElement(110, "div");
            builder.OpenElement(111, "pre");
            builder.AddContent(112, debugInfo);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs one full analysis. Each fetched page, if its request succeeds, produces providers.
        /// The user's lines are then scored against every provider, and the bets are grouped by
        /// miss count. An early return leaves the results empty, so the results area stays hidden.
        /// </summary>
        private async Task DoAnalyze ()
        {
            // Keeps the button disabled across the awaits below so that a second click cannot
            // start an overlapping run. It is re-enabled at the end of this method, or by the
            // button's handler when the run fails.
            disableAnalyzeButton = true;
            // With both addresses empty, the run uses built-in sample addresses and three sample
            // bet lines instead, and these also show up in the inputs.
            if (string.IsNullOrEmpty(sinaUrl1) && string.IsNullOrEmpty(sinaUrl2))
            {
                sinaUrl1 = "https://sports.sina.com.cn/l/2019-05-17/doc-ihvhiews2553952.shtml";
                sinaUrl2 = "https://sports.sina.com.cn/l/zucaileitai/19069.html";
                myBets = "03333033313310\r\n01111011131130\r\n01311011131130";
            }
            else
            {
                // Force any http address to https. 
                if (!string.IsNullOrEmpty(sinaUrl1) && sinaUrl1.IndexOf("https") == -1 && sinaUrl1.IndexOf("http") != -1)
                {
                    sinaUrl1 = sinaUrl1.Replace("http", "https");
                }
                if (!string.IsNullOrEmpty(sinaUrl2) && sinaUrl2.IndexOf("https") == -1 && sinaUrl2.IndexOf("http") != -1)
                {
                    sinaUrl2 = sinaUrl2.Replace("http", "https");
                }
            }

            // Every result field is reset before any fetch, so results from an earlier run never
            // mix with this one, and a failed fetch leaves nothing stale on the page.
            providers1 = new List<Provider>();
            providers2 = new List<Provider>();
            matches = new List<string>();
            consumer = new Consumer
            {
                Bets = new List<Bet>(),
                Predictions = new List<Prediction>()
            };
            exportSelects = new List<ExportSelect>();
            exportNumMissesMin = string.Empty;
            exportNumMissesMax = string.Empty;
            exportBets = string.Empty;
            debugInfo = string.Empty;
            if (!string.IsNullOrEmpty(sinaUrl1))
            {
                // sina1 is of format
                // <div id="artibody" ...
                //   <table ...

                var response1 = await Http.GetAsync(sinaUrl1);
                string responseString1 = await response1.Content.ReadAsStringAsync();

                // Read the retrieved webpage in.
                HtmlDocument htmlDocument1 = new HtmlDocument();
                htmlDocument1.LoadHtml(responseString1);
                // GetElementbyId returns null when no element has that id, and the
                // null-conditional then leaves sinaTables1 null as well. SelectNodes also returns
                // null when no direct child table exists.
                var sinaTable1 = htmlDocument1.GetElementbyId("artibody");
                var sinaTables1 = sinaTable1?.SelectNodes("./table");
                // The status code is checked after the body has been read, so a failed request and
                // a page without the expected tables end the run the same way.
                if (!response1.IsSuccessStatusCode || sinaTables1 == null)
                {
                    debugInfo = "网址1打不开或者没有专家推荐的表格！";
                    disableAnalyzeButton = false;
                    return;
                }

                // For sinaTable1 only, we grab the bets and momments of experts as they were written into the webpage.

                foreach (var sinaTable in sinaTables1)
                {
                    // This walks down from each table to its first tbody, first row, first cell,
                    // first nested table and that table's tbody. If any level is missing, indexing
                    // with [0] throws, and the button handler reports the error.
                    var sinaTableBody = sinaTable.Descendants("tbody").ToList()[0].Descendants("tr").ToList()[0].Descendants("td").ToList()[0].Descendants("table").ToList()[0].Descendants("tbody").ToList()[0];
                    var sinaTrs = sinaTableBody.Descendants("tr").ToList();
                    // Row 1 holds the player's name; the literal entity texts "&lt;" and "&gt;"
                    // are stripped from it.
                    string name = sinaTrs[1].InnerText.Trim().Replace("&lt;", string.Empty).Replace("&gt;", string.Empty);
                    var teams = new List<string>();
                    var bets = new List<Bet>();
                    // Rows 0 and 1 are headers. Row 2 holds the team names, and each later row is
                    // one bet. The first cell and the last three cells of these rows are skipped,
                    // so a row of 18 cells gives entries 1 to 14, which is 14 values.
                    for (int i = 2; i < sinaTrs.Count; i++)
                    {
                        var sinaTds = sinaTrs[i].Descendants("td").ToList();
                        if (i == 2)
                        {
                            for (int j = 1; j < sinaTds.Count - 3; j++)
                            {
                                teams.Add(sinaTds[j].InnerText);
                            }
                        }
                        else
                        {
                            var bet = new Bet { Choices = new List<string>() };
                            for (int k = 1; k < sinaTds.Count - 3; k++)
                            {
                                bet.Choices.Add(sinaTds[k].InnerText);
                            }
                            bets.Add(bet);
                        }
                    }
                    var provider = new Provider
                    {
                        Player = name + "-1",
                        Teams = teams,
                        Bets = bets
                    };
                    providers1.Add(provider);
                }

                // Console output of the parsed providers, for checking the scrape.
                Console.WriteLine("providers1.Count = " + providers1.Count);
                foreach (var provider in providers1)
                {
                    Console.WriteLine("sina1 play = " + provider.Player);
                    Console.WriteLine("sina1 teams = " + string.Join(",", provider.Teams) + " (" + provider.Teams.Count + ")");
                    for (int i = 0; i < provider.Bets.Count; i++)
                    {
                        var bet = provider.Bets[i];
                        Console.WriteLine("sina1 betGroup " + (i + 1) + " = " + string.Join(",", bet.Choices) + " (" + bet.Choices.Count + ")");
                    }
                }
            }

            if (!string.IsNullOrEmpty(sinaUrl2))
            {
                // sina2 is of format
                // <table id="mbankLeft" ...
                //   <table id="maintablebody" ...
                //     <tr ...
                // ......
                //     <tr ...

                var response2 = await Http.GetAsync(sinaUrl2);
                string responseString2 = await response2.Content.ReadAsStringAsync();

                // Read the retrieved webpage in.
                HtmlDocument htmlDocument2 = new HtmlDocument();
                htmlDocument2.LoadHtml(responseString2);
                var table = htmlDocument2.GetElementbyId("maintablebody");
                // Only direct child rows of the table are taken; SelectNodes returns null when
                // there are none, which ends the run with a message.
                var tableRows = table?.SelectNodes("./tr");
                if (!response2.IsSuccessStatusCode || tableRows == null)
                {
                    debugInfo = "网址2打不开或者没有媒体擂台的表格！";
                    disableAnalyzeButton = false;
                    return;
                }

                // Row 1 holds the team names, one link per cell, and the text of each cell's first
                // anchor is taken as the name.
                var rowTwo = tableRows[1].SelectNodes("./td");
                var teams = rowTwo.Select(td => td.SelectSingleNode("./a").InnerText).ToList();

                // Rows 0 to 2 are headers, and the last row is skipped as well. Every other row is
                // one player with one bet.
                for (int i = 3; i < tableRows.Count - 1; i++)
                {
                    var rowTds = tableRows[i].SelectNodes("./td");
                    // Cell 1 holds the player's name; cell 0 is not read.
                    var name = rowTds[1].InnerText;
                    var bet = new Bet { Choices = new List<string>() };
                    // Picks start at cell 2 and stop before the last nine cells. A row of 25 cells
                    // gives cells 2 to 15, which is 14 picks.
                    for (int j = 2; j < rowTds.Count - 9; j++)
                    {
                        // Last nine TDs are not used.
                        var choice = rowTds[j].InnerText;
                        bet.Choices.Add(choice);
                    }
                    var provider = new Provider
                    {
                        Player = name + "-2",
                        Teams = teams, // Teams are presumably the same across all players.
                        Bets = new List<Bet> { bet } // sina2 doesn't sepecify experts' bets, so one of each
                    };
                    providers2.Add(provider);
                }

                // Console output of the second page's providers, in the same form as the first.
                Console.WriteLine("providers2.Count = " + providers2.Count);
                foreach (var provider in providers2)
                {
                    Console.WriteLine("sina2 play = " + provider.Player);
                    Console.WriteLine("sina2 teams = " + string.Join(",", provider.Teams) + " (" + provider.Teams.Count + ")");
                    for (int i = 0; i < provider.Bets.Count; i++)
                    {
                        var bet = provider.Bets[i];
                        Console.WriteLine("sina2 betGroup " + (i + 1) + " = " + string.Join(",", bet.Choices) + " (" + bet.Choices.Count + ")");
                    }
                }
            }

            // The headers come from the first provider of whichever page produced players. When
            // neither did, matches stays empty.
            if (providers1.Count > 0 && providers2.Count == 0)
            {
                foreach (var team in providers1[0].Teams)
                {
                    matches.Add(team);
                }
            }
            else if (providers1.Count == 0 && providers2.Count > 0)
            {
                foreach (var team in providers2[0].Teams)
                {
                    matches.Add(team);
                }
            }
            else if (providers1.Count > 0 && providers2.Count > 0)
            {
                // Being here means providers1.Count > 0 and providers2.Count > 0
                var sameMatches = true;
                // The two pages must list the same matches in the same order. Names are compared
                // position by position with all spaces removed, over the length of the first
                // page's list.
                for (int i = 0; i < providers1[0].Teams.Count; i++)
                {
                    var team1 = providers1[0].Teams[i];
                    var team2 = providers2[0].Teams[i];
                    sameMatches = sameMatches && team1.Replace(" ", string.Empty).Equals(team2.Replace(" ", string.Empty));
                }
                if (sameMatches)
                {
                    foreach (var team in providers1[0].Teams)
                    {
                        matches.Add(team);
                    }
                }
                else
                {
                    // On a mismatch, both provider lists and the user's bet text are cleared. With
                    // no bet lines left, the consumer stays empty, so the results area is hidden
                    // and only this message shows.
                    debugInfo = "网址1和网址2的比赛不一样！你确定都是同一期的足彩嘛？";
                    // Wipe out any reference to an invalid url
                    providers1.Clear();
                    providers2.Clear();
                    myBets = string.Empty;
                }
            }

            // Splits on Environment.NewLine and then drops empty lines, so blank lines between
            // bets are ignored; a null text is treated as empty.
            var myBets2 = (myBets ?? string.Empty).Split(new[] { Environment.NewLine }, StringSplitOptions.None).ToList();
            myBets2 = myBets2.Where(b => !b.Equals(string.Empty)).ToList();
            foreach (var myBet in myBets2)
            {
                // After trimming, each character becomes one pick, so the line "310" gives the
                // picks "3", "1" and "0".
                var bet = new Bet { Choices = myBet.Trim().Select(c => c.ToString()).ToList() };
                var guesses = new List<bool>();
                var guessedPlayers = new List<string>();
                // Union by reference keeps every provider from both pages. The query runs again
                // each time the inner loop enumerates it.
                var providers = providers1.Union(providers2);
                for (int i = 0; i < bet.Choices.Count; i++)
                {
                    // Collects the names of matching providers, each followed by a space. It is
                    // trimmed before being stored and is empty when no provider matched.
                    var has_match = string.Empty;
                    foreach (var provider in providers)
                    {
                        var has_match_sub = false;
                        foreach (var providerBet in provider.Bets)
                        {
                            // This is a substring test, so an expert cell holding several picks
                            // counts each of them. For example, a cell "31" matches a pick of "3"
                            // or "1". A pick past the end of an expert bet matches nothing in it.
                            has_match_sub = has_match_sub || (i < providerBet.Choices.Count && providerBet.Choices[i].IndexOf(bet.Choices[i]) != -1);
                        }
                        if (has_match_sub)
                        {
                            has_match = has_match + provider.Player + " ";
                        }
                    }
                    // A pick counts as guessed when at least one provider's name was collected for
                    // it.
                    guesses.Add(has_match.Equals(string.Empty) ? false : true);
                    guessedPlayers.Add(has_match.Trim());
                }
                consumer.Bets.Add(bet);
                // NumMisses counts the picks no provider chose. Guesses of true, false, false give
                // NumMisses 2.
                consumer.Predictions.Add(new Prediction { Guesses = guesses, GuessedPlayers = guessedPlayers, NumMisses = guesses.Where(g => g == false).Count() });
            }

            // Console output of each user bet with its scores.
            for (int i = 0; i < consumer.Bets.Count; i++)
            {
                var bet = consumer.Bets[i];
                var prediction = consumer.Predictions[i];

                Console.WriteLine("input bet = " + string.Join(",", bet.Choices) + " (" + bet.Choices.Count + ")");
                Console.WriteLine("guesses = " + string.Join(",", prediction.Guesses) + " (" + prediction.Guesses.Count + ")");
                Console.WriteLine("guessedPlayers = " + string.Join(",", prediction.GuessedPlayers) + " (" + prediction.GuessedPlayers.Count + ")");
                Console.WriteLine("number of misses = " + prediction.NumMisses);
            }

            // Max throws on an empty sequence, so the maximum defaults to 0 when there are no
            // bets.
            var maxNumMisses = consumer.Predictions.Count > 0 ? consumer.Predictions.Select(p => p.NumMisses).Max() : 0;
            Console.WriteLine("max number of misses = " + maxNumMisses);

            // Note that the max number of misses can actually be 0 if every single provider is giving 0 misses.
            // That is why we are i<max and not i<=max.
            for (int i = 0; i < maxNumMisses; i++)
            {
                // Groups run from 1 miss up to the maximum, and bets with zero misses never get a
                // group.
                var numMisses = i + 1;
                var numBets = 0;
                var betsSelect = new List<Bet>();
                for (int j = 0; j < consumer.Bets.Count; j++)
                {
                    if (consumer.Predictions[j].NumMisses == numMisses)
                    {
                        numBets++;
                        betsSelect.Add(consumer.Bets[j]);
                    }
                }
                // Only counts that some bet actually has become options. Miss counts of 2, 0, 2
                // and 3 give a group for 2 with two bets and a group for 3 with one bet, but no
                // group for 1.
                if (numBets > 0)
                {
                    exportSelects.Add(new ExportSelect { NumMisses = numMisses, NumBets = numBets, Bets = betsSelect });
                }
            }

            // Console output of the groups offered in the dropdowns.
            for (int i = 0; i < exportSelects.Count; i++)
            {
                Console.WriteLine("Number of misses = " + exportSelects[i].NumMisses);
                Console.WriteLine("Number of bets   = " + exportSelects[i].NumBets);
                Console.WriteLine("Bets are " + string.Join("|", exportSelects[i].Bets.Select(b => string.Join(",", b.Choices))));
            }

            disableAnalyzeButton = false;
        }

        /// <summary>
        /// Rebuilds exportBets from the groups whose miss count lies within the two selected
        /// values, inclusive. Both selections are required; otherwise the output is left empty.
        /// </summary>
        private void ExportData()
        {
            Console.WriteLine("exportNumMissesMin = " + exportNumMissesMin);
            Console.WriteLine("exportNumMissesMax = " + exportNumMissesMax);

            exportBets = string.Empty;
            if (!string.IsNullOrEmpty(exportNumMissesMin) && !string.IsNullOrEmpty(exportNumMissesMax))
            {
                var min = int.Parse(exportNumMissesMin);
                var max = int.Parse(exportNumMissesMax);

                foreach (var export in exportSelects)
                {
                    if (export.NumMisses >= min && export.NumMisses <= max)
                    {
                        // Each bet's picks are joined without a separator, which gives back the
                        // one-line-per-bet input form. Each group ends with a newline, so with min
                        // 2 and max 3 the bets of group 2 come first, then those of group 3.
                        exportBets = exportBets + string.Join(Environment.NewLine, export.Bets.Select(b => string.Join("", b.Choices))) + Environment.NewLine;
                    }
                }
            }
        }

        /// <summary>
        /// One player parsed from a page. Player carries the page suffix, Teams holds that page's
        /// match names, and Bets holds one bet per row from the first page or a single bet from the
        /// second.
        /// </summary>
        private class Provider
        {
            public string Player { get; set; }
            public List<string> Teams { get; set; }
            public List<Bet> Bets { get; set; }
        }

        /// <summary>
        /// Bets and Predictions are parallel lists, where Predictions[i] scores Bets[i]; DoAnalyze
        /// appends to both together.
        /// </summary>
        private class Consumer
        {
            public List<Bet> Bets { get; set; }
            public List<Prediction> Predictions { get; set; }
        }

        /// <summary>
        /// One line of picks, one string per match position. From the scraped pages, a cell may
        /// hold more than one pick character.
        /// </summary>
        private class Bet
        {
            public List<string> Choices { get; set; }
        }

        /// <summary>
        /// Guesses and GuessedPlayers have one entry per pick of the bet. GuessedPlayers[j] lists
        /// the matching providers separated by spaces, and NumMisses is the number of false entries
        /// in Guesses.
        /// </summary>
        private class Prediction
        {
            public List<bool> Guesses { get; set; }
            public List<string> GuessedPlayers { get; set; }
            public int NumMisses { get; set; }
        }

        /// <summary>
        /// The user's bets that share one miss count; NumBets equals the count of Bets.
        /// </summary>
        private class ExportSelect
        {
            public int NumMisses;
            public int NumBets;
            public List<Bet> Bets { get; set; }
        }

    }
}
