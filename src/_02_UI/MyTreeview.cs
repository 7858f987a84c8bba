/*
 * Subclasses the WinForms TreeView so that window message 0x0203 gets a zero result and never
 * reaches the base handler, while all other messages pass through.
 */
using System;
using System.Windows.Forms;

namespace RevitExporter._02_UI
{
    /// <summary>
    /// 解决treeview双击节点出现闪烁现象的问题
    /// </summary>
    public class MyTreeview : TreeView 
    {
        public MyTreeview() : base()
        {

        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x0203)
            {
                m.Result = IntPtr.Zero;
            }
            else
            {
                base.WndProc(ref m);
            }
        }
    }
}
