namespace RevitExportUSX
{
    partial class ExportForms
    {
        #region 窗体控件初始化

        /// <summary>
        /// 创建向导的各个页面及其控件
        /// </summary>
        private void InitializeComponent()
        {
            this.header = new VEWizardUI.Wizard.Header();
            this.MyWizard = new VEWizardUI.Wizard.Wizard();
            this.PageChoice = new VEWizardUI.Wizard.WizardPage();
            this.label17 = new System.Windows.Forms.Label();
            this.comboBoxExportType = new System.Windows.Forms.ComboBox();
            this.PageFamily = new VEWizardUI.Wizard.WizardPage();
            this.dataGridViewCategory = new System.Windows.Forms.DataGridView();
            this.ColLayerName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColUSX = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColProperty = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dgvcbxIsRoom = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.checkBoxUSX = new System.Windows.Forms.CheckBox();
            this.checkBoxProperty = new System.Windows.Forms.CheckBox();
            this.cbxIsRoom = new System.Windows.Forms.CheckBox();
            this.PageCategory = new VEWizardUI.Wizard.WizardPage();
            this.label12 = new System.Windows.Forms.Label();
            this.comboBoxLevel1 = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.comboBoxLevel2 = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.comboBoxLevel3 = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBoxLevel4 = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxLevel5 = new System.Windows.Forms.ComboBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnValueMap = new System.Windows.Forms.Button();
            this.label23 = new System.Windows.Forms.Label();
            this.dataGridViewSpacitalSet = new System.Windows.Forms.DataGridView();
            this.dgv_Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvcbxExportModel = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dvg_ISUnderground = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dgv_isRoom = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.cbxpropExport = new System.Windows.Forms.CheckBox();
            this.cbxpropIsUnderground = new System.Windows.Forms.CheckBox();
            this.cbxpropIsRoom = new System.Windows.Forms.CheckBox();
            this.Pagepropertyscreen = new VEWizardUI.Wizard.WizardPage();
            this.label4 = new System.Windows.Forms.Label();
            this.treeView1 = new RevitExporter._02_UI.MyTreeview();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.btnSelectNot = new System.Windows.Forms.Button();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnSaveProperty = new System.Windows.Forms.Button();
            this.button_screen = new System.Windows.Forms.Button();
            this.PageFile = new VEWizardUI.Wizard.WizardPage();
            this.label5 = new System.Windows.Forms.Label();
            this.cbxReplaceType = new System.Windows.Forms.ComboBox();
            this.TextureAndColordataGridView = new System.Windows.Forms.DataGridView();
            this.LayerName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OriginalPic = new System.Windows.Forms.DataGridViewImageColumn();
            this.PicPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NewPicture = new System.Windows.Forms.DataGridViewImageColumn();
            this.oldTexturePath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewColor = new System.Windows.Forms.DataGridView();
            this.LayerColor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgv_color = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColorSet = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnImportTure = new System.Windows.Forms.Button();
            this.btnSaveTexture = new System.Windows.Forms.Button();
            this.btnDel = new System.Windows.Forms.Button();
            this.btnClaear = new System.Windows.Forms.Button();
            this.PageShpName = new VEWizardUI.Wizard.WizardPage();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.OldField = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NewField = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PageNominate = new VEWizardUI.Wizard.WizardPage();
            this.label19 = new System.Windows.Forms.Label();
            this.cbxName = new System.Windows.Forms.ComboBox();
            this.label22 = new System.Windows.Forms.Label();
            this.cbxfuhaoset = new System.Windows.Forms.ComboBox();
            this.label20 = new System.Windows.Forms.Label();
            this.listBox_publicprop = new System.Windows.Forms.ListBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnDelName = new System.Windows.Forms.Button();
            this.btnMoveUp = new System.Windows.Forms.Button();
            this.btnMoveDown = new System.Windows.Forms.Button();
            this.label21 = new System.Windows.Forms.Label();
            this.listBox_name = new System.Windows.Forms.ListBox();
            this.wizardPageBigNum = new VEWizardUI.Wizard.WizardPage();
            this.label7 = new System.Windows.Forms.Label();
            this.txtMxName = new System.Windows.Forms.TextBox();
            this.ckcustomer = new System.Windows.Forms.CheckBox();
            this.label16 = new System.Windows.Forms.Label();
            this.txtCustomerAngle = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.txtBigNumX = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.txtBigNumY = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.txtBigNumZ = new System.Windows.Forms.TextBox();
            this.cbIsColor = new System.Windows.Forms.CheckBox();
            this.checkboxSpetialPlogon = new System.Windows.Forms.CheckBox();
            this.label18 = new System.Windows.Forms.Label();
            this.txtOutPutPath = new System.Windows.Forms.TextBox();
            this.btnView = new System.Windows.Forms.Button();

            // header
            this.header.Dock = System.Windows.Forms.DockStyle.Top;
            this.header.Height = 66;
            this.header.Title = "导出方式设置";
            this.header.Description = "请根据需要选择导出方式";

            // MyWizard：页面按处理函数的跳转顺序添加
            this.MyWizard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MyWizard.Controls.Add(this.PageChoice);
            this.MyWizard.Controls.Add(this.PageFamily);
            this.MyWizard.Controls.Add(this.PageCategory);
            this.MyWizard.Controls.Add(this.Pagepropertyscreen);
            this.MyWizard.Controls.Add(this.PageFile);
            this.MyWizard.Controls.Add(this.PageShpName);
            this.MyWizard.Controls.Add(this.PageNominate);
            this.MyWizard.Controls.Add(this.wizardPageBigNum);
            this.MyWizard.Load += new System.EventHandler(this.MyWizard_Load);

            // PageChoice：导出方式
            this.label17.Text = "导出方式：";
            this.label17.Location = new System.Drawing.Point(40, 40);
            this.label17.AutoSize = true;
            this.comboBoxExportType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxExportType.Items.AddRange(new object[] { "按类别导出", "按属性导出" });
            this.comboBoxExportType.Location = new System.Drawing.Point(120, 36);
            this.comboBoxExportType.Width = 200;
            this.PageChoice.Controls.Add(this.label17);
            this.PageChoice.Controls.Add(this.comboBoxExportType);
            this.PageChoice.CloseFromNext += this.PageChoice_CloseFromNext;
            this.PageChoice.ShowFromBack += this.PageChoice_ShowFromBack;

            // PageFamily：按类别导出
            this.ColLayerName.Name = "ColLayerName";
            this.ColLayerName.HeaderText = "图层名称";
            this.ColLayerName.ReadOnly = true;
            this.ColLayerName.Width = 300;
            this.ColUSX.Name = "ColUSX";
            this.ColUSX.HeaderText = "导出模型";
            this.ColProperty.Name = "ColProperty";
            this.ColProperty.HeaderText = "导出属性";
            this.dgvcbxIsRoom.Name = "dgvcbxIsRoom";
            this.dgvcbxIsRoom.HeaderText = "是否室内";
            this.dataGridViewCategory.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.ColLayerName, this.ColUSX, this.ColProperty, this.dgvcbxIsRoom });
            this.dataGridViewCategory.AllowUserToAddRows = false;
            this.dataGridViewCategory.RowHeadersWidth = 60;
            this.dataGridViewCategory.Location = new System.Drawing.Point(12, 12);
            this.dataGridViewCategory.Size = new System.Drawing.Size(730, 400);
            this.dataGridViewCategory.CellContentClick += this.dataGridViewCategory_CellContentClick;
            this.dataGridViewCategory.CellContentDoubleClick += this.dataGridViewCategory_CellContentDoubleClick;
            this.dataGridViewCategory.RowPostPaint += this.dataGridViewCategory_RowPostPaint;
            this.checkBoxUSX.Text = "全选导出模型";
            this.checkBoxUSX.Location = new System.Drawing.Point(12, 420);
            this.checkBoxUSX.AutoSize = true;
            this.checkBoxUSX.Click += this.checkBoxUSX_Click_1;
            this.checkBoxProperty.Text = "全选导出属性";
            this.checkBoxProperty.Location = new System.Drawing.Point(150, 420);
            this.checkBoxProperty.AutoSize = true;
            this.checkBoxProperty.Click += this.checkBoxProperty_Click_1;
            this.cbxIsRoom.Text = "全选室内";
            this.cbxIsRoom.Location = new System.Drawing.Point(290, 420);
            this.cbxIsRoom.AutoSize = true;
            this.cbxIsRoom.Click += this.cbxIsRoom_Click;
            this.PageFamily.Controls.Add(this.dataGridViewCategory);
            this.PageFamily.Controls.Add(this.checkBoxUSX);
            this.PageFamily.Controls.Add(this.checkBoxProperty);
            this.PageFamily.Controls.Add(this.cbxIsRoom);
            this.PageFamily.CloseFromNext += this.PageFamily_CloseFromNext;
            this.PageFamily.CloseFromBack += this.PageFamily_CloseFromBack;
            this.PageFamily.ShowFromNext += this.PageFamily_ShowFromNext;

