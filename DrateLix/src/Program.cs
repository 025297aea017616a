/*
 * Sets up the program and starts it. Initialize registers the RVOS device factory and its view
 * factory and applies the saved language before Main creates the main window.
 */
using System;
using System.Windows.Forms;
using Dratara.Infrastructure.Device;
using Dratara.Infrastructure.Device.RVOS;
using Dratara.Vdm.Presentation.Core;
using DrateLix.Devices;

namespace DrateLix
{
    public static class Program
    {
        /// <summary>
        /// Registers the device and view factories and applies the saved language.
        /// </summary>
        public static void Initialize()
        {
            var rvos = new RVOSDrataraDeviceFactory();
            DrataraDeviceFactories.Instance.Register(rvos);
            // The view factory is keyed by the device factory's FullName, so GetFactory with that
            // name finds it. Registering the same name again replaces the earlier factory.
            DrataraDeviceViewFactories.Instance.Register(rvos.Info.FullName, new RVOSDeviceViewFactory());
            // The culture is changed before MainForm is constructed, so the window reads its
            // resources in the saved language.
            DrataraCulture.Instace.ChangeCulture(ConfigurationWrapper.GetLanguage());
        }

        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Initialize();
            Application.Run(new MainForm());
        }
    }
}
