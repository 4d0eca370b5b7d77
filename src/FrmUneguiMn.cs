/*
 * Drives a WebView2 browser through a site's category listing to collect ad links, then visits
 * each link to pull a title, author name and phone number into a result grid. The start button
 * runs the listing phase, which fills Session.Targets until the limit is reached or no next-page
 * link remains. It then sets LastProcess so that RefreshControlStates starts GetDetail, which
 * consumes Targets one at a time. OpenPage pairs each navigation with a fresh TaskCompletionSource
 * that the NavigationCompleted handler completes. Session state is written to a JSON file by a
 * 10-second timer while running, and again on stop.
 */
using HtmlAgilityPack;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using Sunny.UI;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Obsalin
{
    public partial class FrmUneguiMn : FrmWithCallBack
    {
        AppSession Session;
        /// <summary>
        /// Replaced on every OpenPage call, so the navigation handler always completes the wait of
        /// the latest request.
        /// </summary>
        TaskCompletionSource<bool> PageLoaded;
        readonly Random Rnd = new Random();
        UIComboBox Category;
        UIIntegerUpDown LimitResults;
        UISymbolButton BtnOtherOptions, BtnProses, BtnExportToExcel;
        UIProcessBar Progres;
        UILabel Waiting;
        WebView2 Browser;
        LeadGrid Result;
        Timer TimerWaiting, timerSaveSetting;
        // Lists and a database that this program doesn't hold: set by the code, not shown.
        UIComboBox SaveToList = new UIComboBox();
        UISymbolButton BtnAddList = new UISymbolButton(), BtnRefreshList = new UISymbolButton(),
            BtnActions = new UISymbolButton(), BtnContinue = new UISymbolButton();
        Timer timerSaveToDb = new Timer();

        /// <summary>
        /// Restores a saved session into the controls; the export button is shown only when earlier
        /// results exist.
        /// </summary>
        public FrmUneguiMn(AppSession session)
        {
            InitializeComponent();
            Session = session;
            Text = session.Name;
            Category.Text = session.Category;
            LimitResults.Value = session.TargetLimit;
            Result.SetDatas(session.Results);
            BtnExportToExcel.Visible = Result.Datas.Count > 0;
        }

        private void InitializeComponent()
        {
            Controls.AddRange(new Control[]
            {
                Category = new UIComboBox { Left = 10, Top = 10, Width = 250 },
                LimitResults = new UIIntegerUpDown { Left = 270, Top = 10, Width = 70, Minimum = 1, Maximum = 100000 },
                BtnProses = new UISymbolButton { Left = 350, Top = 8, AutoSize = true, Text = BaseConfig<UiTextConfig>.Current.Start },
                BtnOtherOptions = new UISymbolButton { Left = 450, Top = 8, AutoSize = true, Text = BaseConfig<UiTextConfig>.Current.Options },
                BtnExportToExcel = new UISymbolButton { Left = 550, Top = 8, AutoSize = true, Text = "Export to Excel" },
                Waiting = new UILabel { Left = 700, Top = 13, Text = "Loading...", Visible = false },
                Progres = new UIProcessBar { Left = 10, Top = 45, Width = 880, Visible = false },
                Browser = new WebView2 { Left = 10, Top = 80, Size = new Size(300, 400) },
                Result = new LeadGrid { Left = 320, Top = 80, Size = new Size(570, 400) }
            });
            Category.Items.AddRange(new object[] { "l-hdlh", "avto-mashin/-avtomashin-zarna" });
            BtnProses.Click += BtnProses_Click;
            BtnOtherOptions.Click += BtnOtherOptions_Click;
            BtnExportToExcel.Click += BtnExportToExcel_Click;
            TimerWaiting = new Timer { Interval = 30000 };
            TimerWaiting.Tick += (s, e) => HideWaitingIndicator();
            timerSaveSetting = new Timer { Interval = 10000 };
            timerSaveSetting.Tick += (s, e) => SaveSession(true);
            ClientSize = new Size(900, 490);
            Load += FrmUneguiMn_Load;
        }

        async void FrmUneguiMn_Load(object sender, EventArgs e)
        {
            // CoreWebView2 is null until this await finishes, so the handler and the filter must
            // be set up after it.
            await Browser.EnsureCoreWebView2Async();
            Browser.CoreWebView2.NavigationCompleted += (s, a) =>
            {
                HideWaitingIndicator();
                // Uses ?. because navigations can finish before any OpenPage has run, and
                // TrySetResult because a task that is already completed ignores later events.
                PageLoaded?.TrySetResult(a.IsSuccess);
            };
            ApplyFilterUrls();
            RefreshControlStates();
        }

        /// <summary>
        /// Returns null when navigation fails. The waiting label hides itself on completion, or
        /// after 30 seconds through TimerWaiting.
        /// </summary>
        async Task<HtmlNode> OpenPage(string url)
        {
            Waiting.Visible = true;
            TimerWaiting.Start();
            PageLoaded = new TaskCompletionSource<bool>();
            Browser.CoreWebView2.Navigate(url);
            if (!await PageLoaded.Task) return null;
            var doc = new HtmlAgilityPack.HtmlDocument();
            // ExecuteScriptAsync returns the page HTML as a JSON string literal, so it is
            // deserialized to drop the quotes and escapes before parsing.
            doc.LoadHtml(JsonConvert.DeserializeObject<string>(await Browser.ExecuteScriptAsync("document.documentElement.outerHTML")));
            return doc.DocumentNode;
        }

        /// <summary>
        /// Delay in whole seconds, with both bounds inclusive: min 2 and max 5 gives 2000 to 5000
        /// ms. Random.Next throws if min is greater than max + 1.
        /// </summary>
        Task Wait(int min, int max)
        {
            return Task.Delay(Rnd.Next(min, max + 1) * 1000);
        }

        async void BtnProses_Click(object sender, EventArgs e)
        {
            // A second click while running acts as Stop.
            if (Session.IsProcessing)
            {
                ShowStoppedState();
                return;
            }
            Session.Category = Category.Text;
            Session.TargetLimit = (int)LimitResults.Value;
            Session.IsProcessing = true;
            Session.IsStopScroll = false;
            Category.Enabled = LimitResults.Enabled = BtnOtherOptions.Enabled = BtnExportToExcel.Visible = false;
            BtnProses.Text = BaseConfig<UiTextConfig>.Current.Stop;
            timerSaveSetting.Enabled = true;

            string url = Program.SiteUrl + Session.Category + "/";
            string Link(HtmlNode a) => new Uri(new Uri(url), a.GetAttributeValue("href", "")).AbsoluteUri;
            await Wait(Session.Config.IntervalListMin, Session.Config.IntervalListMax);
            // A failed page load gives a null page with no next link, which ends the loop through
            // the break below.
            while (!Session.IsStopScroll && Session.Targets.Count < Session.TargetLimit)
            {
                var page = await OpenPage(url);
                foreach (var a in page?.SelectNodes("//a[contains(@class,'advert__content-title')]") ?? Enumerable.Empty<HtmlNode>())
                {
                    var target = new LeadTarget { Url = Link(a), Title = a.InnerText.Trim() };
                    // The limit is checked for each link, so a page can stop adding partway
                    // through. Links already queued or already in the results are skipped.
                    if (Session.Targets.Count < Session.TargetLimit && !Session.Targets.Any(t => t.Url == target.Url) && !Result.Datas.Any(r => r.Url == target.Url))
                        Session.Targets.Add(target);
                }
                var next = page?.SelectSingleNode("//a[@rel='next']");
                if (next == null) break;
                url = Link(next);
                await Wait(Session.Config.IntervalNextPageMin, Session.Config.IntervalNextPageMax);
            }
            // A Stop during the listing phase has already reset the controls and saved, so nothing
            // more is done.
            if (!Session.IsProcessing) return;
            Session.LastProcess = "SearchProductsONLY";
            RefreshControlStates();
        }

        async void GetDetail()
        {
            Progres.Value = 0;
            Progres.Maximum = Session.Targets.Count;
            // Processes Targets in order from the front; Progres.Maximum is fixed at the count
            // when the phase starts.
            while (Session.IsProcessing && Session.Targets.Count > 0)
            {
                var target = Session.Targets[0];
                await Wait(Session.Config.IntervalDetailMin, Session.Config.IntervalDetailMax);
                var page = await OpenPage(target.Url);
                // A stop during the wait or the load leaves this target in Targets, so a resumed
                // session visits it again.
                if (!Session.IsProcessing) break;
                if (page != null)
                {
                    var lead = new Lead
                    {
                        Url = target.Url,
                        Title = page.SelectSingleNode("//h1")?.InnerText.Trim(),
                        Name = page.SelectSingleNode("//*[contains(@class,'author-name')]")?.InnerText.Trim(),
                        Phone = page.SelectSingleNode("//a[starts-with(@href,'tel:')]")?.InnerText.Trim()
                    };
                    // With IsSaveOnlyHasPhone set, leads without a tel: link are dropped.
                    if (!Session.Config.IsSaveOnlyHasPhone || !string.IsNullOrEmpty(lead.Phone))
                        Result.AddData(lead);
                }
                // The target is removed even when its page failed to load.
                Session.Targets.Remove(target);
                AdvanceProgress();
            }
            // LastProcess is cleared only after every target is consumed. After a Stop it keeps
            // its value, so the next load resumes the detail phase.
            if (Session.Targets.Count == 0)
            {
                Session.LastProcess = "";
                ShowStoppedState();
            }
        }

        /// <summary>
        /// Writes the whole session, including the grid's current results, to its per-code file.
        /// The timer and the explicit calls use the same path.
        /// </summary>
        void SaveSession(bool byTimer)
        {
            Session.SetData(Result.Datas, Session.Logs);
            File.WriteAllText(Program.SessionFile(Session.Code), JsonConvert.SerializeObject(Session));
        }

        void BtnOtherOptions_Click(object sender, EventArgs e)
        {
            using (var frm = new FrmIndonetworkCoIdSetting(Session))
            {
                if (frm.ShowDialog(this) != DialogResult.OK) return;
            }
            ApplyFilterUrls();
            SaveSession(false);
        }

        void BtnExportToExcel_Click(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog { Filter = "CSV (*.csv)|*.csv", FileName = Session.Code + ".csv" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK) ExportToCsv(dialog.FileName);
            }
        }

        public void ExportToCsv(string fileName)
        {
            // Every field is quoted, with embedded quotes doubled and null written as empty: He
            // said "hi" becomes "He said ""hi""". Encoding.UTF8 writes a byte-order mark first.
            File.WriteAllLines(fileName, Result.Datas.Select(r => string.Join(",",
                new[] { r.Url, r.Title, r.Name, r.Phone }.Select(v => "\"" + (v ?? "").Replace("\"", "\"\"") + "\""))), System.Text.Encoding.UTF8);
        }

        void RefreshControlStates()
        {
            BtnContinue.Visible = false;
            if(Session.LastProcess == "SearchProductsONLY")
            {
                Category.Enabled = false;
                LimitResults.Enabled = false;
                SaveToList.Enabled = false;
                BtnOtherOptions.Enabled = false;
                BtnActions.Enabled = false;
                Progres.Visible = true;
                BtnExportToExcel.Visible = false;
                // IsStopScroll is set so that the listing loop cannot continue. GetDetail runs
                // without being awaited, because it is async void.
                Session.IsProcessing = true;
                Session.IsStopScroll = true;
                BtnProses.Text = BaseConfig<UiTextConfig>.Current.Stop;
                BtnProses.Enabled = true;
                timerSaveSetting.Enabled = true;
                timerSaveToDb.Enabled = true;
                GetDetail();
            }
        }

        void HideWaitingIndicator()
        {
            TimerWaiting.Stop();
            Waiting.Visible = false;
        }

        void ApplyFilterUrls()
        {
            if (string.IsNullOrEmpty(Session.Config.FilterUrls) == false)
            {
                // FilterUrls holds patterns joined by "|*|". A null or empty value leaves the
                // browser without any filter.
                var filter = Session.Config.FilterUrls.Split("|*|", StringSplitOptions.None);
                Browser.InitFilterUrl(filter, CoreWebView2WebResourceContext.All);

            }
        }

        void ShowStoppedState()
        {
            Session.IsStopScroll = true;
            Session.IsProcessing = false;
            Category.Enabled = true;
            LimitResults.Enabled = true;
            SaveToList.Enabled = true;
            BtnAddList.Enabled = true;
            BtnRefreshList.Enabled = true;
            BtnOtherOptions.Enabled = true;
            BtnActions.Enabled = true;
            BtnProses.Text = BaseConfig<UiTextConfig>.Current.Start;
            BtnProses.Enabled = true;
            Progres.Visible = false;
            BtnExportToExcel.Visible = Result.Datas.Count > 0;
            timerSaveSetting.Enabled = false;
            timerSaveToDb.Enabled = false;
            // Stamps the stop time before the final save, so the saved file holds it.
            Session.LastUpdate = DateTime.UtcNow;
            SaveSession(false);
        }

        void AdvanceProgress()
        {
            Progres.Value = Progres.Value + 1;
        }
    }
}
