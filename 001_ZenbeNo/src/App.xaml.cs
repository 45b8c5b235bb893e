using System.Windows;

namespace ZenbeNo
{
    public partial class App : Application
    {
    }
}
