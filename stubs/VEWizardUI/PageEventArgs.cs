// Small replacement for the VEWizardUI wizard control library, written from how ExportForms uses it.
using System;

namespace VEWizardUI.Wizard
{
    /// <summary>
    /// 页面关闭事件参数：Page 为向导将要显示的页面，处理函数可改为其他页面，或改为当前页面以停留
    /// </summary>
    public class PageEventArgs : EventArgs
    {
        public WizardPage Page { get; set; }
    }
}
