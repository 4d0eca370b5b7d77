using Sunny.UI;

namespace Obsalin
{
    public partial class FrmIndonetworkCoIdSetting : UIEditForm
	{
	}
}
