/*
 * Shows a window with an animated status image while a worker thread picks a local port, starts a
 * web host serving the interface folder on that port and opens that address. The port comes from
 * saved settings when something still answers on it; otherwise a new random port is chosen and
 * saved. The window then closes itself through its dispatcher, whether the launch worked or not.
 */
using Automation.Foundation;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;

namespace StartInterface
{
    public class App : System.Windows.Application
    {
        /// <summary>
        /// Run opens MainWindow.xaml because of this relative StartupUri, so this must be called
        /// before Run.
        /// </summary>
        public void InitializeComponent()
        {
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
        }

        [System.STAThreadAttribute()]
        public static void Main()
        {
            StartInterface.App app = new StartInterface.App();
            app.InitializeComponent();
            app.Run();
        }
    }

	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			this.InitializeComponent();

			
            animatedImage.UriSource = new Uri("pack://application:,,,/Design/images/status_anim.gif", UriKind.RelativeOrAbsolute);			
			// Runs the startup work off the UI thread so the window can keep showing its animation
			// meanwhile.
			new Thread(() => { this.StartInterface(); }).Start();
        }

        private void StartInterface()
        {			
			// Points Environment.CurrentDirectory at the application folder, so the web host and
			// interface paths built below resolve there.
			System.IO.Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
			var settingsService = new SettingsService();
            var devInterface = settingsService.Load<DevInterface>();
            var generator = new Random();
            int port;
            if (devInterface.port == 0)
            {
                // Next excludes its upper bound, so the port falls between 10000 and 31999.
                port = generator.Next(10000, 32000);
                settingsService.Save(new DevInterface { port = port });
            }
            else
            {
                port = devInterface.port;
                var webhost = WebRequest.Create($"http://localhost:{port}");
                WebResponse response;
                try
                {
                    // GetResponse throws WebException when nothing answers; any WebException
                    // leaves response null, which leads to a new port.
                    response = webhost.GetResponse();
                }
                catch (WebException)
                {
                    response = null;
                }
                response?.Close();

                if (response is null)
                {
                    port = generator.Next(10000, 32000);
                    settingsService.Save(new DevInterface { port = port });
                }
            }

            try
            {
                var url = $"http://localhost:{port}";
                var dir = Environment.CurrentDirectory;
                Process process = new Process();
                process.StartInfo.FileName = dir + @"\Resources\Webhost\CassiniDev4-console.exe";
                process.StartInfo.Arguments = $@"/a:""{dir + @"\interface"}"" /pm:Specific /p:{port}";
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                // Disposing frees only this handle; the web host process keeps running.
                process.Dispose();
                Process.Start(url)?.Dispose();
            }
            catch(Exception ex)
            {
                // The window has no console: the user is told before it closes.
                MessageBox.Show("The web interface could not be started: " + ex.Message);
            }
            finally
            {
                // Close must run on the UI thread, and calling it from finally closes the window
                // after success or failure.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    Close();
                }));
            }			
        }
    }
}
