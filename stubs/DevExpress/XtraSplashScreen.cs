// Stand-in for DevExpress (stubs/DevExpress): the splash screen manager that shows a wait form
// over its parent while work goes on.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraWaitForm
{
    public class WaitForm : Form
    {
        public WaitForm()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        public virtual void SetCaption(string caption) { }

        public virtual void SetDescription(string description) { }
    }
}

namespace DevExpress.XtraSplashScreen
{
    public class SplashScreenManager
    {
        private readonly XtraWaitForm.WaitForm _form;

        private SplashScreenManager(XtraWaitForm.WaitForm form) { _form = form; }

        public static SplashScreenManager Default { get; private set; }

        public bool IsSplashFormVisible => _form.Visible;

        /// <summary>The wait form shown, if any.</summary>
        public XtraWaitForm.WaitForm WaitForm => _form;

        public static void ShowForm(Form parentForm, Type splashFormType, bool useFadeIn, bool useFadeOut)
        {
            CloseForm();
            // useFadeIn and useFadeOut are ignored here, and the form runs on the calling thread,
            // so it repaints only on Refresh, whereas DevExpress fades it and runs it on its own
            // thread.
            var form = (XtraWaitForm.WaitForm)Activator.CreateInstance(splashFormType);
            if (parentForm != null && parentForm.Visible)
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new System.Drawing.Point(parentForm.Left + (parentForm.Width - form.Width) / 2, parentForm.Top + (parentForm.Height - form.Height) / 2);
                form.Show(parentForm);
            }
            else
            {
                form.Show();
            }
            form.Refresh();
            Default = new SplashScreenManager(form);
        }

        public static void CloseForm()
        {
            if (Default == null) return;
            Default._form.Close();
            Default._form.Dispose();
            Default = null;
        }

        public void SetWaitFormCaption(string caption) { _form.SetCaption(caption); _form.Refresh(); }

        public void SetWaitFormDescription(string description) { _form.SetDescription(description); _form.Refresh(); }
    }
}
