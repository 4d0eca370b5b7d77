// Stand-in for the SunnyUI controls (not served by NuGet): each is the Windows Forms control it looks like.
using System.Windows.Forms;

namespace Sunny.UI
{
    public class UIForm : Form { }

    public class UIEditForm : UIForm
    {
        protected UISymbolButton btnOK = new UISymbolButton { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };

        public UIEditForm()
        {
            Controls.Add(btnOK);
        }
    }

    public class UISymbolButton : Button { }
    public class UILabel : Label { public UILabel() { AutoSize = true; } }
    public class UITextBox : TextBox { }
    public class UICheckBox : CheckBox { }
    public class UIComboBox : ComboBox { }
    public class UITabControl : TabControl { }
    public class UIProcessBar : ProgressBar { }
    public class UIIntegerUpDown : NumericUpDown { }
    public class UIDataGridView : DataGridView { }
}
