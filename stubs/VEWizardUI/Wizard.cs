// Small replacement for the VEWizardUI wizard control library, written from how ExportForms uses it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VEWizardUI.Wizard
{
    /// <summary>
    /// 向导：按添加顺序保存页面，每次显示一页，带上一步、下一步、取消按钮
    /// </summary>
    public class Wizard : UserControl
    {
        private List<WizardPage> m_pages = new List<WizardPage>();
        private WizardPage m_current = null;
        private Button m_back = new Button();
        private Button m_next = new Button();
        private Button m_cancel = new Button();

        public Wizard()
        {
            Panel buttons = new Panel();
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 40;
            m_back.Text = "< 上一步";
            m_back.Location = new Point(10, 8);
            m_next.Text = "下一步 >";
            m_next.Location = new Point(90, 8);
            m_cancel.Text = "取消";
            m_cancel.Location = new Point(180, 8);
            m_back.Click += Back_Click;
            m_next.Click += Next_Click;
            m_cancel.Click += Cancel_Click;
            buttons.Controls.Add(m_back);
            buttons.Controls.Add(m_next);
            buttons.Controls.Add(m_cancel);
            Controls.Add(buttons);
        }

        public bool NextEnabled
        {
            get { return m_next.Enabled; }
            set { m_next.Enabled = value; }
        }

        public Button NextButton
        {
            get { return m_next; }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            WizardPage page = e.Control as WizardPage;
            if (page != null)
            {
                m_pages.Add(page);
                page.Dock = DockStyle.Fill;
                page.Visible = false;
                page.BringToFront();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (m_pages.Count > 0)
            {
                ShowPage(m_pages[0], true);
            }
        }

        private void ShowPage(WizardPage page, bool fromNext)
        {
            if (m_current != null)
            {
                m_current.Visible = false;
            }
            m_current = page;
            page.Visible = true;
            m_back.Enabled = m_pages.IndexOf(page) > 0;
            NextEnabled = true;
            if (fromNext)
            {
                page.OnShowFromNext();
            }
            else
            {
                page.OnShowFromBack();
            }
        }

        private void Next_Click(object sender, EventArgs e)
        {
            int index = m_pages.IndexOf(m_current);
            PageEventArgs args = new PageEventArgs();
            args.Page = index + 1 < m_pages.Count ? m_pages[index + 1] : null;
            m_current.OnCloseFromNext(args);
            if (args.Page != null && args.Page != m_current)
            {
                ShowPage(args.Page, true);
            }
        }

        private void Back_Click(object sender, EventArgs e)
        {
            int index = m_pages.IndexOf(m_current);
            PageEventArgs args = new PageEventArgs();
            args.Page = m_pages[index - 1];
            m_current.OnCloseFromBack(args);
            if (args.Page != null && args.Page != m_current)
            {
                ShowPage(args.Page, false);
            }
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            Form form = FindForm();
            form.DialogResult = DialogResult.Cancel;
            form.Close();
        }
    }
}
