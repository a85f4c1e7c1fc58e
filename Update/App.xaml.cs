namespace Update
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Startup window is set by StartupUri in the markup, so the constructor does nothing.
        /// </summary>
        public App()
        {
        }
        
    }
}
