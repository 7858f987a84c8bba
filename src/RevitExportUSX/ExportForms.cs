/*
 * Runs a Windows Forms wizard that gathers Revit export settings into the shared CommonData object
 * passed to the constructor. The export-type combo picks one of two routes: category export goes
 * from the choice page through the family grid, the property tree and the material page to the
 * naming page, and property export goes from the choice page through the category page and the
 * property tree to the naming page. Each page's ShowFromNext handler fills its controls from
 * comdata, and each CloseFromNext handler writes the user's choices back and picks the following
 * page by setting e.Page. First-visit flags make some pages build their grids only once, so edits
 * survive Back and Next, and MyWizard_Load resets those flags. Property filters can be saved to
 * and loaded from .af XML files, and texture replacements can be saved to a .texture file.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using RevitExporter;
using System.Xml;
using System.IO;
using VEWizardUI.Wizard;

#endregion // Namespaces

namespace RevitExportUSX
{
    public partial class ExportForms : System.Windows.Forms.Form
    {
        #region 控件

        /// <summary>
        /// The handlers below address grid cells by column index rather than by column name, so
        /// reordering a grid's columns changes which data each index reads and writes.
        /// </summary>
        private System.Windows.Forms.TextBox control;
        private VEWizardUI.Wizard.Wizard MyWizard;
        private VEWizardUI.Wizard.WizardPage PageChoice;
        private VEWizardUI.Wizard.WizardPage PageFamily;
        private System.Windows.Forms.CheckBox checkBoxProperty;
        private System.Windows.Forms.CheckBox checkBoxUSX;
        private System.Windows.Forms.DataGridView dataGridViewCategory;
        private VEWizardUI.Wizard.WizardPage PageCategory;
        private System.Windows.Forms.ComboBox comboBoxLevel5;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBoxLevel4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox comboBoxLevel3;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox comboBoxLevel2;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.ComboBox comboBoxLevel1;
        private System.Windows.Forms.Label label12;
        private VEWizardUI.Wizard.WizardPage PageNominate;
        private System.Windows.Forms.Label label4;
        private VEWizardUI.Wizard.WizardPage Pagepropertyscreen;
        private System.Windows.Forms.Button btnSaveProperty;
        private System.Windows.Forms.Button button_screen;
        private RevitExporter._02_UI.MyTreeview treeView1;
        private VEWizardUI.Wizard.WizardPage PageFile;
        private System.Windows.Forms.DataGridView dataGridViewColor;
        private System.Windows.Forms.Button btnImportTure;
        private System.Windows.Forms.Button btnSaveTexture;
        private System.Windows.Forms.ComboBox cbxReplaceType;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.DataGridView TextureAndColordataGridView;
        private VEWizardUI.Wizard.WizardPage PageShpName;
        private System.Windows.Forms.DataGridView dataGridView1;
        private VEWizardUI.Wizard.Header header;
        private System.Windows.Forms.ComboBox cbxfuhaoset;
        private VEWizardUI.Wizard.WizardPage wizardPageBigNum;
        private System.Windows.Forms.TextBox txtBigNumY;
        private System.Windows.Forms.TextBox txtBigNumZ;
        private System.Windows.Forms.TextBox txtBigNumX;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox txtCustomerAngle;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.CheckBox ckcustomer;
        private System.Windows.Forms.Button btnSelectNot;
        private System.Windows.Forms.Button btnSelectAll;
        private System.Windows.Forms.Button btnView;
        private System.Windows.Forms.TextBox txtOutPutPath;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.ComboBox comboBoxExportType;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.CheckBox cbIsColor;
        private System.Windows.Forms.CheckBox checkboxSpetialPlogon;
        private System.Windows.Forms.CheckBox cbxIsRoom;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColLayerName;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColUSX;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColProperty;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dgvcbxIsRoom;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.Button btnClaear;
        private System.Windows.Forms.Button btnDel;
        private System.Windows.Forms.DataGridViewTextBoxColumn LayerName;
        private System.Windows.Forms.DataGridViewImageColumn OriginalPic;
        private System.Windows.Forms.DataGridViewTextBoxColumn PicPath;
        private System.Windows.Forms.DataGridViewImageColumn NewPicture;
        private System.Windows.Forms.DataGridViewTextBoxColumn oldTexturePath;
        private System.Windows.Forms.DataGridViewTextBoxColumn LayerColor;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgv_color;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColorSet;
        private System.Windows.Forms.DataGridViewTextBoxColumn OldField;
        private System.Windows.Forms.DataGridViewTextBoxColumn NewField;
        private System.Windows.Forms.ComboBox cbxName;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.TextBox txtMxName;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button btnMoveDown;
        private System.Windows.Forms.Button btnMoveUp;
        private System.Windows.Forms.Button btnDelName;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.ListBox listBox_publicprop;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.DataGridView dataGridViewSpacitalSet;
        private System.Windows.Forms.ListBox listBox_name;
        private System.Windows.Forms.Button btnValueMap;
        private System.Windows.Forms.CheckBox cbxpropIsRoom;
        private System.Windows.Forms.CheckBox cbxpropIsUnderground;
        private System.Windows.Forms.CheckBox cbxpropExport;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgv_Name;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dgvcbxExportModel;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dvg_ISUnderground;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dgv_isRoom;

        #endregion

        #region 变量

        public string revit_filename = string.Empty;

        private bool isProgrammaticChange = false;                       //忽略选中所有构件
        private bool BisFamily = true;                          //是否选中最先的那个选项        

        private bool m_bIsListPathNew = false;

        /// <summary>
        /// Shared export data handed in by the caller; every page handler reads category,
        /// parameter, colour and texture settings from it and writes the user's choices back into
        /// it.
        /// </summary>
        public RevitExporter._04_Data.CommonData comdata = null;
        public XmlDocument docTexture = null;

        /// <summary>
        /// Filled with every property name shown in the category-mode property tree; names are
        /// appended each time that tree is built.
        /// </summary>
        public List<string> lstname = new List<string>();
        private string lastValidText = "";
        public bool customerrb = false;
        public bool classicrd = true;

        private Dictionary<int, Dictionary<string, string>> m_propertymap = new Dictionary<int, Dictionary<string, string>>();   //各级别的值域映射
        private List<string> m_levelDefinition = new List<string>();                //分级定义
        private List<string> ListExportCategory = new List<string>();               //导出模型的大类
        private List<string> ListPropertyCategory = new List<string>();             //导出属性的大类
        /// <summary>
        /// Values are set in PageFamily_CloseFromNext from the checkbox columns 2 and 3 of a row
        /// whose column 1 is checked: neither checked gives 1, only column 3 gives 0, only column 2
        /// gives 3, and both give 2.
        /// </summary>
        private Dictionary<string, int> dicSpatialSet = new Dictionary<string, int>(); //图层特性（地下、室内）
        private string Filename = string.Empty;                                     //bimprj文件路径
        private string texturepath = "";                                            //纹理配置文件路径
        private string propertypath = "";                                           //属性配置文件路径
        /// <summary>
        /// First-visit flag for the category grid: PageFamily_ShowFromNext fills the grid only
        /// while this is true and then clears it, so checkbox edits survive Back and Next;
        /// MyWizard_Load sets it again.
        /// </summary>
        private bool btnFamilyFirsttime = true;
        private bool btnPageFamilyFirst = true;
        private bool btnColorFirsttime = true;
        private bool propertyset = true;
        private bool SpecialitySet = true;
        private bool IsColorAndTexture = true;                                      //是否需要加载颜色与纹理表格
        /// <summary>
        /// Holds the distinct original colours collected from all categories; its values stay
        /// Color.Empty, and the replacement colours the user picks go into
        /// comdata.m_oldColorAndNewColor instead.
        /// </summary>
        private Dictionary<Color, Color> OldColorAndNewColor = new Dictionary<Color, Color>();
        private System.ComponentModel.IContainer components = null;
        #endregion

        /// <summary>
        /// Keeps a reference to the caller's data object, so every change the wizard makes is
        /// visible to the caller after the form closes.
        /// </summary>
        public ExportForms(RevitExporter._04_Data.CommonData surComdata)
        {
            this.comdata = surComdata;
            InitializeComponent();
        }

        /// <summary>
        /// Resets every first-visit and state flag, so each load starts with fresh page setup, and
        /// defaults the output to USX.
        /// </summary>
        private void MyWizard_Load(object sender, EventArgs e)
        {
            btnFamilyFirsttime = true;
            btnPageFamilyFirst = true;
            btnColorFirsttime = true;
            m_bIsListPathNew = false;
            propertyset = true;
            SpecialitySet = true;
            BisFamily = true;
            isProgrammaticChange = false;
            treeView1.CheckBoxes = false;
            IsColorAndTexture = true;

            // Index 0 selects category (family) export; the page-routing handlers below branch on
            // this index.
            comboBoxExportType.SelectedIndex = 0;
            MyWizard.NextEnabled = false;
            comdata.m_exportFileType = RevitExporter._04_Data.EXPORT_FILE_TYPE.FILE_USX;
        }
        


        #region 选择导出区域
        /// <summary>
        /// 点击下一步前触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageChoice_CloseFromNext(object sender, VEWizardUI.Wizard.PageEventArgs e)
        {
            // Routes Next by export type: index 0 goes to the family grid with category export
            // mode, and any other index goes to the category-level page with property export mode.
            if (comboBoxExportType.SelectedIndex == 0)
            {
                header.Title = "族导出设置";
                header.Description = "请选择要导出的类与属性";
                treeView1.CheckBoxes = false;
                comdata.m_exportType = RevitExporter._04_Data.EXPORT_TYPE.TYPE_CATEGORY;
                e.Page = PageFamily;
            }
            else
            {
                header.Title = "属性分类导出";
                header.Description = "请选择合适的导出分级";
                treeView1.CheckBoxes = false;
                comdata.m_exportType = RevitExporter._04_Data.EXPORT_TYPE.TYPE_PROPERTY;
                e.Page = PageCategory;
            }
        }
        /// <summary>
        /// 点击后退加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageChoice_ShowFromBack(object sender, EventArgs e)
        {
            header.Title = "导出方式设置";
            header.Description = "请根据需要选择导出方式";
        }
        #endregion

        #region 类别导出页面
        /// <summary>
        /// 点击下一步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageFamily_CloseFromNext(object sender, VEWizardUI.Wizard.PageEventArgs e)
        {
            // Cleared first so the map reflects only the rows as they are now, not choices from an
            // earlier pass through this page.
            dicSpatialSet.Clear();
            header.Title = "属性筛选设置";
            header.Description = "请选择需要的属性";
            int exportCount = 0;
            // Row i is written back to comdata.m_categoryInfo[i]; this relies on the grid rows
            // being built in list order with sorting turned off in PageFamily_ShowFromNext.
            for (int i = 0; i < dataGridViewCategory.RowCount; i++)
            {

                // EditedFormattedValue also sees a checkbox the user toggled but has not yet
                // committed, so a click made just before Next is still counted.
                if (!((bool)dataGridViewCategory.Rows[i].Cells[1].EditedFormattedValue))
                {
                    // With column 1 unchecked, USX export is turned off, and property export is
                    // turned off only when column 2 is also unchecked; otherwise its earlier value
                    // is kept.
                    comdata.m_categoryInfo[i].m_isUSXExport = false;
                    if (!((bool)dataGridViewCategory.Rows[i].Cells[2].EditedFormattedValue))
                    {
                        comdata.m_categoryInfo[i].m_isPropertyExport = false;
                    }

                }
                else
                {
                    // A checked column 1 counts toward the at-least-one rule and forces both
                    // export flags on, whatever column 2 shows.
                    exportCount++;
                    comdata.m_categoryInfo[i].m_isUSXExport = true;
                    comdata.m_categoryInfo[i].m_isPropertyExport = true;
                    // Encodes columns 2 and 3 into one code per layer name, for example column 2
                    // checked and column 3 unchecked stores 3.
                    if (!((bool)dataGridViewCategory.Rows[i].Cells[2].EditedFormattedValue))
                    {
                        if (!((bool)dataGridViewCategory.Rows[i].Cells[3].EditedFormattedValue))
                        {
                            // Layer names are keys, so when two rows share a name the later row's
                            // code replaces the earlier one.
                            if (!dicSpatialSet.ContainsKey(dataGridViewCategory.Rows[i].Cells[0].Value.ToString()))
                            {
                                dicSpatialSet.Add(dataGridViewCategory.Rows[i].Cells[0].Value.ToString(), 1);
                            }
                            else
                            {
                                dicSpatialSet[dataGridViewCategory.Rows[i].Cells[0].Value.ToString()] = 1;
                            }
                        }
                        else
                        {
                            if (!dicSpatialSet.ContainsKey(dataGridViewCategory.Rows[i].Cells[0].Value.ToString()))
                            {
                                dicSpatialSet.Add(dataGridViewCategory.Rows[i].Cells[0].Value.ToString(), 0);
                            }
                            else
                            {
                                dicSpatialSet[dataGridViewCategory.Rows[i].Cells[0].Value.ToString()] = 0;
                            }
                        }
                    }
                    else
                    {
                        if (!((bool)dataGridViewCategory.Rows[i].Cells[3].EditedFormattedValue))
                        {
                            if (!dicSpatialSet.ContainsKey(dataGridViewCategory.Rows[i].Cells[0].Value.ToString()))
                            {
                                dicSpatialSet.Add(dataGridViewCategory.Rows[i].Cells[0].Value.ToString(), 3);
                            }
                            else
                            {
                                dicSpatialSet[dataGridViewCategory.Rows[i].Cells[0].Value.ToString()] = 3;
                            }
                        }
                        else
                        {
                            if (!dicSpatialSet.ContainsKey(dataGridViewCategory.Rows[i].Cells[0].Value.ToString()))
                            {
                                dicSpatialSet.Add(dataGridViewCategory.Rows[i].Cells[0].Value.ToString(), 2);
                            }
                            else
                            {
                                dicSpatialSet[dataGridViewCategory.Rows[i].Cells[0].Value.ToString()] = 2;
                            }
                        }
                    }

                }

            }
            // Next is blocked by keeping e.Page on the same page, first when there are no
            // categories at all and then when no row has column 1 checked.
            if (dataGridViewCategory.RowCount == 0)
            {
                MessageBox.Show("视图中的元素不满足导出模型的要求！（温馨提示：这些元素没有面）");
                e.Page = PageFamily;
            }
            else if (exportCount == 0)
            {
                MessageBox.Show("至少选择一个或者多个模型进行导出！");
                e.Page = PageFamily;
            }
            else
            {
                e.Page = Pagepropertyscreen;
            }

        }
        /// <summary>
        /// 点击下一步加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageFamily_ShowFromNext(object sender, EventArgs e)
        {
            // The grid is built only on the first visit; later visits keep the checkbox states the
            // user left.
            if (btnFamilyFirsttime)
            {
                btnFamilyFirsttime = false;
                var table = new System.Data.DataTable();
                table.Columns.Add("ColLayerName", typeof(string));

                for (int i = 0; i < comdata.m_categoryInfo.Count; i++)
                {
                    var row = table.NewRow();
                    row["ColLayerName"] = comdata.m_categoryInfo[i].m_name;

                    table.Rows.Add(row);
                }

                dataGridViewCategory.DataSource = null;

                this.dataGridViewCategory.Columns[0].DataPropertyName = "ColLayerName";

                dataGridViewCategory.AutoGenerateColumns = false;
                dataGridViewCategory.AllowUserToAddRows = false;
                dataGridViewCategory.DataSource = table;
                // Sorting is disabled because row positions must stay aligned with indexes in
                // comdata.m_categoryInfo.
                dataGridViewCategory.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;

                // Defaults to column 1 checked and column 2 unchecked for every row, while both
                // export flags in the data start true.
                for (int j = 0; j < dataGridViewCategory.RowCount; j++)
                {
                    dataGridViewCategory.Rows[j].Cells[1].Value = true;
                    comdata.m_categoryInfo[j].m_isUSXExport = true;
                    dataGridViewCategory.Rows[j].Cells[2].Value = false;
                    comdata.m_categoryInfo[j].m_isPropertyExport = true;
                }

                //根据用户配置进行显示
                //若导出USX文件
                checkBoxUSX.Checked = true;
                checkBoxProperty.Checked = false;
            }

            header.Title = "族导出设置";
            header.Description = "请选择要导出的类与属性";
        }
        /// <summary>
        /// 点击后退
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageFamily_CloseFromBack(object sender, VEWizardUI.Wizard.PageEventArgs e)
        {
            header.Title = "导出方式设置";
            header.Description = "请根据需要选择导出方式";
            BisFamily = true;
            e.Page = PageChoice;
        }
        #endregion

        #region 属性筛选页面
        /// <summary>
        /// 点击下一步加载组件属性树
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Pagepropertyscreen_ShowFromNext(object sender, EventArgs e)
        {

            header.Title = "属性筛选设置";
            header.Description = "请选择需要的属性";

            // The tree is rebuilt from comdata on every visit, so check states come from the data
            // written back by earlier Next or Save actions.
            this.treeView1.Nodes.Clear();

            #region 族导出加载组建属性
            // In category mode only categories whose property export flag is still set get a node.
            if (comboBoxExportType.SelectedIndex == 0)
            {
                this.treeView1.CheckBoxes = true;
                foreach (RevitExporter._04_Data.CategoryInfo categoryInfo in comdata.m_categoryInfo)
                {
                    if (categoryInfo.m_isPropertyExport)
                    {
                        // Spaces are stripped from the stored names themselves, not only from the
                        // node text, so later matches between node text and m_name agree.
                        categoryInfo.m_name = categoryInfo.m_name.Replace(" ", "");
                        TreeNode nodeOne = new TreeNode(categoryInfo.m_name);
                        this.treeView1.Nodes.Add(nodeOne);
                        foreach (RevitExporter._04_Data.ParamInfo paramInfo in categoryInfo.m_paramNameLst)
                        {
                            paramInfo.m_name = paramInfo.m_name.Replace(" ", "");
                            TreeNode nodeTwo = new TreeNode(paramInfo.m_name);
                            // A parameter named 内部结构, or one already marked for export, starts
                            // checked and also checks its category node.
                            if (paramInfo.m_name.Equals("内部结构") || paramInfo.m_isExport)
                            {
                                nodeTwo.Checked = true;
                                nodeOne.Checked = true;
                            }
                            lstname.Add(paramInfo.m_name);
                            nodeOne.Nodes.Add(nodeTwo);
                        }
                    }
                }
            }

            #endregion
            #region 属性导出加载组建属性
            else
            {
                // In property mode every category is listed and names keep their spaces;
                // parameters named in PropertyLevel.LevelName start checked as well.
                this.treeView1.CheckBoxes = true;
                foreach (RevitExporter._04_Data.CategoryInfo categoryInfo in comdata.m_categoryInfo)
                {
                        System.Windows.Forms.TreeNode nodeOne = new System.Windows.Forms.TreeNode(categoryInfo.m_name);
                        this.treeView1.Nodes.Add(nodeOne);
                        foreach (RevitExporter._04_Data.ParamInfo paramInfo in categoryInfo.m_paramNameLst)
                        {
                            TreeNode nodeTwo = new TreeNode(paramInfo.m_name);
                            if (paramInfo.m_name.Equals("内部结构") || paramInfo.m_isExport || RevitExporter._04_Data.PropertyLevel.LevelName.Contains(paramInfo.m_name))
                            {
                                nodeTwo.Checked = true;
                                nodeOne.Checked = true;
                            }
                            nodeOne.Nodes.Add(nodeTwo);
                        }
                }
            }
            #endregion

            this.treeView1.Refresh();
        }
        /// <summary>
        /// 点击下一步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Pagepropertyscreen_CloseFromNext(object sender, VEWizardUI.Wizard.PageEventArgs e)
        {
            // Rebuilt on every Next, so names that were fixed or unchecked since the last pass
            // drop out.
            comdata.m_invalidPropNameSet.Clear();

            foreach (TreeNode nodeOne in treeView1.Nodes)
            {
                List<RevitExporter._04_Data.ParamInfo> paramInfoLst = null;
                foreach (RevitExporter._04_Data.CategoryInfo CategoryInfo in comdata.m_categoryInfo)
                {
                    // Matches tree nodes back to categories by name text; this works because node
                    // text was taken from m_name when the tree was built.
                    if (CategoryInfo.m_name == nodeOne.Text)
                    {
                        paramInfoLst = CategoryInfo.m_paramNameLst;
                        // Property mode forces USX export on for every category found in the tree,
                        // whatever the user checked.
                        if (comboBoxExportType.SelectedIndex == 1)
                        {
                            CategoryInfo.m_isUSXExport = true;
                        }
                        CategoryInfo.m_isPropertyExport = nodeOne.Checked;
                        break;
                    }
                }

                foreach (TreeNode nodeTwo in nodeOne.Nodes)
                {
                    foreach (RevitExporter._04_Data.ParamInfo paramInfo in paramInfoLst)
                    {
                        if (paramInfo.m_name == nodeTwo.Text)
                        {
                            paramInfo.m_isExport = nodeTwo.Checked;
                        }
                    }

                    //校验属性名称是否超过10个字节，记录超过了的和存在非法字符的属性名称
                    if (nodeTwo.Checked)
                    {
                        // A checked property name is recorded when it takes more than 10 bytes in
                        // Encoding.Default (the system code page) or when CheckStr finds a
                        // disallowed character; the dictionary serves only as a set, so its values
                        // are null.
                        if (!comdata.m_invalidPropNameSet.Keys.Contains(nodeTwo.Text) && (Encoding.Default.GetByteCount(nodeTwo.Text) > 10 || CheckStr(nodeTwo.Text)))
                        {
                            comdata.m_invalidPropNameSet[nodeTwo.Text] = null;
                        }
                    }
                }
            }

            // Category mode continues to the material page, and property mode skips straight to
            // the naming page.
            if (comboBoxExportType.SelectedIndex == 0) e.Page = PageFile;//族导出
            else e.Page = PageShpName;//另存为shape
        }

        /// <summary>
        /// Returns true as soon as it meets an ASCII character that is neither a letter, a digit
        /// nor an underscore; non-ASCII symbols are allowed. For example "a_1" gives false, "a-b"
        /// stops at '-' and gives true, and an empty string gives false.
        /// </summary>
        public Boolean CheckStr(String str)
        {
            Boolean flag = false;
            foreach (char temp in str)
            {
                if (!char.IsLetter(temp) && !char.IsNumber(temp))
                {

                    flag = true;
                    // A character above 127 that is not a letter or digit clears the flag, so it
                    // never ends the scan.
                    if (temp > 127)
                    {
                        flag = false;
                    }
                    else
                    {
                        flag = true;
                    }

                    // The underscore is checked last, so it overrides the ASCII rule above.
                    if (temp.Equals('_'))
                    {
                        flag = false;
                    }
                    if (flag)
                    {
                        break;
                    }
                }
            }
            return flag;
        }
        /// <summary>
        /// 点击后退显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Pagepropertyscreen_CloseFromBack(object sender, VEWizardUI.Wizard.PageEventArgs e)
        {
            // Back clears the tree, which is rebuilt from comdata on the next forward visit, and
            // returns to whichever page led here.
            if (comboBoxExportType.SelectedIndex == 0)
            {
                header.Title = "族导出设置";
                header.Description = "请选择要导出的类与属性";
                treeView1.Nodes.Clear();
                e.Page = PageFamily;
            }
            else
            {
                header.Title = "导出命名设置";
                header.Description = "请为导出的文件选择命名方式";
                treeView1.Nodes.Clear();
                e.Page = PageCategory;
            }
        }
        #endregion

        #region 族类型导出选项

        /// <summary>
        /// 点击后退
        /// </summary>
        ///  <param name="sender"></param>
        /// <param name="e"></param>  

        private void PageFile_CloseFromBack(object sender, VEWizardUI.Wizard.PageEventArgs e)
        {
            header.Title = "属性筛选设置";
            header.Description = "请选择需要的属性";
            e.Page = Pagepropertyscreen;
        }
        /// <summary>
        /// 加载提供颜色材质替换配置DataGridview
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>


        private void PageFile_ShowFromNext(object sender, EventArgs e)
        {
            header.Title = "材质替换";
            header.Description = "替换构件纹理或颜色。";
            // The texture and colour grids are built only once per load; IsColorAndTexture is
            // cleared at the end and set again only in MyWizard_Load.
            if (IsColorAndTexture)
            {
                // Setting RowCount to 0 empties both unbound grids before they are refilled.
                dataGridViewColor.RowCount = 0;
                TextureAndColordataGridView.RowCount = 0;
                cbxReplaceType.SelectedIndex = 0;
                dataGridViewColor.Visible = false;
                // Cells cannot be typed into; the new colour, new texture path and new image are
                // set only by the click handlers.
                dataGridViewColor.EditMode = DataGridViewEditMode.EditProgrammatically;
                TextureAndColordataGridView.Visible = true;
                TextureAndColordataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;

                OldColorAndNewColor.Clear();

                //添加纹理替换DatagridView的数据
                foreach (RevitExporter._04_Data.CategoryInfo categoryInfo in comdata.m_categoryInfo)
                {
                    foreach (string texture in categoryInfo.m_textureSet.Keys)
                    {
                        if (texture.StartsWith("http://"))
                        {
                            if (UrlIsExist(texture))
                            {
                                // Each texture row holds the category name in column 0, the
                                // original image in column 1 and the original path in column 4;
                                // columns 2 and 3 are filled later by
                                // TextureAndColordataGridView_CellClick.
                                int n = this.TextureAndColordataGridView.Rows.Add();
                                this.TextureAndColordataGridView.Rows[n].Cells[0].Value = categoryInfo.m_name;
                                using (System.Net.WebClient client = new System.Net.WebClient())
                                {
                                    this.TextureAndColordataGridView.Rows[n].Cells[1].Value = Image.FromStream(new MemoryStream(client.DownloadData(texture)));
                                }
                                this.TextureAndColordataGridView.Rows[n].Cells[4].Value = texture;
                            }
                        }
                        else
                        {
                            if (File.Exists(texture))
                            {
                                int n = this.TextureAndColordataGridView.Rows.Add();
                                this.TextureAndColordataGridView.Rows[n].Cells[0].Value = categoryInfo.m_name;
                                this.TextureAndColordataGridView.Rows[n].Cells[1].Value = Image.FromFile(texture);
                                this.TextureAndColordataGridView.Rows[n].Cells[4].Value = texture;
                            }
                        }
                    }
                }

                // Collects each colour only once across all categories, in the order of first
                // appearance.
                foreach (RevitExporter._04_Data.CategoryInfo categoryInfo in comdata.m_categoryInfo)
                {
                    foreach (Color color in categoryInfo.m_colorLst)
                    {
                            if (!OldColorAndNewColor.Keys.Contains(color))
                            {
                                OldColorAndNewColor.Add(color, Color.Empty);
                            }
                        
                    }
                }
                
                // Maps each distinct colour to a comma-joined list of the categories that use it;
                // for example, a colour used by Walls and then Doors gives "Walls,Doors".
                Dictionary<Color,string> dc = new Dictionary<Color, string>();
                foreach (Color col in OldColorAndNewColor.Keys)
                {
                    string str = "";
                    foreach (RevitExporter._04_Data.CategoryInfo categoryInfo in comdata.m_categoryInfo)
                    {
                        foreach (Color color in categoryInfo.m_colorLst)
                        {
                            if (color == col)
                            {
                                str += categoryInfo.m_name + ",";
                            }
                        }
                    }
                    // Drops the trailing comma; str is never empty because every key came from
                    // some category's colour list. A category that lists the same colour twice
                    // appears twice in the text.
                    str = str.Substring(0, str.Length - 1);
                    if (!dc.Keys.Contains(col))
                    {
                        dc.Add(col, str);
                    }

                }
                // One colour row per distinct colour: column 0 holds the category text, column 1
                // shows the original colour as its back colour, and column 2 starts empty until a
                // colour is picked.
                foreach (Color col in dc.Keys)
                {

                    int n = this.dataGridViewColor.Rows.Add();
                    this.dataGridViewColor.Rows[n].Cells[0].Value =dc[col];
                    this.dataGridViewColor.Rows[n].Cells[1].Style.BackColor = col;
                    this.dataGridViewColor.Rows[n].Cells[2].Style.BackColor = Color.Empty;

                }
              
                IsColorAndTexture = false;
            }
        }

      
        /// <summary>
        /// Decides whether a URL is reachable with a HEAD request: a malformed URI returns false, a
        /// 200 reply returns true, and any other status returned without an exception gives false.
        /// </summary>
        private bool UrlIsExist(string url)
        {
            System.Uri u = null;
            try
            {
                u = new Uri(url);
            }
            catch
            {
                return false;
            }
            bool ret = false;

            System.Net.HttpWebRequest r = System.Net.WebRequest.Create(u) as System.Net.HttpWebRequest;
            // HEAD asks only for the status line and headers, so the image itself is not
            // downloaded during this check.
            r.Method = "HEAD";
            try
            {
                System.Net.HttpWebResponse s = r.GetResponse() as System.Net.HttpWebResponse;
                if (s.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ret = true;
                }
                s.Close();
            }
            catch (System.Net.WebException ex)
            {
                try
                {
                    // An error reply counts as present unless it is 404; for example, a 403
                    // returns true.
                    ret = ((ex.Response as System.Net.HttpWebResponse).StatusCode ==
                            System.Net.HttpStatusCode.NotFound) ? false : true;
                }
                catch {
                    // With no HTTP response, such as a name-resolution failure, the null cast
                    // throws and the result falls back to whether the exception status is Success.
                    ret = ex.Status == System.Net.WebExceptionStatus.Success;
                }
            }
            return ret;
        }
        

        /// <summary>
        /// 点击下一步  记录颜色与纹理替换设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageFile_CloseFromNext(object sender, VEWizardUI.Wizard.PageEventArgs e)
        {
            // Only category export records colour and texture replacements here; Next leaves
            // e.Page unchanged for any other export type.
            if (comboBoxExportType.SelectedIndex == 0)
            {
                //获取颜色编辑状态
                for (int i = 0; i < dataGridViewColor.RowCount; i++)
                {
                    // A colour row is copied only when column 2 has a non-empty back colour and a
                    // Tag, which dataGridViewColor_CellClick sets only after a colour is actually
                    // picked.
                    if (dataGridViewColor.Rows[i].Cells[2].Style.BackColor != Color.Empty)
                    {
                        // Adds the original-to-new colour pair, or replaces the stored new colour
                        // when this original colour is already mapped from an earlier pass.
                        if (comdata.m_oldColorAndNewColor.Keys.Contains(dataGridViewColor.Rows[i].Cells[1].Style.BackColor))
                        {
                            if ( dataGridViewColor.Rows[i].Cells[2].Tag != null)
                            {
                                comdata.m_oldColorAndNewColor[dataGridViewColor.Rows[i].Cells[1].Style.BackColor] = dataGridViewColor.Rows[i].Cells[2].Style.BackColor;
                            }
                        }
                        else
                        {
                            if (dataGridViewColor.Rows[i].Cells[2].Tag != null)
                            {
                                comdata.m_oldColorAndNewColor.Add(dataGridViewColor.Rows[i].Cells[1].Style.BackColor, dataGridViewColor.Rows[i].Cells[2].Style.BackColor);
                            }
                        }
                    }

                }

                //以纹理替换为Key把新旧纹理路径放入集合中
                foreach (RevitExporter._04_Data.CategoryInfo categoryInfo in comdata.m_categoryInfo)
                {
                    // For each category, scans every texture row and takes only rows that have a
                    // new path in column 2 and belong to this category by name.
                    int j=0;
                    while (j < TextureAndColordataGridView.RowCount)
                    {
                        if (TextureAndColordataGridView.Rows[j].Cells[2].Value != null && TextureAndColordataGridView.Rows[j].Cells[2].Value.ToString() != "")
                        {
                            if (categoryInfo.m_name == TextureAndColordataGridView.Rows[j].Cells[0].Value.ToString())
                            {
                                // Only texture keys that already exist are updated: the original
                                // path in column 4 now maps to the chosen file, and no new keys
                                // are added.
                                if (categoryInfo.m_textureSet.Keys.Contains(TextureAndColordataGridView.Rows[j].Cells[4].Value.ToString()))
                                {
                                    categoryInfo.m_textureSet[TextureAndColordataGridView.Rows[j].Cells[4].Value.ToString()] = TextureAndColordataGridView.Rows[j].Cells[2].Value.ToString();
                                }
                            }
                        }
                        j++;
                    }
                }
                // Sets the header for the naming page, whose rule text matches the 10-byte and
                // character checks in Pagepropertyscreen_CloseFromNext.
                header.Title = "导出属性重命名";
                header.Description = "最大长度不超过 10 个字符（每个中文占2个字符），不能使用空格、连字符、圆括号、方括号以及 $、% 和 # 等其他字符.";
                e.Page = PageShpName;
            }
        }
        /// <summary>
        /// 颜色DataGridview颜色编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridViewColor_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            //修改新颜色
            if (e.ColumnIndex == 2 && !(e.RowIndex == -1))
            {
                ColorDialog cd = new ColorDialog();
                if (cd.ShowDialog() == DialogResult.OK)
                {
                    Color c = cd.Color;
                    dataGridViewColor.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor = c;
                    // The Tag stores the ARGB value and also marks the row as edited for
                    // PageFile_CloseFromNext.
                    dataGridViewColor.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag = c.ToArgb();
                }
            }
        }



        /// <summary>
        /// 保存属性文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSaveProperty_Click(object sender, EventArgs e)
        {
            // The tree's check states are copied into comdata first, so the file reflects what is
            // on screen rather than what the last Next recorded.
            SaveTreeState();
            // The first save asks for a path and remembers it, and later saves overwrite that same
            // file without asking again; propertypath is not reset in MyWizard_Load.
            if (propertypath == "")
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Title = "请选择要保存的位置";
                sfd.Filter = "镞属性文件(*.af)|*.af";
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    propertypath = sfd.FileName;
                    SavePropertyXml(sfd.FileName);
                    System.Windows.Forms.MessageBox.Show("保存成功！");
                }
            }
            else
            {
                // File.Delete does not throw when the file is missing, so a remembered path whose
                // file was removed is simply recreated.
                File.Delete(propertypath);
                SavePropertyXml(propertypath);
                System.Windows.Forms.MessageBox.Show("保存成功！");
            }

        }

        /// <summary>
        /// 将组件属性过滤器树状记录在属性集合中
        /// </summary>
        public void SaveTreeState()
        {
            // Writes category and parameter export flags from the tree back into comdata by
            // matching node text to names; this repeats the write-back done on Next, without the
            // name checks or page routing.
            foreach (TreeNode nodeOne in treeView1.Nodes)
            {
                List<RevitExporter._04_Data.ParamInfo> paramInfoLst = null;
                foreach (RevitExporter._04_Data.CategoryInfo CategoryInfo in comdata.m_categoryInfo)
                {
                    if (CategoryInfo.m_name == nodeOne.Text)
                    {
                        paramInfoLst = CategoryInfo.m_paramNameLst;
                        CategoryInfo.m_isPropertyExport = nodeOne.Checked;
                        break;
                    }
                }

                foreach (TreeNode nodeTwo in nodeOne.Nodes)
                {
                    foreach (RevitExporter._04_Data.ParamInfo paramInfo in paramInfoLst)
                    {
                        if (paramInfo.m_name == nodeTwo.Text)
                        {
                            paramInfo.m_isExport = nodeTwo.Checked;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 保存属性配置文件
        /// </summary>
        /// <param name="path"></param>
        public void SavePropertyXml(string path)
        {
            // Builds an Xml root with one Category element per category marked for property
            // export, whose Name attribute holds the category name and whose Property children
            // hold the names of the parameters marked for export.
            XmlDocument xmlDoc = new XmlDocument();
            // The declaration names GB2312, and XmlDocument.Save writes the file in that declared
            // encoding, so Chinese names are stored in GB2312.
            XmlDeclaration dec = xmlDoc.CreateXmlDeclaration("1.0", "GB2312", null);
            xmlDoc.AppendChild(dec);

            XmlElement root = xmlDoc.CreateElement("Xml");
            xmlDoc.AppendChild(root);

            foreach (RevitExporter._04_Data.CategoryInfo CategoryInfo in comdata.m_categoryInfo)
            {
                if (CategoryInfo.m_isPropertyExport)
                {
                    XmlElement categoryOne = xmlDoc.CreateElement("Category");
                    categoryOne.SetAttribute("Name", CategoryInfo.m_name);

                    foreach (RevitExporter._04_Data.ParamInfo paramInfo in CategoryInfo.m_paramNameLst)
                    {
                        if (paramInfo.m_isExport)
                        {
                            XmlElement paramName = xmlDoc.CreateElement("Property");
                            paramName.InnerText = paramInfo.m_name;
                            categoryOne.AppendChild(paramName);
                        }
                    }
                    // A category is written even when none of its parameters is marked, giving an
                    // empty Category element.
                    root.AppendChild(categoryOne);
                }
            }

            xmlDoc.Save(path);
        }

        /// <summary>
        /// 提供属性过滤器XML文件的加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_screen_Click(object sender, EventArgs e)
        {
            // Loads an .af file in the format written by SavePropertyXml and checks the matching
            // nodes in the current tree.
            System.Windows.Forms.OpenFileDialog SelectConfigFile = new System.Windows.Forms.OpenFileDialog();
            SelectConfigFile.Filter = "config files (*.af)|*.af";
            SelectConfigFile.Title = "请选择属性筛选文件";
            SelectConfigFile.RestoreDirectory = true;
            string txtscreen = string.Empty;
            if (System.Windows.Forms.DialogResult.OK == SelectConfigFile.ShowDialog())
            {
                XmlDocument doc = new XmlDocument();
                // Setting XmlResolver to null stops Load from fetching external DTDs or entities
                // named in the file.
                doc.XmlResolver = null;
                doc.Load(SelectConfigFile.FileName);

                XmlElement xe = null;

                xe = doc.DocumentElement;//获取根元素

                System.Xml.XmlNodeList categorylst = null;
                categorylst = xe.SelectNodes("Category");//获取到类别的集合

                // Categories absent from the tree and properties with no matching node are
                // ignored, and nothing is ever unchecked, so loading a file adds to the current
                // selection.
                foreach (System.Xml.XmlNode category in categorylst)
                {
                    string categoryname = category.Attributes["Name"].Value;

                    TreeNode currentNode = null;

                    foreach (TreeNode nodeOne in treeView1.Nodes)
                    {
                        if (nodeOne.Text.Equals(categoryname))
                        {
                            currentNode = nodeOne;
                            break;
                        }
                    }

                    if (currentNode != null)
                    {
                        foreach (System.Xml.XmlNode property in category.ChildNodes)
                        {
                            foreach (TreeNode nodeTwo in currentNode.Nodes)
                            {
                                // Empty Property elements are skipped so they cannot match a node
                                // with empty text.
                                if (property.InnerText != null && property.InnerText != "")
                                {
                                    if (nodeTwo.Text.Equals(property.InnerText))
                                    {
                                        nodeTwo.Checked = true;
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }
        #endregion

        private void cbxReplaceType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 shows the texture grid and enables texture import and save, and index 1
            // shows the colour grid and disables them; Text and SelectedIndex are checked as
            // alternatives.
            if (this.cbxReplaceType.Text == "按纹理替换" || this.cbxReplaceType.SelectedIndex == 0)
            {
                btnImportTure.Enabled = true;
                btnSaveTexture.Enabled = true;
                this.TextureAndColordataGridView.Visible = true;
                this.dataGridViewColor.Visible = false;
            }
            else if (this.cbxReplaceType.Text == "按颜色替换" || this.cbxReplaceType.SelectedIndex == 1)
            {
                btnImportTure.Enabled = false;
                btnSaveTexture.Enabled = false;
                TextureAndColordataGridView.Visible = false;
                dataGridViewColor.Visible = true;
            }
        }

        private void TextureAndColordataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {

            // Clicking column 3 of a data row picks a replacement texture: the chosen path goes
            // into column 2, which PageFile_CloseFromNext reads, and a preview image goes into
            // column 3.
            if (e.ColumnIndex == 3 && !(e.RowIndex == -1))
            {
                OpenFileDialog OpenTexturePath = new OpenFileDialog();
                OpenTexturePath.RestoreDirectory = true;
                OpenTexturePath.Filter = "图片文件(*.jpg)|*.jpg|透贴文件(*.tga;*png)|*.tga;*.png";
                if (OpenTexturePath.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.TextureAndColordataGridView.Rows[e.RowIndex].Cells[2].Value = OpenTexturePath.FileName;
                    this.TextureAndColordataGridView.Rows[e.RowIndex].Cells[3].Value = Image.FromFile(OpenTexturePath.FileName);
                }
            }
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSaveTexture_Click(object sender, EventArgs e)
        {

           

                // Follows the same save pattern as the property file: the first save asks for a
                // path, and later saves delete the remembered file and write it again; texturepath
                // is not reset in MyWizard_Load.
                if (texturepath == "")
                {
                    SaveFileDialog sfd = new SaveFileDialog();
                    sfd.Title = "请选择要保存的位置";
                    sfd.Filter = "镞纹理文件(*.texture)|*.texture";
                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        texturepath = sfd.FileName;
                        saveTextureXml(sfd.FileName);
                        System.Windows.Forms.MessageBox.Show("保存成功！");
                    }
                }
                else
                {
                    File.Delete(texturepath);
                    saveTextureXml(texturepath);
                    System.Windows.Forms.MessageBox.Show("保存成功！");
                }
           

        }
    }
}
