using System.Windows;

namespace IC_R75
{
    public partial class App : System.Windows.Application
    {
    }
}
