/*
 * Drives the later pages of the export wizard and writes the export's side files. Texture rows in
 * TextureAndColordataGridView are saved to, and reloaded from, a category-grouped XML file.
 * Invalid property names from comdata.m_invalidPropNameSet are offered for renaming, and edits in
 * the NewField column are filtered. PageExport_CloseFromNext copies the page settings into comdata
 * and, depending on comboBoxExportType, builds property mappings or writes the .bimprj, .af, .rn
 * and .texture files. In the USX branch, revit_filename is set from the export folder name before
 * WriteConfig, WriteUpdateShpName and saveTextureXml use it in their file names. The remaining
 * handlers pick and clear the output folder and keep the category grid's three checkbox columns in
 * step with the header checkboxes.
 */
using RevitExporter._04_Data;
using RevitExportUSX;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using VEWizardUI.Wizard;

namespace RevitExportUSX
{
    public partial class ExportForms : Form
    {
        #region 保存贴图纹理
        /// <summary>
        /// Groups grid rows by category (cell 0), mapping each old texture path (cell 4) to its
        /// replacement path (cell 2), and saves the result as a GB2312-declared XML file, also kept
        /// in docTexture. Rows with no replacement path are skipped, and within one category the
        /// first row for a given old path wins. For example, rows (Wall, a.png, x.jpg) then (Wall,
        /// b.png, x.jpg) give a single TexturePath with OldPath x.jpg and text a.png. Cells 0 and 4
        /// are read with ToString, so every row needs values there.
        /// </summary>
        public void saveTextureXml(string path)
        {
            //key是族类的大类名称，value是一个hashtable，它的key是旧的纹理路径，value是新的纹理路径
            Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();

            //创建xml
            docTexture = new XmlDocument();
            //加入XML的声明段落,<?xml version="1.0" encoding="gb2312"?>
            XmlNode xmldecl;
            xmldecl = docTexture.CreateXmlDeclaration("1.0", "GB2312", null);
            docTexture.AppendChild(xmldecl);

            //创建节点
            XmlNode root = docTexture.CreateElement("TextureList");
            //加入一个根元素
            docTexture.AppendChild(root);

            //遍历
            for (int i = 0; i < TextureAndColordataGridView.RowCount; i++)
            {
                // The first row seen for a category creates its table, but only when that row has
                // a replacement path. A category whose rows all lack one never appears in the
                // file.
                if (!dic.Keys.Contains(TextureAndColordataGridView.Rows[i].Cells[0].Value.ToString()))
                {
                    if (TextureAndColordataGridView.Rows[i].Cells[2].Value != null && TextureAndColordataGridView.Rows[i].Cells[2].Value.ToString() != "")
                    {
                        Hashtable hstable = new Hashtable();
                        if (!hstable.Contains(TextureAndColordataGridView.Rows[i].Cells[4].Value.ToString()))
                        {
                            hstable.Add(TextureAndColordataGridView.Rows[i].Cells[4].Value.ToString(), TextureAndColordataGridView.Rows[i].Cells[2].Value.ToString());
                        }
                        dic.Add(TextureAndColordataGridView.Rows[i].Cells[0].Value.ToString(), hstable);
                    }
                }
                else
                    if (TextureAndColordataGridView.Rows[i].Cells[2].Value != null && TextureAndColordataGridView.Rows[i].Cells[2].Value.ToString() != "")
                {
                    // For a category already seen, a later row adds its mapping only if its old
                    // path is not yet present, so earlier rows take precedence.
                    Hashtable table = dic[TextureAndColordataGridView.Rows[i].Cells[0].Value.ToString()];
                    if (!table.Contains(TextureAndColordataGridView.Rows[i].Cells[4].Value.ToString()))
                    {
                        table.Add(TextureAndColordataGridView.Rows[i].Cells[4].Value.ToString(), TextureAndColordataGridView.Rows[i].Cells[2].Value.ToString());
                    }
                }
            }
            // Each category becomes a Category element with a Name attribute. Each mapping becomes
            // a TexturePath child with an OldPath attribute and the new path as its text. Child
            // order follows Hashtable enumeration, not grid order.
            foreach (var item in dic.Keys)
            {
                XmlElement XMLType = docTexture.CreateElement("Category");
                XmlAttribute xmlattr = docTexture.CreateAttribute("Name");
                xmlattr.InnerText = item;
                XMLType.SetAttributeNode(xmlattr);   //标签map加上属性Name
                foreach (DictionaryEntry de in dic[item])
                {
                    XmlElement XMLTypeChildren = docTexture.CreateElement("TexturePath");

                    XmlAttribute xmlattrOld = docTexture.CreateAttribute("OldPath");
                    xmlattrOld.InnerText = de.Key.ToString();
                    XMLTypeChildren.SetAttributeNode(xmlattrOld);

                    XMLTypeChildren.InnerText = de.Value.ToString();
                    XMLType.AppendChild(XMLTypeChildren);
                }
                root.AppendChild(XMLType);
            }
            // XmlDocument.Save writes the file in the encoding named by the GB2312 declaration
            // created above.
            docTexture.Save(path);
        }
        #endregion

