/*
 * A modal dialog that lists, for each level name passed in, the distinct non-empty values the
 * property assemblies hold at that level's position in PropertyLevel.LevelName, lets the user type
 * a new name beside each value, and on OK stores the typed names in comdata.dicUserSelectProp,
 * keyed by level name and then by old value. Cancel closes it without touching comdata.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RevitExporter._04_Data;

namespace RevitExportUSX.Winders
{
    /// <summary>
    /// 值域映射：为各分级属性的值设置新的名称，确定后记录在 comdata.dicUserSelectProp 中
    /// </summary>
    public class tablefieldmap : Form
    {
        private CommonData comdata = null;
        private DataGridView dataGridViewMap = new DataGridView();
        private Button btnOK = new Button();
        private Button btnCancel = new Button();

        public tablefieldmap(List<string> levels, CommonData comdata)
        {
            this.comdata = comdata;
            Text = "值域映射";
            ClientSize = new System.Drawing.Size(520, 400);
            StartPosition = FormStartPosition.CenterParent;

            dataGridViewMap.Location = new System.Drawing.Point(12, 12);
            dataGridViewMap.Size = new System.Drawing.Size(496, 340);
            dataGridViewMap.AllowUserToAddRows = false;
            dataGridViewMap.Columns.Add("PropName", "属性");
            dataGridViewMap.Columns.Add("PropValue", "属性值");
            dataGridViewMap.Columns.Add("NewName", "新名称");
            dataGridViewMap.Columns[0].ReadOnly = true;
            dataGridViewMap.Columns[1].ReadOnly = true;
            btnOK.Text = "确定";
            btnOK.Location = new System.Drawing.Point(340, 362);
            btnOK.Click += btnOK_Click;
            btnCancel.Text = "取消";
            btnCancel.Location = new System.Drawing.Point(430, 362);
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.Add(dataGridViewMap);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            CancelButton = btnCancel;

            //每个分级属性列出其不重复的属性值
            foreach (string name in levels)
            {
                // A name absent from LevelName gives -1, and the check below then skips every
                // assembly, so that level gets no rows; an assembly with too few words for the
                // index is skipped as well.
                int index = PropertyLevel.LevelName.IndexOf(name);
                // Made fresh for each level, so a value found under two levels gives two rows,
                // while repeats within one level are dropped in first-seen order. Example: two
                // assemblies and three levels with two different values each give six rows.
                List<string> values = new List<string>();
                foreach (PropAssembly propassembly in comdata.m_propAssemblySet)
                {
                    if (index < 0 || propassembly.m_surPropWords.Count <= index)
                    {
                        continue;
                    }
                    string value = propassembly.m_surPropWords[index];
                    if (!string.IsNullOrEmpty(value) && !values.Contains(value))
                    {
                        values.Add(value);
                        dataGridViewMap.Rows.Add(name, value, "");
                    }
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Commits a cell that is still being edited; otherwise the name typed last would still
            // sit in the editor and not in the cell's Value.
            dataGridViewMap.EndEdit();
            foreach (DataGridViewRow row in dataGridViewMap.Rows)
            {
                // Blank or non-string cells are skipped, so values left unnamed add no entry.
                string newName = row.Cells[2].Value as string;
                if (string.IsNullOrEmpty(newName))
                {
                    continue;
                }
                string name = row.Cells[0].Value.ToString();
                if (!comdata.dicUserSelectProp.ContainsKey(name))
                {
                    comdata.dicUserSelectProp.Add(name, new Dictionary<string, string>());
                }
                // Only adds or overwrites: entries stored by an earlier OK for other values stay
                // in the dictionary.
                comdata.dicUserSelectProp[name][row.Cells[1].Value.ToString()] = newName;
            }
            // Setting DialogResult on a modal form closes it.
            DialogResult = DialogResult.OK;
        }
    }
}
