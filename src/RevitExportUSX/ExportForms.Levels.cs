/*
 * Drives the property-classification page of the export wizard. It fills five level combo boxes
 * with property names, and for each chosen level it records the distinct values found at that
 * property's position in every PropAssembly's m_surPropWords. Each level-combo handler rebuilds
 * its entry in m_propertymap, clears a name already picked in another combo, and ends by calling
 * PageCategoryISCanNext to set the wizard's Next button. The relevance-combo handler instead
 * builds composite keys by joining values from several consecutive level combos with "_", locating
 * those combos through TabIndex arithmetic. Leaving the page forward turns the grid rows into
 * codes in dicSpatialSet and flags every category for export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RevitExporter._04_Data;

namespace RevitExportUSX
{
    public partial class ExportForms : Form
    {
        /// <summary>
        /// 导出属性分类
        /// </summary>
        private void PageCategory_CloseFromNext(object sender, VEWizardUI.Wizard.PageEventArgs e)
        {
            // The header text is switched to the naming-settings wording at the start of the
            // handler, before the row check below decides whether the wizard may move on.
            header.Title = "导出命名设置";
            header.Description = "请为导出的文件选择命名方式";
            // dicSpatialSet is cleared and rebuilt from scratch on every forward move, so rows
            // changed since an earlier visit leave no old codes behind.
            dicSpatialSet.Clear();
            int exportCount = 0;
            // Each grid row adds one code keyed by its cell 0 text. Cells 2 and 3 are read as
            // text, lowercased, trimmed and compared with "true", which gives 0 for true/true, 1
            // for true/false, 2 for false/true and 3 for false/false. For example, a row whose
            // cell 2 is "True" and cell 3 is " false" gets code 1. Only the first row with a given
            // key is stored; later rows with the same key are skipped.
            for (int m = 0; m < dataGridViewSpacitalSet.RowCount; m++)
            {
                // EditedFormattedValue returns the cell's current formatted value even while it is
                // being edited, so a tick the user has not yet committed still counts. The cast
                // expects that value to be a bool.
                if ((bool)dataGridViewSpacitalSet.Rows[m].Cells[1].EditedFormattedValue)
                {
                    exportCount++;
                }
                // The text comparison accepts any casing and surrounding spaces, such as "True" or
                // " true ".
                if (dataGridViewSpacitalSet.Rows[m].Cells[2].Value.ToString().ToLower().Trim().Equals("true"))
                {
                    if (dataGridViewSpacitalSet.Rows[m].Cells[3].Value.ToString().ToLower().Trim().Equals("true"))
                    {
                        if (!dicSpatialSet.Keys.Contains(dataGridViewSpacitalSet.Rows[m].Cells[0].Value.ToString()))
                        {
                            dicSpatialSet.Add(dataGridViewSpacitalSet.Rows[m].Cells[0].Value.ToString(), 0);
                        }
                    }
                    else
                    {
                        if (!dicSpatialSet.Keys.Contains(dataGridViewSpacitalSet.Rows[m].Cells[0].Value.ToString()))
                        {
                            dicSpatialSet.Add(dataGridViewSpacitalSet.Rows[m].Cells[0].Value.ToString(), 1);
                        }
                    }
                }
                else
                {
                    if (dataGridViewSpacitalSet.Rows[m].Cells[3].Value.ToString().ToLower().Trim().Equals("true"))
                    {
                        if (!dicSpatialSet.Keys.Contains(dataGridViewSpacitalSet.Rows[m].Cells[0].Value.ToString()))
                        {
                            dicSpatialSet.Add(dataGridViewSpacitalSet.Rows[m].Cells[0].Value.ToString(), 2);
                        }
                    }
                    else
                    {
                        if (!dicSpatialSet.Keys.Contains(dataGridViewSpacitalSet.Rows[m].Cells[0].Value.ToString()))
                        {
                            dicSpatialSet.Add(dataGridViewSpacitalSet.Rows[m].Cells[0].Value.ToString(), 3);
                        }
                    }
                }
            }
            // When no row in cell 1 is ticked, the wizard stays on PageCategory because e.Page is
            // set back to it. dicSpatialSet has already been rebuilt by this point.
            if (exportCount == 0)
            {
                System.Windows.Forms.MessageBox.Show("导出的模型不能为空！");
                e.Page = this.PageCategory;
                return;
            }
            else
            {
                //属性默认设置为导出
                foreach (CategoryInfo item in comdata.m_categoryInfo)
                {
                    // By default, every CategoryInfo is flagged for both USX and property export
                    // before the user reaches the screening page.
                    item.m_isUSXExport = true;
                    item.m_isPropertyExport = true;

                }
                // The forward destination is Pagepropertyscreen.
                e.Page = Pagepropertyscreen;


            }
        }
        void PageCategory_CloseFromBack(object sender, VEWizardUI.Wizard.PageEventArgs e)
        {
            // Going back resets BisFamily to false and sends the wizard to PageChoice.
            BisFamily = false;
            e.Page = PageChoice;
        }
        private void PageCategory_ShowFromNext(object sender, EventArgs e)
        {
            // Each time the page is shown, the five level combos are re-enabled.
            header.Title = "属性分类导出";
            header.Description = "请选择合适的导出分级";
            comboBoxLevel1.Enabled = true;
            comboBoxLevel2.Enabled = true;
            comboBoxLevel3.Enabled = true;
            comboBoxLevel4.Enabled = true;
            comboBoxLevel5.Enabled = true;
            // The combos are filled only when all five are empty, so coming back to this page
            // keeps the earlier items and selections.
            if (comboBoxLevel1.Items.Count <= 0 && comboBoxLevel2.Items.Count <= 0 && comboBoxLevel3.Items.Count <= 0 && comboBoxLevel4.Items.Count <= 0 && comboBoxLevel5.Items.Count <= 0)
            {
                foreach (string name in comdata.dicpublicprop.Keys)
                {
                    // The five lists are always filled together with the same names in the same
                    // order, so checking comboBoxLevel1 alone is enough to avoid adding a name
                    // twice to all of them.
                    if (!comboBoxLevel1.Items.Contains(name))
                    {
                        comboBoxLevel1.Items.Add(name);
                        comboBoxLevel2.Items.Add(name);
                        comboBoxLevel3.Items.Add(name);
                        comboBoxLevel4.Items.Add(name);
                        comboBoxLevel5.Items.Add(name);
                    }

                }
            }
            // Next is evaluated right away, so it reflects the current grid rows and any
            // selections kept from an earlier visit.
            PageCategoryISCanNext();
        }
        /// <summary>
        /// 做分级选择框的输入合法性检验：只能从低级别往高级选，检验通过后下一步按钮变为可使用
        /// </summary>
        public void PageCategoryISCanNext()
        {
            // A level may be set only when every lower level is set. For example, levels 1 and 3
            // chosen with level 2 empty gives false, levels 1 and 2 chosen gives true, and no
            // levels chosen at all also gives true, provided the grid has rows. The else-if chain
            // tests levels 2 to 5 in order, and the first failing rule decides the result.
            bool canNext = false;
            // An empty grid disables Next whatever the combos hold.
            if (dataGridViewSpacitalSet.Rows.Count > 0)
            {
                if (comboBoxLevel2.SelectedItem!=null&&comboBoxLevel1.SelectedItem==null)
                {
                    canNext = false;
                }
                else if (comboBoxLevel3.SelectedItem != null && (comboBoxLevel1.SelectedItem == null || comboBoxLevel2.SelectedItem == null))
                {
                    canNext = false;
                }
                else if (comboBoxLevel4.SelectedItem != null && (!(comboBoxLevel1.SelectedItem != null && comboBoxLevel2.SelectedItem != null) || comboBoxLevel3.SelectedItem == null))
                {
                    canNext = false;
                }
                else if(comboBoxLevel5.SelectedItem != null && (!(comboBoxLevel1.SelectedItem != null && comboBoxLevel2.SelectedItem != null&& comboBoxLevel3.SelectedItem != null) || comboBoxLevel4.SelectedItem == null))
                {
                    canNext = false;
                }
                else
                {
                    canNext = true;
                }
            }
            else
            {
                canNext = false;
            }
            // The result goes straight to MyWizard.NextEnabled. Every level-combo handler ends
            // with this call, so the button follows each selection change.
            MyWizard.NextEnabled= canNext;
        }

        private void checkBoxLevel2_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void checkBoxLevel3_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void checkBoxLevel4_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void checkBoxLevel5_CheckedChanged(object sender, EventArgs e)
        {

        }



        /// <summary>
        /// Rebuilds m_propertymap[0] from the property selected in the first level combo, then
        /// clears the selection if another level combo already holds the same name.
        /// </summary>
        private void comboBoxLevel1_SelectedIndexChanged(object sender, EventArgs e)
        {
            int rowcount = 0;
            try
            {
                if (comboBoxLevel1.SelectedIndex!=-1)
                {
                    // A fresh dictionary replaces the old entry, so values from a previously
                    // chosen property do not remain. The indexer assignment also creates key 0 if
                    // it is absent.
                    m_propertymap[0] = (new Dictionary<string, string>());
                    int mapNum = -1;
                    string mapStr = comboBoxLevel1.SelectedItem.ToString();
                    // Finds the selected name's position in PropertyLevel.LevelName, stopping at
                    // the first match. mapNum stays -1 if the name is not there, and the new map
                    // then stays empty. For example, with LevelName ["A","B","C"] and "B"
                    // selected, mapNum is 1.
                    for (int i = 0; i < PropertyLevel.LevelName.Count; i++)
                    {
                        if (PropertyLevel.LevelName[i].Equals(mapStr))
                        {
                            mapNum = i;
                            break;
                        }
                    }
                   
                        if (mapNum != -1)
                        {
                            // Only the keys of the map matter; every value is null, so it works as
                            // a set of distinct words. Continuing the example, assemblies with
                            // words ["x","y"], ["x","z"], ["w"] and ["q","y"] give keys "y" and
                            // "z". The third assembly is too short and is skipped, and the fourth
                            // repeats "y".
                            foreach (PropAssembly item in comdata.m_propAssemblySet)
                            {
                                rowcount++;
                                if (item.m_surPropWords.Count > mapNum)
                                {
                                   
                                    // Empty or null words are skipped, and a word already present
                                    // is not added again, so Add never meets a duplicate here.
                                    if ((item.m_surPropWords.Count > mapNum) && !string.IsNullOrEmpty(item.m_surPropWords[mapNum]) && !m_propertymap[0].Keys.Contains(item.m_surPropWords[mapNum]))
                                    {
                                        // A failure while adding is shown in a message box, and
                                        // the loop then continues with the next assembly.
                                        try
                                        {
                                            if (!string.IsNullOrEmpty(item.m_surPropWords[mapNum])) m_propertymap[0].Add(item.m_surPropWords[mapNum], null);
                                        }
                                        catch (Exception mex)
                                        {
                                            MessageBox.Show(mex.Message);
                                        }
                                    }
                                }
                            }
                        }
                    


                }
                // No name may be used at two levels. If any other combo already shows this name,
                // the user is told and this combo is cleared, which re-enters the handler as
                // described above.
                if (comboBoxLevel1.SelectedItem != null)
                {
                    if ((comboBoxLevel2.SelectedItem != null && comboBoxLevel2.SelectedItem.ToString().Equals(comboBoxLevel1.SelectedItem.ToString())) ||
                       (comboBoxLevel3.SelectedItem != null && comboBoxLevel3.SelectedItem.ToString().Equals(comboBoxLevel1.SelectedItem.ToString())) ||
                       (comboBoxLevel4.SelectedItem != null && comboBoxLevel4.SelectedItem.ToString().Equals(comboBoxLevel1.SelectedItem.ToString())) ||
                       (comboBoxLevel5.SelectedItem != null && comboBoxLevel5.SelectedItem.ToString().Equals(comboBoxLevel1.SelectedItem.ToString())))
                    {
                        System.Windows.Forms.MessageBox.Show("此项已经选择，请选择其他项！");
                        comboBoxLevel1.SelectedIndex = -1;
                    }
                }

            }
            catch (Exception mex)
            {
                // Any exception from the rebuild or the duplicate check is only shown to the user.
                // Execution then falls through, so the Next state is still refreshed.
                System.Windows.Forms.MessageBox.Show(mex.Message);
            }
            PageCategoryISCanNext();
        }
        /// <summary>
        /// 值域映射框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonField1_Click(object sender, EventArgs e)
        {
            // The button's level comes from its TabIndex. For example, a button with TabIndex 43
            // maps to m_propertymap key 0, and one with TabIndex 45 maps to key 2.
            System.Windows.Forms.Button fieldbtn = sender as System.Windows.Forms.Button;
            int level = fieldbtn.TabIndex - 43;
            // A level that has no map entry yet gets a message asking the user to check the
            // relevance settings. An entry with no values returns without a message.
            if (!m_propertymap.Keys.Contains(level))
            {
                System.Windows.Forms.MessageBox.Show("无法进行值域映射，请检查关联级别设置");
                return;
            }
            if (m_propertymap[level].Count == 0)
            {
                return;
            }
        }

        private void buttonField2_Click(object sender, EventArgs e)
        {
            // Same level lookup and checks as buttonField1_Click: the level is TabIndex minus 43.
            System.Windows.Forms.Button fieldbtn = sender as System.Windows.Forms.Button;
            int level = fieldbtn.TabIndex - 43;
            if (!m_propertymap.Keys.Contains(level))
            {
                System.Windows.Forms.MessageBox.Show("无法进行值域映射，请检查关联级别设置");
                return;
            }
            if (m_propertymap[level].Count == 0)
            {
                return;
            }
        }
        /// <summary>
        /// Same steps as the first level handler, but for comboBoxLevel2 and m_propertymap key 1.
        /// </summary>
        private void comboBoxLevel2_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
               
                if (comboBoxLevel2.SelectedIndex!=-1)
                {
                    m_propertymap[1] = (new Dictionary<string, string>());
                    int mapNum = -1;
                    string mapStr = comboBoxLevel2.SelectedItem.ToString();
                    for (int i = 0; i < PropertyLevel.LevelName.Count; i++)
                    {
                        if (PropertyLevel.LevelName[i].Equals(mapStr))
                        {
                            mapNum = i;
                            break;
                        }
                    }
                    if (mapNum != -1)
                    {
                        foreach (PropAssembly item in comdata.m_propAssemblySet)
                        {
                            // The inner loop repeats the same test once per word in the assembly.
                            // The key is added on the first pass, so later passes find it present
                            // and add nothing, and the result matches a single pass.
                            for (int i = 0; i < item.m_surPropWords.Count; i++)
                            {
                                if ((item.m_surPropWords.Count > mapNum) && !string.IsNullOrEmpty(item.m_surPropWords[mapNum]) && !m_propertymap[1].Keys.Contains(item.m_surPropWords[mapNum]))
                                {
                                    if (!string.IsNullOrEmpty(item.m_surPropWords[mapNum])) m_propertymap[1].Add(item.m_surPropWords[mapNum], null);
                                }
                            }
                        }
                    }
                }
                if (comboBoxLevel2.SelectedItem != null)
                {
                    // The duplicate test compares the selected text with the other four combos.
                    // The first match is enough to clear this combo.
                    if ((comboBoxLevel1.SelectedItem != null && comboBoxLevel1.SelectedItem.ToString().Equals(comboBoxLevel2.SelectedItem.ToString())) ||
                        (comboBoxLevel3.SelectedItem != null && comboBoxLevel3.SelectedItem.ToString().Equals(comboBoxLevel2.SelectedItem.ToString())) ||
                        (comboBoxLevel4.SelectedItem != null && comboBoxLevel4.SelectedItem.ToString().Equals(comboBoxLevel2.SelectedItem.ToString())) ||
                        (comboBoxLevel5.SelectedItem != null && comboBoxLevel5.SelectedItem.ToString().Equals(comboBoxLevel2.SelectedItem.ToString())))
                    {
                        System.Windows.Forms.MessageBox.Show("此项已经选择，请选择其他项！");
                        comboBoxLevel2.SelectedIndex = -1;
                    }
                }

            }
            catch (Exception mex)
            {
                System.Windows.Forms.MessageBox.Show(mex.Message);
            }
            PageCategoryISCanNext();
        }
        /// <summary>
        /// Builds the m_propertymap entry for a relevance combo. The level is TabIndex minus 47.
        /// The combo's number n, from 0 to 4, picks how many consecutive level combos are joined,
        /// namely n+1 of them, starting at TabIndex minus 17 minus n. For example, TabIndex 50 with
        /// text "1" gives level 3 and reads the combos at TabIndex 32 and 33.
        /// </summary>
        private void comboBox_relevance1_SelectedIndexChanged(object sender, EventArgs e)
        {
          

            // isProgrammaticChange marks a reset made by this handler. It is set to true just
            // before SelectedIndex is set to -1, so the nested event lands in the else branch.
            // That branch clears the flag and does nothing else.
            if (!isProgrammaticChange)
            {
                System.Windows.Forms.ComboBox obj = sender as System.Windows.Forms.ComboBox;
                int level = obj.TabIndex - 47;
                // The combo's text is parsed as an integer. Values outside 0 to 4 match no branch
                // and leave the map as it was.
                int relevance = Convert.ToInt32(obj.Text);
                if (relevance == 1)
                {
                    string Level1 = string.Empty, Level2 = string.Empty;
                    // For relevance 1 the base index is TabIndex minus 18, and the two combos at
                    // the base index and base plus 1 supply the field names.
                    int ibaseIndex = obj.TabIndex - 18;
                    // Only the direct children of PageCategory are scanned, matched by TabIndex
                    // and read through their Text property. If several controls share a TabIndex,
                    // the last one scanned wins.
                    foreach (System.Windows.Forms.Control value in PageCategory.Controls)
                    {
                        if (value.TabIndex == ibaseIndex)
                        {
                            System.Windows.Forms.ComboBox combo = value as System.Windows.Forms.ComboBox;
                            Level1 = combo.Text;
                        }
                        else if (value.TabIndex == (ibaseIndex + 1))
                        {
                            System.Windows.Forms.ComboBox combo = value as System.Windows.Forms.ComboBox;
                            Level2 = combo.Text;
                        }
                    }
                    // Every field combo involved must have text. Otherwise the relevance choice is
                    // cleared, with isProgrammaticChange set so the nested event is ignored.
                    if (Level1 == "" || Level2 == "")
                    {
                        System.Windows.Forms.MessageBox.Show("请先选择分级字段再选关联级别");
                        isProgrammaticChange = true;
                        obj.SelectedIndex = -1;
                        return;
                    }
                    int mapValue1 = -1, mapValue2 = -1;
                    // Unlike the level handlers, this search does not stop at the first match. If
                    // a name appears twice in LevelName, its last position is kept.
                    for (int i = 0; i < PropertyLevel.LevelName.Count; i++)
                    {
                        if (PropertyLevel.LevelName[i].Equals(Level1))
                        {
                            mapValue1 = i;
                        }
                        if (PropertyLevel.LevelName[i].Equals(Level2))
                        {
                            mapValue2 = i;
                        }
                    }
                    // The existing entry is emptied and refilled in place rather than replaced
                    // with a new dictionary.
                    if (m_propertymap.Keys.Contains(level))
                    {
                        m_propertymap[level].Clear();
                    }
                    foreach (PropAssembly item in comdata.m_propAssemblySet)
                    {
                        // The key joins the two words with "_", so words "x" and "y" give "x_y".
                        // Empty words are not filtered out here, so a key such as "x_" can occur.
                        // An assembly must have words at both positions to contribute.
                        if (item.m_surPropWords.Count > mapValue1 && item.m_surPropWords.Count > mapValue2 && !m_propertymap[level].Keys.Contains(item.m_surPropWords[mapValue1] + "_" + item.m_surPropWords[mapValue2]))
                        {
                            m_propertymap[level].Add(item.m_surPropWords[mapValue1] + "_" + item.m_surPropWords[mapValue2], null);
                        }
                    }
                }
                else if (relevance == 2)
                {
                    string Level1 = string.Empty, Level2 = string.Empty, Level3 = string.Empty;
                    // For relevance 2 the base index is TabIndex minus 19, and three consecutive
                    // combos are read.
                    int ibaseIndex = obj.TabIndex - 19;
                    foreach (System.Windows.Forms.Control value in PageCategory.Controls)
                    {
                        if (value.TabIndex == ibaseIndex)
                        {
                            System.Windows.Forms.ComboBox combo = value as System.Windows.Forms.ComboBox;
                            Level1 = combo.Text;
                        }
                        else if (value.TabIndex == (ibaseIndex + 1))
                        {
                            System.Windows.Forms.ComboBox combo = value as System.Windows.Forms.ComboBox;
                            Level2 = combo.Text;
                        }
                        else if (value.TabIndex == (ibaseIndex + 2))
                        {
                            System.Windows.Forms.ComboBox combo = value as System.Windows.Forms.ComboBox;
                            Level3 = combo.Text;
                        }
                    }
                    if (Level1 == "" || Level2 == "" || Level3 == "")
                    {
                        System.Windows.Forms.MessageBox.Show("请先选择分级字段再选关联级别");
                        isProgrammaticChange = true;
                        obj.SelectedIndex = -1;
                        return;
                    }
                    int mapValue1 = -1, mapValue2 = -1, mapValue3 = -1;
                    for (int i = 0; i < PropertyLevel.LevelName.Count; i++)
                    {
                        if (PropertyLevel.LevelName[i].Equals(Level1))
                        {
                            mapValue1 = i;
                        }
                        if (PropertyLevel.LevelName[i].Equals(Level2))
                        {
                            mapValue2 = i;
                        }
                        if (PropertyLevel.LevelName[i].Equals(Level3))
                        {
                            mapValue3 = i;
                        }
                    }
                    if (m_propertymap.Keys.Contains(level))
                    {
                        m_propertymap[level].Clear();
                    }
                    foreach (PropAssembly item in comdata.m_propAssemblySet)
                    {
                        // Three-part keys such as "x_y_z" are built only from assemblies long
                        // enough for all three positions, and a repeated key is added once.
                        if (item.m_surPropWords.Count > mapValue1 && item.m_surPropWords.Count > mapValue2 && item.m_surPropWords.Count > mapValue3 && !m_propertymap[level].Keys.Contains(item.m_surPropWords[mapValue1] + "_" + item.m_surPropWords[mapValue2] + "_" + item.m_surPropWords[mapValue3]))
                        {
                            m_propertymap[level].Add(item.m_surPropWords[mapValue1] + "_" + item.m_surPropWords[mapValue2] + "_" + item.m_surPropWords[mapValue3], null);
                        }
                    }
                }
                else if (relevance == 3)
                {
                    string Level1 = string.Empty, Level2 = string.Empty, Level3 = string.Empty, Level4 = string.Empty;
                    // For relevance 3 the base index is TabIndex minus 20, and four consecutive
                    // combos are read.
                    int ibaseIndex = obj.TabIndex - 20;
                    foreach (System.Windows.Forms.Control value in PageCategory.Controls)
                    {
                        if (value.TabIndex == ibaseIndex)
                        {
                            System.Windows.Forms.ComboBox combo = value as System.Windows.Forms.ComboBox;
                            Level1 = combo.Text;
                        }
                        else if (value.TabIndex == (ibaseIndex + 1))
                        {
                            System.Windows.Forms.ComboBox combo = value as System.Windows.Forms.ComboBox;
                            Level2 = combo.Text;
                        }
                        else if (value.TabIndex == (ibaseIndex + 2))
                        {
                            System.Windows.Forms.ComboBox combo = value as System.Windows.Forms.ComboBox;
                            Level3 = combo.Text;
                        }
                        else if (value.TabIndex == (ibaseIndex + 3))
                        {
                            System.Windows.Forms.ComboBox combo = value as System.Windows.Forms.ComboBox;
                            Level4 = combo.Text;
                        }
                    }
                    if (Level1 == "" || Level2 == "" || Level3 == "" || Level4 == "")
                    {
                        System.Windows.Forms.MessageBox.Show("请先选择分级字段再选关联级别");
                        isProgrammaticChange = true;
                        obj.SelectedIndex = -1;
                        return;
                    }
                    int mapValue1 = -1, mapValue2 = -1, mapValue3 = -1, mapValue4 = -1;
                    for (int i = 0; i < PropertyLevel.LevelName.Count; i++)
                    {
                        if (PropertyLevel.LevelName[i].Equals(Level1))
                        {
                            mapValue1 = i;
                        }
                        if (PropertyLevel.LevelName[i].Equals(Level2))
                        {
                            mapValue2 = i;
                        }
                        if (PropertyLevel.LevelName[i].Equals(Level3))
                        {
                            mapValue3 = i;
                        }
                        if (PropertyLevel.LevelName[i].Equals(Level4))
                        {
                            mapValue4 = i;
                        }
                    }
                    if (m_propertymap.Keys.Contains(level))
                    {
                        m_propertymap[level].Clear();
                    }
                    foreach (PropAssembly item in comdata.m_propAssemblySet)
                    {
                        // Four-part keys are built as in the shorter cases. Each assembly must
                        // reach every one of the four positions.
                        if (item.m_surPropWords.Count > mapValue1 && item.m_surPropWords.Count > mapValue2 && item.m_surPropWords.Count > mapValue3 && item.m_surPropWords.Count > mapValue4 && !m_propertymap[level].Keys.Contains(item.m_surPropWords[mapValue1] + "_" + item.m_surPropWords[mapValue2] + "_" + item.m_surPropWords[mapValue3] + "_" + item.m_surPropWords[mapValue4]))
                        {
                            m_propertymap[level].Add(item.m_surPropWords[mapValue1] + "_" + item.m_surPropWords[mapValue2] + "_" + item.m_surPropWords[mapValue3] + "_" + item.m_surPropWords[mapValue4], null);
                        }
                    }
                }
                else if (relevance == 4)
                {
                    string Level1 = string.Empty, Level2 = string.Empty, Level3 = string.Empty, Level4 = string.Empty, Level5 = string.Empty;
                    // For relevance 4 the base index is TabIndex minus 21, and five consecutive
                    // combos are read.
                    int ibaseIndex = obj.TabIndex - 21;
                    foreach (System.Windows.Forms.Control value in PageCategory.Controls)
                    {
                        if (value.TabIndex == ibaseIndex)
                        {
                            System.Windows.Forms.ComboBox combo = value as System.Windows.Forms.ComboBox;
                            Level1 = combo.Text;
                        }
                        else if (value.TabIndex == (ibaseIndex + 1))
                        {
                            System.Windows.Forms.ComboBox combo = value as System.Windows.Forms.ComboBox;
                            Level2 = combo.Text;
                        }
                        else if (value.TabIndex == (ibaseIndex + 2))
                        {
                            System.Windows.Forms.ComboBox combo = value as System.Windows.Forms.ComboBox;
                            Level3 = combo.Text;
                        }
                        else if (value.TabIndex == (ibaseIndex + 3))
                        {
                            System.Windows.Forms.ComboBox combo = value as System.Windows.Forms.ComboBox;
                            Level4 = combo.Text;
                        }
                        else if (value.TabIndex == (ibaseIndex + 4))
                        {
                            System.Windows.Forms.ComboBox combo = value as System.Windows.Forms.ComboBox;
                            Level5 = combo.Text;
                        }
                    }
                    if (Level1 == "" || Level2 == "" || Level3 == "" || Level4 == "" || Level5 == "")
                    {
                        System.Windows.Forms.MessageBox.Show("请先选择分级字段再选关联级别");
                        isProgrammaticChange = true;
                        obj.SelectedIndex = -1;
                        return;
                    }
                    int mapValue1 = -1, mapValue2 = -1, mapValue3 = -1, mapValue4 = -1, mapValue5 = -1;
                    for (int i = 0; i < PropertyLevel.LevelName.Count; i++)
                    {
                        if (PropertyLevel.LevelName[i].Equals(Level1))
                        {
                            mapValue1 = i;
                        }
                        if (PropertyLevel.LevelName[i].Equals(Level2))
                        {
                            mapValue2 = i;
                        }
                        if (PropertyLevel.LevelName[i].Equals(Level3))
                        {
                            mapValue3 = i;
                        }
                        if (PropertyLevel.LevelName[i].Equals(Level4))
                        {
                            mapValue4 = i;
                        }
                        if (PropertyLevel.LevelName[i].Equals(Level5))
                        {
                            mapValue5 = i;
                        }
                    }
                    if (m_propertymap.Keys.Contains(level))
                    {
                        m_propertymap[level].Clear();
                    }
                    foreach (PropAssembly item in comdata.m_propAssemblySet)
                    {
                        // Five-part keys, such as "a_b_c_d_e", are built from the five chosen
                        // positions.
                        if (item.m_surPropWords.Count > mapValue1 && item.m_surPropWords.Count > mapValue2 && item.m_surPropWords.Count > mapValue3 && item.m_surPropWords.Count > mapValue4 && item.m_surPropWords.Count > mapValue5 && !m_propertymap[level].Keys.Contains(item.m_surPropWords[mapValue1] + "_" + item.m_surPropWords[mapValue2] + "_" + item.m_surPropWords[mapValue3] + "_" + item.m_surPropWords[mapValue4] + "_" + item.m_surPropWords[mapValue5]))
                        {
                            m_propertymap[level].Add(item.m_surPropWords[mapValue1] + "_" + item.m_surPropWords[mapValue2] + "_" + item.m_surPropWords[mapValue3] + "_" + item.m_surPropWords[mapValue4] + "_" + item.m_surPropWords[mapValue5], null);
                        }
                    }
                }
                else if (relevance == 0)
                {
                    string Level1 = string.Empty;
                    // For relevance 0 the base index is TabIndex minus 17, and a single combo is
                    // read. The keys are then the plain words, with no separator.
                    int ibaseIndex = obj.TabIndex - 17;
                    foreach (System.Windows.Forms.Control value in PageCategory.Controls)
                    {
                        if (value.TabIndex == ibaseIndex)
                        {
                            System.Windows.Forms.ComboBox combo = value as System.Windows.Forms.ComboBox;
                            Level1 = combo.Text;
                        }
                    }
                    if (Level1 == "")
                    {
                        System.Windows.Forms.MessageBox.Show("请先选择分级字段再选关联级别");
                        isProgrammaticChange = true;
                        obj.SelectedIndex = -1;
                        return;
                    }
                    int mapValue1 = -1;
                    for (int i = 0; i < PropertyLevel.LevelName.Count; i++)
                    {
                        if (PropertyLevel.LevelName[i].Equals(Level1))
                        {
                            mapValue1 = i;
                        }
                    }
                    if (m_propertymap.Keys.Contains(level))
                    {
                        m_propertymap[level].Clear();
                    }
                    foreach (PropAssembly item in comdata.m_propAssemblySet)
                    {
                        // Unlike the level-combo handlers, this branch does not skip empty words,
                        // so an empty string can become a key.
                        if (item.m_surPropWords.Count > mapValue1 && !m_propertymap[level].Keys.Contains(item.m_surPropWords[mapValue1]))
                        {
                            m_propertymap[level].Add(item.m_surPropWords[mapValue1], null);
                        }
                    }
                }
            }
            else
            {
                // This branch is reached only by the event raised from this handler's own reset.
                // Clearing the flag lets the user's next change be processed normally.
                isProgrammaticChange = false;
            }

        }
        private void buttonField3_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Button fieldbtn = sender as System.Windows.Forms.Button;
            // Same level lookup and checks as buttonField1_Click: the level is TabIndex minus 43.
            int level = fieldbtn.TabIndex - 43;
            if (!m_propertymap.Keys.Contains(level))
            {
                System.Windows.Forms.MessageBox.Show("无法进行值域映射，请检查关联级别设置");
                return;
            }
            if (m_propertymap[level].Count == 0)
            {
                return;
            }
        }

        private void buttonField4_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Button fieldbtn = sender as System.Windows.Forms.Button;
            // Same level lookup and checks as buttonField1_Click: the level is TabIndex minus 43.
            int level = fieldbtn.TabIndex - 43;
            if (!m_propertymap.Keys.Contains(level))
            {
                System.Windows.Forms.MessageBox.Show("无法进行值域映射，请检查关联级别设置");
                return;
            }
            if (m_propertymap[level].Count == 0)
            {
                return;
            }
        }

        private void buttonField5_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Button fieldbtn = sender as System.Windows.Forms.Button;
            // Same level lookup and checks as buttonField1_Click: the level is TabIndex minus 43.
            int level = fieldbtn.TabIndex - 43;
            if (!m_propertymap.Keys.Contains(level))
            {
                System.Windows.Forms.MessageBox.Show("无法进行值域映射，请检查关联级别设置");
                return;
            }
            if (m_propertymap[level].Count == 0)
            {
                return;
            }
        }
        /// <summary>
        /// Same steps as the first level handler, but for comboBoxLevel3 and m_propertymap key 2.
        /// </summary>
        private void comboBoxLevel3_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
               
                if (comboBoxLevel3.SelectedIndex!=-1)
                {
                    m_propertymap[2] = (new Dictionary<string, string>());
                    int mapNum = -1;
                    string mapStr = comboBoxLevel3.SelectedItem.ToString();
                    for (int i = 0; i < PropertyLevel.LevelName.Count; i++)
                    {
                        if (PropertyLevel.LevelName[i].Equals(mapStr))
                        {
                            mapNum = i;
                            break;
                        }
                    }
                    if (mapNum != -1)
                    {
                        foreach (PropAssembly item in comdata.m_propAssemblySet)
                        {
                            // As in the level 2 handler, the per-word inner loop adds each value
                            // at most once, on its first pass.
                            for (int i = 0; i < item.m_surPropWords.Count; i++)
                            {
                                if ((item.m_surPropWords.Count > mapNum) && !string.IsNullOrEmpty(item.m_surPropWords[mapNum]) && !m_propertymap[2].Keys.Contains(item.m_surPropWords[mapNum]))
                                {
                                    if (!string.IsNullOrEmpty(item.m_surPropWords[mapNum])) m_propertymap[2].Add(item.m_surPropWords[mapNum], null);
                                }
                            }
                        }
                    }
                }
                if (comboBoxLevel3.SelectedItem != null)
                {
                    if ((comboBoxLevel2.SelectedItem != null && comboBoxLevel2.SelectedItem.ToString().Equals(comboBoxLevel3.SelectedItem.ToString())) ||
                        (comboBoxLevel4.SelectedItem != null && comboBoxLevel4.SelectedItem.ToString().Equals(comboBoxLevel3.SelectedItem.ToString())) ||
                        (comboBoxLevel5.SelectedItem != null && comboBoxLevel5.SelectedItem.ToString().Equals(comboBoxLevel3.SelectedItem.ToString())) ||
                        (comboBoxLevel1.SelectedItem != null && comboBoxLevel1.SelectedItem.ToString().Equals(comboBoxLevel3.SelectedItem.ToString())))
                    {
                        System.Windows.Forms.MessageBox.Show("此项已经选择，请选择其他项！");
                        // Clearing the combo raises this handler again. That nested call skips the
                        // rebuild and only refreshes Next.
                        comboBoxLevel3.SelectedIndex = -1;
                    }
                }

            }
            catch (Exception mex)
            {
                System.Windows.Forms.MessageBox.Show(mex.Message);
            }
            PageCategoryISCanNext();
        }
        /// <summary>
        /// Same steps as the first level handler, but for comboBoxLevel4 and m_propertymap key 3.
        /// </summary>
        private void comboBoxLevel4_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
              
                if (comboBoxLevel4.SelectedIndex!=-1)
                {
                    m_propertymap[3] = (new Dictionary<string, string>());
                    int mapNum = -1;
                    string mapStr = comboBoxLevel4.SelectedItem.ToString();
                    for (int i = 0; i < PropertyLevel.LevelName.Count; i++)
                    {
                        if (PropertyLevel.LevelName[i].Equals(mapStr))
                        {
                            mapNum = i;
                            break;
                        }
                    }
                    if (mapNum != -1)
                    {
                        // Here each assembly is tested once, without the per-word inner loop of
                        // the level 2 and 3 handlers, and the result is the same set of keys.
                        foreach (PropAssembly item in comdata.m_propAssemblySet)
                        {
                            if ((item.m_surPropWords.Count > mapNum) && !string.IsNullOrEmpty(item.m_surPropWords[mapNum]) && !m_propertymap[3].Keys.Contains(item.m_surPropWords[mapNum]))
                            {
                                if (!string.IsNullOrEmpty(item.m_surPropWords[mapNum])) m_propertymap[3].Add(item.m_surPropWords[mapNum], null);
                            }
                        }
                    }
                }
                if (comboBoxLevel4.SelectedItem != null)
                {

                    // Any of the other four combos showing the same name clears this one.
                    if ((comboBoxLevel2.SelectedItem != null && comboBoxLevel2.SelectedItem.ToString().Equals(comboBoxLevel4.SelectedItem.ToString())) ||
             (comboBoxLevel3.SelectedItem != null && comboBoxLevel3.SelectedItem.ToString().Equals(comboBoxLevel4.SelectedItem.ToString())) ||
             (comboBoxLevel5.SelectedItem != null && comboBoxLevel5.SelectedItem.ToString().Equals(comboBoxLevel4.SelectedItem.ToString())) ||
             (comboBoxLevel1.SelectedItem != null && comboBoxLevel1.SelectedItem.ToString().Equals(comboBoxLevel4.SelectedItem.ToString())))
                    {
                        System.Windows.Forms.MessageBox.Show("此项已经选择，请选择其他项！");
                        comboBoxLevel4.SelectedIndex = -1;
                    }
                }

            }
            catch (Exception mex)
            {
                System.Windows.Forms.MessageBox.Show(mex.Message);
            }
            PageCategoryISCanNext();
        }
    }

}