        #region 导入贴图
        /// <summary>
        /// Reads a .texture file in the layout saveTextureXml writes and applies it to the grid.
        /// Any row whose category and old path (cell 4) match an entry gets the new path in cell 2
        /// and a freshly loaded preview image in cell 3. Rows with no match keep their current
        /// values.
        /// </summary>
        private void btnImportTure_Click(object sender, EventArgs e)
        {
            Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();

            OpenFileDialog openfile = new OpenFileDialog();
            openfile.Filter = "族纹理文件（*.texture）|*.texture";
            openfile.RestoreDirectory = true;
            openfile.FilterIndex = 1;
            if (openfile.ShowDialog() == DialogResult.OK)
            {
                string path = openfile.FileName;
                //创建xml
                XmlDocument xmldom = new XmlDocument();
                // With no resolver, Load does not fetch external resources referenced by the file.
                xmldom.XmlResolver = null;
                xmldom.Load(path);
                // The "//" query finds Category elements at any depth, not only under TextureList.
                XmlNodeList typeNodes = xmldom.SelectNodes("//Category");
                foreach (XmlElement item in typeNodes)
                {
                    //获取大类名称
                    string KeyText = item.Attributes["Name"].Value;
                    Hashtable valueTexture = new Hashtable();
                    // Each child is cast to XmlElement and read for OldPath, so Category children
                    // must be elements that carry that attribute.
                    foreach (XmlElement value in item.ChildNodes)
                    {
                        if (!valueTexture.Contains(value.Attributes["OldPath"].Value))
                        {
                            // Entries whose new path does not exist on disk are dropped, so the
                            // matching rows keep their existing texture instead of receiving a
                            // broken path.
                            if (File.Exists(value.InnerText))
                            {
                                valueTexture.Add(value.Attributes["OldPath"].Value, value.InnerText);
                            }
                        }
                    }
                    // If the file repeats a Category name, only the first occurrence is used.
                    if (!dic.Keys.Contains(KeyText))
                    {
                        dic.Add(KeyText, valueTexture);
                    }
                }
                for (int i = 0; i < TextureAndColordataGridView.RowCount; i++)
                {
                    if (dic.Keys.Contains(TextureAndColordataGridView.Rows[i].Cells[0].Value.ToString()))
                    {
                        Hashtable tablevalue = dic[TextureAndColordataGridView.Rows[i].Cells[0].Value.ToString()];
                        // Scans the category's entries linearly and compares each key with the
                        // row's old path in cell 4.
                        foreach (DictionaryEntry item in tablevalue)
                        {
                            if (item.Key.Equals(TextureAndColordataGridView.Rows[i].Cells[4].Value.ToString()))
                            {
                                TextureAndColordataGridView.Rows[i].Cells[2].Value = item.Value.ToString();
                                (TextureAndColordataGridView.Rows[i].Cells[3].Value as Image)?.Dispose();
                                // The previous preview is disposed before it is replaced, which
                                // releases its image resources. Image.FromFile keeps the source
                                // file locked while the new image is alive.
                                TextureAndColordataGridView.Rows[i].Cells[3].Value = Image.FromFile(item.Value.ToString());
                            }

                        }
                    }
                }

                //刷新数据
                TextureAndColordataGridView.Refresh();
            }
        }
        #endregion

        #region 路径命名和纹理处理
        /// <summary>
        /// Fills the rename grid only when it is empty, so edits survive moving back and forth
        /// between pages. The suggested new name keeps the first five characters and removes
        /// parentheses. For example, "Width(mm)" becomes "Width", and "高度(米)x" becomes "高度米".
        /// </summary>
        private void PageShpName_ShowFromNext(object sender, EventArgs e)
        {
            header.Title = "属性重命名";
            header.Description = "最大长度不超过 10 个字符（每个中文占2个字符），不能使用空格、连字符、圆括号、方括号以及 $、% 和 # 等其他字符."; ;

            if (dataGridView1.Rows.Count > 0)
            {
            }
            else
            {
                DataTable dt = new DataTable();
                dt.Columns.Add("OldField", typeof(String));
                dt.Columns.Add("NewField", typeof(String));

                foreach (KeyValuePair<string, string> kv in comdata.m_invalidPropNameSet)
                {
                    DataRow row = dt.NewRow();
                    row["OldField"] = kv.Key;
                    // Keys shorter than five characters keep their full text, minus any
                    // parentheses.
                    if (kv.Key.Length >= 5)
                    {
                        string NewField = kv.Key.Substring(0, 5).Replace("(", string.Empty);
                        NewField = NewField.Replace(")", string.Empty);
                        row["NewField"] = NewField;
                    }
                    else
                    {
                        string NewField = kv.Key.Replace("(", string.Empty);
                        NewField = NewField.Replace(")", string.Empty);
                        row["NewField"] = NewField;
                    }
                    dt.Rows.Add(row);
                }

                // The data source is cleared before the designer columns are bound by
                // DataPropertyName. AutoGenerateColumns is turned off so the table adds no extra
                // columns. AllowUserToAddRows is turned off so no blank row appears, whose null
                // cell 0 would fail ToString in PageShpName_CloseFromNext.
                dataGridView1.DataSource = null;
                dataGridView1.Columns[0].DataPropertyName = "OldField";
                dataGridView1.Columns[1].DataPropertyName = "NewField";
                dataGridView1.AutoGenerateColumns = false;
                dataGridView1.AllowUserToAddRows = false;
                dataGridView1.DataSource = dt;
                dataGridView1.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
            }

        }
        /// <summary>
        /// Going back leads to a different page depending on the export type: index 0 returns to
        /// PageFile, and any other index returns to Pagepropertyscreen.
        /// </summary>
        private void PageShpName_CloseFromBack(object sender, PageEventArgs e)
        {
            if (comboBoxExportType.SelectedIndex == 0)
            {
                header.Title = "路径命名和纹理";
                header.Description = "请进行合理的文件夹重命名及纹理替换";
                e.Page = PageFile;
            }
            else
            {
                header.Title = "属性筛选设置";
                header.Description = "请选择需要的属性";
                e.Page = Pagepropertyscreen;
            }
        }
        /// <summary>
        /// Validates the rows in order and writes each accepted name into
        /// comdata.m_invalidPropNameSet straight away. Rows before a failing row are already stored
        /// when the page stays open. A new name fails if it is null, empty or longer than 10 bytes
        /// in the default encoding. For example, "高度米" (6 bytes) passes and "宽度宽度宽度" (12 bytes)
        /// fails.
        /// </summary>
        private void PageShpName_CloseFromNext(object sender, PageEventArgs e)
        {
            for (int i = 0; i < dataGridView1.RowCount; i++)
            {

                string oldName = dataGridView1.Rows[i].Cells[0].Value.ToString();
                // The "as string" cast turns a DBNull or non-string cell value into null, which
                // the check below rejects.
                string newName = dataGridView1.Rows[i].Cells[1].Value as string;
                if ((newName == string.Empty) || (newName == null) || Encoding.Default.GetByteCount(newName) > 10)
                {
                    MessageBox.Show("所有属性必须修改，不能为空，长度不能超过5个，还有属性没有设置正确。");
                    e.Page = PageShpName;
                    return;
                }
                // Only names already in the set are updated; this loop never adds new keys.
                if (comdata.m_invalidPropNameSet.Keys.Contains(oldName))
                {
                    comdata.m_invalidPropNameSet[oldName] = newName;

                }
            }
            e.Page = PageNominate;
        }
        #endregion

