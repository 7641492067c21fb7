/*
 * WPF user control whose constructor only loads the content declared in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace Norvatec.FlowGate500.UserInterface.Navigation
{
    public partial class Breadcrumbs : UserControl
    {
        public Breadcrumbs()
        {
            InitializeComponent();
        }
    }

}
