using System.Windows;

namespace VelleNia
{
    public partial class App : Application
    {
    }
}
