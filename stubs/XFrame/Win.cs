// Stand-in for XFrame.Win of the XFrame framework: the base form and the input/output property
// extender that the designer code of src/ calls.
using System.Windows.Forms;
using XFrame.Win.Controls;

namespace XFrame.Win.Controls
{
    public class IOProperty
    {
    }

    public class IOPropertyProvider
    {
        // No member of IOProperty is read here, so nothing is kept.
        public void SetIOProperty(Control control, IOProperty property)
        {
        }
    }
}

namespace XFrame.Win.Forms
{
    public class BaseForm : Form
    {
        protected ErrorProvider _ep = new ErrorProvider();

        protected IOPropertyProvider _iop = new IOPropertyProvider();
    }
}
