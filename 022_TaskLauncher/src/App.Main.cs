using System;

namespace TaskLauncher
{
    public partial class App
    {
        /// <summary>
        /// App.xaml is not compiled (it sets nothing), so the entry point is written here.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            new App().Run();
        }
    }
}
