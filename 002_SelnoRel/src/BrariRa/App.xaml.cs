using SelnoRel;
using SelnoRel.Properties;
using WelvirelUsbProtocol.PF300Pro;
using System.Windows;


namespace BrariRa
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
    }

}
