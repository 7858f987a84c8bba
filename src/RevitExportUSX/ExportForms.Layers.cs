/*
 * Runs the layer-naming and finishing steps of the export wizard form. The user orders naming
 * properties and picks up to five level fields, and each PropAssembly in comdata gets its source
 * property words mapped into destination layer words. A grid with one row per layer path has
 * columns 1–3, which are mirrored by three master checkboxes. The last step checks the output
 * folder and writes the project and config files. btnOK_Click and the property branch of
 * wizardPageBigNum_CloseFromNext both rebuild m_desPropWords from m_levelDefinition,
 * PropertyLevel.LevelName and m_propertymap, so the level combos need to be confirmed before
 * leaving the last page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using RevitExporter._04_Data;
using RevitExportUSX.Winders;
using VEWizardUI.Wizard;


namespace RevitExportUSX
{
    public partial class ExportForms : Form
    {
        /// <summary>
        /// Moves the selected entry of listBox_name one place down by rebuilding the whole item
        /// list with the selected item and its successor swapped. Example: items [a, b, c] with b
        /// selected become [a, c, b]. Items are stored back as strings, and clearing the list also
        /// clears the selection.
        /// </summary>
        private void btnMoveDown_Click(object sender, EventArgs e)
        {

            if (listBox_name.SelectedItem != null && listBox_name.SelectedItem.ToString() != null)
            {
                int selectIndex = listBox_name.SelectedIndex;//获取已选中的索引
                int indexAfterSelected = selectIndex + 1;
                // The last item has no successor, so nothing moves.
                if (indexAfterSelected >= listBox_name.Items.Count)
                {
                    return;
                }
                List<string> stlist = new List<string>();
                //循环控制所有的Item下移动
                for (int i = 0; i < listBox_name.Items.Count; i++)
                {
                    // At the selected slot both items are added in swapped order, so the
                    // successor's own slot is skipped below to avoid adding it twice.
                    if (selectIndex == i)//等于被选中的索引
                    {
                        stlist.Add(listBox_name.Items[indexAfterSelected].ToString());
                        stlist.Add(listBox_name.SelectedItem.ToString());
                    }
                    else if(indexAfterSelected==i)
                    {
                        continue;
                    }
                    else
                    {
                        stlist.Add(listBox_name.Items[i].ToString());
                    }
                }
                listBox_name.Items.Clear();
                foreach (var item in stlist)
                {
                    listBox_name.Items.Add(item);
                }
            }
            else
            {
                MessageBox.Show("请选择要移动的属性命名！");
            }
           
        }

        //分级点击确定
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Confirms the chosen level fields. It checks that they were picked in order without
            // gaps and records them in m_levelDefinition. It then rebuilds every assembly's
            // destination words from its source words and the value maps, and refills the layer
            // grid with the distinct resulting paths.
            if (comboBoxLevel1.SelectedItem == null 
                && comboBoxLevel2.SelectedItem == null 
                && comboBoxLevel3.SelectedItem == null 
                && comboBoxLevel4.SelectedItem == null 
                && comboBoxLevel5.SelectedItem == null)
            {
                MessageBox.Show("请先选择级别！");
                return;
            }
            else
            {
                // A level may be set only if every lower-numbered level is set; levels 1 and 3
                // without 2 are rejected. This keeps m_levelDefinition a gap-free list whose
                // position j is also the index into m_propertymap.
                if (comboBoxLevel2.SelectedItem != null && comboBoxLevel1.SelectedItem == null)
                {
                    MessageBox.Show("请按照级别的顺序选择！");
                    return;
                }
                else if (comboBoxLevel3.SelectedItem != null&&((comboBoxLevel1.SelectedItem == null)|| (comboBoxLevel2.SelectedItem== null)))
                {
                    MessageBox.Show("请按照级别的顺序选择！");
                    return;
                }
                else if (comboBoxLevel4.SelectedItem != null && ((!(comboBoxLevel1.SelectedItem != null && comboBoxLevel2.SelectedItem != null)) ||(comboBoxLevel3.SelectedItem == null)))
                {
                    MessageBox.Show("请按照级别的顺序选择！");
                    return;
                }
                else if(comboBoxLevel5.SelectedItem != null && (!(comboBoxLevel1.SelectedItem != null && comboBoxLevel2.SelectedItem != null &&comboBoxLevel3.SelectedItem != null)||(comboBoxLevel4.SelectedItem == null)))
                {
                    MessageBox.Show("请按照级别的顺序选择！");
                    return;
                }

                m_levelDefinition.Clear();
                if (comboBoxLevel1.SelectedItem != null)
                {
                    m_levelDefinition.Add(comboBoxLevel1.SelectedItem.ToString());
                }
                if (comboBoxLevel2.SelectedItem != null)
                {
                    m_levelDefinition.Add(comboBoxLevel2.SelectedItem.ToString());
                }
                if (comboBoxLevel3.SelectedItem != null)
                {
                    m_levelDefinition.Add(comboBoxLevel3.SelectedItem.ToString());
                }
                if (comboBoxLevel4.SelectedItem != null)
                {
                    m_levelDefinition.Add(comboBoxLevel4.SelectedItem.ToString());
                }
                if (comboBoxLevel5.SelectedItem != null)
                {
                    m_levelDefinition.Add(comboBoxLevel5.SelectedItem.ToString());
                }

                // Destination words are rebuilt from scratch, adding at most one word per level,
                // so confirming again does not pile up words.
                foreach (PropAssembly propassembly in comdata.m_propAssemblySet)
                {
                    propassembly.m_desPropWords.Clear();
                }

                for (int j = 0; j < m_levelDefinition.Count; j++)
                {
                    // A level entry may combine several level names joined by '_'. Each part is
                    // looked up in PropertyLevel.LevelName and its index collected. Indices come
                    // out in LevelName order, not in written order: for entry "X_Y" with Y at
                    // index 0 and X at index 2, indexlev is [0, 2]. A part that matches no name
                    // adds nothing.
                    string[] levedefsplit = m_levelDefinition[j].Split('_');

                    List<int> indexlev = new List<int>();

                    for (int i = 0; i < PropertyLevel.LevelName.Count; i++)
                    {
                        for (int m = 0; m < levedefsplit.Length; m++)
                        {
                            if (PropertyLevel.LevelName[i].Equals(levedefsplit[m]))
                            {
                                indexlev.Add(i);
                            }
                        }
                    }

                    // m_propertymap needs at least as many entries as levels chosen; this lookup
                    // sits outside the try below.
                    Dictionary<string, string> propertyDic = m_propertymap[j];
                    //根据映射表修改命名
                    try
                    {
                        foreach (PropAssembly propassembly in comdata.m_propAssemblySet)
                        {
                            // Single-field level: the source word at that index is replaced by its
                            // mapped value when the map gives a non-empty value, and kept as is
                            // when the mapped value is null or empty. It adds nothing when the
                            // word is missing, empty or not a key of the map.
                            if (indexlev.Count == 1)
                            {
                                if (propassembly.m_surPropWords.Count <= indexlev[0])
                                {
                                    continue;
                                }
                                if (string.IsNullOrEmpty(propassembly.m_surPropWords[indexlev[0]]))
                                {
                                    continue;
                                }
                                if (propertyDic.Keys.Contains(propassembly.m_surPropWords[indexlev[0]]))
                                {
                                    if (!string.IsNullOrEmpty(propassembly.m_surPropWords[indexlev[0]]) && propertyDic[propassembly.m_surPropWords[indexlev[0]]] != null && !string.IsNullOrEmpty(propassembly.m_surPropWords[indexlev[0]]) && propertyDic[propassembly.m_surPropWords[indexlev[0]]] != "")
                                    {
                                        propassembly.m_desPropWords.Add(propertyDic[propassembly.m_surPropWords[indexlev[0]]]);
                                    }
                                    else
                                    {
                                        if (propassembly.m_surPropWords.Count > indexlev[0])
                                        {
                                            if (!string.IsNullOrEmpty(propassembly.m_surPropWords[indexlev[0]]))
                                            {
                                                propassembly.m_desPropWords.Add(propassembly.m_surPropWords[indexlev[0]]);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Multi-field level: assemblies lacking any needed index are
                                // skipped. The chosen source words are joined with '_', e.g. words
                                // [a, b, c] with indexlev [0, 2] give "a_c", which is then looked
                                // up as a whole key.
                                if (indexlev.Count == 0 || propassembly.m_surPropWords.Count <= indexlev.Max())
                                {
                                    continue;
                                }

                                string propfenjiname = "";
                                for (int i = 0; i < indexlev.Count; i++)
                                {
                                    propfenjiname += propassembly.m_surPropWords[indexlev[i]] + "_";
                                }
                                // At least one '_' was appended, so dropping the last character
                                // leaves just the joined words.
                                propfenjiname = propfenjiname.Substring(0, propfenjiname.Length - 1);
                                if (string.IsNullOrEmpty(propfenjiname))
                                {
                                    continue;
                                }
                                // A joined name that is not a key adds nothing, so that assembly
                                // ends up with fewer destination words than levels.
                                if (propertyDic.Keys.Contains(propfenjiname))
                                {
                                    if (propertyDic[propfenjiname] != null && propertyDic[propfenjiname] != "")
                                    {
                                        propassembly.m_desPropWords.Add(propertyDic[propfenjiname]);
                                    }
                                    else
                                    {
                                        propassembly.m_desPropWords.Add(propfenjiname);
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

                //分级确定后，添加特有属性表格
                dataGridViewSpacitalSet.Rows.Clear();
                dataGridViewSpacitalSet.RowCount = 0;
                // Each assembly's destination words joined with '/' form a layer path, e.g. [F1,
                // Wall] gives "F1/Wall". Each distinct non-empty path gets one row, with column 1
                // ticked and columns 2 and 3 cleared.
                List<string> listlabel = new List<string>();
                foreach (PropAssembly propassembly in comdata.m_propAssemblySet)
                {
                    string layerPath = "";
                    for (var i=0;i<propassembly.m_desPropWords.Count;i++)
                    {
                        layerPath+= propassembly.m_desPropWords[i]+"/";
                    }
                    // Drops the trailing '/'. An assembly with no destination words gives "" and
                    // is skipped below.
                    if (layerPath.Length > 1)
                    {
                        layerPath = layerPath.Substring(0, layerPath.Length - 1);
                    }
                    if (!listlabel.Contains(layerPath)&&!string.IsNullOrEmpty(layerPath))
                    {
                      var index=dataGridViewSpacitalSet.Rows.Add();
                      listlabel.Add(layerPath);
                      dataGridViewSpacitalSet.Rows[index].Cells[0].Value = layerPath;
                      dataGridViewSpacitalSet.Rows[index].Cells[1].Value = true;
                      dataGridViewSpacitalSet.Rows[index].Cells[2].Value = false;
                      dataGridViewSpacitalSet.Rows[index].Cells[3].Value = false;
                    }

                }

                // Any row ticks the master export checkbox to match the column 1 values just set.
                // Setting Checked from code does not raise its Click handler, so columns 2 and 3
                // stay as set above.
                if (dataGridViewSpacitalSet.Rows.Count>0)
                {
                    cbxpropExport.Checked = true;
                }
               
                PageCategoryISCanNext();

            }
              
        }


        //valuemap
        private void btnValueMap_Click(object sender, EventArgs e)
        {
            // Collects the non-empty selected level names in combo order and opens the
            // tablefieldmap dialog modally with them and comdata. Unlike btnOK_Click, it does not
            // check that levels were chosen without gaps.
            List<string> listFenji = new List<string>();

            if (comboBoxLevel1.SelectedItem != null && !string.IsNullOrEmpty(comboBoxLevel1.SelectedItem.ToString()))
            {
                listFenji.Add(comboBoxLevel1.SelectedItem.ToString());
            }
            if (comboBoxLevel2.SelectedItem != null && !string.IsNullOrEmpty(comboBoxLevel2.SelectedItem.ToString()))
            {
                listFenji.Add(comboBoxLevel2.SelectedItem.ToString());
            }
            if (comboBoxLevel3.SelectedItem != null && !string.IsNullOrEmpty(comboBoxLevel3.SelectedItem.ToString()))
            {
                listFenji.Add(comboBoxLevel3.SelectedItem.ToString());
            }
            if (comboBoxLevel4.SelectedItem != null && !string.IsNullOrEmpty(comboBoxLevel4.SelectedItem.ToString()))
            {
                listFenji.Add(comboBoxLevel4.SelectedItem.ToString());
            }
            if (comboBoxLevel5.SelectedItem != null && !string.IsNullOrEmpty(comboBoxLevel5.SelectedItem.ToString()))
            {
                listFenji.Add(comboBoxLevel5.SelectedItem.ToString());
            }

            if (listFenji.Count > 0)
            {
                tablefieldmap tf = new tablefieldmap(listFenji, comdata);
                tf.ShowDialog();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("请设置分级字段！");
            }


        }


        //property
        private void cbxpropExport_Click(object sender, EventArgs e)
        {
            // Master checkbox for column 1. Checking ticks every row and unlocks columns 2 and 3
            // without changing their values. Unchecking clears and locks all three columns, and
            // also clears and disables the other two master checkboxes.
            if (cbxpropExport.Checked)
            {
                cbxpropIsUnderground.Enabled = true;
                cbxpropIsRoom.Enabled = true;
                for (int jj = 0; jj < dataGridViewSpacitalSet.Rows.Count; jj++)
                {
                    dataGridViewSpacitalSet.Rows[jj].Cells[1].Value = true;
                    dataGridViewSpacitalSet.Rows[jj].Cells[2].ReadOnly = false;
                    dataGridViewSpacitalSet.Rows[jj].Cells[3].ReadOnly = false;
                }
            }
            else if (!cbxpropExport.Checked)
            {
                cbxpropIsUnderground.Enabled = false;
                cbxpropIsRoom.Enabled = false;
                cbxpropIsUnderground.Checked = false;
                cbxpropIsRoom.Checked = false;
                for (int jj = 0; jj < dataGridViewSpacitalSet.Rows.Count; jj++)
                {
                    dataGridViewSpacitalSet.Rows[jj].Cells[1].Value = false;
                    dataGridViewSpacitalSet.Rows[jj].Cells[2].ReadOnly = true;
                    dataGridViewSpacitalSet.Rows[jj].Cells[2].Value = false;
                    dataGridViewSpacitalSet.Rows[jj].Cells[3].ReadOnly = true;
                    dataGridViewSpacitalSet.Rows[jj].Cells[3].Value = false;
                }
            }
           
        }

        //property
        private void cbxpropIsUnderground_Click(object sender, EventArgs e)
        {
            // Only editable column 2 cells are changed, so rows locked by an unticked column 1
            // keep false.
            if (cbxpropIsUnderground.Checked)
            {
                for (int jj = 0; jj < dataGridViewSpacitalSet.Rows.Count; jj++)
                {
                    if (!dataGridViewSpacitalSet.Rows[jj].Cells[2].ReadOnly)
                    {
                        dataGridViewSpacitalSet.Rows[jj].Cells[2].Value = true;
                    }
                    
                }
            }
            else if (!cbxpropIsUnderground.Checked)
            {
                for (int jj = 0; jj < dataGridViewSpacitalSet.Rows.Count; jj++)
                {
                    if (!dataGridViewSpacitalSet.Rows[jj].Cells[2].ReadOnly)
                    {
                        dataGridViewSpacitalSet.Rows[jj].Cells[2].Value = false;
                    }
                  
                }
            }
        }

        //property
        private void cbxpropIsRoom_Click(object sender, EventArgs e)
        {
            // Only editable column 3 cells are changed, so rows locked by an unticked column 1
            // keep false.
            if (cbxpropIsRoom.Checked)
            {
                for (int jj = 0; jj < dataGridViewSpacitalSet.Rows.Count; jj++)
                {
                    if (!dataGridViewSpacitalSet.Rows[jj].Cells[3].ReadOnly)
                    {
                        dataGridViewSpacitalSet.Rows[jj].Cells[3].Value = true;
                    }
                   
                }
            }
            else if (!cbxpropIsRoom.Checked)
            {
                for (int jj = 0; jj < dataGridViewSpacitalSet.Rows.Count; jj++)
                {
                    if (!dataGridViewSpacitalSet.Rows[jj].Cells[3].ReadOnly)
                    {
                        dataGridViewSpacitalSet.Rows[jj].Cells[3].Value = false;
                    }
                   
                }
            }
        }

        /// <summary>
        /// Runs when leaving the final wizard page. It checks the output folder and stores the
        /// page's options in comdata. For export type index 1 it then rebuilds property-based layer
        /// names and writes config files; otherwise it writes the category project file, the
        /// texture file and the coordinate offsets. DialogResult becomes OK only after every step
        /// succeeds; an exception is shown instead.
        /// </summary>
        private void wizardPageBigNum_CloseFromNext(object sender, VEWizardUI.Wizard.PageEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtOutPutPath.Text))
                {
                    MessageBox.Show("请选择导出文件夹", "导出提示");
                    // An empty or nonexistent folder sets DialogResult to Cancel and stops.
                    this.DialogResult = DialogResult.Cancel;
                    return;
                }
                DirectoryInfo outPutDir = new DirectoryInfo(txtOutPutPath.Text);
                if (!outPutDir.Exists)
                {
                    MessageBox.Show("导出文件夹格式不正确或不存在，请重新选择", "导出提示");
                    this.DialogResult = DialogResult.Cancel;
                    return;
                }
                //检查导出文件夹
                if ((outPutDir.GetFiles().Count() > 2) || (outPutDir.GetDirectories().Count() != 0))
                {
                    // A folder with more than two files or any subfolder counts as holding data;
                    // two files and no subfolder pass without asking. Cancelling points e.Page
                    // back at this page, so the wizard stays here.
                    if (DialogResult.Cancel == MessageBox.Show("导出文件夹下已存在数据，是否继续导出？", "导出提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                    {
                        e.Page = this.wizardPageBigNum;
                        return;
                    }
                }
                /*保存页面信息*/
                comdata.m_isColour = cbIsColor.Checked;
                comdata.m_isProjPolygon = checkboxSpetialPlogon.Checked;

                comdata.m_exportPath = txtOutPutPath.Text; //输出文件夹


                // Index 1 is the property-based export; every other index takes the category
                // branch below.
                if (comboBoxExportType.SelectedIndex == 1)
                {
                    //读取分级，读取属性公名
                    comdata.m_exportType = EXPORT_TYPE.TYPE_PROPERTY;
                    //获取分级文件名称
                    if (cbxfuhaoset.SelectedItem != null)
                    {
                        // With nothing selected, comdata keeps its previous separator.
                        comdata.m_nameSeparator = cbxfuhaoset.SelectedItem.ToString();
                    }

                    // Destination words are rebuilt here even if btnOK_Click already did so, and
                    // the rules differ slightly from there.
                    foreach (PropAssembly propassembly in comdata.m_propAssemblySet)
                    {
                        propassembly.m_desPropWords.Clear();
                    }

                    //对定义级别进行映射
                    for (int j = 0; j < m_levelDefinition.Count; j++)
                    {
                        string[] levedefsplit = m_levelDefinition[j].Split('_');

                        List<int> indexlev = new List<int>();

                        for (int i = 0; i < PropertyLevel.LevelName.Count; i++)
                        {
                            for (int m = 0; m < levedefsplit.Length; m++)
                            {
                                if (PropertyLevel.LevelName[i].Equals(levedefsplit[m]))
                                {
                                    indexlev.Add(i);
                                }
                            }
                        }

                        Dictionary<string, string> propertyDic = m_propertymap[j];
                        //根据映射表修改命名
                        foreach (PropAssembly propassembly in comdata.m_propAssemblySet)
                        {
                            // A word that is a key with a non-empty mapped value is replaced, and
                            // a key with a null or empty value keeps the source word. A word that
                            // is not a key adds nothing.
                            if (indexlev.Count == 1)
                            {
                                if (propassembly.m_surPropWords.Count > indexlev[0])
                                {
                                    if (!string.IsNullOrEmpty(propassembly.m_surPropWords[indexlev[0]]))
                                    {
                                        if (propertyDic.Keys.Contains(propassembly.m_surPropWords[indexlev[0]]))
                                        {
                                            if (propertyDic[propassembly.m_surPropWords[indexlev[0]]] != null && !string.IsNullOrEmpty(propassembly.m_surPropWords[indexlev[0]]) && propertyDic[propassembly.m_surPropWords[indexlev[0]]] != "")
                                            {
                                                propassembly.m_desPropWords.Add(propertyDic[propassembly.m_surPropWords[indexlev[0]]]);
                                            }
                                            else
                                            {
                                                propassembly.m_desPropWords.Add(propassembly.m_surPropWords[indexlev[0]]);
                                            }

                                        }
                                    }

                                }
                            }
                            else
                            {
                                // Unlike btnOK_Click, indices past the end of the source words are
                                // left out rather than skipping the assembly. So words [a, b] with
                                // indexlev [0, 2] look up "a" instead of "a_c".
                                string propfenjiname = "";
                                for (int i = 0; i < indexlev.Count; i++)
                                {
                                    if (propassembly.m_surPropWords.Count > indexlev[i])
                                    {
                                        propfenjiname += propassembly.m_surPropWords[indexlev[i]] + "_";
                                    }
                                }

                                // With no index in range the name stays "", and the check below
                                // keeps an empty name from being added even if the map has an
                                // empty key.
                                if (propfenjiname.Length > 1)
                                {
                                    propfenjiname = propfenjiname.Substring(0, propfenjiname.Length - 1);
                                }
                                if (propertyDic.Keys.Contains(propfenjiname))
                                {
                                    if (!string.IsNullOrEmpty(propfenjiname))
                                    {
                                        if (propertyDic[propfenjiname] != null && propertyDic[propfenjiname] != "")
                                        {
                                            propassembly.m_desPropWords.Add(propertyDic[propfenjiname]);
                                        }
                                        else
                                        {
                                            propassembly.m_desPropWords.Add(propfenjiname);
                                        }
                                    }

                                }
                            }

                        }
                    }

                    //修改属性赋值问题
                    foreach (var key in dicSpatialSet.Keys)
                    {
                        // Each dicSpatialSet key is a '/'-separated layer path. An assembly whose
                        // destination words contain the path's last segment gets that key's value
                        // as m_structureProp. Keys form the outer loop, so when keys such as
                        // "A/Wall" and "B/Wall" both match word "Wall", the key enumerated last
                        // wins.
                        foreach (PropAssembly propassembly in comdata.m_propAssemblySet)
                        {
                            foreach (string st in propassembly.m_desPropWords)
                            {
                                var layers = key.Split('/');
                                if (st.Equals(layers[layers.Length - 1]))
                                {
                                    propassembly.m_structureProp = dicSpatialSet[key];
                                    break;
                                }
                            }

                        }
                    }

                    //创建配置文件，并写入信息
                    CreateConfig(outPutDir.Name, outPutDir.FullName); //可通过附加属性过滤过件
                    // The property branch calls CreateConfig before WriteConfig; the category
                    // branch calls only WriteConfig and WriteUpdateShpName.
                    WriteConfig(outPutDir.FullName);
                    WriteUpdateShpName(outPutDir.FullName); //生成上下缀条idx
                }
                else
                {
                    // Column 1 selects a category for export. Column 2 adds it to
                    // ListPropertyCategory only when column 1 is also ticked. EditedFormattedValue
                    // is read so that an edit still in progress counts.
                    ListExportCategory.Clear();
                    ListPropertyCategory.Clear();

                    for (int i = 0; i < dataGridViewCategory.RowCount; i++)
                    {
                        if ((bool)dataGridViewCategory.Rows[i].Cells[1].EditedFormattedValue)
                        {
                            ListExportCategory.Add(dataGridViewCategory.Rows[i].Cells[0].Value as string);
                            if ((bool)dataGridViewCategory.Rows[i].Cells[2].EditedFormattedValue)
                            {
                                ListPropertyCategory.Add(dataGridViewCategory.Rows[i].Cells[0].Value as string);
                            }
                        }
                    }
                    // With no category chosen the method returns without setting DialogResult,
                    // after comdata's colour, polygon and path fields were already stored.
                    if (!(ListExportCategory.Count > 0))
                    {
                        MessageBox.Show("请选择要导出的模型图层");
                        return;
                    }

                    comdata.m_exportFileType = EXPORT_FILE_TYPE.FILE_USX;
                    comdata.m_namePrefix = txtMxName.Text.Trim();

                    string pathxml = comdata.m_exportPath;

                    // The project file is named after the export path's last segment, e.g.
                    // D:\out\proj gives revit_filename "proj" and file D:\out\proj\proj.bimprj.
                    // FileMode.Create overwrites an existing file.
                    string[] pathsa = pathxml.Split('\\', '/');
                    revit_filename = pathsa[pathsa.Length - 1];

                    Filename = comdata.m_exportPath + "\\" + revit_filename + ".bimprj";
                    FileStream fs = new FileStream(Filename, FileMode.Create);
                    // The encoding matches the GB2312 XML declaration. Each category ticked in
                    // column 1 becomes one family element, and text is passed through
                    // SecurityElement.Escape so characters like & and < stay valid XML.
                    StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.GetEncoding("GB2312"));
                    sw.WriteLine("<?xml version=\"1.0\" encoding=\"GB2312\"?>");
                    sw.WriteLine("<bimproject name=\"" + System.Security.SecurityElement.Escape(Path.GetFileNameWithoutExtension(Filename)) + "\">");
                    for (int i = 0; i < dataGridViewCategory.RowCount; i++)
                    {
                        if ((bool)dataGridViewCategory.Rows[i].Cells[1].EditedFormattedValue)
                        {
                            sw.WriteLine("  <family>" + System.Security.SecurityElement.Escape(dataGridViewCategory.Rows[i].Cells[0].Value as string) + "</family>");
                        }
                    }
                    sw.WriteLine("</bimproject>");
                    // Closing the writer also closes the underlying FileStream.
                    sw.Flush();
                    sw.Close();
                    fs.Close();
                    //创建配置文件，并写入信息
                    WriteConfig(outPutDir.FullName);
                    WriteUpdateShpName(outPutDir.FullName);


                    // The texture file is written into the same folder with the same base name as
                    // the project file.
                    saveTextureXml(outPutDir.FullName + "//" + revit_filename + ".texture");

                    //判断是否为自定义绕基点旋转
                    if (ckcustomer.Checked == true)
                    {
                        // An empty angle box means 0. When the custom box is unchecked,
                        // IsCustomAngle and basePointAngle keep whatever comdata already held.
                        comdata.IsCustomAngle = true;
                        if (!string.IsNullOrEmpty(txtCustomerAngle.Text.Trim()))
                        {
                            comdata.basePointAngle = Convert.ToDouble(txtCustomerAngle.Text.Trim());
                        }
                        else
                        {
                            comdata.basePointAngle = 0.0;
                        }

                    }

                    if (!string.IsNullOrEmpty(txtBigNumX.Text.Trim()))
                    {
                        comdata.BigNumX = Convert.ToDouble(txtBigNumX.Text.Trim());
                    }
                    else
                    {
                        comdata.BigNumX = 0.0;
                    }
                    if (!string.IsNullOrEmpty(txtBigNumY.Text.Trim()))
                    {
                        comdata.BigNumY = Convert.ToDouble(txtBigNumY.Text.Trim());
                    }
                    else
                    {
                        comdata.BigNumY = 0.0;
                    }
                    if (!string.IsNullOrEmpty(txtBigNumZ.Text.Trim()))
                    {
                        comdata.BigNumZ = Convert.ToDouble(txtBigNumZ.Text.Trim());
                    }
                    else
                    {
                        comdata.BigNumZ = 0.0;
                    }
                }
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void listBox_publicprop_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only enables btnAdd; nothing here disables it when the selection is cleared.
            if (listBox_publicprop.SelectedIndex != -1)
            {
                btnAdd.Enabled = true;
            }
        }

        private void listBox_name_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Enables delete. With exactly two items it enables the move button toward the other
            // item: down from index 0, up from index 1. With one item both move buttons are
            // disabled; with three or more their state is left as it was.
            if (listBox_name.SelectedIndex != -1)
            {
                btnDelName.Enabled = true;
                if (listBox_name.Items.Count >= 2)
                {
                    if (listBox_name.Items.Count == 2 && listBox_name.SelectedIndex == 0)
                    {
                        btnMoveDown.Enabled = true;
                    }
                    else if (listBox_name.Items.Count == 2 && listBox_name.SelectedIndex == 1)
                    {
                        btnMoveUp.Enabled = true;
                    }
                }
                else
                {
                    btnMoveDown.Enabled = false;
                    btnMoveUp.Enabled = false;
                }
            }
        }

        private void dataGridViewSpacitalSet_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Here master checkboxes are only switched on when a whole column is ticked.
            // SpatialSetCellContentClick below then sets them on or off, so the final state comes
            // from that call.
            if (e.ColumnIndex == 1 && e.RowIndex >= 0)
            {
                if (bCheckBoxModel_AllCheck())
                {
                    cbxpropExport.Checked = true;
                }
            }
            else if (e.ColumnIndex == 2 && e.RowIndex >= 0)
            {
                if (bCheckBoxISUnderGround_AllCheck())
                {
                    cbxpropIsUnderground.Checked = true;
                }
            }
            else if (e.ColumnIndex == 3 && e.RowIndex >= 0)
            {
                if (bCheckBoxcbxpropIsRoom_AllChecked())
                {
                    cbxpropIsRoom.Checked = true;
                }
            }

            SpatialSetCellContentClick(e);

        }

        /// <summary>
        /// Keeps one row and the master checkboxes consistent after a click in columns 1–3.
        /// Unticking column 1 clears, locks and greys the row's columns 2 and 3. Ticking it sets
        /// both to true, unlocks them and resets BackColor to Color.Empty so the default style
        /// applies. Column 1 clicks then recompute the export and underground master checkboxes.
        /// </summary>
        private void SpatialSetCellContentClick(DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 1 && e.RowIndex != -1)
            {
                // During a content click the new state is not yet committed, so
                // EditedFormattedValue is read instead of Value.
                object cellValue = dataGridViewSpacitalSet.Rows[e.RowIndex].Cells[1].EditedFormattedValue;
                if (!(bool)cellValue)
                {
                    dataGridViewSpacitalSet.Rows[e.RowIndex].Cells[2].Value = false;
                    dataGridViewSpacitalSet.Rows[e.RowIndex].Cells[2].ReadOnly = true;
                    dataGridViewSpacitalSet.Rows[e.RowIndex].Cells[2].Style.BackColor = Color.FromArgb(236, 233, 216);
                    dataGridViewSpacitalSet.Rows[e.RowIndex].Cells[3].Value = false;
                    dataGridViewSpacitalSet.Rows[e.RowIndex].Cells[3].ReadOnly = true;
                    dataGridViewSpacitalSet.Rows[e.RowIndex].Cells[3].Style.BackColor = Color.FromArgb(236, 233, 216);
                }
                else
                {
                    dataGridViewSpacitalSet.Rows[e.RowIndex].Cells[2].Value = true;
                    dataGridViewSpacitalSet.Rows[e.RowIndex].Cells[2].ReadOnly = false;
                    dataGridViewSpacitalSet.Rows[e.RowIndex].Cells[2].Style.BackColor = new Color();
                    dataGridViewSpacitalSet.Rows[e.RowIndex].Cells[3].Value = true;
                    dataGridViewSpacitalSet.Rows[e.RowIndex].Cells[3].ReadOnly = false;
                    dataGridViewSpacitalSet.Rows[e.RowIndex].Cells[3].Style.BackColor = new Color();
                }
                if (bCheckBoxModel_AllCheck())
                {
                    cbxpropExport.Checked = true;
                }
                else
                {
                    cbxpropExport.Checked = false;
                }

                if (bCheckBoxISUnderGround_AllCheck())
                {
                    cbxpropIsUnderground.Checked = true;
                }
                else
                {
                    cbxpropIsUnderground.Checked = false;
                }
            }
            else if (e.ColumnIndex == 2 && e.RowIndex != -1)
            {

                if (bCheckBoxISUnderGround_AllCheck())
                {
                    cbxpropIsUnderground.Checked = true;
                }
                else
                {
                    cbxpropIsUnderground.Checked = false;
                }
            }
            else if (e.ColumnIndex == 3 && e.RowIndex != -1)
            {
                if (bCheckBoxcbxpropIsRoom_AllChecked())
                {
                    cbxpropIsRoom.Checked = true;
                }
                else
                {
                    cbxpropIsRoom.Checked = false;
                }
            }
        }

        /// <summary>
        /// True only if column 1 is ticked in every row, using the pending edited value; an empty
        /// grid gives true.
        /// </summary>
        private bool bCheckBoxModel_AllCheck()
        {
            bool ischeckall = true;
            for (int i = 0; i < dataGridViewSpacitalSet.Rows.Count; i++)
            {
                object cellValue = dataGridViewSpacitalSet.Rows[i].Cells[1].EditedFormattedValue;
                if (!(bool)cellValue)
                {
                    return false;
                }
            }
            return ischeckall;
        }

        /// <summary>
        /// Same test as bCheckBoxModel_AllCheck, applied to column 2.
        /// </summary>
        private bool bCheckBoxISUnderGround_AllCheck()
        {
            bool ischeckall = true;
            for (int i = 0; i < dataGridViewSpacitalSet.Rows.Count; i++)
            {
                object cellValue = dataGridViewSpacitalSet.Rows[i].Cells[2].EditedFormattedValue;
                if (!(bool)cellValue)
                {
                    return false;
                }
            }
            return ischeckall;
        }


        /// <summary>
        /// Same test as bCheckBoxModel_AllCheck, applied to column 3.
        /// </summary>
        private bool bCheckBoxcbxpropIsRoom_AllChecked()
        {
            bool ischeckall = true;
            for (int i = 0; i < dataGridViewSpacitalSet.Rows.Count; i++)
            {
                object cellValue = dataGridViewSpacitalSet.Rows[i].Cells[3].EditedFormattedValue;
                if (!(bool)cellValue)
                {
                    return false;
                }
            }
            return ischeckall;
        }

        /// <summary>
        /// A double click toggles the checkbox cell as well, so the row and master checkboxes are
        /// synced again as for a single click.
        /// </summary>
        private void dataGridViewSpacitalSet_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            SpatialSetCellContentClick(e);
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Designer-created components are released only on explicit disposal, not from the
            // finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
