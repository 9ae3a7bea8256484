// Stand-in for XFrame.Win of the XFrame framework: the base form and the input/output property
// extender that the designer code of src/ calls.
using System.Collections.Generic;
using System.Windows.Forms;
using XFrame.Win.Controls;

namespace XFrame.Win.Controls
{
    public class IOProperty
    {
    }

    public class IOPropertyProvider
    {
        private readonly Dictionary<Control, IOProperty> _properties = new Dictionary<Control, IOProperty>();

        public void SetIOProperty(Control control, IOProperty property)
        {
            _properties[control] = property;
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
