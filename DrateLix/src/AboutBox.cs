using DevExpress.XtraEditors;
using Dratara.Infrastructure.Utils.Extensions;
using Dratara.Infrastructure.Utils.Helpers;
using Dratara.Presentation.WindowsForms.Common;
using Dratara.Vdm.Presentation.Core;
using DrateLix.Properties;
using System;
using System.Windows.Forms;
using NLog;

namespace DrateLix
{
    internal partial class AboutBox : XtraForm, ICultureInfo
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public AboutBox()
        {
            InitializeComponent();
            // Pairs with UnregisterObserver in AboutBoxFormClosing; without that call the subject
            // would keep a reference to a closed form.
            DrataraCultureSubject.Instace.RegisterObserver(this);
        }

        public void UpdateResource()
        {
            // A failure is only logged, so controls set before the failing line keep their new
            // text and the rest keep their designer text.
            try
            {
                Text = Resources.AboutViewLocalization.CaptionForm;
                AssemblyInfoHelper assemblyInfoHelper = new(System.Reflection.Assembly.GetExecutingAssembly());
                lblAppName.Text = assemblyInfoHelper.Product;
                lblProductVersion.Text = "v{0}".FormatWith(assemblyInfoHelper.AssemblyVersion);
                lblCompanyName.Text = assemblyInfoHelper.Company;
                lblCopyright.Text = assemblyInfoHelper.Copyright;
                pictureEdit.Image = Properties.Resources.dratelix_logo;
                linkOpenSourceLicenses.Text = Resources.AboutViewLocalization.LinkAboutOpenSourceLicenses;
                // The href markup makes the label render a link whose target reaches
                // linkCompanyWebsite_HyperlinkClick as e.Link.
                linkCompanyWebsite.Text = "<href=https://www.dratara.example>dratara.example</href>";

            }
            catch (Exception exception)
            {
                _logger.Error(exception.Message);
            }
        }

        private void AboutBoxLoad(object sender, EventArgs e)
        {
            UpdateResource();
        }


        private void AboutBoxFormClosing(object sender, FormClosingEventArgs e)
        {
            DrataraCultureSubject.Instace.UnregisterObserver(this);
        }
        
        private void linkOpenSourceLicenses_Click(object sender, EventArgs e)
        {
            // The licence file is looked up in Licenses\open source under the application's base
            // directory.
            var frm = new OpenSourceLicensesView($@"{AppContext.BaseDirectory}\Licenses\open source\VDMOpenSourceLicenses.rtf")
            {
                Text = Resources.AboutViewLocalization.OpenSourceLicensesFormCaption,
                CloseButtonCaption = Resources.AboutViewLocalization.OpenSourceLicensesCloseButtonCaption,
                StartPosition = FormStartPosition.CenterParent
            };
            // ShowDialog blocks until the viewer closes, and a modally shown form is not disposed
            // on close, hence the explicit Dispose.
            frm.ShowDialog(this);
            frm.Dispose();
        }

        private void linkCompanyWebsite_HyperlinkClick(object sender, DevExpress.Utils.HyperlinkClickEventArgs e)
        {
            linkCompanyWebsite.LinkVisited = true;
            // The shell opens the link in the browser; a system that cannot open it is logged.
            try
            {
                // UseShellExecute lets the shell hand the URL to the default browser instead of
                // trying to run it as an executable.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Link) { UseShellExecute = true });
            }
            catch (Exception exception)
            {
                _logger.Error(exception.Message);
            }
        }
    }
}
