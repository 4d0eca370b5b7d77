/*
 * Runs every test on one shared UI thread fed by a queue, against pages served from local files.
 * The tests drive the main form and its options dialog through private fields read by reflection.
 * OnUi queues a test and waits for it, rethrowing any failure. Until pumps messages while it polls
 * a condition. Each session starts from a deleted session file with all intervals set to zero.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Obsalin;
using Sunny.UI;
using Xunit;

// The windows as Program joins them, on one UI thread, on the stand-in site in stubs/unegui served here.
public class JobTests
{
    /// <summary>
    /// The consumer loop runs these actions one at a time, in the order they arrive.
    /// </summary>
    static readonly BlockingCollection<Action> UiWork = new BlockingCollection<Action>();

    static JobTests()
    {
        // Files are served from the stubs folder four directory levels above the test output.
        string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/unegui");
        var listener = new HttpListener();
        // This assignment also sets Program.SiteUrl, so forms created later use this server.
        listener.Prefixes.Add(Program.SiteUrl = "http://127.0.0.1:8124/");
        listener.Start();
        new Thread(() =>
        {
            for (;;)
            {
                var c = listener.GetContext();
                string path = c.Request.Url.AbsolutePath;
                // A path ending in "/" serves index.html from that folder; a missing file throws
                // an IOException and is answered with 404.
                try { c.Response.Close(File.ReadAllBytes(root + path + (path.EndsWith("/") ? "index.html" : "")), false); }
                catch (IOException) { c.Response.StatusCode = 404; c.Response.Close(); }
            }
        }) { IsBackground = true }.Start();
        new Thread(() =>
        {
            // With this context, await continuations started here return to this thread while
            // messages are pumped.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            foreach (var action in UiWork.GetConsumingEnumerable()) action();
        }) { IsBackground = true }.Start();
    }

    static void OnUi(Action test)
    {
        Exception error = null;
        var done = new ManualResetEventSlim();
        // Catching the exception ensures done is always set; otherwise the caller would wait
        // forever and the exception would end the consumer loop.
        UiWork.Add(() => { try { test(); } catch (Exception e) { error = e; } done.Set(); });
        done.Wait();
        if (error != null) throw new Exception("On the UI thread", error);
    }

    static void Until(Func<bool> done)
    {
        // Pumps messages every 10 ms for up to 30 seconds; the assert then fails if the condition
        // still does not hold.
        for (var end = DateTime.Now.AddSeconds(30); !done() && DateTime.Now < end; Thread.Sleep(10)) Application.DoEvents();
        Assert.True(done());
    }

    /// <summary>
    /// If the field name is wrong, GetField returns null and the call throws
    /// NullReferenceException.
    /// </summary>
    static T Get<T>(Form form, string name) => (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

    static void Set(Form dialog, string field, string text) => Get<UITextBox>(dialog, field).Text = text;

    static FrmUneguiMn Open(AppSession session)
    {
        var form = new FrmUneguiMn(session);
        form.Show();
        return form;
    }

    static AppSession NewSession()
    {
        // With the file gone, LoadSession builds a fresh session. File.Delete does not throw when
        // the file is absent.
        File.Delete(Program.SessionFile("unegui.mn"));
        var s = Program.LoadSession();
        var c = s.Config;
        c.IntervalListMin = c.IntervalListMax = c.IntervalNextPageMin = c.IntervalNextPageMax = c.IntervalDetailMin = c.IntervalDetailMax = 0;
        return s;
    }

    static void Run(FrmUneguiMn form, string category, bool wait = true)
    {
        Get<UIComboBox>(form, "Category").Text = category;
        Get<UIIntegerUpDown>(form, "LimitResults").Value = 4;
        Get<UISymbolButton>(form, "BtnProses").PerformClick();
        // Pass wait as false to act while a run is still processing.
        if (wait) Until(() => !Get<AppSession>(form, "Session").IsProcessing);
    }

    /// <summary>
    /// string.Join writes a null phone as an empty field, for example "1,,3".
    /// </summary>
    static string Phones(AppSession session) => string.Join(",", session.Results.Select(r => r.Phone));

    static void Options(FrmUneguiMn form, Action<Form> edit)
    {
        // The edit is queued before the click, so it runs once the dialog the click opens is
        // pumping messages. It takes the newest open dialog of that type, edits it and presses OK.
        form.BeginInvoke(new Action(() =>
        {
            var dialog = Application.OpenForms.OfType<FrmIndonetworkCoIdSetting>().Last();
            edit(dialog);
            Get<UISymbolButton>(dialog, "btnOK").PerformClick();
        }));
        Get<UISymbolButton>(form, "BtnOtherOptions").PerformClick();
    }

    [Fact]
    public void StartsOnANewSessionWhenNoneIsSaved()
    {
        var s = NewSession();
        // The category expected is the string passed through SERT, which returns it unchanged.
        Assert.Equal(("unegui.mn", Module1.SERT("郞運鑐逵邙遄運邙逵", 80122992), 10), (s.Code, s.Category, s.TargetLimit));
    }

    [Fact]
    public void OptionsOkKeepsNothingWhileAnIntervalIsNoNumber() => OnUi(() =>
    {
        var session = NewSession();
        var form = Open(session);
        Options(form, d => { Set(d, "Username", "ann"); Set(d, "Password", "secret"); Set(d, "IntervalListMin", "2"); });
        Assert.Equal(("ann", 2), (session.Config.Username, session.Config.IntervalListMin));
        // The stored password differs from the typed text, yet the next dialog shows "secret"
        // again.
        Assert.NotEqual("secret", session.Config.Password);
        string shown = null, kept = null;
        Options(form, d => { shown = Get<UITextBox>(d, "Password").Text; Set(d, "Username", "bob"); Set(d, "IntervalNextPageMin", "x");
            d.BeginInvoke(new Action(() => Application.OpenForms.OfType<Form>().Last().Close())); // the error shown
            // "Noneann" means OK left the dialog open and kept the old username. The corrected
            // interval then lets the helper's own OK save "bob" and 3.
            Get<UISymbolButton>(d, "btnOK").PerformClick(); kept = d.DialogResult + session.Config.Username; Set(d, "IntervalNextPageMin", "3"); });
        Assert.Equal(("secret", "Noneann", "bob", 3), (shown, kept, session.Config.Username, session.Config.IntervalNextPageMin));
        // Reset followed by the helper's OK restores the defaults asserted next.
        Options(form, d => Get<UISymbolButton>(d, "BtnReset").PerformClick());
        Assert.Equal(("", 1, 5), (session.Config.Username, session.Config.IntervalListMin, session.Config.IntervalDetailMax));
    });

    [Fact]
    public void RunKeepsALeadForEachListingOfTheCategory() => OnUi(() =>
    {
        var session = NewSession();
        var form = Open(session);
        Run(form, "nothing");
        Assert.Empty(session.Results);
        Run(form, "l-hdlh");
        // Four leads come in listing order, and the third has no phone.
        Assert.Equal("99112233,88114455,,95667788", Phones(session));
        Assert.Equal(4, Get<UIProcessBar>(form, "Progres").Value);
        Assert.Equal("Start", Get<UISymbolButton>(form, "BtnProses").Text);
        Assert.True(Get<UISymbolButton>(form, "BtnExportToExcel").Visible);
        Assert.False(Get<UILabel>(form, "Waiting").Visible);
    });

    [Fact]
    public void StopKeepsTheListingsLeftForTheNextStart() => OnUi(() =>
    {
        var session = NewSession();
        // A nonzero detail interval slows the run, so the stop click lands after the first lead.
        session.Config.IntervalDetailMin = session.Config.IntervalDetailMax = 1;
        var form = Open(session);
        Run(form, "l-hdlh", false);
        Until(() => session.Results.Count == 1);
        // Clicking the same button again stops the run and leaves three targets.
        Get<UISymbolButton>(form, "BtnProses").PerformClick();
        Assert.Equal(3, session.Targets.Count);
        // The reloaded session already holds the first lead; opening a form on it resumes without
        // a click.
        var resumed = Program.LoadSession();
        Open(resumed);
        Until(() => !resumed.IsProcessing);
        Assert.Equal("99112233,88114455,,95667788", Phones(resumed));
    });

    [Fact]
    public void BlockedAndPhonelessListingsGiveNoLead() => OnUi(() =>
    {
        var session = NewSession();
        session.Config.FilterUrls = "*/nothing/*|*|*102_gutal*";
        session.Config.IsSaveOnlyHasPhone = true;
        Run(Open(session), "l-hdlh");
        // The blocked patterns and the phone rule together drop the second and third leads.
        Assert.Equal("99112233,95667788", Phones(session));
    });

    [Fact]
    public void ExportWritesOneCsvLineALead() => OnUi(() =>
    {
        var session = NewSession();
        session.Results.Add(new Lead { Url = "u", Title = "Say \"hi\", all", Name = "N", Phone = "1" });
        session.Results.Add(new Lead { Url = "v" });
        string file = Path.GetTempFileName();
        Open(session).ExportToCsv(file);
        // Every field is quoted and inner quotes are doubled; null properties export as "".
        Assert.Equal(new[] { "\"u\",\"Say \"\"hi\"\", all\",\"N\",\"1\"", "\"v\",\"\",\"\",\"\"" }, File.ReadAllLines(file));
    });
}