        #region 导出输出
        /// <summary>
        /// Checks the output folder, then fills comdata for one of two export modes. Any exception
        /// is shown in a message box, and DialogResult is then left unset.
        /// </summary>
        private void PageExport_CloseFromNext(object sender, PageEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtOutPutPath.Text))
                {
                    MessageBox.Show("请选择导出文件夹", "导出提示");
                    // Setting the form's DialogResult ends a modal ShowDialog, so a missing or bad
                    // folder closes the wizard rather than keeping this page open.
                    DialogResult = DialogResult.Cancel;
                    return;
                }

                DirectoryInfo outPutDir = new DirectoryInfo(txtOutPutPath.Text);//创建一个路径类
                if (!outPutDir.Exists)
                {
                    MessageBox.Show("导出文件夹格式不正确或不存在，请重新选择", "导出提示");
                    DialogResult = DialogResult.Cancel;
                    return;
                }

                // A folder holding up to two files and no subfolders counts as empty.
                // btnSelect_Click uses the same limit. If the user cancels, the wizard returns to
                // wizardPageBigNum.
                if (outPutDir.GetFiles().Length > 2 || outPutDir.GetDirectories().Length != 0)
                {
                    DialogResult res = MessageBox.Show("导出文件夹下已存在数据，是否继续导出？", "导出提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (DialogResult.Cancel == res)
                    {
                        e.Page = wizardPageBigNum;
                        return;
                    }
                }

                //导出路径
                comdata.m_isColour = cbIsColor.Checked;
                comdata.m_isProjPolygon = checkboxSpetialPlogon.Checked;
                comdata.m_exportPath = txtOutPutPath.Text;

                //判断导出格式
                if (comboBoxExportType.SelectedIndex == 0)
                {
                    // The property mode first clears every PropAssembly's target words so repeated
                    // exports do not pile up. For each level definition, it then finds the
                    // positions of its '_'-separated names in PropertyLevel.LevelName. With
                    // LevelName [建筑, 系统, 属性, 产业], the definition "属性_建筑" gives layerCode [0, 2],
                    // in LevelName order rather than definition order.
                    comdata.m_exportType = EXPORT_TYPE.TYPE_PROPERTY;
                    comdata.m_nameSeparator = cbxfuhaoset.SelectedItem.ToString();
                    foreach (PropAssembly pa in comdata.m_propAssemblySet)
                    {
                        pa.m_desPropWords.Clear();
                    }

                    //遍历原始属性名称
                    for (int i = 0; i < m_levelDefinition.Count; i++)
                    {
                        string[] levelNames = m_levelDefinition[i].Split('_');
                        //存储层次名称的集合
                        List<int> layerCode = new List<int>();
                        //遍历当前定义 例如：建筑_系统_属性_产业
                        for (int x = 0; x < PropertyLevel.LevelName.Count; x++)
                        {
                            for (int j = 0; j < levelNames.Length; j++)
                            {
                                if (PropertyLevel.LevelName[x].Equals(levelNames[j]))
                                    layerCode.Add(x);
                            }
                        }

                        // m_propertymap[i] pairs with m_levelDefinition[i], so both lists need the
                        // same count. A source word missing from the map adds nothing, which means
                        // m_desPropWords positions need not line up with levels.
                        Dictionary<string, string> propertyDic = m_propertymap[i];
                        //遍历字典表
                        foreach (PropAssembly pa in comdata.m_propAssemblySet)
                        {
                            //如果当前层次名称集合是单个
                            if (layerCode.Count == 1)
                            {
                                //如果当前pa中的属性有对应的就添加  层次数小于从原始隐射属性列表中拿到的层次码才添加
                                if (pa.m_surPropWords.Count > layerCode[0] && propertyDic.Keys.Contains(pa.m_surPropWords[layerCode[0]]))
                                {
                                    //如果属性映射表有对应的 就取出来
                                    if (propertyDic[pa.m_surPropWords[layerCode[0]]] != null && propertyDic[pa.m_surPropWords[layerCode[0]]] != "")
                                    {
                                        // A single level uses the mapped value when it is
                                        // non-empty and otherwise falls back to the source word,
                                        // provided the word exists in the map.
                                        pa.m_desPropWords.Add(propertyDic[pa.m_surPropWords[layerCode[0]]]);
                                    }
                                    //没有就不取了Pa保留原生的
                                    else
                                    {
                                        pa.m_desPropWords.Add(pa.m_surPropWords[layerCode[0]]);
                                    }

                                }
                            }
                            else
                            {
                                // Several levels join the assembly's word at each available level
                                // with '_'. Levels beyond the assembly's word count are skipped.
                                // With words [A, B, C] and layerCode [0, 2], the key is "A_C". An
                                // empty layerCode also lands here, gives an empty key, and adds
                                // nothing.
                                string key = "";
                                //遍历当前配置的二维以上的集合
                                for (int j = 0; j < layerCode.Count; j++)
                                {
                                    if (pa.m_surPropWords.Count > layerCode[j])
                                    {
                                        key += pa.m_surPropWords[layerCode[j]] + "_";
                                    }
                                }
                                // Removes the trailing '_' that the joining loop leaves after the
                                // last word.
                                if (key.Length > 1) key = key.Substring(0, key.Length - 1);
                                //判断out赋值
                                if (propertyDic.Keys.Contains(key) && key != "")
                                {
                                    if (propertyDic[key] != null && propertyDic[key] != "")
                                    {
                                        pa.m_desPropWords.Add(propertyDic[key]);
                                    }
                                    else
                                    {
                                        pa.m_desPropWords.Add(key);
                                    }
                                }

                            }
                        }

                    }

                    //添加特殊的层次
                    foreach (string key in dicSpatialSet.Keys)
                    {

                        // For every spatial path in dicSpatialSet, an assembly whose target words
                        // include the path's last '/' segment gets that entry as m_structureProp.
                        // For example, "建筑/楼层/F1" matches the word "F1". When several paths match
                        // the same assembly, the one enumerated last wins.
                        foreach (PropAssembly pa in comdata.m_propAssemblySet)
                        {
                            foreach (string name in pa.m_desPropWords)
                            {
                                string[] layers = key.Split('/');
                                if (name.Equals(layers[layers.Length - 1]))
                                {
                                    pa.m_structureProp = dicSpatialSet[key];
                                    break;
                                }
                            }
                        }
                    }

                    // The property mode writes the .af and .rn files through WriteConfig and
                    // WriteUpdateShpName, and both name their files after revit_filename.
                    CreateConfig(outPutDir.Name, outPutDir.FullName);
                    WriteConfig(outPutDir.FullName);
                    WriteUpdateShpName(outPutDir.FullName);//保存属性重命名规则文件

                }
                else
                {
                    #region 将选中的大类添加到集合ListExportCategory
                    // Rebuilds both lists from the grid. A row enters ListExportCategory when cell
                    // 1 is checked, and also ListPropertyCategory when cell 2 is checked.
                    // EditedFormattedValue counts a checkbox that is still being edited with its
                    // current state.
                    ListExportCategory.Clear();
                    ListPropertyCategory.Clear();
                    for (int i = 0; i < dataGridViewCategory.RowCount; i++)
                    {
                        bool bCellTempvalue = (bool)dataGridViewCategory.Rows[i].Cells[1].EditedFormattedValue;

                        if (bCellTempvalue)
                        {
                            ListExportCategory.Add(dataGridViewCategory.Rows[i].Cells[0].Value as string);
                            bool bCellTempProvalue = (bool)dataGridViewCategory.Rows[i].Cells[2].EditedFormattedValue;
                            if (bCellTempProvalue)
                            {
                                ListPropertyCategory.Add(dataGridViewCategory.Rows[i].Cells[0].Value as string);
                            }
                        }
                    }
                    #endregion

                    // With no category selected, the method returns before setting DialogResult.
                    if (ListExportCategory.Count <= 0)
                    {
                        MessageBox.Show("请选择要导出的模型图层");
                        return;
                    }

                    //设置导出模式
                    comdata.m_exportFileType = EXPORT_FILE_TYPE.FILE_USX;
                    comdata.m_namePrefix = txtMxName.Text.Trim();

                    #region 将USX命名和大类保存为bimproject列表文件
                    // The last '\' segment of the export path becomes revit_filename. For example,
                    // "D:\out\Proj" gives "Proj", and the project file becomes
                    // "D:\out\Proj\Proj.bimprj".
                    string path = comdata.m_exportPath;
                    string[] array = path.Split('\\');
                    revit_filename = array[array.Length - 1];

                    Filename = comdata.m_exportPath + "\\" + revit_filename + ".bimprj";
                    FileStream fs = new FileStream(Filename, FileMode.Create);
                    // Writes the XML by hand through a GB2312 writer. SecurityElement.Escape turns
                    // &, <, >, and quote characters in names into entities. One family element is
                    // written per row with cell 1 checked, in grid order, which matches
                    // ListExportCategory.
                    StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding("GB2312"));
                    sw.WriteLine("<?xml version=\"1.0\" encoding=\"GB2312\"?>");
                    sw.WriteLine("<bimproject name=" + "\"" + System.Security.SecurityElement.Escape(Path.GetFileNameWithoutExtension(Filename)) + "\"" + ">");  //追加内容，WriteLine会进行换行，Write不会进行换行
                    for (int i = 0; i < dataGridViewCategory.RowCount; i++)
                    {
                        bool bCellTempProvalue2 = (bool)dataGridViewCategory.Rows[i].Cells[1].EditedFormattedValue;
                        if (bCellTempProvalue2)
                        {
                            sw.WriteLine("  <" + "family" + ">" + System.Security.SecurityElement.Escape(dataGridViewCategory.Rows[i].Cells[0].Value as string) + "</" + "family" + ">");

                        }
                    }

                    sw.WriteLine("</bimproject>");
                    sw.Flush();
                    sw.Close();
                    fs.Close();
                    #endregion

                    //创建对应的配置文件
                    WriteConfig(outPutDir.FullName);//自定义属性表 AF文件保存
                    WriteUpdateShpName(outPutDir.FullName);//保存属性重命名规则文件
                    // The texture file is named after the same revit_filename as the .bimprj, .af
                    // and .rn files.
                    saveTextureXml(outPutDir.FullName + "//" + revit_filename + ".texture");//保存纹理配置文件

                    //设置角度
                    if (ckcustomer.Checked)
                    {
                        comdata.IsCustomAngle = true;
                        if (!string.IsNullOrEmpty(txtCustomerAngle.Text.Trim()))
                        {
                            comdata.basePointAngle = Convert.ToDouble(txtCustomerAngle.Text.Trim());
                        }
                        else
                        {
                            comdata.basePointAngle = 0;
                        }
                    }

                    // BigNumX, BigNumY and BigNumZ follow the same rule: blank text means 0, and
                    // non-numeric text throws into the outer catch.
                    if (!string.IsNullOrEmpty(txtBigNumX.Text.Trim()))
                    {
                        comdata.BigNumX = Convert.ToDouble(txtBigNumX.Text.Trim());
                    }
                    else
                    {
                        comdata.BigNumX = 0;
                    }

                    if (!string.IsNullOrEmpty(txtBigNumY.Text.Trim()))
                    {
                        comdata.BigNumY = Convert.ToDouble(txtBigNumY.Text.Trim());
                    }
                    else
                    {
                        comdata.BigNumY = 0;
                    }
                    if (!string.IsNullOrEmpty(txtBigNumZ.Text.Trim()))
                    {
                        comdata.BigNumZ = Convert.ToDouble(txtBigNumZ.Text.Trim());
                    }
                    else
                    {
                        comdata.BigNumZ = 0;
                    }
                }
                // OK is reached only when the chosen branch ran to the end without an early return
                // or exception.
                DialogResult = DialogResult.OK;
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }

        }

        /// <summary>
        /// Writes an Xml/LayerMap file with one LayerName element per entry, using the key as its
        /// Code attribute. For example, {1: "Wall"} gives &lt;LayerName
        /// Code="1"&gt;Wall&lt;/LayerName&gt;.
        /// </summary>
        public void WriteLayerMap(string filepath, Dictionary<int, string> diclayer)
        {
            //创建xml
            XmlDocument xmldom = new XmlDocument();
            //加入XML的声明段落
            XmlDeclaration xmldecl;
            xmldecl = xmldom.CreateXmlDeclaration("1.0", "GB2312", null);
            xmldom.AppendChild(xmldecl);

            //加入一个根元素
            XmlElement xmlroot = xmldom.CreateElement("Xml");
            xmldom.AppendChild(xmlroot);
            XmlElement xmlLayerMap = xmldom.CreateElement("LayerMap");
            foreach (int key in diclayer.Keys)
            {
                XmlElement xmlLayerName = xmldom.CreateElement("LayerName");
                xmlLayerName.SetAttribute("Code", key.ToString());
                xmlLayerName.InnerText = diclayer[key];
                xmlLayerMap.AppendChild(xmlLayerName);
            }
            xmlroot.AppendChild(xmlLayerMap);
            xmldom.Save(filepath);
        }

        /// <summary>
        /// Going back from the export page always returns to wizardPageBigNum and restores that
        /// page's rename header.
        /// </summary>
        private void PageExport_CloseFromBack(object sender, PageEventArgs e)
        {
            header.Title = "导出属性重命名";
            header.Description = "最大长度不超过 10 个字符（每个中文占2个字符），不能使用空格、连字符、圆括号、方括号以及 $、% 和 # 等其他字符.";
            e.Page = wizardPageBigNum;
        }
        private void PageExport_ShowFromNext(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// The argument is a folder; the file saved in it is revit_filename plus ".af", so
        /// revit_filename must be set first. Only categories flagged m_isPropertyExport are
        /// written, each as a Category element with a Property child per parameter name.
        /// </summary>
        private void WriteConfig(string xmlfilename)
        {
            //创建xml
            XmlDocument xmldom = new XmlDocument();
            //加入XML的声明段落
            XmlDeclaration xmldecl;
            xmldecl = xmldom.CreateXmlDeclaration("1.0", "GB2312", null);
            xmldom.AppendChild(xmldecl);

            //加入一个根元素
            XmlElement xmlroot = xmldom.CreateElement("Xml");
            xmldom.AppendChild(xmlroot);

            foreach (var item in comdata.m_categoryInfo)
            {
                if (item.m_isPropertyExport)
                {
                    XmlElement categoryElement = xmldom.CreateElement("Category");
                    categoryElement.SetAttribute("Name", item.m_name);

                    foreach (var paraminfo in item.m_paramNameLst)
                    {
                        XmlElement propertyElement = xmldom.CreateElement("Property");
                        propertyElement.InnerText = paraminfo.m_name;
                        categoryElement.AppendChild(propertyElement);
                    }
                    xmlroot.AppendChild(categoryElement);
                }
            }

            xmldom.Save(xmlfilename + "//" + revit_filename + ".af");
        }

        /// <summary>
        /// Saves every entry of comdata.m_invalidPropNameSet as an old/new name pair in
        /// revit_filename plus ".rn" inside the given folder. The new names are the ones
        /// PageShpName_CloseFromNext stored.
        /// </summary>
        private void WriteUpdateShpName(string xmlfilename)
        {
            //创建xml
            XmlDocument xmldom = new XmlDocument();

            //加入XML的声明段落
            XmlDeclaration xmldecl;
            xmldecl = xmldom.CreateXmlDeclaration("1.0", "GB2312", null);
            xmldom.AppendChild(xmldecl);

            //加入一个根元素
            XmlElement xmlroot = xmldom.CreateElement("Xml");
            xmldom.AppendChild(xmlroot);

            XmlElement PropertyList = xmldom.CreateElement("PropertyList");

            foreach (string key in comdata.m_invalidPropNameSet.Keys)
            {
                XmlElement Property = xmldom.CreateElement("Property");

                XmlElement PropertyOldName = xmldom.CreateElement("PropertyOldName");
                PropertyOldName.InnerText = key;
                XmlElement PropertyNewName = xmldom.CreateElement("PropertyNewName");
                PropertyNewName.InnerText = comdata.m_invalidPropNameSet[key];
                Property.AppendChild(PropertyOldName);
                Property.AppendChild(PropertyNewName);

                PropertyList.AppendChild(Property);
            }
            xmlroot.AppendChild(PropertyList);
            xmldom.Save(xmlfilename + "//" + revit_filename + ".rn");
        }

        private void cbxExportType_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void checkboxSpetialPlogon_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps comdata in step as soon as the box changes; the export step copies the same
            // value again.
            comdata.m_isProjPolygon = checkboxSpetialPlogon.Checked;
        }
        #endregion

        #region 路径改名输入字符数显示5
        /// <summary>
        /// The grid reuses one editing TextBox across cells, so both handlers are removed first and
        /// added back only in the NewField column. Without the removal, handlers would pile up on
        /// each edit; without the column test, OldField edits would be filtered too. The editor is
        /// kept in the control field for control_TextChanged.
        /// </summary>
        private void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (e.Control.GetType().BaseType.Name == "TextBox")
            {
                DataGridView dataGridView = (DataGridView)sender;
                control = new TextBox();
                control = (TextBox)e.Control;
                control.KeyPress -= new KeyPressEventHandler(control_KeyPress);
                control.TextChanged -= new EventHandler(control_TextChanged);
                if (dataGridView.CurrentCell.OwningColumn.Name == "NewField")
                {
                    control.KeyPress += new KeyPressEventHandler(control_KeyPress);
                    control.TextChanged += new EventHandler(control_TextChanged);
                }
            }
        }
        private void control_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Typed spaces are swallowed by replacing the key with '\0'.
            if (e.KeyChar == ' ')
                e.KeyChar = '\0';
        }
        private void control_TextChanged(object sender, EventArgs e)
        {
            // Text over 10 bytes in the default encoding is trimmed one character at a time from
            // the end until it fits. For example, "宽度宽度宽度" (12 bytes) becomes "宽度宽度宽" (10 bytes).
            // Setting Text raises this handler again, but the text is now within the limit.
            if (Encoding.Default.GetByteCount(control.Text.Trim()) > 10)//中文算两个字符
            {
                MessageBox.Show("最大长度不超过 10 个字符！");
                string text = control.Text.Trim();
                while (Encoding.Default.GetByteCount(text) > 10)
                {
                    text = text.Substring(0, text.Length - 1);
                }
                control.Text = text;
                control.SelectionStart = control.Text.Length;
                control.Focus();
            }
            //跳出特殊字符
            string reg = "^[^<>\"“”《》？|、。！（）￥【】；’‘，……`.'~!@#\\$%\\^&\\*\\(\\)\\+=\\|\\\\\\}\\]\\{\\[:;<,>\\?\\/-]*$";
            // The anchored negated class matches only when no character of the text is in the
            // listed set. Failing text is reverted to lastValidText. Empty text also fails
            // CheckIsFormat, so clearing the cell just resets lastValidText to empty.
            if (!CheckIsFormat(reg, control.Text))
            {
                if (control.Text == "")
                {
                    lastValidText = "";
                }
                else
                {
                    control.Text = lastValidText;
                }
                control.SelectionStart = control.Text.Length;
            }
            else
            {
                lastValidText = control.Text;
            }

        }
        /// <summary>
        /// 字符匹配(正则表达式)
        /// </summary>
        /// <param name="strRegex">正则表达式</param>
        /// <param name="strValue">输入的特殊字符</param>
        /// <returns></returns>
        public static bool CheckIsFormat(string strRegex, string strValue)
        {
            // Null or whitespace-only input returns false whatever the pattern is. Otherwise the
            // pattern is compiled anew on each call.
            if ((strValue != null) && (strValue.Trim() != ""))
            {
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(strRegex);
                if (regex.IsMatch(strValue))
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        #endregion

        private void treeView1_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Programmatic changes to Checked raise AfterCheck with TreeViewAction.Unknown.
            // Filtering on mouse and keyboard actions stops the child and parent updates from
            // triggering themselves again.
            if (e.Action == TreeViewAction.ByMouse || e.Action == TreeViewAction.ByKeyboard)
            {
                SetChildNodeCheckedState(e.Node, e.Node.Checked);    //设置节点的子节点状态
                SetParentNodeCheckedState(e.Node, e.Node.Checked);   //设置节点的父节点状态
            }
        }

        #region 导出文件夹选择
        /// <summary>
        /// If the chosen folder holds more than two files or any subfolder, the user must confirm,
        /// and DeleteDir then empties it. NextEnabled is set only after a path is accepted into
        /// txtOutPutPath; every cancel or failure returns before that.
        /// </summary>
        private void btnSelect_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = "导出USX文件到选中目录下";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                if (Directory.Exists(dialog.SelectedPath))
                {
                    DirectoryInfo outPutDir = new DirectoryInfo(dialog.SelectedPath);//创建一个路径类
                    if (outPutDir.GetFiles().Length > 2 || outPutDir.GetDirectories().Length != 0)
                    {
                        DialogResult res = MessageBox.Show("导出文件夹下已存在数据，若继续导出数据会删掉，是否继续？", "导出提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                        if (DialogResult.Cancel == res)
                        {
                            return;
                        }
                        if (!DeleteDir(dialog.SelectedPath))
                        {
                            MessageBox.Show("导出文件夹中的数据无法全部删除，请重新选择！");
                            return;
                        }
                    }
                    txtOutPutPath.Text = dialog.SelectedPath;
                }
                else
                {
                    MessageBox.Show("选中目录不存在，请重新选择！");
                    return;
                }
            }
            else
            {
                return;
            }
            MyWizard.NextEnabled = true;
        }
        /// <summary>
        /// 删除文件夹下包含的所有文件及子文件夹
        /// </summary>
        /// <param name="strPath">要清空的文件夹路径，可以是空文件夹或包含单/多级子文件夹的文件夹</param>
        /// <returns>删除成功返回true，否则返回false</returns>
        public static bool DeleteDir(string strPath)
        {
            // Deletes top-level files first, then each subfolder recursively, and leaves the
            // folder itself in place. A folder that does not exist also returns true. An
            // exception, for example from a locked file, returns false and keeps whatever was
            // already deleted.
            try
            {
                //判断文件夹是否还存在
                strPath = strPath.Trim();
                if (Directory.Exists(strPath))
                {
                    string[] strDirs = Directory.GetDirectories(strPath);
                    string[] strFiles = Directory.GetFiles(strPath);
                    foreach (string strFile in strFiles)
                    {
                        File.Delete(strFile);
                    }
                    foreach (string strdir in strDirs)
                    {
                        Directory.Delete(strdir, true);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region 导出的时候选择处理
        //group按钮全选和全不选操作
        private void checkBoxProperty_Click_1(object sender, EventArgs e)
        {
            // The header checkbox changes only editable cells, so rows made read-only because they
            // are not exported stay unchecked.
            for (int i = 0; i < dataGridViewCategory.RowCount; i++)
            {
                if (dataGridViewCategory.Rows[i].Cells[2].ReadOnly == false)
                {
                    dataGridViewCategory.Rows[i].Cells[2].Value = checkBoxProperty.Checked;

                }
            }
        }

        private void checkBoxUSX_Click_1(object sender, EventArgs e)
        {
            // Unchecking clears cell 1 of every row, clears and locks cells 2 and 3, and disables
            // the dependent header boxes. Checking sets cell 1 and unlocks cells 2 and 3, but
            // leaves their values and background as they were.
            if (checkBoxUSX.Checked == false)
            {
                checkBoxProperty.Enabled = false;
                checkBoxProperty.Checked = false;
                cbxIsRoom.Checked = false;
                cbxIsRoom.Enabled = false;
                for (int i = 0; i < dataGridViewCategory.RowCount; i++)
                {
                    dataGridViewCategory.Rows[i].Cells[1].Value = false;
                    dataGridViewCategory.Rows[i].Cells[2].Value = false;
                    dataGridViewCategory.Rows[i].Cells[2].ReadOnly = true;
                    dataGridViewCategory.Rows[i].Cells[2].Value = false;
                    dataGridViewCategory.Rows[i].Cells[2].Style.BackColor = Color.FromArgb(236, 233, 216);

                    dataGridViewCategory.Rows[i].Cells[3].ReadOnly = true;
                    dataGridViewCategory.Rows[i].Cells[3].Value = false;
                    dataGridViewCategory.Rows[i].Cells[3].Style.BackColor = Color.FromArgb(236, 233, 216);
                }
            }
            else
            {
                checkBoxProperty.Enabled = true;
                cbxIsRoom.Enabled = true;
                for (int i = 0; i < dataGridViewCategory.RowCount; i++)
                {
                    dataGridViewCategory.Rows[i].Cells[1].Value = true;
                    dataGridViewCategory.Rows[i].Cells[2].ReadOnly = false;
                    dataGridViewCategory.Rows[i].Cells[3].ReadOnly = false;
                }
            }

            if (bCheckBoxProperty_AllCheck())
            {
                checkBoxProperty.Checked = true;
            }
            else
            {
                checkBoxProperty.Checked = false;
            }

        }

        /// <summary>
        /// Returns true when every row's cell 2 is checked, which includes a grid with no rows.
        /// EditedFormattedValue is cast to bool, so the column must hold checkboxes.
        /// </summary>
        private bool bCheckBoxProperty_AllCheck()//BIM产业属性全选择检测
        {
            bool bval = true;
            for (int i = 0; i < dataGridViewCategory.Rows.Count; i++)
            {
                object cbvalue = dataGridViewCategory.Rows[i].Cells[2].EditedFormattedValue;
                if ((bool)cbvalue == false)
                {
                    return false;
                }
            }
            return bval;
        }
        /// <summary>
        /// Same test as bCheckBoxProperty_AllCheck, applied to the room column (cell 3).
        /// </summary>
        private bool bCheckBoxISRoom()//是否房间全选择检测
        {
            bool bval = true;
            for (int i = 0; i < dataGridViewCategory.Rows.Count; i++)
            {
                object cbvalue = dataGridViewCategory.Rows[i].Cells[3].EditedFormattedValue;
                if ((bool)cbvalue == false)
                {
                    return false;
                }
            }
            return bval;
        }

        private void dataGridViewCategory_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            CellContentClick(e);
        }

        /// <summary>
        /// Handles only data rows, since RowIndex -1 is the header. Toggling cell 1 sets cells 2
        /// and 3 to the same value and locks or unlocks them. It then recomputes the USX header
        /// box, the property header box and whether the property and room boxes are enabled.
        /// EditedFormattedValue gives the toggled value before it is committed.
        /// </summary>
        private void CellContentClick(DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 1 && e.RowIndex != -1)//USX导出
            {
                object cbvalue = dataGridViewCategory.Rows[e.RowIndex].Cells[1].EditedFormattedValue;
                if ((bool)cbvalue == false)
                {
                    dataGridViewCategory.Rows[e.RowIndex].Cells[2].Value = false;
                    dataGridViewCategory.Rows[e.RowIndex].Cells[2].ReadOnly = true;
                    dataGridViewCategory.Rows[e.RowIndex].Cells[2].Style.BackColor = Color.FromArgb(236, 233, 216);

                    dataGridViewCategory.Rows[e.RowIndex].Cells[3].Value = false;
                    dataGridViewCategory.Rows[e.RowIndex].Cells[3].ReadOnly = true;
                    dataGridViewCategory.Rows[e.RowIndex].Cells[3].Style.BackColor = Color.FromArgb(236, 233, 216);
                }
                else
                {
                    dataGridViewCategory.Rows[e.RowIndex].Cells[2].Value = true;
                    dataGridViewCategory.Rows[e.RowIndex].Cells[2].ReadOnly = false;
                    // An empty Color leaves BackColor unset, so the cell falls back to the grid's
                    // default background.
                    dataGridViewCategory.Rows[e.RowIndex].Cells[2].Style.BackColor = new Color();

                    dataGridViewCategory.Rows[e.RowIndex].Cells[3].Value = true;
                    dataGridViewCategory.Rows[e.RowIndex].Cells[3].ReadOnly = false;
                    dataGridViewCategory.Rows[e.RowIndex].Cells[3].Style.BackColor = new Color();
                }

                if (bCheckBoxUSX_AllCheck())
                {
                    checkBoxUSX.Checked = true;
                }
                else {
                    checkBoxUSX.Checked = false;
                }
                if (bCheckBoxProperty_AllCheck())
                {
                    checkBoxProperty.Checked = true;
                }
                else
                {
                    checkBoxProperty.Checked = false;
                }

                // The property and room header boxes stay enabled while at least one row's cell 2
                // is editable.
                if (!bCheckBoxProperty_AllReadOnly())
                {
                    checkBoxProperty.Enabled = true;
                    cbxIsRoom.Enabled = true;
                }
                else
                {
                    checkBoxProperty.Enabled = false;
                    cbxIsRoom.Enabled = false;
                }

            }
            else if (e.ColumnIndex == 2 && e.RowIndex != -1)
            {
                if (bCheckBoxProperty_AllCheck())
                {
                    checkBoxProperty.Checked = true;
                }
                else
                {
                    checkBoxProperty.Checked = false;
                }
            }
            else if (e.ColumnIndex == 3 && e.RowIndex != -1)
            {
                if (bCheckBoxISRoom())
                {
                    cbxIsRoom.Checked = true;
                }
                else
                {
                    cbxIsRoom.Checked = false;
                }
            }

        }
        /// <summary>
        /// Unlike the other all-checked tests, an empty grid returns false here, so the USX header
        /// box is not ticked when there are no rows.
        /// </summary>
        private bool bCheckBoxUSX_AllCheck()//USX选择导出检测
        {
            if (dataGridViewCategory.Rows.Count <= 0)
            {
                return false;
            }
            else
            {
                bool bval = true;
                for (int i = 0; i < dataGridViewCategory.Rows.Count; i++)
                {
                    object cbvalue = dataGridViewCategory.Rows[i].Cells[1].EditedFormattedValue;
                    if ((bool)cbvalue == false)
                    {
                        return false;
                    }
                }
                return bval;
            }

        }
        /// <summary>
        /// Returns true when every row's cell 2 is read-only, which includes a grid with no rows.
        /// </summary>
        private bool bCheckBoxProperty_AllReadOnly()
        {
            bool bval = true;
            for (int i = 0; i < dataGridViewCategory.Rows.Count; i++)
            {
                bool cbvalue = dataGridViewCategory.Rows[i].Cells[2].ReadOnly;
                if (cbvalue == false)
                {
                    return false;
                }
            }
            return bval;
        }

        private void dataGridViewCategory_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A quick second click on a checkbox raises the double-click event, so the same
            // handler runs to keep the dependent cells and header boxes in step.
            CellContentClick(e);
        }
        #endregion
    }
}
