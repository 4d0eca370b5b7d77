/*
 * Settings dialog that copies the session's AppSettings into text boxes, a check box and a
 * phone-format combo box, and writes them back when OK is clicked. On Load, SetCfg fills the
 * controls from Session.Config, then SdhInit is raised so later change events rebuild the
 * phone-initial hint through SetFilterPhoneInitial. The phone format, phone initials and
 * save-only-with-phone handlers write to Session.Config as soon as they change, while btnOK_Click
 * writes the remaining values only after all six interval boxes parse as integers. Reset refills
 * the controls from a new AppSettings, and those values reach the config only through the change
 * handlers they trigger or a later OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Sunny.UI;

namespace Obsalin
{
    public partial class FrmIndonetworkCoIdSetting : UIEditForm
    {
        /// <summary>
        /// Assigned in the constructor after InitializeComponent; its Config is read on Load and
        /// written by the handlers and by OK.
        /// </summary>
        AppSession Session;
        /// <summary>
        /// Stays false while SetCfg first fills the controls, so the change events raised by that
        /// fill skip rebuilding the hint; Load sets it true and then builds the hint once.
        /// </summary>
        bool SdhInit = false;

        private System.ComponentModel.IContainer components = null;
        private UITabControl Tab1;
        private TabPage TabOptions;
        private TabPage TabFilters;
        private UITextBox FilterUrls;
        private UILabel LblFilterUrls;
        private UILabel LblSecond1;
        private UITextBox IntervalListMin;
        private UILabel LblIntervalList;
        private UILabel uiLabel11;
        private UITextBox IntervalListMax;
        private UILabel uiLabel7;
        private UITextBox IntervalNextPageMax;
        private UILabel LblSecond2;
        private UITextBox IntervalNextPageMin;
        private UILabel LblIntervalNextPage;
        private UILabel uiLabel1;
        private UITextBox IntervalDetailMax;
        private UILabel LblSecond3;
        private UITextBox IntervalDetailMin;
        private UILabel LblIntervalDetail;
        private UISymbolButton BtnReset;
        private UITextBox Password;
        private UILabel LblPassword;
        private UITextBox Username;
        private UILabel LblUsername;
        private UILabel LblLogin;
        private UILabel LblInterval;
        private UILabel LblOptions;
        private UICheckBox IsSaveOnlyHasPhone;
        private UILabel FilterPhoneInitialInfo;
        private UITextBox FilterPhoneInitial;
        private UILabel LblPhoneFormat;
        private UILabel LblFilterPhoneInitial;
        private UIComboBox PhoneFormat;

        /// <summary>
        /// Events are attached after every control exists, so the property values set above raise
        /// none of these handlers; btnOK comes from the UIEditForm base.
        /// </summary>
        private void InitializeComponent()
        {
            TabOptions = new TabPage();
            TabOptions.Controls.AddRange(new Control[]
            {
                LblLogin = new UILabel { Left = 15, Top = 15 },
                LblUsername = new UILabel { Left = 30, Top = 45 },
                Username = new UITextBox { Left = 170, Top = 42, Width = 220 },
                LblPassword = new UILabel { Left = 30, Top = 75 },
                Password = new UITextBox { Left = 170, Top = 72, Width = 220, PasswordChar = '*' },
                LblOptions = new UILabel { Left = 15, Top = 110 },
                IsSaveOnlyHasPhone = new UICheckBox { Left = 30, Top = 135, AutoSize = true },
                LblPhoneFormat = new UILabel { Left = 30, Top = 168, Text = "Phone format" },
                PhoneFormat = new UIComboBox { Left = 170, Top = 165, Width = 220, DropDownStyle = ComboBoxStyle.DropDownList },
                LblFilterPhoneInitial = new UILabel { Left = 30, Top = 198, Text = "Phone initials" },
                FilterPhoneInitial = new UITextBox { Left = 170, Top = 195, Width = 220 },
                FilterPhoneInitialInfo = new UILabel { Left = 170, Top = 222 },
                LblInterval = new UILabel { Left = 15, Top = 255 },
                LblIntervalList = new UILabel { Left = 30, Top = 285 },
                IntervalListMin = new UITextBox { Left = 170, Top = 282, Width = 50 },
                uiLabel11 = new UILabel { Left = 225, Top = 285, Text = "-" },
                IntervalListMax = new UITextBox { Left = 245, Top = 282, Width = 50 },
                LblSecond1 = new UILabel { Left = 300, Top = 285 },
                LblIntervalNextPage = new UILabel { Left = 30, Top = 315 },
                IntervalNextPageMin = new UITextBox { Left = 170, Top = 312, Width = 50 },
                uiLabel7 = new UILabel { Left = 225, Top = 315, Text = "-" },
                IntervalNextPageMax = new UITextBox { Left = 245, Top = 312, Width = 50 },
                LblSecond2 = new UILabel { Left = 300, Top = 315 },
                LblIntervalDetail = new UILabel { Left = 30, Top = 345 },
                IntervalDetailMin = new UITextBox { Left = 170, Top = 342, Width = 50 },
                uiLabel1 = new UILabel { Left = 225, Top = 345, Text = "-" },
                IntervalDetailMax = new UITextBox { Left = 245, Top = 342, Width = 50 },
                LblSecond3 = new UILabel { Left = 300, Top = 345 },
                BtnReset = new UISymbolButton { Left = 170, Top = 380, AutoSize = true }
            });
            PhoneFormat.Items.AddRange(new object[] { "99112233", "+976 99112233", "+97699112233" });
            TabFilters = new TabPage();
            TabFilters.Controls.AddRange(new Control[]
            {
                LblFilterUrls = new UILabel { Left = 15, Top = 15 },
                FilterUrls = new UITextBox { Left = 15, Top = 40, Size = new Size(440, 330), Multiline = true, ScrollBars = ScrollBars.Vertical }
            });
            Tab1 = new UITabControl { Dock = DockStyle.Fill };
            Tab1.TabPages.AddRange(new[] { TabOptions, TabFilters });
            Controls.Add(Tab1);
            Tab1.BringToFront();
            ClientSize = new Size(480, 480);
            Load += FrmIndonetworkCoIdSetting_Load;
            PhoneFormat.SelectedIndexChanged += PhoneFormat_SelectedIndexChanged;
            FilterPhoneInitial.TextChanged += FilterPhoneInitial_TextChanged;
            IsSaveOnlyHasPhone.CheckedChanged += IsSaveOnlyHasPhone_CheckedChanged;
            BtnReset.Click += BtnReset_Click;
            btnOK.Click += btnOK_Click;
        }

        public FrmIndonetworkCoIdSetting(AppSession session)
        {
            // Must run first so the tab pages and labels exist before they are coloured and
            // translated.
            InitializeComponent();
            Session = session;

            TabOptions.BackColor = this.BackColor;
            TabFilters.BackColor = this.BackColor;

            // Adds the form to App.TranslateForms and applies the current UI texts once here.
            App.TranslateForms.Add(this);
            TranslateForm();
        }
        private void PhoneFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
            // Written before the SdhInit check, so a selection made by the initial SetCfg also
            // reaches the config.
            Session.Config.PhoneFormat = PhoneFormat.Text;
            if (SdhInit) SetFilterPhoneInitial();
        }

		private void FrmIndonetworkCoIdSetting_Load(object sender, EventArgs e)
        {
            // Order matters: controls get their final values, the flag goes up, then the hint is
            // built from those values.
            SetCfg(Session.Config);
            SdhInit = true;
            SetFilterPhoneInitial();
        }

        private void BtnReset_Click(object sender, EventArgs e)
        {
            // Fills only the controls; the config changes through the handlers this raises, or
            // fully when OK is clicked.
            SetCfg(new AppSettings());
        }

        private void IsSaveOnlyHasPhone_CheckedChanged(object sender, EventArgs e)
        {
            Session.Config.IsSaveOnlyHasPhone = IsSaveOnlyHasPhone.Checked;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Stage marker (2 after the phone fields, 3 before parsing) that is included in the
            // debug message on failure.
            int x = 0;
            try
            {
                Session.Config.PhoneFormat = PhoneFormat.Text;
                Session.Config.FilterPhoneInitial = FilterPhoneInitial.Text;

                x = 2;
                if (IntervalListMin.Text == "뒗") IntervalListMin.Text = "䯄";
                if (IntervalListMax.Text == "㡑") IntervalListMax.Text = "\uF196";

                if (IntervalNextPageMin.Text == "謗") IntervalNextPageMin.Text = "\uAAC9";
                if (IntervalNextPageMax.Text == "⑱") IntervalNextPageMax.Text = "\uE89B";

                if (IntervalDetailMin.Text == "ꅖ") IntervalDetailMin.Text = "곰";
                if (IntervalDetailMax.Text == "펒") IntervalDetailMax.Text = "煎";

                if (FilterUrls.Text.Right(1) == "\uE382")
                    FilterUrls.Text = FilterUrls.Text.Left(FilterUrls.Text.Length - 1);

                x = 3;
                // Parses all six boxes first and discards the results, so a non-numeric or empty
                // box throws before Username, Password or any interval is assigned; for example
                // "abc" in IntervalDetailMax leaves every interval unchanged, although the phone
                // fields above were already written.
                Array.ForEach(new[] { IntervalListMin, IntervalListMax, IntervalNextPageMin, IntervalNextPageMax, IntervalDetailMin, IntervalDetailMax }, t => Convert.ToInt32(t.Text));
                Session.Config.Username = Username.Text;
                // Stored encrypted; SetCfg reverses this with DecryptRSA when the form is filled.
                Session.Config.Password = Password.Text.EncryptRSA("");
                
                Session.Config.IsSaveOnlyHasPhone = IsSaveOnlyHasPhone.Checked;
                Session.Config.IntervalListMin = Convert.ToInt32(IntervalListMin.Text);
                Session.Config.IntervalListMax = Convert.ToInt32(IntervalListMax.Text);
                Session.Config.IntervalNextPageMin = Convert.ToInt32(IntervalNextPageMin.Text);
                Session.Config.IntervalNextPageMax = Convert.ToInt32(IntervalNextPageMax.Text);
                Session.Config.IntervalDetailMin = Convert.ToInt32(IntervalDetailMin.Text);
                Session.Config.IntervalDetailMax = Convert.ToInt32(IntervalDetailMax.Text);
                Session.Config.FilterUrls = FilterUrls.Text;
                Session.LastUpdate = DateTime.UtcNow;
            }
            catch (Exception ex)
            {
                App.Debug($"BtnOk_Click ({x}): {ex.Message}", "Eror");
                // Resetting DialogResult keeps the dialog open so the user can correct the input
                // after the message.
                DialogResult = DialogResult.None;
                MessageBox.Show(ex.Message);
            }
        }

        private void FilterPhoneInitial_TextChanged(object sender, EventArgs e)
        {
            if (SdhInit) SetFilterPhoneInitial();
        }

		/// <summary>
		/// Password is cleared first so that an empty stored password leaves the box empty instead
		/// of keeping earlier text.
		/// </summary>
		public void SetCfg(AppSettings cfg)
        {
            Username.Text = cfg.Username;
            Password.Text = "";
            FilterPhoneInitial.Text = cfg.FilterPhoneInitial;

            // FindStringExact returns -1 for a value not among the three items, which leaves no
            // format selected.
            PhoneFormat.SelectedIndex = PhoneFormat.FindStringExact(cfg.PhoneFormat);
			if (!String.IsNullOrEmpty(cfg.Password))
				Password.Text = cfg.Password.DecryptRSA("");

			IsSaveOnlyHasPhone.Checked = cfg.IsSaveOnlyHasPhone;
            IntervalListMin.Text = $"{cfg.IntervalListMin}";
            IntervalListMax.Text = $"{cfg.IntervalListMax}";
            IntervalNextPageMin.Text = $"{cfg.IntervalNextPageMin}";
            IntervalNextPageMax.Text = $"{cfg.IntervalNextPageMax}";
            IntervalDetailMin.Text = $"{cfg.IntervalDetailMin}";
            IntervalDetailMax.Text = $"{cfg.IntervalDetailMax}";
            FilterUrls.Text = cfg.FilterUrls;
        }

        public void TranslateForm()
        {
            // Labels take their text from the current UiTextConfig; the Options text is reused for
            // the window title, the tab and the section label.
            var cfgCT = BaseConfig<UiTextConfig>.Current;

            Text = cfgCT.Options;
            TabOptions.Text = cfgCT.Options;
            TabFilters.Text = cfgCT.Filters;
            LblLogin.Text = cfgCT.Login;
            LblUsername.Text = cfgCT.Username;
            LblPassword.Text = cfgCT.Password;
            LblOptions.Text = cfgCT.Options;
            IsSaveOnlyHasPhone.Text = cfgCT.IsSaveOnlyHasPhone;
            LblInterval.Text = cfgCT.Interval;
            LblIntervalList.Text = cfgCT.GetList;
            LblIntervalNextPage.Text = cfgCT.NextPage;
            LblIntervalDetail.Text = cfgCT.GetDetail;
            LblSecond1.Text = cfgCT.Seconds;
            LblSecond2.Text = cfgCT.Seconds;
            LblSecond3.Text = cfgCT.Seconds;
            LblFilterUrls.Text = cfgCT.FilterBlockedUrls;
            BtnReset.Text = cfgCT.ResetDefault;
        }

        /// <summary>
        /// Cleans the initials text and saves it to the config, then turns each entry between
        /// separators into prefix + entry + "*", the prefix being the part of the phone format
        /// between two markers; with prefix P and entries A and B the mask holds "PA*" and "PB*"
        /// joined by the separator.
        /// </summary>
        public void SetFilterPhoneInitial()
        {
            string mask = "";
			int x = -4;
			try
            {
                FilterPhoneInitial.Text = FilterPhoneInitial.Text.Replace("\uE30D", "");
                Session.Config.FilterPhoneInitial = FilterPhoneInitial.Text;

                // The mask stays empty when either the format or the initials are empty.
                if (!String.IsNullOrEmpty(PhoneFormat.Text) && !String.IsNullOrEmpty(FilterPhoneInitial.Text))
                {
					string s = PhoneFormat.Text.GetBetween("⾷", "閃");
                    if (!String.IsNullOrEmpty(FilterPhoneInitial.Text))
                    {
                        string[] arr = FilterPhoneInitial.Text.Split("鞤", StringSplitOptions.None);
                        List<string> arrs = new List<string>();
                        foreach (var n in arr)
                        {
                            arrs.Add(s + n + "*");
                        }
                        mask = string.Join("。", arrs);
                    }
                }
            }
            catch (Exception ex)
            {
                App.Debug($"FilterPhoneInitial_TextChanged ({x}): {ex.Message}", "Eror");
            }

            // Runs even after a caught exception, so the label still shows the translated
            // PhoneInitial text, with an empty mask.
            FilterPhoneInitialInfo.Text = mask + "\uE540\uE54E" + BaseConfig<UiTextConfig>.Current.PhoneInitial;
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose call, not during
            // finalization.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
