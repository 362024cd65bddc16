/*
 * Form with no control box or icon, showing one resource-configured label.
 */
using System.Windows.Forms;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.ValraTro
{
    public partial class ProgressForm : Form
    {
        public ProgressForm()
        {
            InitializeComponent();
        }
    }
}
