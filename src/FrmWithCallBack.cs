/*
 * A form type deriving from UIForm that adds no members of its own.
 */
using Sunny.UI;

namespace Obsalin
{
    public class FrmWithCallBack : UIForm
    {
    }
}
