using System.Windows;

namespace Environmental_DustTrak_Checkout
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
