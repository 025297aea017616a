using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Dratara.Infrastructure.Device;
using Dratara.Vdm.Presentation.Core.Localization;

namespace Dratara.Vdm.Presentation.Core
{
    /// <summary>A window that shows localized texts and redraws them when the language changes.</summary>
    public interface ICultureInfo
    {
        void UpdateResource();
    }

    /// <summary>The program's language; windows register to be told when it changes.</summary>
    public class DrataraCultureSubject
    {
        private readonly List<ICultureInfo> _observers = new List<ICultureInfo>();

        public static DrataraCultureSubject Instace { get; } = new DrataraCultureSubject();

        public CultureInfo Culture { get; private set; } = CultureInfo.CurrentUICulture;

        public void RegisterObserver(ICultureInfo observer)
        {
            lock (_observers)
                if (!_observers.Contains(observer)) _observers.Add(observer);
        }

        public void UnregisterObserver(ICultureInfo observer)
        {
            lock (_observers) _observers.Remove(observer);
        }

        /// <summary>Switches the language (e.g. "en", "sk") and tells every registered window.</summary>
        public void ChangeCulture(string name)
        {
            Culture = CultureInfo.GetCultureInfo(name);
            Thread.CurrentThread.CurrentUICulture = Culture;
            CultureInfo.DefaultThreadCurrentUICulture = Culture;

            ICultureInfo[] observers;
            lock (_observers) observers = _observers.ToArray();
            foreach (var observer in observers)
            {
                var window = observer as Control;
                if (window != null && window.IsDisposed)
                    continue;
                if (window != null && window.IsHandleCreated && window.InvokeRequired)
                    window.BeginInvoke(new Action(observer.UpdateResource));
                else
                    observer.UpdateResource();
            }
        }
    }

    public static class DrataraCulture
    {
        public static DrataraCultureSubject Instace => DrataraCultureSubject.Instace;

        /// <summary>The text of a label in front of a field: "Device" gives "Device:".</summary>
        public static string GetLabelText(string text) => text + ":";
    }

    /// <summary>A device view shown in the main window.</summary>
    public interface IBaseView
    {
    }

    /// <summary>The main window, as device views use it.</summary>
    public interface IDrataraDeviceViewHost
    {
        IBaseView CurrentView { get; }
        void ShowDocumentView(IBaseView view);
        DialogResult ShowDialogView(Form dialog);
        void ShowForm(Form form);
        void ShowWaitDialog(string caption, string description);
        void SetWaitDialogDescription(string description);
        void CloseWaitDialog();
        void ShowInfo(string text);
        void ShowWarning(string text);
        void ShowError(string text);
        void DisableToolsMenuItem(string name);
        void EnableToolsMenuItem(string name);
        void SetEnablementOfToolsMenuItem(string name, bool enabled);
    }

    public class HostViewProvider
    {
        public static HostViewProvider Instance { get; } = new HostViewProvider();

        public IDrataraDeviceViewHost Host { get; private set; }

        public void SetHost(IDrataraDeviceViewHost host) => Host = host;
    }

    /// <summary>What a device's views do when the main window connects it or closes.</summary>
    public interface IDrataraDeviceHostViewEventsHandler
    {
        void DeviceConnected();
        void HostClosed();
    }

    /// <summary>An editor of how to reach a device, shown in the device selector.</summary>
    public interface IConnectionParametersEdit
    {
        IConnectionParameters ConnectionParameters { get; }
    }

