// Small replacement for the VEWizardUI wizard control library, written from how ExportForms uses it.
using System.Drawing;
using System.Windows.Forms;

namespace VEWizardUI.Wizard
{
    /// <summary>
    /// 向导页眉：显示标题和说明
    /// </summary>
    public class Header : Panel
    {
        private Label m_title = new Label();
        private Label m_description = new Label();

        public Header()
        {
            BackColor = Color.White;
            m_title.Font = new Font(Font, FontStyle.Bold);
            m_title.Location = new Point(12, 8);
            m_title.Size = new Size(600, 20);
            m_description.Location = new Point(24, 30);
            m_description.Size = new Size(600, 30);
            Controls.Add(m_title);
            Controls.Add(m_description);
        }

        public string Title
        {
            get { return m_title.Text; }
            set { m_title.Text = value; }
        }

        public string Description
        {
            get { return m_description.Text; }
            set { m_description.Text = value; }
        }
    }
}
