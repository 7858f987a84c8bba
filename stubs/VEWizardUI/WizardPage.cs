// Small replacement for the VEWizardUI wizard control library, written from how ExportForms uses it.
using System;
using System.Windows.Forms;

namespace VEWizardUI.Wizard
{
    /// <summary>
    /// 向导页面
    /// </summary>
    public class WizardPage : Panel
    {
        public event EventHandler<PageEventArgs> CloseFromNext;
        public event EventHandler<PageEventArgs> CloseFromBack;
        public event EventHandler ShowFromNext;
        public event EventHandler ShowFromBack;

        internal void OnCloseFromNext(PageEventArgs e)
        {
            CloseFromNext?.Invoke(this, e);
        }

        internal void OnCloseFromBack(PageEventArgs e)
        {
            CloseFromBack?.Invoke(this, e);
        }

        internal void OnShowFromNext()
        {
            ShowFromNext?.Invoke(this, EventArgs.Empty);
        }

        internal void OnShowFromBack()
        {
            ShowFromBack?.Invoke(this, EventArgs.Empty);
        }
    }
}
