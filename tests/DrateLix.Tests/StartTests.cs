/*
 * Checks the main window at start: a device selector opens over it with RVOS chosen, and after it
 * closes the menus read in English, the status bar reports no device, and there is no current
 * device.
 */
using System.Linq;
using Dratara.Infrastructure.Device;
using Xunit;

namespace DrateLix.Tests
{
    [Collection("UI")]
    public class StartTests
    {
        [Fact]
        public void StartsWithMenusDisconnectedStatusAndTheSelectorOverTheWindow()
        {
            Ui.Run(() =>
            {
                var main = Ui.StartMainForm(selector =>
                {
                    Assert.Equal("RVOS", selector.SelectedDeviceName);
                    selector.Close();
                });

                Assert.Equal(new[] { "File", "Device", "Tools", "About" }, Ui.MenuTexts(main));
                Assert.Equal(new[] { "Device: none", "Signature: none", "State: disconnected" }, Ui.StatusTexts(main));
                Assert.Null(CurrentConnection.Instance.CurrentDevice);
            });
        }
    }
}
