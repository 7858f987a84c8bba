/*
 * Drives several pages of a Revit export wizard, covering level-field mapping, file naming,
 * per-layer yes/no settings and numeric input filters. Level choices and their value mappings live
 * in m_levelDefinition and m_propertymap, which are loaded from or saved to an XML ".fm" file. The
 * specialty-settings page turns these mappings into each PropAssembly's m_desPropWords. Those
 * words become the rows the user marks, and the marks are read back into dicSpatialSet. The naming
 * page keeps listBox_name, comdata.selectLst and the separator in step with the wizard's Next
 * button. FormClosed resets the shared collections and flags for the next run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using RevitExporter._04_Data;
using VEWizardUI.Wizard;

namespace RevitExportUSX
{
    public  partial class ExportForms : Form
    {
        /// <summary>
        /// Rebuilds slot 4 of m_propertymap from the level name chosen in comboBoxLevel5, then
        /// rejects a choice that duplicates any of the other four level combos.
        /// </summary>
        private void comboBoxLevel5_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (comboBoxLevel5.SelectedIndex != -1)
                {
                    // The slot is replaced on every valid selection, so keys from an earlier
                    // choice never linger; each key starts with a null mapped value.
                    m_propertymap[4] = new Dictionary<string, string>();
                    // index is the position of the chosen text in PropertyLevel.LevelName and
                    // stays -1 when the text is not found, in which case the map stays empty.
                    int index = -1;
                    string text = comboBoxLevel5.SelectedItem.ToString();
                    for (int i = 0; i < PropertyLevel.LevelName.Count; i++)
                    {
                        if (PropertyLevel.LevelName[i].Equals(text))
                        {
                            index = i;
                            break;
                        }
                    }
                    if (index != -1)
                    {
                        foreach (var item in comdata.m_propAssemblySet)
                        {
                            // Only assemblies that have a word at this position contribute, and
                            // empty words and repeats are skipped, so each distinct non-empty word
                            // becomes one key.
                            if ((item.m_surPropWords.Count > index) && (!string.IsNullOrEmpty(item.m_surPropWords[index])) && (!m_propertymap[4].Keys.Contains(item.m_surPropWords[index])))
                            {
                                if (!string.IsNullOrEmpty(item.m_surPropWords[index]))
                                {
                                    m_propertymap[4].Add(item.m_surPropWords[index], null);
                                }
                            }
                        }
                    }
                }
                // The duplicate check runs even when the first block was skipped, but it needs a
                // non-null selection to compare against.
                if(comboBoxLevel5.SelectedItem!=null)
                {
                    if ((comboBoxLevel2.SelectedItem != null && comboBoxLevel2.SelectedItem.ToString().Equals(comboBoxLevel5.SelectedItem.ToString())) || (comboBoxLevel3.SelectedItem != null && comboBoxLevel3.SelectedItem.ToString().Equals(comboBoxLevel5.SelectedItem.ToString())) || (comboBoxLevel4.SelectedItem != null && comboBoxLevel4.SelectedItem.ToString().Equals(comboBoxLevel5.SelectedItem.ToString()))
                        || (comboBoxLevel1.SelectedItem != null && comboBoxLevel1.SelectedItem.ToString().Equals(comboBoxLevel5.SelectedItem.ToString())))
                    {
                        MessageBox.Show("此项已经选择，请选择其他项！");
                        // Resetting to -1 raises this handler again; on that pass both blocks are
                        // skipped and only PageCategoryISCanNext runs.
                        comboBoxLevel5.SelectedIndex = -1;
                    }
                }
               
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // Runs after the try/catch, so the Next state is recomputed even when the mapping step
            // threw.
            PageCategoryISCanNext();
        }
        /// <summary>
        /// Loads a mapping file and pushes its level definitions back into the category page's
        /// controls, which are found by TabIndex offsets from the level number.
        /// </summary>
        private void button_import_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "config files (*.fm)|*.fm";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Title = "请选择字段映射配置文件";
            string filepath = string.Empty;
            // When the dialog is cancelled, nothing is read, but the loop below still reapplies
            // whatever m_levelDefinition already holds.
            if (DialogResult.OK == openFileDialog.ShowDialog())
            {
                filepath = openFileDialog.FileName;
                ReadMapConfig(filepath);

            }
            for (int i = 0; i < m_levelDefinition.Count; i++)
            {
                string text = m_levelDefinition[i];
                // A definition such as "A_B_C" splits into three segments; its last segment "C" is
                // selected in the combo, and the segment count minus one ("2") is selected in the
                // relevance combo.
                string[] text_split = text.Split('_');
                foreach (Control item in PageCategory.Controls)
                {
                    // The control at TabIndex i + 30 is cast with as, so a non-ComboBox there
                    // would give null and fail on the next assignment.
                    if (item .TabIndex== i + 30  )
                    {
                        ComboBox cmb = item as ComboBox;
                        // The flag is raised before each programmatic selection; FormClosed resets
                        // it to false.
                        isProgrammaticChange = true;
                        cmb.SelectedItem = text_split[text_split.Length - 1];
                    }
                    // Level 0 has no relevance combo or check box to set; only levels from 1
                    // upward get these two updates.
                    if (i != 0 && item.TabIndex == i + 47)
                    {
                        ComboBox relevanceCombo = item as ComboBox;
                        isProgrammaticChange = true;
                        relevanceCombo.SelectedItem = (text_split.Length - 1).ToString();
                    }
                    if (i != 0 && item.TabIndex == i + 38)
                    {
                        
                        CheckBox levelCheck = item as CheckBox;
                        levelCheck.Checked = true;
                    }
                }
            }
        }
        /// <summary>
        /// Reads the layout that CreateConfig writes: a root Xml element with a LevelGrid list of
        /// level strings and a FieldMaps list whose FieldMap children carry a Level number.
        /// </summary>
        private void ReadMapConfig(string filename)
        {
            XDocument configXml = XDocument.Load(filename);
            // Both collections are cleared before loading, so the file's contents fully replace
            // the current mapping instead of merging with it.
            m_levelDefinition.Clear();
            foreach (var item in configXml.Element("Xml").Element("LevelGrid").Elements())
            {
                m_levelDefinition.Add(item.Value);
            }
            m_propertymap.Clear();
            foreach (var items in configXml.Element("Xml").Element("FieldMaps").Elements())
            {
                // A Level attribute that is missing or not an integer throws here, and the
                // exception is not caught in this method.
                int level = Convert.ToInt32(items.Attribute("Level").Value);
                m_propertymap[level] = new Dictionary<string,string>();
                foreach (var item in items.Elements())
                {
                    // When two Field elements share the same "original" value, the first one wins
                    // and later ones are ignored.
                    if (!m_propertymap[level].Keys.Contains(item.Attribute("original").Value))
                    {
                        m_propertymap[level].Add(item.Attribute("original").Value,item.Value);
                    }
                  
                }
            }
       }
        /// <summary>
        /// Prepares the naming page each time it is entered forward: it sets the separator's
        /// enabled state, fills the lists and defaults both combos, then recomputes Next.
        /// </summary>
        private void PageNominate_ShowFromNext(object sender, EventArgs e)
        {
            header.Title = "导出命名设置";
            header.Description = "请为导出的文件选择命名方式";
            if (cbxName.SelectedIndex==0)
            {
                cbxfuhaoset.Enabled = false;


            }
            else
            {
                cbxfuhaoset.Enabled = true;
            }
            // The naming list is seeded from comdata.m_namingRule only while it is empty, so the
            // user's edits survive going back and forward.
            if (listBox_name.Items.Count==0)
            {
                foreach (var item in comdata.m_namingRule)
                {
                    if (!listBox_name.Items.Contains(item))
                    {
                        listBox_name.Items.Add(item);
                    }
                }
            }
            // Public property names are added by key, and existing entries are kept, so revisiting
            // the page never duplicates them.
            foreach (var item in comdata.dicpublicprop.Keys)
            {
                if (!listBox_publicprop.Items.Contains(item))
                {
                    listBox_publicprop.Items.Add(item);
                }
            }
            if (cbxfuhaoset.SelectedItem==null)
            {
                cbxfuhaoset.SelectedIndex = 0;
            }
            // When cbxName had no selection, setting index 0 raises cbxName_SelectedIndexChanged,
            // which clears listBox_name and comdata.selectLst.
            if (cbxName.SelectedItem == null)
            {
                cbxName.SelectedIndex = 0;
            }

            PageNominateCanNext();

        }
        /// <summary>
        /// Next is blocked only in property-naming mode (index 1) while no naming property has been
        /// chosen; the other mode always allows Next.
        /// </summary>
        public void PageNominateCanNext()
        {
            if (cbxName.SelectedIndex == 1)
            {
                if (listBox_name.Items.Count > 0)
                {
                    MyWizard.NextEnabled = true;

                }
                else
                {
                    MyWizard.NextEnabled = false;
                }
            }
            else
            {
                MyWizard.NextEnabled = true;
                 
            }
        }
        private void PageNominate_CloseFromBack(object sender, PageEventArgs e)
        {
            header.Title = "特性设置";
            header.Description = "设置图层是否地下是否室内";
            e.Page = PageShpName;
        }
        /// <summary>
        /// In property-naming mode a separator must be chosen before leaving; otherwise the page
        /// redirects to itself and the separator is not stored.
        /// </summary>
        private void PageNominate_CloseFromNext(object sender, PageEventArgs e)
        {
            header.Title = "属性筛选设置";
            header.Description = "请选择需要的属性";
            if (cbxName.SelectedIndex == 1)
            {
                if (cbxfuhaoset.SelectedItem==null||cbxfuhaoset.SelectedItem.ToString()=="")
                {
                    MessageBox.Show("请设置字段分隔符");
                    e.Page = PageNominate;
                    return;
                }
                
            }
            // The separator is copied to comdata.m_nameSeparator whenever one is selected, even in
            // the mode that does not use it.
            if (cbxfuhaoset.SelectedItem != null)
            {
                comdata.m_nameSeparator = cbxfuhaoset.SelectedItem.ToString();
            }
            e.Page = wizardPageBigNum;
        }
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            cbxfuhaoset.Enabled = true;
        }

        private void button1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Removes the selected naming entry from the list only; nothing else is updated here.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (listBox_name.SelectedItem!=null)
            {
                listBox_name.Items.Remove(listBox_name.SelectedItem);
            }
            else
            {
                MessageBox.Show("请选择列表的移除项！");
            }
        }

        private void radioButton_id_CheckedChanged(object sender, EventArgs e)
        {
            cbxfuhaoset.Enabled = false;
        }

        private void PageSpecialitySet_CloseFromBack(object sender, PageEventArgs e)
        {
            header.Title = "属性分类导出";
            header.Description = "请选择适合的导出分级";
            e.Page = PageCategory;
        }

        /// <summary>
        /// Converts the two yes/no columns of each grid row into a code stored in dicSpatialSet
        /// under the row's file name (column 0).
        /// </summary>
        private void PageSpecialitySet_CloseFromNext(object sender, PageEventArgs e)
        {
            header.Title = "导出命名设置";
            header.Description = "请为导出的文件选择命名方式";
            dicSpatialSet.Clear();

            // The codes are: column 1 yes with column 2 yes gives 0, column 1 yes alone gives 1,
            // column 2 yes alone gives 2, and both no gives 3. For example, a row ("Arch/F1", "否",
            // "是") stores 2.
            for (int i = 0; i < dataGridViewSpacitalSet.RowCount; i++)
            {
                // Every cell's Value must be non-null here; PageSpecialitySet_ShowFromNext sets
                // both columns to "否" for each row it creates.
                if (dataGridViewSpacitalSet.Rows[i].Cells[1].Value.ToString().Trim().Equals("是"))
                {
                    if (dataGridViewSpacitalSet.Rows[i].Cells[2].Value.ToString().Trim().Equals("是"))
                    {
                        // A repeated file name keeps the code of its first row.
                        if (!dicSpatialSet.Keys.Contains(dataGridViewSpacitalSet.Rows[i].Cells[0].Value.ToString()))
                        {
                            dicSpatialSet.Add(dataGridViewSpacitalSet.Rows[i].Cells[0].Value.ToString(), 0);
                        }
                    }
                    else
                    {
                        if (!dicSpatialSet.Keys.Contains(dataGridViewSpacitalSet.Rows[i].Cells[0].Value.ToString()))
                        {
                            dicSpatialSet.Add(dataGridViewSpacitalSet.Rows[i].Cells[0].Value.ToString(), 1);
                        }
                    }
                }
                else
                {
                    if (dataGridViewSpacitalSet.Rows[i].Cells[2].Value.ToString().Trim().Equals("是"))
                    {
                        if (!dicSpatialSet.Keys.Contains(dataGridViewSpacitalSet.Rows[i].Cells[0].Value.ToString()))
                        {
                            dicSpatialSet.Add(dataGridViewSpacitalSet.Rows[i].Cells[0].Value.ToString(), 2);
                        }
                    }
                    else
                    {
                        if (!dicSpatialSet.Keys.Contains(dataGridViewSpacitalSet.Rows[i].Cells[0].Value.ToString()))
                        {
                            dicSpatialSet.Add(dataGridViewSpacitalSet.Rows[i].Cells[0].Value.ToString(), 3);
                        }
                    }
                }
            }
            e.Page = PageNominate;

        }

        /// <summary>
        /// Translates each assembly's source words into destination words through the level
        /// mappings, then lists the distinct resulting paths in the grid, with both flag columns
        /// set to "否".
        /// </summary>
        private void PageSpecialitySet_ShowFromNext(object sender, EventArgs e)
        {
            header.Title = "特性设置";
            header.Description = "设置图层是否地下是否室内";
            // Destination words are cleared first so that repeated visits rebuild them instead of
            // appending to old results.
            foreach (var item in comdata.m_propAssemblySet)
            {
                item.m_desPropWords.Clear();
            }
            // Each level definition may combine several level names with "_", and lvl collects
            // their positions in LevelName order. For example, LevelName [X, A, B] with the
            // definition "B_A" gives lvl [1, 2].
            for (int i = 0; i < m_levelDefinition.Count; i++)
            {
                string text = m_levelDefinition[i];
                string[] text_split = text.Split('_');
                List<int> lvl = new List<int>();
                for (int j = 0; j < PropertyLevel.LevelName.Count; j++)
                {
                    for (int k = 0; k < text_split.Length; k++)
                    {
                        if (PropertyLevel.LevelName[j].Equals(text_split[k]))
                        {
                             lvl.Add(j);
                  
                        }

                    }
                   
                }
                // The mapping for definition i is taken from slot i of m_propertymap; this lookup
                // is outside the try block below.
                Dictionary<string, string> replaceDictionary = m_propertymap[i];
               
                try
                {
                    foreach (var item in comdata.m_propAssemblySet)
                    {
                        // For a single-name definition, the assembly's one source word is the
                        // lookup key.
                        if (lvl.Count==1)
                        {
                            if (item.m_surPropWords.Count > lvl[0])
                            {
                                // An assembly whose word is not a key in the map gets no
                                // destination word for this level, so its path is shorter.
                                if (replaceDictionary.Keys.Contains(item.m_surPropWords[lvl[0]]))
                                {
                                    // A null or empty mapped value falls back to the source word
                                    // itself; a value saved as null by CreateConfig reads back as
                                    // an empty string and takes this branch too.
                                    if (replaceDictionary[item.m_surPropWords[lvl[0]]]!=null&&replaceDictionary[item.m_surPropWords[lvl[0]]]!="")
                                    {
                                        item.m_desPropWords.Add(replaceDictionary[item.m_surPropWords[lvl[0]]]);
                                    }
                                    else
                                    { 
                                        if (item.m_surPropWords.Count > lvl[0])
                                        {
                                             item.m_desPropWords.Add(item.m_surPropWords[lvl[0]]);
                                        }
                                        
                                    }

                                }
                            }
                        }
                        else
                        {
                            // For a combined definition, every listed position must exist. The
                            // words are joined with "_" in lvl order; for example, words "Arch"
                            // and "F1" give the key "Arch_F1".
                            if (lvl.Count > 0 && item.m_surPropWords.Count > lvl.Max())
                            {
                                string connectSur = "";
                                for (int k = 0; k < lvl.Count; k++)
                                {
                                    connectSur =connectSur+ item.m_surPropWords[lvl[k]]+"_";
                                }
                                // This strips the trailing "_" added by the loop; lvl is non-empty
                                // here, so the string always has at least one character.
                                connectSur = connectSur.Substring(0, connectSur.Length - 1);
                                if (replaceDictionary.Keys.Contains(connectSur))
                                {
                                    if (replaceDictionary[connectSur] != null && replaceDictionary[connectSur] !="")
                                    {
                                        item.m_desPropWords.Add(replaceDictionary[connectSur]);
                                    }
                                    else
                                    { 
                                            item.m_desPropWords.Add(connectSur);
                                      
                                    }

                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            

            }
            List<string> filelst = new List<string>();
            DataTable dt2 = new DataTable();//定义DataTable对象
            dt2.Columns.Add("ColFileName", typeof(String));
            // Each assembly's destination words are joined with "/" to form its row text. For
            // example, ["Arch", "F1"] gives "Arch/F1".
            foreach (PropAssembly item in comdata.m_propAssemblySet)
            {
                DataRow dr = dt2.NewRow();
                string filename = "";
                for (int i = 0; i < item.m_desPropWords.Count; i++)
                {
                    filename =filename + item.m_desPropWords[i] + "/";
                }
                // This removes the trailing "/"; a single word "A" becomes "A/" and then "A".
                if (filename.Length > 1)
                {
                    filename = filename.Substring(0,filename.Length-1);
                }
                // Empty paths and paths already listed are skipped, so each distinct path appears
                // as exactly one row.
                if (!filelst.Contains(filename)&&!string.IsNullOrEmpty(filename)  )
                {
                    filelst.Add(filename);
                    dr["ColFileName"] = filename;
                    dt2.Rows.Add(dr);
                }

            }
            // Unbinding first and turning off column generation lets the grid rebind to the new
            // table while keeping its own columns 1 and 2 for the yes/no flags.
            dataGridViewSpacitalSet.DataSource = null;
            dataGridViewSpacitalSet.Columns[0].DataPropertyName = "ColFileName";
            dataGridViewSpacitalSet.AutoGenerateColumns = false;
            dataGridViewSpacitalSet.AllowUserToAddRows = false;//不让增加新行；
            dataGridViewSpacitalSet.DataSource = dt2;
            dataGridViewSpacitalSet.Columns[0].SortMode =DataGridViewColumnSortMode.NotSortable;
            // Both flag columns start as "否" on every row, which gives
            // PageSpecialitySet_CloseFromNext non-null values to read.
            for (int i = 0; i < dataGridViewSpacitalSet.RowCount; i++)
            {
                dataGridViewSpacitalSet.Rows[i].Cells[1].Value = "否";
                dataGridViewSpacitalSet.Rows[i].Cells[2].Value = "否";
            }
        }
        /// <summary>
        /// 创建配置文件
        /// </summary>
        /// <param name="filename">项目名</param>
        /// <param name="xmlfilname">配置文件目录路径</param>
        private void CreateConfig(string filename, string xmlfilname)
        {
            // Writes the ".fm" layout that ReadMapConfig reads back: LevelGrid holds one Level
            // element per entry of m_levelDefinition, and FieldMaps holds one FieldMap per mapping
            // slot.
            XmlDocument xmlDoc = new XmlDocument();

            XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "GB2312", null);
            xmlDoc.AppendChild(xmldecl);
            XmlElement xmlProject = xmlDoc.CreateElement("Xml");
            // The filename parameter is only stored in the PrjName attribute; the saved file's
            // name comes from revit_filename.
            xmlProject.SetAttribute("PrjName", filename);
            xmlDoc.AppendChild(xmlProject);

            XmlNode levelGridNode = xmlDoc.CreateElement("LevelGrid");
            foreach (var item in m_levelDefinition)
            {
                XmlElement node = xmlDoc.CreateElement("Level");
                node.InnerText = item;
                levelGridNode.AppendChild(node);
            }
            xmlProject.AppendChild(levelGridNode);

            XmlNode mapnode = xmlDoc.CreateElement("FieldMaps");
            foreach (var item in m_propertymap)
            {
                XmlElement fieldmap = xmlDoc.CreateElement("FieldMap");
                fieldmap.SetAttribute("Level", item.Key.ToString());
                foreach (var map in item.Value)
                {
                    XmlElement field = xmlDoc.CreateElement("Field");
                    field.SetAttribute("original", map.Key);
                    // A null mapped value gives an empty element, which reads back as an empty
                    // string.
                    field.InnerText = map.Value;
                    fieldmap.AppendChild(field);
                }
                mapnode.AppendChild(fieldmap);
            }
            xmlProject.AppendChild(mapnode);
           // The output path is the folder, then "//", then revit_filename with ".fm" appended.
           xmlDoc.Save( xmlfilname + "//" +this.revit_filename + ".fm");
        }

        private void radioButton_property_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Clears the mapping collections and resets the flags and paths to the values set here, so
        /// the form's next use does not carry over the previous run's state.
        /// </summary>
        private void ExportForms_FormClosed(object sender, FormClosedEventArgs e)
        {
            ListExportCategory.Clear();
            ListPropertyCategory.Clear();
            m_propertymap.Clear();
            m_levelDefinition.Clear();
            revit_filename = string.Empty;
            isProgrammaticChange = false;
            BisFamily = true;
            btnFamilyFirsttime = true;
            Filename = string.Empty;
            btnColorFirsttime = true;
            m_bIsListPathNew = false;
            texturepath = "";
            propertypath = "";
            docTexture = null;
            dicSpatialSet.Clear();

        }
        private void radioButton_Family_CheckedChanged(object sender, EventArgs e)
        {
            propertyset = true;
        }

        /// <summary>
        /// Gives every descendant of currNode the same checked state, depth first.
        /// </summary>
        private void SetChildNodeCheckedState(TreeNode currNode, bool isCheckedOrNot)
        {
            if (currNode.Nodes == null) return;

            foreach (TreeNode tnNode in currNode.Nodes)
            {
                tnNode.Checked = isCheckedOrNot;
                //递归设置子结点的状态
                SetChildNodeCheckedState(tnNode, isCheckedOrNot);
            }
        }

        /// <summary>
        ///  使用递归方法设置父结点的状态
        /// </summary>
        private void SetParentNodeCheckedState(TreeNode currNode, bool isCheckedOrNot)
        {
            // Stops at a root node, which ends the upward recursion.
            if (currNode.Parent == null) return;

            //接下来有两种情况需要考虑
            //1、当子节点被选中时，如果父结点是不被选中的，那么需要将所有的父结点设置为被选中
            //2、当子节点不被选中时，如果其父结点下所有的子节点都不被选中时，需要将父结点设置为不被选中，否则父结点应指定为被选中
            if (isCheckedOrNot)
            {
                currNode.Parent.Checked = isCheckedOrNot;
                //递归设置父结点状态
                SetParentNodeCheckedState(currNode.Parent, isCheckedOrNot);
            }
            else
            {
                bool isAnySiblingNodeChecked = false;
                //根据上面注释的第二种情况进行相应处理
                foreach (TreeNode tn in currNode.Parent.Nodes)
                {
                    if (tn.Checked)
                    {
                        isAnySiblingNodeChecked = true;
                        break;
                    }
                }

                // When a child is unchecked, the parent stays checked only if any of its children
                // is still checked. That result is then passed up, so a grandparent is rechecked
                // the same way.
                currNode.Parent.Checked = isAnySiblingNodeChecked;

                //递归设置父结点状态
                SetParentNodeCheckedState(currNode.Parent, isAnySiblingNodeChecked);
            }
        }

        /// <summary>
        /// Validates the output folder and, when it is accepted, derives the project name and
        /// project file path from it.
        /// </summary>
        private void textBoxPath_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtOutPutPath.Text))
            {
                MessageBox.Show("请选择导出文件夹", "导出提示");
                MyWizard.NextEnabled = false;
            }
            else
            {
                DirectoryInfo outPutDir = new DirectoryInfo(txtOutPutPath.Text);
                if (!outPutDir.Exists)
                {
                    MessageBox.Show("导出文件夹格式不正确或不存在，请重新选择", "导出提示");
                    MyWizard.NextEnabled = false;
                }
                else
                {
                    // A folder is rejected when it has more than two files or any subfolder.
                    if (outPutDir.GetFiles().Length > 2 || outPutDir.GetDirectories().Length != 0)
                    {
                        MessageBox.Show("导出文件夹下已存在数据，请重新选择？");
                        MyWizard.NextEnabled = false;
                        // Clearing the text raises this handler again with an empty path, which
                        // shows the "choose a folder" prompt and keeps Next disabled.
                        txtOutPutPath.Text = string.Empty;

                    }
                    else
                    {
                        MyWizard.NextEnabled = true;
                        if (MyWizard.NextEnabled)
                        {

                            string pathname = txtOutPutPath.Text.Trim();
                            // The last path segment becomes revit_filename. For example,
                            // "D:\Out\Tower" gives "Tower" and a Filename of
                            // "D:\Out\Tower\Tower.bimprj"; with a trailing separator, the last
                            // segment is empty.
                            string[] text = pathname.Split('\\', '/');
                            revit_filename = text[text.Length - 1];
                        Filename = txtOutPutPath.Text.Trim() + "\\" + revit_filename + ".bimprj";
                        }
                    }
                }



            }
        }

        /// <summary>
        /// Draws each row's one-based number in the row header, offset 20 pixels right and 4 pixels
        /// down from the row's corner.
        /// </summary>
        private void dataGridViewCategory_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            using (SolidBrush b = new SolidBrush(this.dataGridViewCategory.RowHeadersDefaultCellStyle.ForeColor))
            {
                e.Graphics.DrawString((e.RowIndex + 1).ToString(System.Globalization.CultureInfo.CurrentUICulture), this.dataGridViewCategory.DefaultCellStyle.Font, b, e.RowBounds.Location.X + 20, e.RowBounds.Location.Y + 4);
            }

        }

        private void rbCustomerAngel_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void rbClassicBasePointAngle_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void wizardPageBasePointAngle_ShowFromNext(object sender, EventArgs e)
        {
            header.Title = "项目基点旋转角";
            header.Description = "是否使用自定义项目的旋转角还是使用项目基点的旋转角";
        }

        private void wizardPageBasePointAngle_CloseFromBack(object sender, PageEventArgs e)
        {
            header.Title = "导出属性重命名";
            header.Description = "最大长度不超过 10 个字符（每个中文占2个字符），不能使用空格、连字符、圆括号、方括号以及 $、% 和 # 等其他字符.";
        }

        /// <summary>
        /// Next is allowed only while the angle box holds non-blank text.
        /// </summary>
        private void txtCustomerAngle_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtCustomerAngle.Text.Trim()))
            {
                MyWizard.NextEnabled = false;
            }
            else
            {
                MyWizard.NextEnabled = true;
            }
        }

        private void wizardPageFilaName_ShowFromNext(object sender, EventArgs e)
        {
            header.Title = "设置模型前缀";
            header.Description = "根据各自需求可以设置模型名称的前缀，也可以不设置。（注：不能包含特殊字符）";
        }

        private void wizardPageFilaName_CloseFromNext(object sender, PageEventArgs e)
        {
            header.Title = "坐标偏移";
            header.Description = "设置项目坐标偏移值";
        }

        private void wizardPageBigNum_ShowFromNext(object sender, EventArgs e)
        {
            header.Title = "坐标偏移";
            header.Description = "设置项目坐标偏移值";
        }

        private void wizardPageBigNum_CloseFromBack(object sender, PageEventArgs e)
        {
            header.Title = "设置模型前缀";
            header.Description = "根据各自需求可以设置模型名称的前缀，也可以不设置。（注：不能包含特殊字符）";
            e.Page = PageNominate;
        }

        /// <summary>
        /// Accepts only digits, backspace, '.' and '-'. The checks run in sequence, and any later
        /// one can still block the key.
        /// </summary>
        private void txtCustomerAngle_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(((e.KeyChar >= 48) && (e.KeyChar <= 57))
                   || (e.KeyChar == 8) || (e.KeyChar == 46) || (e.KeyChar == 45)))
            {
                e.Handled = true; 
            }
            // A minus sign is accepted only as the first character.
            if (e.KeyChar == '-') //处理在数字前面的输入负号
            {
                //不为空
                if ((sender as TextBox).Text != "")
                {
                    e.Handled = true;
                }
            }
            // A second decimal point, a leading point, and a point right after a lone "-" are all
            // blocked.
            if (e.KeyChar == '.' && ((TextBox)sender).Text.IndexOf('.') != -1)
            {
                e.Handled = true;
            }
            if (e.KeyChar == '.' && ((TextBox)sender).Text == "")
            {
                e.Handled = true;
            }
            // Once the text is exactly "0", only '.' or backspace may follow, so input like "05"
            // cannot be typed.
            if (e.KeyChar != '.' && e.KeyChar != 8 && ((TextBox)sender).Text == "0")
            {
                e.Handled = true;
            }
            if (((TextBox)sender).Text == "-" && e.KeyChar == '.')
            {
                e.Handled = true;
            }


        }

        /// <summary>
        /// Uses the same character rules as the angle box, except that a leading "0" may be
        /// followed by more digits. Each branch decides Handled explicitly.
        /// </summary>
        private void txtBigNumX_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(((e.KeyChar >= 48) && (e.KeyChar <= 57))
                   || (e.KeyChar == 8) || (e.KeyChar == 46) || (e.KeyChar == 45)))
            {
                e.Handled = true;
            }
            else
            {
                if (e.KeyChar == '-') //处理在数字前面的输入负号
                {
                    //不为空
                    if ((sender as TextBox).Text != "")
                    {
                        e.Handled = true;
                        return;
                    }
                }
                //若为小数点且小数点已经存在
                if (e.KeyChar == '.' && ((TextBox)sender).Text.IndexOf('.') != -1)
                {
                    e.Handled = true;
                }
                //若为小数点但之前未输入数字
                else if (e.KeyChar == '.' && ((TextBox)sender).Text == "")
                {
                    e.Handled = true;
                }
                else if (((TextBox)sender).Text == "-" && e.KeyChar == '.')
                {
                    e.Handled = true;
                }
                    else     e.Handled = false;
            }
        }

        /// <summary>
        /// Checking the box makes the angle editable and fills in "0" when it is blank, so the
        /// text-changed rule can allow Next.
        /// </summary>
        private void ckcustomer_CheckedChanged(object sender, EventArgs e)
        {
            if (ckcustomer.CheckState==CheckState.Checked)
            {
                if (string.IsNullOrEmpty(txtCustomerAngle.Text.Trim()))
                {
                    txtCustomerAngle.Text = "0";
                }
                label16.Enabled = true;
                txtCustomerAngle.ReadOnly = false;
            }
            else
            {
                label16.Enabled = false;
                txtCustomerAngle.ReadOnly = true;
            }
        }

        /// <summary>
        /// Only ASCII letters, digits, underscore and backspace reach the name box; any other key
        /// is swallowed.
        /// </summary>
        private void txtMxName_KeyPress(object sender, KeyPressEventArgs e)
        {
            if(
                (e.KeyChar>=97&&e.KeyChar <= 122)||
                (e.KeyChar >= 65 && e.KeyChar <= 90)||
                (e.KeyChar >= 48 && e.KeyChar <= 57) ||
                (e.KeyChar == 8)||
                (e.KeyChar == '_')
                )
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }

        }

        /// <summary>
        /// Checks every root node and, through CheckAllChildNodes, all of its descendants at any
        /// depth.
        /// </summary>
        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            foreach (TreeNode n in treeView1.Nodes)
            {
                n.Checked = true;
                CheckAllChildNodes(n, true);
            }
        }
        /// <summary>
        /// Recurses only into nodes that have children, setting each node to nodeChecked.
        /// </summary>
        public void CheckAllChildNodes(TreeNode treeNode, bool nodeChecked)
        {
            foreach (TreeNode node in treeNode.Nodes)
            {
                node.Checked = nodeChecked;
                if (node.Nodes.Count > 0)
                {
                    this.CheckAllChildNodes(node, nodeChecked);
                }
            }
        }
        private void btnSelectNot_Click(object sender, EventArgs e)
        {
            //获取所有树节点
            foreach (TreeNode n in treeView1.Nodes)
            {
                n.Checked = false;
                CheckAllChildNodes(n, n.Checked);
            }
        }

        private void wizardPageFilaName_CloseFromBack(object sender, PageEventArgs e)
        {
            header.Title = "导出属性重命名";
            header.Description = "最大长度不超过 10 个字符（每个中文占2个字符），不能使用空格、连字符、圆括号、方括号以及 $、% 和 # 等其他字符.";
            e.Page = PageShpName;
        }

        /// <summary>
        /// Copies the header check box state into column 3 of every category row, whether or not
        /// the cell is read-only.
        /// </summary>
        private void cbxIsRoom_Click(object sender, EventArgs e)
        {
            for (int j = 0; j < dataGridViewCategory.RowCount; j++)
            {
                if (!dataGridViewCategory.Rows[j].Cells[3].ReadOnly)
                {
                    dataGridViewCategory.Rows[j].Cells[3].Value = cbxIsRoom.Checked;
                }
                else
                {
                    dataGridViewCategory.Rows[j].Cells[3].Value = cbxIsRoom.Checked;

                }
            }

        }

        /// <summary>
        /// Unlike btnSelectNot_Click, this only unchecks roots and their direct children; deeper
        /// nodes keep their state.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            foreach (TreeNode n in treeView1.Nodes)
            {
                n.Checked = false;
                foreach (TreeNode n1 in n.Nodes)
                {
                    n1.Checked = false;
                }
            }
        }

        /// <summary>
        /// In texture mode (index 0), this clears columns 2 and 3 of the first selected texture
        /// row. In the other mode, it resets the first selected color row's swatch color and its
        /// Tag.
        /// </summary>
        private void btnDel_Click(object sender, EventArgs e)
        {
            if (cbxReplaceType.SelectedIndex == 0)
            {
                if (TextureAndColordataGridView.SelectedRows.Count > 0)
                {
                    TextureAndColordataGridView.SelectedRows[0].Cells[3].Value = null;
                    TextureAndColordataGridView.SelectedRows[0].Cells[2].Value = null;
                    
                }
                else
                {
                    MessageBox.Show("请选中删除行！");
                }

            }
            else
            {
                if (dataGridViewColor.SelectedRows.Count > 0)
                {
                    dataGridViewColor.SelectedRows[0].Cells[2].Style.BackColor = Color.Transparent;

                    dataGridViewColor.SelectedRows[0].Cells[2].Tag = null;
                }

            }
        }

        /// <summary>
        /// Applies the same reset as btnDel_Click to every row of whichever grid the replace type
        /// selects.
        /// </summary>
        private void btnClaear_Click(object sender, EventArgs e)
        {
            if (cbxReplaceType.SelectedIndex == 0)
            {
                for (int i = 0; i < TextureAndColordataGridView.Rows.Count; i++)
                {
                    TextureAndColordataGridView.Rows[i].Cells[3].Value = null;
                    TextureAndColordataGridView.Rows[i].Cells[2].Value = null;
                }
            }
            else
            {
                for (int i = 0; i < dataGridViewColor.Rows.Count; i++)
                {
                    dataGridViewColor.Rows[i].Cells[2].Style.BackColor=Color.Transparent;
                    dataGridViewColor.Rows[i].Cells[2].Tag = null;
                }
            }
        }

        /// <summary>
        /// Index 0 turns naming by property off: it disables the naming controls, empties
        /// listBox_name and comdata.selectLst, and always allows Next.
        /// </summary>
        private void cbxName_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbxName.SelectedIndex == 0)
            {
                listBox_publicprop.Enabled = false;
                listBox_name.Enabled = false;
                btnAdd.Enabled = false;
                btnDelName.Enabled = false;
                btnMoveUp.Enabled = false;
                btnMoveDown.Enabled = false;
                cbxfuhaoset.Enabled = false;
                comdata.selectLst.Clear();
                listBox_name.Items.Clear();
                cbxfuhaoset.SelectedIndex = -1;
                MyWizard.NextEnabled = true;
            }
            else
            {
                listBox_publicprop.Enabled = true;
                cbxName.Enabled = true;
                listBox_name.Enabled = true;
                btnAdd.Enabled = false;
                btnDelName.Enabled = false;
                btnMoveUp.Enabled = false;
                btnMoveDown.Enabled = false;
                cbxfuhaoset.Enabled = false;
                // Property mode selects the first separator entry by default and enables Next only
                // once the list has entries.
                cbxfuhaoset.SelectedIndex = 0;

                if (listBox_name.Items.Count>0)
                {
                    MyWizard.NextEnabled = true;
                }
                else
                {
                    MyWizard.NextButton.Enabled = false;
                }

            }
        }

        /// <summary>
        /// Adds the selected public property to listBox_name and comdata.selectLst. Duplicates are
        /// ignored, and the list holds at most five entries.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (listBox_publicprop.SelectedItem != null && listBox_publicprop.SelectedItem.ToString() != null)
            {
                if (listBox_name.Items.Count>=5)
                {
                    MessageBox.Show("属性命名选项最多能选择五个！");
                    return;
                }
                if (!listBox_name.Items.Contains(listBox_publicprop.SelectedItem.ToString()))
                {
                    listBox_name.Items.Add(listBox_publicprop.SelectedItem.ToString());
                    comdata.selectLst.Add(listBox_publicprop.SelectedItem.ToString());
                }
            }
            else
            {
                MessageBox.Show("请选择公共属性");
            }
            PageNominateCanNext();

        }

        private void btnDelName_Click(object sender, EventArgs e)
        {
            if (listBox_name.SelectedItem != null && listBox_name.SelectedItem.ToString() != null)
            {
                listBox_name.Items.Remove(listBox_name.SelectedItem);
            }
            else
            {
                MessageBox.Show("请选择要删除的属性命名！");
            }
            PageNominateCanNext();
        }

        /// <summary>
        /// Swaps the selected entry with the one above it by rebuilding the list. For example, [A,
        /// B, C] with C selected becomes [A, C, B]; the first entry cannot move up.
        /// </summary>
        private void btnMoveUp_Click(object sender, EventArgs e)
        {
            if (listBox_name.SelectedItem != null && listBox_name.SelectedItem .ToString()!= null)
            {
                int index = listBox_name.SelectedIndex;
                int indexnext = index-1 ;
                if (indexnext < 0)
                {
                    return;
                }
                List<string> str = new List<string>(); 
                  for (int i=0;i<listBox_name.Items.Count;i++)
                {
                    if (indexnext == i)
                    {
                        // At the slot above the selection, the selected item is written first and
                        // then the item it displaces; the selected item's own slot is skipped
                        // later.
                        str.Add(listBox_name.SelectedItem.ToString());                        
                        str.Add(listBox_name.Items[indexnext].ToString());
                    }
                    else if(index ==i)
                    {
                        continue;
                    }
                    else
                    {
                        str.Add(listBox_name.Items[i].ToString());
                    }
                }
                // Clearing and refilling the list also drops the current selection.
                listBox_name.Items.Clear();
                foreach(string s in str)
                {
                    listBox_name.Items.Add(s);
                }
            }
            else
            {
                MessageBox.Show("请选择要移动的属性命名！");
            }
        }
    }
}
