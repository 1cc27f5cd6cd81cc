using System.Windows;

namespace BrariRa
{
    public partial class App : System.Windows.Application
    {
    }
}
