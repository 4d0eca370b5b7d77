using Microsoft.Web.WebView2.Core;
using Sunny.UI;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Obsalin
{
    public partial class FrmUneguiMn : FrmWithCallBack
    {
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
            Session.LastUpdate = DateTime.Now;
            SaveSession(false);
        }

        void AdvanceProgress()
        {
            Progres.Value = Progres.Value + 1;
        }
    }
}
