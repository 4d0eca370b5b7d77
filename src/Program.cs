/*
 * Starts the program. An optional first argument replaces the site address. The main form then
 * runs on a session read from a JSON file beside the executable, or on a fresh session with
 * default settings when that file is absent.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Obsalin
{
    public static class Program
    {
        public static string SiteUrl = "https://www.unegui.mn/";

        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0) SiteUrl = args[0];
            Application.Run(new FrmUneguiMn(LoadSession()));
        }

        /// <summary>
        /// For example, code "x" gives the file x.json in the base directory.
        /// </summary>
        public static string SessionFile(string code) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, code + ".json");

        public static AppSession LoadSession()
        {
            string file = SessionFile("unegui.mn");
            return File.Exists(file)
                ? JsonConvert.DeserializeObject<AppSession>(File.ReadAllText(file))
                : new AppSession("unegui.mn", "Unegui.mn", new AppSettings());
        }
    }
}