            // PageCategory：按属性分级导出
            this.label12.Text = "一级：";
            this.label12.Location = new System.Drawing.Point(12, 18);
            this.label12.AutoSize = true;
            this.comboBoxLevel1.Location = new System.Drawing.Point(70, 15);
            this.label11.Text = "二级：";
            this.label11.Location = new System.Drawing.Point(12, 50);
            this.label11.AutoSize = true;
            this.comboBoxLevel2.Location = new System.Drawing.Point(70, 47);
            this.label10.Text = "三级：";
            this.label10.Location = new System.Drawing.Point(12, 82);
            this.label10.AutoSize = true;
            this.comboBoxLevel3.Location = new System.Drawing.Point(70, 79);
            this.label6.Text = "四级：";
            this.label6.Location = new System.Drawing.Point(12, 114);
            this.label6.AutoSize = true;
            this.comboBoxLevel4.Location = new System.Drawing.Point(70, 111);
            this.label3.Text = "五级：";
            this.label3.Location = new System.Drawing.Point(12, 146);
            this.label3.AutoSize = true;
            this.comboBoxLevel5.Location = new System.Drawing.Point(70, 143);
            foreach (System.Windows.Forms.ComboBox level in new[] { this.comboBoxLevel1, this.comboBoxLevel2, this.comboBoxLevel3, this.comboBoxLevel4, this.comboBoxLevel5 })
            {
                level.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                level.Width = 180;
            }
            this.comboBoxLevel1.SelectedIndexChanged += this.comboBoxLevel1_SelectedIndexChanged;
            this.comboBoxLevel2.SelectedIndexChanged += this.comboBoxLevel2_SelectedIndexChanged;
            this.comboBoxLevel3.SelectedIndexChanged += this.comboBoxLevel3_SelectedIndexChanged;
            this.comboBoxLevel4.SelectedIndexChanged += this.comboBoxLevel4_SelectedIndexChanged;
            this.comboBoxLevel5.SelectedIndexChanged += this.comboBoxLevel5_SelectedIndexChanged;
            this.btnOK.Text = "确定";
            this.btnOK.Location = new System.Drawing.Point(12, 185);
            this.btnOK.Click += this.btnOK_Click;
            this.btnValueMap.Text = "值域映射";
            this.btnValueMap.Location = new System.Drawing.Point(100, 185);
            this.btnValueMap.Click += this.btnValueMap_Click;
            this.label23.Text = "图层特性：";
            this.label23.Location = new System.Drawing.Point(280, 18);
            this.label23.AutoSize = true;
            this.dgv_Name.Name = "dgv_Name";
            this.dgv_Name.HeaderText = "图层";
            this.dgv_Name.ReadOnly = true;
            this.dgv_Name.Width = 110;
            this.dgvcbxExportModel.Name = "dgvcbxExportModel";
            this.dgvcbxExportModel.HeaderText = "导出模型";
            this.dvg_ISUnderground.Name = "dvg_ISUnderground";
            this.dvg_ISUnderground.HeaderText = "是否地下";
            this.dgv_isRoom.Name = "dgv_isRoom";
            this.dgv_isRoom.HeaderText = "是否室内";
            this.dataGridViewSpacitalSet.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.dgv_Name, this.dgvcbxExportModel, this.dvg_ISUnderground, this.dgv_isRoom });
            this.dataGridViewSpacitalSet.AllowUserToAddRows = false;
            this.dataGridViewSpacitalSet.Location = new System.Drawing.Point(280, 40);
            this.dataGridViewSpacitalSet.Size = new System.Drawing.Size(460, 340);
            this.dataGridViewSpacitalSet.CellContentClick += this.dataGridViewSpacitalSet_CellContentClick;
            this.dataGridViewSpacitalSet.CellContentDoubleClick += this.dataGridViewSpacitalSet_CellContentDoubleClick;
            this.cbxpropExport.Text = "全选导出";
            this.cbxpropExport.Location = new System.Drawing.Point(280, 390);
            this.cbxpropExport.AutoSize = true;
            this.cbxpropExport.Click += this.cbxpropExport_Click;
            this.cbxpropIsUnderground.Text = "全选地下";
            this.cbxpropIsUnderground.Location = new System.Drawing.Point(400, 390);
            this.cbxpropIsUnderground.AutoSize = true;
            this.cbxpropIsUnderground.Click += this.cbxpropIsUnderground_Click;
            this.cbxpropIsRoom.Text = "全选室内";
            this.cbxpropIsRoom.Location = new System.Drawing.Point(520, 390);
            this.cbxpropIsRoom.AutoSize = true;
            this.cbxpropIsRoom.Click += this.cbxpropIsRoom_Click;
            this.PageCategory.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.label12, this.comboBoxLevel1, this.label11, this.comboBoxLevel2, this.label10, this.comboBoxLevel3,
                this.label6, this.comboBoxLevel4, this.label3, this.comboBoxLevel5, this.btnOK, this.btnValueMap,
                this.label23, this.dataGridViewSpacitalSet, this.cbxpropExport, this.cbxpropIsUnderground, this.cbxpropIsRoom });
            this.PageCategory.CloseFromNext += this.PageCategory_CloseFromNext;
            this.PageCategory.CloseFromBack += this.PageCategory_CloseFromBack;
            this.PageCategory.ShowFromNext += this.PageCategory_ShowFromNext;

            // Pagepropertyscreen：属性筛选
            this.label4.Text = "请勾选需要导出的属性：";
            this.label4.Location = new System.Drawing.Point(12, 12);
            this.label4.AutoSize = true;
            this.treeView1.Location = new System.Drawing.Point(12, 36);
            this.treeView1.Size = new System.Drawing.Size(560, 400);
            this.treeView1.AfterCheck += this.treeView1_AfterCheck;
            this.btnSelectAll.Text = "全选";
            this.btnSelectAll.Location = new System.Drawing.Point(590, 36);
            this.btnSelectAll.Click += this.btnSelectAll_Click;
            this.btnSelectNot.Text = "全不选";
            this.btnSelectNot.Location = new System.Drawing.Point(590, 70);
            this.btnSelectNot.Click += this.btnSelectNot_Click;
            this.btnClear.Text = "清空";
            this.btnClear.Location = new System.Drawing.Point(590, 104);
            this.btnClear.Click += this.btnClear_Click;
            this.btnSaveProperty.Text = "保存";
            this.btnSaveProperty.Location = new System.Drawing.Point(590, 150);
            this.btnSaveProperty.Click += this.btnSaveProperty_Click;
            this.button_screen.Text = "导入";
            this.button_screen.Location = new System.Drawing.Point(590, 184);
            this.button_screen.Click += this.button_screen_Click;
            this.Pagepropertyscreen.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.label4, this.treeView1, this.btnSelectAll, this.btnSelectNot, this.btnClear, this.btnSaveProperty, this.button_screen });
            this.Pagepropertyscreen.CloseFromNext += this.Pagepropertyscreen_CloseFromNext;
            this.Pagepropertyscreen.CloseFromBack += this.Pagepropertyscreen_CloseFromBack;
            this.Pagepropertyscreen.ShowFromNext += this.Pagepropertyscreen_ShowFromNext;

            // PageFile：纹理与颜色替换
            this.label5.Text = "替换方式：";
            this.label5.Location = new System.Drawing.Point(12, 15);
            this.label5.AutoSize = true;
            this.cbxReplaceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxReplaceType.Items.AddRange(new object[] { "按纹理替换", "按颜色替换" });
            this.cbxReplaceType.Location = new System.Drawing.Point(90, 12);
            this.cbxReplaceType.Width = 150;
            this.cbxReplaceType.SelectedIndexChanged += this.cbxReplaceType_SelectedIndexChanged;
            this.LayerName.Name = "LayerName";
            this.LayerName.HeaderText = "图层";
            this.OriginalPic.Name = "OriginalPic";
            this.OriginalPic.HeaderText = "原纹理";
            this.OriginalPic.ImageLayout = System.Windows.Forms.DataGridViewImageCellLayout.Zoom;
            this.PicPath.Name = "PicPath";
            this.PicPath.HeaderText = "新纹理路径";
            this.NewPicture.Name = "NewPicture";
            this.NewPicture.HeaderText = "新纹理";
            this.NewPicture.ImageLayout = System.Windows.Forms.DataGridViewImageCellLayout.Zoom;
            this.oldTexturePath.Name = "oldTexturePath";
            this.oldTexturePath.HeaderText = "原纹理路径";
            this.TextureAndColordataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.LayerName, this.OriginalPic, this.PicPath, this.NewPicture, this.oldTexturePath });
            this.TextureAndColordataGridView.AllowUserToAddRows = false;
            this.TextureAndColordataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.TextureAndColordataGridView.RowTemplate.Height = 48;
            this.TextureAndColordataGridView.Location = new System.Drawing.Point(12, 44);
            this.TextureAndColordataGridView.Size = new System.Drawing.Size(600, 390);
            this.TextureAndColordataGridView.CellClick += this.TextureAndColordataGridView_CellClick;
            this.LayerColor.Name = "LayerColor";
            this.LayerColor.HeaderText = "图层";
            this.LayerColor.Width = 300;
            this.dgv_color.Name = "dgv_color";
            this.dgv_color.HeaderText = "原颜色";
            this.ColorSet.Name = "ColorSet";
            this.ColorSet.HeaderText = "新颜色";
            this.dataGridViewColor.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.LayerColor, this.dgv_color, this.ColorSet });
            this.dataGridViewColor.AllowUserToAddRows = false;
            this.dataGridViewColor.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewColor.Location = new System.Drawing.Point(12, 44);
            this.dataGridViewColor.Size = new System.Drawing.Size(600, 390);
            this.dataGridViewColor.CellClick += this.dataGridViewColor_CellClick;
            this.btnImportTure.Text = "导入";
            this.btnImportTure.Location = new System.Drawing.Point(630, 44);
            this.btnImportTure.Click += this.btnImportTure_Click;
            this.btnSaveTexture.Text = "保存";
            this.btnSaveTexture.Location = new System.Drawing.Point(630, 78);
            this.btnSaveTexture.Click += this.btnSaveTexture_Click;
            this.btnDel.Text = "删除";
            this.btnDel.Location = new System.Drawing.Point(630, 112);
            this.btnDel.Click += this.btnDel_Click;
            this.btnClaear.Text = "清空";
            this.btnClaear.Location = new System.Drawing.Point(630, 146);
            this.btnClaear.Click += this.btnClaear_Click;
            this.PageFile.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.label5, this.cbxReplaceType, this.TextureAndColordataGridView, this.dataGridViewColor,
                this.btnImportTure, this.btnSaveTexture, this.btnDel, this.btnClaear });
            this.PageFile.CloseFromNext += this.PageFile_CloseFromNext;
            this.PageFile.CloseFromBack += this.PageFile_CloseFromBack;
            this.PageFile.ShowFromNext += this.PageFile_ShowFromNext;

            // PageShpName：属性重命名
            this.OldField.Name = "OldField";
            this.OldField.HeaderText = "原属性名";
            this.OldField.ReadOnly = true;
            this.OldField.Width = 300;
            this.NewField.Name = "NewField";
            this.NewField.HeaderText = "新属性名";
            this.NewField.Width = 300;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.OldField, this.NewField });
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.Location = new System.Drawing.Point(12, 12);
            this.dataGridView1.Size = new System.Drawing.Size(730, 420);
            this.dataGridView1.EditingControlShowing += this.dataGridView1_EditingControlShowing;
            this.PageShpName.Controls.Add(this.dataGridView1);
            this.PageShpName.CloseFromNext += this.PageShpName_CloseFromNext;
            this.PageShpName.CloseFromBack += this.PageShpName_CloseFromBack;
            this.PageShpName.ShowFromNext += this.PageShpName_ShowFromNext;

            // PageNominate：导出命名
            this.label19.Text = "命名方式：";
            this.label19.Location = new System.Drawing.Point(12, 15);
            this.label19.AutoSize = true;
            this.cbxName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxName.Items.AddRange(new object[] { "按构件ID命名", "按所选属性命名" });
            this.cbxName.Location = new System.Drawing.Point(90, 12);
            this.cbxName.Width = 200;
            this.cbxName.SelectedIndexChanged += this.cbxName_SelectedIndexChanged;
            this.label22.Text = "分隔符：";
            this.label22.Location = new System.Drawing.Point(380, 15);
            this.label22.AutoSize = true;
            this.cbxfuhaoset.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxfuhaoset.Items.AddRange(new object[] { "_", "-", "." });
            this.cbxfuhaoset.Location = new System.Drawing.Point(450, 12);
            this.cbxfuhaoset.Width = 80;
            this.label20.Text = "公共属性：";
            this.label20.Location = new System.Drawing.Point(12, 50);
            this.label20.AutoSize = true;
            this.listBox_publicprop.Location = new System.Drawing.Point(12, 72);
            this.listBox_publicprop.Size = new System.Drawing.Size(250, 330);
            this.listBox_publicprop.SelectedIndexChanged += this.listBox_publicprop_SelectedIndexChanged;
            this.btnAdd.Text = "添加 >";
            this.btnAdd.Location = new System.Drawing.Point(280, 100);
            this.btnAdd.Click += this.btnAdd_Click;
            this.btnDelName.Text = "< 删除";
            this.btnDelName.Location = new System.Drawing.Point(280, 140);
            this.btnDelName.Click += this.btnDelName_Click;
            this.btnMoveUp.Text = "上移";
            this.btnMoveUp.Location = new System.Drawing.Point(280, 200);
            this.btnMoveUp.Click += this.btnMoveUp_Click;
            this.btnMoveDown.Text = "下移";
            this.btnMoveDown.Location = new System.Drawing.Point(280, 240);
            this.btnMoveDown.Click += this.btnMoveDown_Click;
            this.label21.Text = "命名属性：";
            this.label21.Location = new System.Drawing.Point(380, 50);
            this.label21.AutoSize = true;
            this.listBox_name.Location = new System.Drawing.Point(380, 72);
            this.listBox_name.Size = new System.Drawing.Size(250, 330);
            this.listBox_name.SelectedIndexChanged += this.listBox_name_SelectedIndexChanged;
            this.PageNominate.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.label19, this.cbxName, this.label22, this.cbxfuhaoset, this.label20, this.listBox_publicprop,
                this.btnAdd, this.btnDelName, this.btnMoveUp, this.btnMoveDown, this.label21, this.listBox_name });
            this.PageNominate.CloseFromNext += this.PageNominate_CloseFromNext;
            this.PageNominate.CloseFromBack += this.PageNominate_CloseFromBack;
            this.PageNominate.ShowFromNext += this.PageNominate_ShowFromNext;

            // wizardPageBigNum：前缀、旋转角、坐标偏移与导出文件夹
            this.label7.Text = "模型前缀：";
            this.label7.Location = new System.Drawing.Point(12, 15);
            this.label7.AutoSize = true;
            this.txtMxName.Location = new System.Drawing.Point(110, 12);
            this.txtMxName.Width = 200;
            this.txtMxName.KeyPress += this.txtMxName_KeyPress;
            this.ckcustomer.Text = "自定义旋转角";
            this.ckcustomer.Location = new System.Drawing.Point(12, 50);
            this.ckcustomer.AutoSize = true;
            this.ckcustomer.CheckedChanged += this.ckcustomer_CheckedChanged;
            this.label16.Text = "角度：";
            this.label16.Location = new System.Drawing.Point(150, 52);
            this.label16.AutoSize = true;
            this.label16.Enabled = false;
            this.txtCustomerAngle.Location = new System.Drawing.Point(200, 48);
            this.txtCustomerAngle.Width = 100;
            this.txtCustomerAngle.ReadOnly = true;
            this.txtCustomerAngle.TextChanged += this.txtCustomerAngle_TextChanged;
            this.txtCustomerAngle.KeyPress += this.txtCustomerAngle_KeyPress;
            this.label13.Text = "X 偏移：";
            this.label13.Location = new System.Drawing.Point(12, 90);
            this.label13.AutoSize = true;
            this.txtBigNumX.Location = new System.Drawing.Point(110, 86);
            this.label14.Text = "Y 偏移：";
            this.label14.Location = new System.Drawing.Point(12, 120);
            this.label14.AutoSize = true;
            this.txtBigNumY.Location = new System.Drawing.Point(110, 116);
            this.label15.Text = "Z 偏移：";
            this.label15.Location = new System.Drawing.Point(12, 150);
            this.label15.AutoSize = true;
            this.txtBigNumZ.Location = new System.Drawing.Point(110, 146);
            foreach (System.Windows.Forms.TextBox bigNum in new[] { this.txtBigNumX, this.txtBigNumY, this.txtBigNumZ })
            {
                bigNum.Width = 200;
                bigNum.KeyPress += this.txtBigNumX_KeyPress;
            }
            this.cbIsColor.Text = "使用视图过滤器颜色";
            this.cbIsColor.Location = new System.Drawing.Point(12, 190);
            this.cbIsColor.AutoSize = true;
            this.checkboxSpetialPlogon.Text = "导出投影面";
            this.checkboxSpetialPlogon.Location = new System.Drawing.Point(200, 190);
            this.checkboxSpetialPlogon.AutoSize = true;
            this.checkboxSpetialPlogon.CheckedChanged += this.checkboxSpetialPlogon_CheckedChanged;
            this.label18.Text = "导出文件夹：";
            this.label18.Location = new System.Drawing.Point(12, 230);
            this.label18.AutoSize = true;
            this.txtOutPutPath.Location = new System.Drawing.Point(110, 226);
            this.txtOutPutPath.Width = 450;
            this.txtOutPutPath.ReadOnly = true;
            this.txtOutPutPath.TextChanged += this.textBoxPath_TextChanged;
            this.btnView.Text = "浏览...";
            this.btnView.Location = new System.Drawing.Point(570, 225);
            this.btnView.Click += this.btnSelect_Click;
            this.wizardPageBigNum.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.label7, this.txtMxName, this.ckcustomer, this.label16, this.txtCustomerAngle,
                this.label13, this.txtBigNumX, this.label14, this.txtBigNumY, this.label15, this.txtBigNumZ,
                this.cbIsColor, this.checkboxSpetialPlogon, this.label18, this.txtOutPutPath, this.btnView });
            this.wizardPageBigNum.CloseFromNext += this.wizardPageBigNum_CloseFromNext;
            this.wizardPageBigNum.CloseFromBack += this.wizardPageBigNum_CloseFromBack;
            this.wizardPageBigNum.ShowFromNext += this.wizardPageBigNum_ShowFromNext;

            // ExportForms
            this.Text = "导出USX";
            this.ClientSize = new System.Drawing.Size(760, 600);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Controls.Add(this.MyWizard);
            this.Controls.Add(this.header);
            this.FormClosed += this.ExportForms_FormClosed;
        }

        #endregion
    }
}
