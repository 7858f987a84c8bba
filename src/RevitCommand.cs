/*
 * Runs a Revit export that first requires dogcheckrevit.exe to answer a random number correctly.
 * It then collects every element that has geometry in the active 3D view and gathers each
 * element's parameters and materials into a CommonData, which ExportForms lets the user edit.
 * After the dialog it creates one output folder per element (by category, or by up to three
 * property words) and records them in an .fp map. It writes the folder hierarchy as a .bimprj
 * layer tree and, for FBX, exports and splits an .fbx file. CustomExporterContext then writes the
 * geometry, and a final pass prunes .bimprj layers whose folders are missing or hold no files.
 * GetExportFileDic must run before WriteLayerInfo, because it edits the shared property words and
 * creates the WEIDINGYI folder that the layer writer looks for.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.ApplicationServices;
using RevitExporter._03_Tool;
using RevitExporter._04_Data;
using RevitExportUSX;

namespace RevitExporter
{
    /// <summary>
    /// Manual transaction and regeneration modes: Revit opens no transaction around Execute, and
    /// this command opens none either, since it only reads the model and exports it.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    class RevitCommand : IExternalCommand
    {
        [DllImport("DogCtrl.dll", CharSet = CharSet.Unicode)]
        public static extern int DogCheck();
        [DllImport("DogCtrl.dll", CharSet = CharSet.Unicode)]
        public static extern int DogClose(ref int dogPtr);
        /// <summary>
        /// Entry point called by Revit. Any exception inside the try becomes Result.Failed, with
        /// its message passed back through msg. Closing either dialog without choosing anything to
        /// export returns Cancelled. The .bimprj cleanup after the try runs only when the export
        /// itself succeeded.
        /// </summary>
        public Result Execute(ExternalCommandData data, ref string msg, ElementSet elements)
        {
                // Declared outside the try so that the .bimprj cleanup after the catch can still
                // read the chosen export folder.
                string _exportFilePath = "";
                try
                {
                    // Returns Failed without setting msg when the external check fails.
                    if (!SoftdogCheck()) { return Result.Failed; }
                    UIApplication uiapp = data.Application;
                    UIDocument uidoc = uiapp.ActiveUIDocument;
                    if (uidoc == null)
                    {
                        throw new Exception("当前不存在活动的项目文档，无法进行导出操作！");
                    }
                    Document doc = uidoc.Document;
                    //检查当前视图
                    try
                    {
                        // Collects printable, non-template 3D views. The surrounding catch also
                        // catches the exception thrown just below it and rethrows it with a hint
                        // that the active view is not 3D. Both exporters later cast doc.ActiveView
                        // to View3D, so the active view itself must be 3D.
                        List<View3D> t_lstView = new List<View3D>(from View3D v in new FilteredElementCollector(doc).OfClass(typeof(View3D)) where v.CanBePrinted && !v.IsTemplate select v);
                        if (t_lstView.Count == 0 || !(doc.ActiveView is View3D))
                        {
                            throw new Exception("当前项目不存在三维视图，无法导出！");
                        }
                    }
                    catch (Exception)
                    {
                        throw new Exception("当前项目不存在三维视图，无法导出！【提示：当前视图不是三维视图】");
                    }

                    //创建绑定参数集
                    BindingMap map = doc.ParameterBindings;
                    // Adds text-typed parameters bound in the PG_TEXT group to
                    // PropertyLevel.LevelName, skipping names already present. The order of that
                    // list later decides which property values become the folder levels in
                    // AddPropAssembly.
                    DefinitionBindingMapIterator iterator = map.ForwardIterator();
                    while (iterator.MoveNext())
                    {
                        Definition d = iterator.Key;
                        if (BuiltInParameterGroup.PG_TEXT != d.ParameterGroup)
                        {
                            continue;
                        }
                        if (!PropertyLevel.LevelName.Contains(d.Name) && d.ParameterType == ParameterType.Text)
                        {
                            PropertyLevel.LevelName.Add(d.Name);
                        }
                    }

                    CommonData commonData = new CommonData();
                    //获取当前视图下的所有构件
                    //1、构件类型
                    //2、构件属性值
                    //3、材质

                    GetUiInputInfo(doc, ref commonData, ref uiapp, ref data);
                    //界面设置doc
                    ExportForms form = new ExportForms(commonData);
                    // Even when the dialog returns OK, the export continues only if at least one
                    // category reports an export item; otherwise it is treated as a cancel.
                    if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        //表明用户对导出文件进行修改过
                        bool isExportLabel = false;
                        foreach (CategoryInfo category in commonData.m_categoryInfo)
                        {
                            if (category.HasExportItem())
                            {
                                isExportLabel = true;
                                break;
                            }
                        }
                        if (!isExportLabel)
                        {
                            return Result.Cancelled;
                        }
                    }
                    else
                    {
                        return Result.Cancelled;
                    }
                    //写入层的属性信息
                    _exportFilePath = commonData.m_exportPath;



                    // Creates the per-element folders and returns the path of the .fp map. It must
                    // come before WriteLayerInfo, which reads the edited property words and the
                    // WEIDINGYI folder made here.
                    string saveDic = GetExportFileDic(commonData);
                    WriteLayerInfo(commonData);
                    //FBX
                    if (commonData.m_exportFileType == EXPORT_FILE_TYPE.FILE_FBX)
                    {
                        // FBX branch. The active 3D view is exported into the export folder, then
                        // FbxDecompose.exe is run hidden with the quoted .fp path, and Revit waits
                        // for it to exit. Execution then falls through to the custom export below
                        // as well.
                        string strPath = commonData.m_exportPath;
                        // For an export folder D:\Out\Proj this gives Proj.fbx, written inside
                        // D:\Out\Proj, because doc.Export takes a folder and a file name.
                        string name = Path.GetFileNameWithoutExtension(strPath) + ".fbx";
                        ViewSet vset = new ViewSet();
                        View3D v3d = doc.ActiveView as View3D;
                        vset.Insert(v3d);
                        FBXExportOptions op = new FBXExportOptions();
                        doc.Export(strPath, name, vset, op);
                        string fbxToolPath = Path.Combine(RevitApplication.DLL_PATH, "FbxExportTool");
                        string exePath = Path.Combine(fbxToolPath, "FbxDecompose.exe");
                        Process p = new Process();
                        p.StartInfo.FileName = exePath;
                        p.StartInfo.Arguments = "\"" + saveDic + "\"";
                        p.StartInfo.UseShellExecute = true;
                        p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;  //你所需要的运行模式
                        p.Start();
                        p.WaitForExit();
                    }
                    else if (commonData.m_exportFileType == EXPORT_FILE_TYPE.FILE_INVALID)
                    {
                        throw new Exception("导出文件格式非法。");
                    }


                    // Runs for every valid file type, FBX included. IncludeGeometricObjects makes
                    // Revit pass geometry to the context, and ShouldStopOnError makes an exporter
                    // error end the export, which the catch below reports.
                    CustomExporterContext context = new CustomExporterContext(doc, commonData);
                    using (CustomExporter exporter = new CustomExporter(doc, context))
                    {
                        View3D view = doc.ActiveView as View3D;
                        exporter.IncludeGeometricObjects = true;
                        exporter.ShouldStopOnError = true;
                        exporter.Export(view);
                    }
                    
                }
                catch (Exception exception)
                {
                    // Handed back to Revit as the failure message for the command.
                    msg = "Exception: " + exception.Message;
                    return Result.Failed;
                }

                // Post-pass: the path is built the same way WriteBimFile saved it, so D:\Out\Proj
                // gives D:\Out\Proj\Proj.bimprj. If the file does not exist, nothing is pruned.
                string exportPath = _exportFilePath;
                string exportFileName = Path.GetFileNameWithoutExtension(exportPath);
                string bimprjPath = _exportFilePath + "\\" + exportFileName + ".bimprj";
                if (File.Exists(bimprjPath))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.Load(bimprjPath);
                    XmlNode rootitem = doc.DocumentElement;
                    if (rootitem != null)
                    {
                        // ToList takes a snapshot so children can be removed while looping.
                        // Attributes[0] is the "name" attribute, which writeNode and WriteBimFile
                        // always set first.
                        foreach (XmlNode item in rootitem.ChildNodes.Cast<XmlNode>().ToList())
                        {
                            //有子节点   
                            if (item.ChildNodes.Count > 0)
                            {
                                // A layer with children is walked recursively, with its name as
                                // the first part of the relative folder path.
                                RemoveEmptyLayers(exportPath, item.Attributes[0].Value, item, rootitem);
                            }
                            else
                            {
                                // A top-level leaf is removed when its folder is missing or holds
                                // no files directly. Directory.GetFiles does not look into
                                // subfolders.
                                if (Directory.Exists(exportPath + "\\" + item.Attributes[0].Value) && Directory.GetFiles(exportPath + "\\" + item.Attributes[0].Value).Length == 0)
                                {
                                    rootitem.RemoveChild(item);
                                }
                                else if (!Directory.Exists(exportPath + "\\" + item.Attributes[0].Value))
                                {
                                    rootitem.RemoveChild(item);
                                }
                            }
                        }
                    }

                    // Saved even when nothing was removed, so the file is always rewritten in
                    // place.
                    doc.Save(bimprjPath);

                }

                // Shown only on success; failures return earlier with msg set.
                TaskDialog.Show("导出提示", "导出完成");
                return Result.Succeeded;
        }

        /// <summary>
        /// Walks a layer subtree depth first. name holds the folder path relative to path, for
        /// example Walls\Level1, and grows by one child name per level. A leaf whose folder
        /// path\name\leaf is missing or has no files is handed to delNode. The last argument is
        /// only passed along.
        /// </summary>
        public void RemoveEmptyLayers(string path,string name, System.Xml.XmlNode node, System.Xml.XmlNode rootitem)
        {
            foreach (XmlNode item in node.ChildNodes.Cast<XmlNode>().ToList())
            {
                //有子节点
                if (item.ChildNodes.Count > 0)
                {
                    RemoveEmptyLayers(path, name + "\\" + item.Attributes[0].Value,item,rootitem);
                }
                else
                {
                    if (Directory.Exists(path + "\\"+name+"\\" + item.Attributes[0].Value) && Directory.GetFiles(path + "\\" + name + "\\" + item.Attributes[0].Value).Length == 0)
                    {
                        delNode(item, rootitem);
                    }
                    else if (!Directory.Exists(path + "\\" + name + "\\" + item.Attributes[0].Value))
                    {
                        delNode(item, rootitem);
                    }
                }
            }
        }

        /// <summary>
        /// Removes a leaf layer and, where possible, its single-child ancestors. While the parent
        /// is a Sonlayer with only this one child, it moves up and deletes the parent instead.
        /// Example: in BIMLayer &gt; A &gt; B, where B is A's only child, delNode(B) climbs to A,
        /// whose parent is BIMLayer, and A has one child, so A is removed. If A had two children, B
        /// alone would be removed, since its parent is a Sonlayer and B has no children.
        /// </summary>
        public void delNode(System.Xml.XmlNode node, XmlNode parentNode)
        {
            XmlNode parentRoot = node.ParentNode;
            if (parentRoot != null && parentRoot.ChildNodes.Count == 1 && parentRoot.Name.Equals("Sonlayer"))
            {
                //只有一个子节点时，把父节点向上一级删除，判断节点名，是bimlayer还是sonlayer
                delNode(parentRoot, parentNode);

            }
            else
            {
                //当父节点为bimlayer并且节点只有一个时，删除父节点的子节点
                if (parentRoot.Name.Equals("BIMLayer") && node.ChildNodes.Count == 1)
                {
                    parentRoot.RemoveChild(node);
                }
                //当父节点为sonlayer并且节点只有一个时，删除父节点的子节点
                else if (parentRoot.Name.Equals("Sonlayer") && node.ChildNodes.Count <= 1)
                {
                    parentRoot.RemoveChild(node);
                }
            }
        }

        /// <summary>
        /// 11.23加密狗验证
        /// </summary>
        /// <returns></returns>
        private bool SoftdogCheck()
        {
            int num;
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                byte[] bytes = new byte[4];
                rng.GetBytes(bytes);
                // The remainder of the 32-bit value lies in 0..999999997, so adding 1 gives
                // 1..999999998. That fits in int and keeps the string at no more than nine digits.
                num = (int)(BitConverter.ToUInt32(bytes, 0) % 999999998u) + 1;
            }
            int tmpd = EncodeString(num.ToString());
            //启动新进程运行程序
            ProcessStartInfo st = new ProcessStartInfo();
            //这个是要启动的程序的名称
            st.FileName = Path.Combine(RevitApplication.DLL_PATH, "dogcheckrevit.exe");
            //开启新线程前先确认设置的程序在不在,否则无法启动
            if (!System.IO.File.Exists(st.FileName))
            {
                // Without the checker executable the command cannot verify the device, so it shows
                // this message and fails.
                System.Windows.Forms.MessageBox.Show("加密狗检测程序不存在，导出插件无法运行，请联系示例科技技术支持人员，\n谢谢合作！");
                return false;
            }
            st.Arguments = num.ToString();
            st.WindowStyle = ProcessWindowStyle.Minimized;
            //开启新线程
            Process pcAppTemp = Process.Start(st);
            // Blocks Revit until the checker exits, since the result is only available as its exit
            // code.
            pcAppTemp.WaitForExit();//等待加密狗线程运行结束
            int ret = pcAppTemp.ExitCode;
            //检查加密狗线程是否是完成正常返回结果
            if (ret != tmpd)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills commonData for the dialog. It clears the per-element info, reloads the static
        /// element set, and then, for each element with geometry, records parameter names per
        /// category, parameter values per element id, a property-assembly index and category
        /// materials. It returns false only for a null commonData. An element that throws shows its
        /// id in a dialog and is skipped.
        /// </summary>
        private bool GetUiInputInfo(Document doc, ref CommonData commonData, ref UIApplication uiapp, ref ExternalCommandData data)
        {
            if (null == commonData)
            {
                return false;
            }
            commonData.m_exportFileInfo.Clear();

            // Must run first: the loop below iterates the static CommonData.m_elementSet that this
            // refreshes.
            LoadListElement(ref doc, ref uiapp);

            //key:属性名称 value:属性值
            Dictionary<string, List<string>> dicCategoryParam = new Dictionary<string, List<string>>();

            //key:材质名称 value:材质属性
            Dictionary<string, List<MATERIAL_ASSET_INFO>> dicMatInfo = new Dictionary<string, List<MATERIAL_ASSET_INFO>>();

            foreach (Element element in CommonData.m_elementSet)
            {
                try
                {
                    if (!HasGeometryObj(element))
                    {
                        continue;
                    }

                    // An element with no category throws here, so it lands in the catch, which
                    // shows its id and moves on.
                    string categoryName = element.Category.Name;
                    if (!dicCategoryParam.ContainsKey(categoryName))
                    {
                        dicCategoryParam.Add(categoryName, new List<string>());
                    }
                    Dictionary<string, string> propLevelParam = new Dictionary<string, string>();
                    List<string> listParams = dicCategoryParam[categoryName];
                    Dictionary<string, string> dicval = new Dictionary<string, string>();
                    // Values per element are kept under the integer id as a string. If the id is
                    // already present, the existing dictionary is reused and updated rather than
                    // replaced.
                    if (!commonData.dicpublicValue.ContainsKey(element.Id.IntegerValue.ToString()))
                    {
                        commonData.dicpublicValue.Add(element.Id.IntegerValue.ToString(), dicval);
                    }
                    else
                    {
                        dicval = commonData.dicpublicValue[element.Id.IntegerValue.ToString()];
                    }
                    //属性数据
                    GetPropInfo(doc, element, ref propLevelParam, ref listParams, commonData.dicpublicprop, dicval);
                    // -1 when the element has no parsed properties; otherwise the index of a
                    // matching or new PropAssembly.
                    int propIndx = AddPropAssembly(commonData, propLevelParam);
                    //材质数据
                    GetMaterialInfo(doc, element, dicMatInfo);

                    EXPORT_FILE_INFO efi = new EXPORT_FILE_INFO();
                    efi.categoryName = categoryName;
                    efi.propIndx = propIndx;
                    // The first entry for an id is kept; later duplicates are ignored.
                    if (!commonData.m_exportFileInfo.Keys.Contains(element.Id.ToString()))
                        commonData.m_exportFileInfo.Add(element.Id.ToString(), efi);
                }
                catch (Exception)
                {
                    string id = element.Id.ToString();
                    TaskDialog.Show("", id);
                }
            }

            // Category entries are created only after the loop, once every element has added its
            // names and materials.
            AddCategoryInfo(commonData, dicCategoryParam, dicMatInfo);

            foreach (CategoryInfo itemCate in commonData.m_categoryInfo)
            {
                if (commonData.lstp.Count > 0)
                {
                    // For each saved HideProp of this category, any property name the category's
                    // elements did not provide is added as an exported ParamInfo, so it still
                    // shows up in the dialog.
                    List<HideProp> lstp = commonData.lstp.FindAll(temp => { return temp.CatName.Equals(itemCate.m_name); });
                    if (lstp != null)
                    {
                        foreach (HideProp hpitem in lstp)
                        {
                            foreach (string item in hpitem.list.Keys)
                            {
                                List<ParamInfo> ifp = itemCate.m_paramNameLst.FindAll(info => { return info.m_name.Equals(item); });
                                if (ifp.Count == 0)
                                {
                                    ParamInfo pinof = new ParamInfo("未定义", false);
                                    pinof.m_name = item;
                                    pinof.m_isExport = true;
                                    itemCate.m_paramNameLst.Add(pinof);
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// 加载所有符合导出要求的构件
        /// </summary>
        /// <param name="doc">当前文件</param>
        /// <param name="uiapp">当前应用</param>
        public void LoadListElement(ref Document doc, ref UIApplication uiapp)
        {
            // Clears the static element set and then runs a custom export of the active 3D view
            // without geometry, using a CategoryExport context. GetUiInputInfo reads the set right
            // after this call.
            CommonData.m_elementSet.Clear();
            IExportContext context = new CategoryExport(doc,uiapp);
            using (CustomExporter t_exporter = new CustomExporter(doc, context))
            {
                t_exporter.IncludeGeometricObjects = false;
                t_exporter.ShouldStopOnError = true;
                View3D view = doc.ActiveView as View3D;
                t_exporter.Export(view);
            }
        }

        /// <summary>
        /// Returns true as soon as the default-options geometry yields one object. It returns false
        /// for null or empty geometry, so such elements never reach the export lists.
        /// </summary>
        private bool HasGeometryObj(Element ele)
        {
            Options myOptions = new Options();
            GeometryElement myGeometryElement = ele.get_Geometry(myOptions);
            if (null != myGeometryElement)
            {
                foreach (GeometryObject eleGeometry in myGeometryElement)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the type parameters first and the instance parameters second, so an instance value
        /// replaces a type value of the same name in propLevelParam and dicval. Each name is added
        /// to the category list and to PropertyLevel.LevelName once. dicpublicprop counts one hit
        /// per element per occurrence, so a type parameter is counted once for each instance of
        /// that type.
        /// </summary>
        private void GetPropInfo(Document doc, Element element, ref Dictionary<string, string> propLevelParam, ref List<string> paramLst, Dictionary<string, int> dicpublicprop, Dictionary<string, string> dicval)
        {
            if (doc.GetElement(element.GetTypeId()) != null)
            {
                ParameterSet elementType = doc.GetElement(element.GetTypeId()).Parameters;
                foreach (Parameter parameter in elementType)
                {
                    string name = parameter.Definition.Name;
                    if (!paramLst.Contains(name))
                    {
                        paramLst.Add(name);
                    }
                    if (!PropertyLevel.LevelName.Contains(name))
                    {
                        PropertyLevel.LevelName.Add(name);
                    }
                    if (dicpublicprop.ContainsKey(name))
                    {
                        dicpublicprop[name] = dicpublicprop[name] + 1;
                    }
                    else
                    {
                        dicpublicprop.Add(name, 1);
                    }
                    CustomExporterContext.ParseProperty(doc, parameter, ref propLevelParam);
                    if (!dicval.ContainsKey(name))
                    {
                        // The indexer throws if ParseProperty did not add this name.
                        // GetUiInputInfo catches that and skips the element.
                        dicval.Add(name, propLevelParam[name]);
                    }
                    else {
                        dicval[name]= propLevelParam[name];
                    }
                }
            }

            ParameterSet eleParameter = element.Parameters;
            foreach (Parameter parameter in eleParameter)
            {              
                string name = parameter.Definition.Name;
                if (!paramLst.Contains(name))
                {
                    paramLst.Add(name);
                }

                if (!PropertyLevel.LevelName.Contains(name))
                {
                    PropertyLevel.LevelName.Add(name);
                }
                if (dicpublicprop.ContainsKey(name))
                {
                    dicpublicprop[name] = dicpublicprop[name] + 1;
                }
                else
                {
                    dicpublicprop.Add(name, 1);
                }
                CustomExporterContext.ParseProperty(doc, parameter, ref propLevelParam);
                if (!dicval.ContainsKey(name))
                {
                    dicval.Add(name, propLevelParam[name]);
                }
                else
                {
                    dicval[name] = propLevelParam[name];
                }
            }
        }

        /// <summary>
        /// Collects, per category, one MATERIAL_ASSET_INFO for each material whose appearance asset
        /// exists. Materials that are not found or have no appearance asset are skipped. A material
        /// already listed for the category is not added again, so the first one read is kept.
        /// </summary>
        private void GetMaterialInfo(Document doc, Element element, Dictionary<string, List<MATERIAL_ASSET_INFO>> materialInfo)
        {
            string cateName = element.Category.Name;
            if (!materialInfo.ContainsKey(cateName))
            {
                materialInfo.Add(cateName, new List<MATERIAL_ASSET_INFO>());
            }
            ICollection<ElementId> materialIds = element.GetMaterialIds(false);
            foreach (ElementId matId in materialIds)
            {
                Material material = doc.GetElement(matId) as Material;
                if (null == material)
                {
                }
                else
                {
                    AppearanceAssetElement appearAsset = doc.GetElement(material.AppearanceAssetId) as AppearanceAssetElement;
                    if (null == appearAsset)
                    {
                        continue;
                    }
                    Asset renderingAsset = appearAsset.GetRenderingAsset();
                    MATERIAL_ASSET_INFO info = new MATERIAL_ASSET_INFO();
                    info.init();
                    info.materialId = matId;
                    ExportMaterialAsset.DumpAssetElement(ref info, renderingAsset);
                    // Without a texture file, the colour comes from the material itself. Opacity
                    // is turned into alpha: transparency 40 gives (100 - 40) / 100 * 255 = 153, 0
                    // gives 255 and 100 gives 0.
                    if (string.IsNullOrEmpty(info.filePath))
                    {
                        double dTransparency = material.Transparency;
                        int alpha = Convert.ToByte((100 - dTransparency) / 100 * 255);
                        info.color = System.Drawing.Color.FromArgb(alpha, material.Color.Red, material.Color.Green, material.Color.Blue);

                    }

                    bool isExist = false;
                    int count = materialInfo[cateName].Count;
                    for (int i = 0; i < count; i++)
                    {
                        ElementId cur = materialInfo[cateName][i].materialId;
                        if (cur == matId)
                        {
                            isExist = true;
                            break;
                        }
                    }

                    if (!isExist)
                    {
                        materialInfo[cateName].Add(info);
                    }
                }
            }
        }

        /// <summary>
        /// Creates one CategoryInfo per category, listing every gathered parameter name with the
        /// flag false plus that category's materials, and registers it with commonData.
        /// </summary>
        private void AddCategoryInfo(CommonData commonData, Dictionary<string, List<string>> categoryInfo, Dictionary<string, List<MATERIAL_ASSET_INFO>> materialInfo)
        {
            foreach (string cateName in categoryInfo.Keys)
            {
                CategoryInfo t_CategoryInfo = new CategoryInfo(cateName);
                foreach (string name in categoryInfo[cateName])
                {
                    t_CategoryInfo.m_paramNameLst.Add(new ParamInfo(name, false));
                }
                List<MATERIAL_ASSET_INFO> matInfoGroup = materialInfo.ContainsKey(cateName) ? materialInfo[cateName] : new List<MATERIAL_ASSET_INFO>();
                foreach (MATERIAL_ASSET_INFO matInfoEle in matInfoGroup)
                {
                    t_CategoryInfo.AddMaterialInfo(matInfoEle);

                    // Each texture-less colour is mapped to itself in m_oldColorAndNewColor, with
                    // the first entry winning. This gives the dialog a starting mapping it can
                    // change.
                    if (string.IsNullOrEmpty(matInfoEle.filePath))
                    {
                        if (!commonData.m_oldColorAndNewColor.ContainsKey(matInfoEle.color))
                        {
                            commonData.m_oldColorAndNewColor.Add(matInfoEle.color, matInfoEle.color);
                        }
                    }
                }
                commonData.AddCategoryInfo(t_CategoryInfo);
            }
        }

        /// <summary>
        /// Builds a property path from the element's values in PropertyLevel.LevelName order. Every
        /// present value goes to m_surPropWords, with blank values replaced by 未定义, and the first
        /// three go to m_desPropWords with "_Ex" appended. Example: LevelName [A, B, C, D] with
        /// A="1", B=" " and D="x" gives sur [1, 未定义, x] and des [1_Ex, 未定义_Ex, x_Ex]. An existing
        /// assembly with the same comma-joined sur words is reused by index.
        /// </summary>
        private int AddPropAssembly(CommonData commonData, Dictionary<string, string> propLevelParam)
        {
            if (propLevelParam.Count == 0)
            {
                return -1;
            }

            PropAssembly curProp = new PropAssembly();
            foreach (string name in PropertyLevel.LevelName)
            {
                if (propLevelParam.ContainsKey(name))
                {
                    string prop = propLevelParam[name];
                    if (string.IsNullOrEmpty(prop) || string.IsNullOrWhiteSpace(prop))
                    {
                        prop = "未定义";
                    }
                    curProp.m_surPropWords.Add(prop);
                    if (curProp.m_desPropWords.Count < 3)
                    {
                        curProp.m_desPropWords.Add(prop + "_Ex");
                    }
                }
            }
            int count = commonData.m_propAssemblySet.Count;
            for (int i = 0; i < count; i++)
            {
                string strPrev = string.Join(",", commonData.m_propAssemblySet[i].m_surPropWords.ToArray());
                string strCur = string.Join(",", curProp.m_surPropWords.ToArray());
                if (strCur == strPrev)
                {
                    return i;
                }
            }

            // Only new assemblies read 属性结构. Values 0 to 3 are kept, and anything else, including
            // text that does not parse (TryParse yields 0), becomes 0.
            if (propLevelParam.ContainsKey("属性结构"))
            {
                int structureV;
                int.TryParse(propLevelParam["属性结构"], out structureV);
                curProp.m_structureProp = structureV <= 3 && structureV >= 0 ? structureV : 0;
            }
            commonData.m_propAssemblySet.Add(curProp);
            return commonData.m_propAssemblySet.Count - 1;
        }
        /// <summary>
        /// Gives every exported element an output folder under m_exportPath, creates it, and stores
        /// it in m_exportFilePath by element key. Elements whose category IsExport rejects are
        /// skipped. The map is then written to the .fp file, whose path is returned.
        /// </summary>
        private string GetExportFileDic(CommonData commonData)
        {
            string savePath;

            if (commonData.m_exportType == EXPORT_TYPE.TYPE_PROPERTY)
            {
                foreach (string key in commonData.m_exportFileInfo.Keys)
                {
                    string fileDic = string.Empty;
                    EXPORT_FILE_INFO info = commonData.m_exportFileInfo[key];
                    string categoryName = info.categoryName;

                    bool is_export = commonData.IsExport(categoryName, "非法");
                    if (!is_export)
                    {
                        continue;
                    }
                    
                    int propIdx = info.propIndx;
                    if (propIdx >= 0 && propIdx < commonData.m_propAssemblySet.Count)
                    {
                        // desWordsSet is the assembly's own list, so these replacements change the
                        // stored words in place. Later elements sharing the assembly, and the
                        // layer tree written by WriteLayerInfo, see the replaced words.
                        List<string> desWordsSet = commonData.m_propAssemblySet[propIdx].m_desPropWords;
                        if (commonData.dicUserSelectProp.Count>0) {
                            // When the user picked names, a word that is a key with a non-empty
                            // value in any selection dictionary is replaced by the converted
                            // value. Otherwise every non-empty word is converted as it stands.
                            foreach (string pr in commonData.dicUserSelectProp.Keys)
                            {
                                Dictionary<string, string> dicuprop = commonData.dicUserSelectProp[pr];
                                for (int i = 0; i < desWordsSet.Count; i++)
                                {
                                    if (!string.IsNullOrEmpty(desWordsSet[i]) && dicuprop.ContainsKey(desWordsSet[i]))
                                    {
                                        if (!string.IsNullOrEmpty(dicuprop[desWordsSet[i]]))
                                        {
                                            desWordsSet[i] = EcanConvertToCh.convertCh(dicuprop[desWordsSet[i]]);
                                        }
                                    }
                                }
                            }           
                        }
                        else {
                            for (int i = 0; i < desWordsSet.Count; i++)
                            {
                                if (!string.IsNullOrEmpty(desWordsSet[i]))
                                {
                                    desWordsSet[i] = EcanConvertToCh.convertCh(desWordsSet[i]);
                                }
                            }
                        }
                            // The words become nested folders: [A, B, C] gives A\B\C under the
                            // export path.
                            fileDic = EcanConvertToCh.convertCh(string.Join(Path.DirectorySeparatorChar.ToString(), desWordsSet.ToArray()));
                    }

                    if (string.IsNullOrEmpty(fileDic))
                    {
                        // Elements without a property assembly (index -1) go to WEIDINGYI, which
                        // WriteBimFile later adds as a layer if the folder exists.
                        fileDic = "WEIDINGYI";
                    }
                    string saveDic = Path.Combine(commonData.m_exportPath, fileDic);
                    commonData.m_exportFilePath[key] = saveDic;
                    if (!Directory.Exists(saveDic))
                    {
                        Directory.CreateDirectory(saveDic);
                    }
                    
                }
            }
            else
            {
                foreach (string key in commonData.m_exportFileInfo.Keys)
                {
                    EXPORT_FILE_INFO info = commonData.m_exportFileInfo[key];
                    string categoryName = info.categoryName;

                    bool is_export = commonData.IsExport(categoryName, "非法");
                    if (!is_export)
                    {
                        continue;
                    }
                    // In category mode each element simply goes into a folder named after its
                    // converted category name.
                    string fileDic = EcanConvertToCh.convertCh(categoryName);
                    string saveDic = Path.Combine(commonData.m_exportPath, fileDic);
                    commonData.m_exportFilePath[key] = saveDic;
                    if (!Directory.Exists(saveDic))
                    {
                        Directory.CreateDirectory(saveDic);
                    }
                }
            }
            savePath = WriteExportPathMap(commonData.m_exportFilePath, commonData.m_exportPath);
            return savePath;
        }

        /// <summary>
        /// Writes an Xml root with one element per map entry, holding the key in its name attribute
        /// and the folder as its text. For path D:\Out\Proj the file is D:\Out\Proj\Proj.fp.
        /// </summary>
        private string WriteExportPathMap(Dictionary<string, string> map, string path)
        {
            XmlDocument doc = new XmlDocument();
            XmlDeclaration declaration = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(declaration);

            XmlElement xmlElement = doc.CreateElement("Xml");
            doc.AppendChild(xmlElement);
            foreach (string key in map.Keys)
            {
                XmlElement element = doc.CreateElement("element");
                element.SetAttribute("name", key);
                element.InnerText = map[key];
                xmlElement.AppendChild(element);
            }

            string exportFileName = Path.GetFileNameWithoutExtension(path);
            string savePath = Path.Combine(path, exportFileName + ".fp");
            doc.Save(savePath);
            return savePath;
        }

        /// <summary>
        /// In category mode the property assemblies are replaced by one single-word assembly per
        /// USX-exported category, each with structure 0, so the layer tree has one level. In
        /// property mode the assemblies from AddPropAssembly are used as edited by
        /// GetExportFileDic.
        /// </summary>
        private void WriteLayerInfo(CommonData commonData)
        {
            EXPORT_TYPE type = commonData.m_exportType;
            if (type == EXPORT_TYPE.TYPE_CATEGORY)
            {
                commonData.m_propAssemblySet.Clear();
                List<string> layerInfo = new List<string>();
                foreach (CategoryInfo info in commonData.m_categoryInfo)
                {
                    string name = info.m_name;
                    if (info.m_isUSXExport && !layerInfo.Contains(name))
                    {
                        layerInfo.Add(name);
                        PropAssembly propInfo = new PropAssembly();
                        propInfo.m_desPropWords.Add(name);
                        propInfo.m_structureProp = 0;
                        commonData.m_propAssemblySet.Add(propInfo);
                    }
                }
            }
            WriteBimFile(commonData.m_propAssemblySet, commonData.m_exportPath, commonData);
        }

        /// <summary>
        /// The root BIMLayer takes the export folder's name. writeNode builds the Sonlayer tree
        /// from the assemblies' m_desPropWords. A WEIDINGYI layer is appended last only if
        /// GetExportFileDic created that folder. The file is saved as &lt;folder&gt;\&lt;folder
        /// name&gt;.bimprj.
        /// </summary>
        private void WriteBimFile(List<PropAssembly> layerInfo, string path, CommonData commonData)
        {
            XmlDocument doc = new XmlDocument();
            XmlDeclaration declaration = doc.CreateXmlDeclaration("1.0", "GB2312", null);
            doc.AppendChild(declaration);

            string exportFileName = Path.GetFileNameWithoutExtension(path);

            XmlElement root = doc.CreateElement("BIMLayer");
            root.SetAttribute("name", exportFileName);
            doc.AppendChild(root);

            writeNode(doc, root, layerInfo, "", -1, 0, 0, "0");

            if (System.IO.Directory.Exists(commonData.m_exportPath + "\\WEIDINGYI"))
            {
                // Its id is one more than the number of top-level layers, for example 4 after
                // three layers.
                int ss = root.ChildNodes.Count + 1;
                XmlElement element = doc.CreateElement("Sonlayer");
                element.SetAttribute("name", "WEIDINGYI");
                element.SetAttribute("id", ss.ToString());
                element.SetAttribute("internal", "0");
                root.AppendChild(element);
            }

            string savePath = Path.Combine(path, exportFileName + ".bimprj");
            doc.Save(savePath);
        }
        /// <summary>
        /// Recursive layer writer. Level -1 stands for the root, which reuses fatherNode instead of
        /// creating a node. Each deeper call creates a Sonlayer for one word and recurses into the
        /// distinct words at the next level. Ids are the parent id times 10 plus the 1-based child
        /// index: the root is 0, its first child 1, that child's second child 12, and so on. Only
        /// nodes without children get the internal attribute.
        /// </summary>
        private void writeNode(XmlDocument doc, XmlElement fatherNode, List<PropAssembly> layerInfo, string layerName, int layerLevel, int idxBase, int idx, string prop)
        {
            Dictionary<string, string> childNodeLst = new Dictionary<string, string>();
            GetChildNodeLst(layerInfo, layerName, layerLevel, childNodeLst);
            int curId = idxBase * 10 + idx;
            XmlElement curNode = null;
            if (layerLevel >= 0)
            {
                curNode = doc.CreateElement("Sonlayer");
                curNode.SetAttribute("name", EcanConvertToCh.convertCh(layerName));
                curNode.SetAttribute("id", curId.ToString());
                if (childNodeLst.Count == 0)
                {
                    curNode.SetAttribute("internal", prop);
                }
            }
            else
            {
                curNode = fatherNode;
            }

            List<string> keys = childNodeLst.Keys.ToList();
            int countKeys = keys.Count;
            for (int idx2 = 0; idx2 < countKeys; idx2++)
            {
                string key = keys[idx2];
                int level = layerLevel + 1;
                int cur = idx2 + 1;
                writeNode(doc, curNode, layerInfo, key, level, curId, cur, childNodeLst[key]);
            }

            // A finished subtree is appended to its parent, so siblings appear in the order
            // GetChildNodeLst found them.
            if (null != curNode && null != fatherNode && curNode != fatherNode)
            {
                fatherNode.AppendChild(curNode);
            }
        }



        /// <summary>
        /// Gathers the distinct words at childLevel from assemblies long enough to have one,
        /// keeping only those whose word at curLevel equals curLayerName. Only that one level is
        /// compared, not the words above it. Each word maps to the m_structureProp of the first
        /// assembly that supplied it.
        /// </summary>
        private void GetChildNodeLst(List<PropAssembly> layerInfo, string curLayerName, int layerLevel, Dictionary<string, string> childLst)
        {
            int curLevel = layerLevel;
            int childLevel = curLevel + 1;
            if (childLevel < 0)
            {
                return;
            }

            foreach (PropAssembly propAssembly in layerInfo)
            {
                int countWords = propAssembly.m_desPropWords.Count;
                if (countWords <= childLevel)
                {
                    continue;
                }

                if (curLevel >= 0 && !propAssembly.m_desPropWords[curLevel].Equals(curLayerName))
                {
                    continue;
                }

                string str = propAssembly.m_desPropWords[childLevel];
                if (!childLst.ContainsKey(str))
                {
                    childLst.Add(str, propAssembly.m_structureProp.ToString());
                }
            }
        }
        /// <summary>
        /// Maps a digit string to a number of the same length. For each 1-based position i, it
        /// takes the character code at i and the code at the mirrored position n - i + 1 and
        /// computes (c_i + c_mirror * c_i * (n - i + 1) + 1) mod 10, with 0 replaced by 1. Example
        /// "12": position 1 gives (49 + 50 * 49 * 2 + 1) mod 10 = 0, so 1, and position 2 gives (50
        /// + 49 * 50 + 1) mod 10 = 1, so the result is 11.
        /// </summary>
        private int EncodeString(string strSourceString)
        {
            string strConvertString = "";
            int iSourceStringLength = strSourceString.Length;
            for (int iLoop = 1; iLoop <= iSourceStringLength; iLoop++)
            {
                int iFirst = iSourceStringLength - iLoop + 1;
                int iLast = strSourceString[iLoop - 1];
                int iLastNew = strSourceString[iFirst - 1];

                int iFirstNew = iLast + iLastNew * iLast * iFirst + 1;
                iFirstNew = iFirstNew % 10;
                if (0 == iFirstNew)
                {
                    iFirstNew = 1;
                }
                strConvertString += iFirstNew.ToString();
            }
            // At most nine digits (the input never exceeds 999999998), none of them 0, so the
            // value always fits in int and is positive.
            int returnValue = Convert.ToInt32(strConvertString);
            return returnValue;

        }

    }
}