    public class DeviceMenuItem
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public Action Click { get; set; }
    }

    /// <summary>The menu a device adds to the main menu while it is connected.</summary>
    public class DeviceMenu
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public List<DeviceMenuItem> Items { get; } = new List<DeviceMenuItem>();
    }

    public interface IDrataraDeviceViewBuilder
    {
        DeviceMenu GetMenu();
    }

    public interface IDrataraDeviceViewFactory
    {
        IDrataraDeviceHostViewEventsHandler CreateHostViewEventsHandler();
        IDrataraDeviceViewBuilder CrateViewBuilder();
        IConnectionParametersEdit CreateConnectionParametersEdit(byte communicationChannel, string deviceFullName);
    }

    /// <summary>The device view factories the program registered, by the full name of their model.</summary>
    public class DrataraDeviceViewFactories
    {
        private readonly Dictionary<string, IDrataraDeviceViewFactory> _factories = new Dictionary<string, IDrataraDeviceViewFactory>();

        public static DrataraDeviceViewFactories Instance { get; } = new DrataraDeviceViewFactories();

        public void Register(string deviceFullName, IDrataraDeviceViewFactory factory) => _factories[deviceFullName] = factory;

        public IDrataraDeviceViewFactory GetFactory(string deviceFullName) =>
            _factories.TryGetValue(deviceFullName, out var factory) ? factory : throw new KeyNotFoundException($"No view factory for '{deviceFullName}'.");
    }

    public class SystemMenuItem
    {
        public SystemMenuItem(string name, string tag) { Name = name; Tag = tag; }
        public string Name { get; }
        public string Tag { get; }
    }

    /// <summary>The main menu's own submenus, by the names the main window gives them.</summary>
    public static class SystemMenuItems
    {
        public static readonly SystemMenuItem File = new SystemMenuItem("menuItemFile", "FILE");
        public static readonly SystemMenuItem Device = new SystemMenuItem("menuItemDevice", "DEVICE");
        public static readonly SystemMenuItem Tools = new SystemMenuItem("menuItemTools", "TOOLS");
        public static readonly SystemMenuItem About = new SystemMenuItem("menuItemAbout", "ABOUT");

        /// <summary>The tag of the items a device's menu adds.</summary>
        public const string DeviceMenuTag = "DEVICE_MENU";
    }

    /// <summary>Adds a device's menu to the main menu, after the Device submenu.</summary>
    public class MenuBuilder
    {
        private readonly BarManager _barManager;
        private readonly DeviceMenu _menu;

        public MenuBuilder(BarManager barManager, DeviceMenu menu)
        {
            _barManager = barManager;
            _menu = menu;
        }

        public void Build()
        {
            if (_menu == null) return;
            var subItem = new BarSubItem { Caption = _menu.Caption, Name = _menu.Name, Tag = SystemMenuItems.DeviceMenuTag };
            foreach (var menuItem in _menu.Items)
            {
                var button = new BarButtonItem { Caption = menuItem.Caption, Name = menuItem.Name, Tag = SystemMenuItems.DeviceMenuTag };
                var click = menuItem.Click;
                button.ItemClick += (s, e) => click?.Invoke();
                _barManager.Items.Add(button);
                subItem.ItemLinks.Add(button);
            }
            _barManager.Items.Add(subItem);

            var links = _barManager.MainMenu.ItemLinks;
            var device = links.Cast<BarItemLink>().ToList().FindIndex(link => link.Item.Name == SystemMenuItems.Device.Name);
            links.Insert(device + 1, subItem, false);
        }
    }

    /// <summary>Takes a device's menu out of the main menu again.</summary>
    public class MenuCleaner
    {
        private readonly BarManager _barManager;

        public MenuCleaner(BarManager barManager)
        {
            _barManager = barManager;
        }

        public void Clean()
        {
            foreach (var link in _barManager.MainMenu.ItemLinks.Cast<BarItemLink>().Where(l => SystemMenuItems.DeviceMenuTag.Equals(l.Item.Tag)).ToList())
                _barManager.MainMenu.ItemLinks.Remove(link);
            foreach (var item in _barManager.Items.Where(i => SystemMenuItems.DeviceMenuTag.Equals(i.Tag)).ToList())
                _barManager.Items.Remove(item);
        }
    }

    /// <summary>The configuration read from the connected device.</summary>
    public class CurrentConfiguration
    {
        public static CurrentConfiguration Instance { get; } = new CurrentConfiguration();

        public IConfiguration Original { get; set; }
    }

    /// <summary>The user's settings, kept across runs in a file of key=value lines.</summary>
    public static class ConfigurationWrapper
    {
        private const string LastSelectedDevice = "LastSelectedDevice", ShowRSMessage = "ShowRSCommunicationMessage", Language = "Language";

        /// <summary>By default user.config in the DrateLix folder of the user's application data.</summary>
        public static string SettingsFile { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DrateLix", "user.config");

        public static string GetLastSelectedDevice() => Get(LastSelectedDevice);

        public static void SetLastSelectedDevice(string device) => Set(LastSelectedDevice, device);

        public static bool ShouldShowRSCommunicationMessage() => Get(ShowRSMessage) != bool.FalseString;

        public static void SetShowRSCommunicationMessage(bool show) => Set(ShowRSMessage, show.ToString());

        /// <summary>The language's name, "en" unless another was chosen.</summary>
        public static string GetLanguage() => Get(Language) ?? "en";

        public static void SetLanguage(string language) => Set(Language, language);

        private static Dictionary<string, string> Read() =>
            File.Exists(SettingsFile)
                ? File.ReadAllLines(SettingsFile).Select(line => line.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).GroupBy(p => p[0]).ToDictionary(g => g.Key, g => g.Last()[1])
                : new Dictionary<string, string>();

        private static string Get(string key) => Read().TryGetValue(key, out var value) ? value : null;

        private static void Set(string key, string value)
        {
            var settings = Read();
            settings[key] = value ?? string.Empty;
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
            File.WriteAllLines(SettingsFile, settings.Select(p => p.Key + "=" + p.Value));
        }
    }
}

namespace Dratara.Vdm.Application.Enumerations
{
    public enum EnumType
    {
        CommunicationType
    }

    /// <summary>One value of an enumeration with its localized name.</summary>
    public class EnumItem
    {
        public EnumItem(object value, string name) { Value = value; Name = name; }
        public object Value { get; }
        public string Name { get; }
        public override string ToString() => Name;
    }

    public class EnumCache
    {
        public static EnumCache Instance { get; } = new EnumCache();

        /// <summary>The values of an enumeration, named in the current language.</summary>
        public IList<EnumItem> Items(EnumType type)
        {
            switch (type)
            {
                case EnumType.CommunicationType:
                    return Enum.GetValues(typeof(CommunicationChannelType)).Cast<CommunicationChannelType>()
                        .Select(channel => new EnumItem((byte)channel, MessegesLocalization.ResourceManager.GetString("CommunicationType" + channel, MessegesLocalization.Culture) ?? channel.ToString()))
                        .ToList();
                default:
                    throw new ArgumentOutOfRangeException(nameof(type));
            }
        }
    }
}
