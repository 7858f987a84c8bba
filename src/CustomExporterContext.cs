/*
 * Walks a Revit view through the IExportContext callbacks, turns each exported element's polymesh
 * triangles into textured vertex lists, writes one .usx file per element, and gathers parameter
 * values into attribute rows for shapefiles. Revit calls Start, then OnViewBegin (which reads
 * base-point offsets), then for each element OnElementBegin, nested link and instance transform
 * pushes and pops, OnMaterial and OnPolymesh, and finally OnElementEnd; OnViewEnd writes the
 * shapefiles and a coordinate-offset text file. Per-element state (m_curElement, m_usxData,
 * m_curMatAssetInfo, m_curCategoryName) is filled between an element's begin and end, and the
 * element-level fields are reset in OnElementEnd's finally block. For the FBX export type, the
 * mesh data is discarded and only an attribute row and a staggered center point are kept per
 * element.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using RevitExporter._04_Data;
using Color = Autodesk.Revit.DB.Color;

namespace RevitExporter
{
    /// <summary>  
    /// 执行三维导航模型输出  
    /// </summary>  
    class CustomExporterContext : IExportContext
    {
        #region public member
        //单位转化
        public const double FT_TO_METER = 0.3048;
        /// <summary>
        /// Approximate reciprocal of FT_TO_METER: 1 / 0.3048 ≈ 3.2808.
        /// </summary>
        public const double METER_TO_FT = 3.2808;
        //材质信息
        private MATERIAL_ASSET_INFO m_curMatAssetInfo;
        /// <summary>
        /// Static, so it is shared by every instance and keeps its contents between exports in the
        /// same process; ExportToUsx passes it unchanged to USXWriter.CreateUsxFile.
        /// </summary>
        public static List<applique> listap = new List<applique>();
        public static Log lg = new Log();
        
        /// <summary>
        /// Both dictionaries are keyed by the element's integer id; GetUnrepeatedTextureUV uses
        /// them only when the current id is present in both, and it converts the comment string
        /// with Convert.ToInt32.
        /// </summary>
        public static Dictionary<int, string> commentValues = new Dictionary<int, string>();
        public static Dictionary<int, double> lengthValues = new Dictionary<int, double>();
        /// <summary>
        /// Set at the very start of OnElementBegin, even for ids that resolve to no element, so it
        /// always holds the id of the latest element callback.
        /// </summary>
        public int m_curElementId;
        #endregion


        #region private member
        /// <summary>
        /// Element, material and type lookups all go through m_curDoc; OnLinkBegin points it at the
        /// linked document and OnLinkEnd sets it back to m_mainDoc.
        /// </summary>
        private Document m_curDoc = null;
        private Document m_mainDoc = null;
        /// <summary>
        /// Export settings shared with the rest of the program: export paths per element id, naming
        /// rules, colour remapping, property filters and the BigNum offsets.
        /// </summary>
        private RevitExporter._04_Data.CommonData m_commonData = null;           

        /// <summary>
        /// Used as a stack: OnLinkBegin and OnInstanceBegin push a transform, the matching End
        /// callbacks pop it, and the mesh handlers pass exported points through ApplyTransform.
        /// </summary>
        private RevitExporter._03_Tool.Transformations m_trans = new RevitExporter._03_Tool.Transformations();
        /// <summary>
        /// Filled in Start from the active view's filters, keyed by filter name; ApplyColour looks
        /// entries up by the value of an element's "标记" parameter.
        /// </summary>
        private Dictionary<string, Color> m_filterColors = new Dictionary<string, Color>();    
        /// <summary>
        /// A null value makes OnElementEnd do nothing, which is how skipped or unresolved elements
        /// are dropped; it is set in OnElementBegin and cleared in OnElementEnd's finally block.
        /// </summary>
        private Element m_curElement = null;            
        /// <summary>
        /// Holds three offsets (project base point, file position and conversion factor) that are
        /// handed to USXWriter for every element and reset per view.
        /// </summary>
        private OffsetInfo m_offsetInfo = new OffsetInfo();
        /// <summary>
        /// Set only for non-FBX elements that pass the category filter; TextureExport uses it to
        /// choose a category-specific texture path.
        /// </summary>
        private String m_curCategoryName = String.Empty;//当前构件所属族类名
        
        /// <summary>
        /// Per-element accumulator for materials, vertices and triangles; OnMaterial and OnPolymesh
        /// fill it and OnElementEnd clears it after the element is written.
        /// </summary>
        private RevitExporter._04_Data.UsxData m_usxData = new RevitExporter._04_Data.UsxData();
        /// <summary>
        /// Keyed by the export path from m_commonData.m_exportFilePath, so elements that share a
        /// path share one ShpData, whose column list and rows grow across the whole view.
        /// </summary>
        private Dictionary<string, RevitExporter._04_Data.ShpData> m_shpData = new Dictionary<string, RevitExporter._04_Data.ShpData>();//导出数据
        private RevitExporter._03_Tool.USXWriter m_usxWriter = new RevitExporter._03_Tool.USXWriter();
        private RevitExporter._03_Tool.ShpWriter m_shpWriter = new RevitExporter._03_Tool.ShpWriter();
        //用于去重模型，按类型保存已导出构件的中心点
        private Dictionary<ElementId, List<RevitExporter._04_Data.STVector>> m_allUniqueElement = new Dictionary<ElementId, List<RevitExporter._04_Data.STVector>>();
        //用于保存每个物体的中心点，提供给FBX曲面文件中心点偏移使用
        private Dictionary<string, RevitExporter._04_Data.STVector> m_allElementCenterPts = new Dictionary<string, RevitExporter._04_Data.STVector>();
        /// <summary>
        /// FBX-only counter: OnElementBegin adds 0.0001 before each use, so the first FBX element
        /// gets center (0.0002, 0.0002, 0), the next (0.0003, 0.0003, 0), and so on.
        /// </summary>
        private double CENTER_BIAS = 0.0001;
        #endregion


        /// <summary>  
        ///  构造函数  
        /// </summary>  
        /// <param name="doc"></param>  
        /// <param name="commonData"></param>  
        public CustomExporterContext(Document doc, RevitExporter._04_Data.CommonData commonData)
        {
            // Both documents start out as the exported document; m_curDoc only moves away from it
            // while a link is being traversed.
            m_mainDoc = doc;
            m_curDoc = m_mainDoc;
            m_commonData = commonData;
        }

        #region for interface implementation

        /// <summary>  
        /// 输出开始时调用  
        /// </summary>  
        /// <returns></returns>  
        public bool Start()
        {
            //预处理颜色
            if (m_commonData.m_isColour)
            {
                // Runs before any view callback, so m_curDoc is still the main document here and
                // the filters come from its active view.
                ICollection<ElementId> filterItems = m_curDoc.ActiveView.GetFilters();
                foreach (var filterId in filterItems)
                {
                    Element filter = m_curDoc.GetElement(filterId);
                    OverrideGraphicSettings OGS = m_curDoc.ActiveView.GetFilterOverrides(filterId);
                    Color filterColor = OGS.SurfaceForegroundPatternColor;
                    // An invalid colour means the filter sets no surface foreground pattern
                    // colour, so that filter is not recorded.
                    if (filterColor.IsValid)
                    {
                        
                        string filterName = filter.Name;
                        // Keyed by name, so if two filters share a name, the later one in the
                        // collection overwrites the earlier colour.
                        m_filterColors[filterName] = filterColor;
                    }
                }
            }
            // Returning true tells Revit to go on with the export.
            return true;
        }
        /// <summary>  
        /// 输出结束时调用  
        /// </summary>  
        public void Finish()
        {
        }


        /// <summary>  
        /// 是否取消输出  
        /// </summary>  
        /// <returns></returns>  
        public bool IsCanceled()
        {
            // Returning false here means the export is never cancelled from this context.
            return false;
        }
                     
        /// <summary>  
        /// 视图输出开始时调用  
        /// </summary>  
        /// <param name="node"></param>  
        /// <returns></returns>  
        public RenderNodeAction OnViewBegin(ViewNode node)
        {
            // Offsets are read again for every view; converFactor is zeroed here and is added onto
            // projOffset in OnViewEnd.
            GetProjectOffset();
            m_offsetInfo.m_converFactor.clear();
            return RenderNodeAction.Proceed;
        }

       
        /// <summary>  
        /// 视图输出后执行，获取投影偏移量并导出位置偏移信息文件  
        /// </summary>  
        /// <param name="elementId"></param>  
        public void OnViewEnd(ElementId elementId)
        {
            try
            {
                if (m_shpWriter != null)
                {
                    // Shapefiles are written once per view from the rows and center points built
                    // up by the element callbacks, whereas the .usx files have already been
                    // written element by element in OnElementEnd.
                    m_shpWriter.CreateShpFiles(m_shpData, m_commonData,m_allElementCenterPts);
                }
                
                //加上转化系数
                m_offsetInfo.m_projOffset.xBias += m_offsetInfo.m_converFactor.xBase;
                m_offsetInfo.m_projOffset.yBias += m_offsetInfo.m_converFactor.yBase;

                //生成模型偏移量文件--此文件为通用格式
                string matPath = Path.Combine(m_commonData.m_exportPath,"坐标偏移.txt");
                // FileMode.Create replaces any existing offset file in the export directory.
                FileStream fs = new FileStream(matPath, FileMode.Create);
                StreamWriter sw = new StreamWriter(fs);
                // Each value is written with six decimals; for example, BigNumX = 123.4 gives the
                // line "X : 123.400000".
                sw.WriteLine("X : {0:f6}", m_commonData.BigNumX);
                sw.WriteLine("Y : {0:f6}", m_commonData.BigNumY);
                sw.WriteLine("Z : {0:f6}", m_commonData.BigNumZ);
                sw.Flush();
                sw.Close();
                fs.Close();
                
                //清除投影偏移容器
                m_offsetInfo.m_projOffset.clear();
                m_offsetInfo.m_fileOffset.clear();
                m_offsetInfo.m_converFactor.clear();
                //静态变量清除
                m_trans.ClearTransforms();
            }
            catch(Exception e)
            {
                // Errors are shown in a dialog and not rethrown, so Revit's export goes on.
                MessageBox.Show("OnViewEnd:" +  e.Message);
            }
        }

        /// <summary>  
        /// 图元构件开始时调用  
        /// </summary>  
        /// <param name="elementId"></param>  
        /// <returns></returns>  
        public RenderNodeAction OnElementBegin(ElementId elementId)
        {
            try
            {
                m_curElementId = elementId.IntegerValue;
                Element element = m_curDoc.GetElement(elementId);
                //跳过空对象或非模型类对象
                if (null == element)
                {
                    return RenderNodeAction.Proceed;
                }
           
                //建立上下文中当前的几何对象和构件
                m_curElement = element;

                //FBX文件，直接返回模型图元对象，进行中心点偏移计算
                if(m_commonData.m_exportFileType == RevitExporter._04_Data.EXPORT_FILE_TYPE.FILE_FBX)
                {
                    // The FBX branch returns before the category filter, so every resolvable
                    // element is traversed. A repeated element id string would make Add throw, and
                    // the catch below would then skip that element.
                    CENTER_BIAS += 0.0001;
                    m_allElementCenterPts.Add(element.Id.ToString(), new RevitExporter._04_Data.STVector(CENTER_BIAS,CENTER_BIAS,0));
                    return RenderNodeAction.Proceed;
                }


                Category category = element.Category;
                string categoryName = (null != category) ? category.Name : String.Empty;
                // An element with no category is checked with an empty category name.
                bool isExport = m_commonData.IsExport(categoryName, "非法");
                //跳过非导出图元
                if (!isExport)
                {
                    m_curElement = null;
                    // Clearing m_curElement and returning Skip keeps Revit from sending this
                    // element's geometry, and OnElementEnd then returns early.
                    return RenderNodeAction.Skip;
                }

                // If the category is null and IsExport still accepted the empty name, this
                // dereference throws and the catch below skips the element.
                m_curCategoryName = category.Name;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return RenderNodeAction.Skip;
            }
            
            
           return RenderNodeAction.Proceed;
        }
        /// <summary>  
        /// 图元构件输出结束后执行，获取当前构件属性信息，并导出usx文件  
        /// </summary>  
        /// <param name="elementId"></param>  
        public void OnElementEnd(ElementId elementId)
        {
            try
            {
                // Null here covers elements that were unresolved, filtered out by category, or
                // made to fail in OnElementBegin.
                if (null == m_curElement)
                    return;

                // FBX export records only the attribute row; no duplicate check is made and no
                // .usx file is written, and the gathered mesh is cleared in finally.
                if (m_commonData.m_exportFileType == RevitExporter._04_Data.EXPORT_FILE_TYPE.FILE_FBX)
                {
                    //获取构件信息
                    GetElementProperty(m_curElement, m_commonData);
                }
                else
                {
                    //针对当前构件进行去重复检查,去除重复构件
                    bool isOk = IsElementUnique(m_curElement);
                    if (isOk)
                    {
                        //获取构件信息
                        GetElementProperty(m_curElement, m_commonData);
                        //导出usx文件
                        ExportToUsx();
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("OnElementEnd:" + e.Message);
            }
            finally
            {
                //成员数据清除
                m_usxData.ClearExportData();
                m_curCategoryName = String.Empty;
                m_curElement = null;
            }
        }

        /// <summary>  
        /// 链接构件输出开始时调用  
        /// </summary>  
        /// <param name="node"></param>  
        /// <returns></returns>  
        public RenderNodeAction OnLinkBegin(LinkNode node)
        {
            // Element ids inside a link belong to the linked document, so lookups have to switch
            // to it until OnLinkEnd.
            m_curDoc = node.GetDocument();
            // The link's transform is pushed so that geometry inside the link is mapped through
            // it; OnLinkEnd pops it again.
            m_trans.PushTransform(node.GetTransform());

            return RenderNodeAction.Proceed;
        }
        /// <summary>  
        /// 链接构件输出完成后调用  
        /// </summary>  
        /// <param name="node"></param>  
        public void OnLinkEnd(LinkNode node)
        {
            // Restores the main document rather than any enclosing link's document, and pops the
            // transform pushed in OnLinkBegin.
            m_curDoc = m_mainDoc;
            m_trans.PopTransform();
        }
        /// <summary>  
        /// 图元实体输出开始时调用  
        /// </summary>  
        /// <param name="node"></param>  
        /// <returns></returns>  
        public RenderNodeAction OnInstanceBegin(InstanceNode node)//单独对族进行变换
        {
            // Pushed so that family geometry is exported through the instance placement;
            // OnInstanceEnd must pop it to keep the stack balanced.
            m_trans.PushTransform(node.GetTransform());

            return RenderNodeAction.Proceed;
        }
        /// <summary>  
        /// 图元实体输出结束后调用  
        /// </summary>  
        /// <param name="node"></param>  
        public void OnInstanceEnd(InstanceNode node)
        {
            m_trans.PopTransform();
        }
        /// <summary>  
        /// Face开始时调用  
        /// </summary>  
        /// <param name="node"></param>  
        /// <returns></returns>  
        public RenderNodeAction OnFaceBegin(FaceNode node)
        {
            
            return RenderNodeAction.Proceed;
        }
        /// <summary>  
        /// Face结束时调用  
        /// </summary>  
        /// <param name="node"></param>  
        public void OnFaceEnd(FaceNode node)
        {
        }
        /// <summary>  
        /// 图元材质输出时调用,获取图元材质信息  
        /// </summary>  
        /// <param name="node"></param>  
        public void OnMaterial(MaterialNode node)
        {
            try
            {
                //如果当前实例的材质与前一个实例的材质一致，不产生变换操作，继续使用上一个实例的材质
                if (m_usxData.m_materials.IsCurrent(node.MaterialId))
                {
                    return;
                }

                // Resets the asset info before it is refilled, so values from the previous
                // material do not carry over.
                m_curMatAssetInfo.init();
                Material docMaterial = m_curDoc.GetElement(node.MaterialId) as Material;

                //HasOverriddenAppearance接口是Revit2019版本的，而Revit2016版本没有该接口
                bool matOverride = node.HasOverriddenAppearance;
                // Without a material element, shininess defaults to 10 and colour and transparency
                // come from the render node.
                int shininess = (null!=docMaterial)?docMaterial.Shininess:10;
             
                //获取材质颜色信息
                Color color = (docMaterial != null) ? docMaterial.Color : node.Color;
                //获取材质透明度信息
                double transparency = (docMaterial != null) ? docMaterial.Transparency : node.Transparency * 100.0;
                //材料标记ID
                RevitExporter._04_Data.MaterialInfo mInfo = new RevitExporter._04_Data.MaterialInfo();
                mInfo.m_id = node.MaterialId;
                mInfo.m_color = color;
                //材质颜色信息
                int alpha = (Convert.ToByte((100.0 - transparency) / 100.0 * 255.0));
                // This ARGB colour is the base for a solid-colour texture; ApplyColour and the
                // colour remapping in NoTextureExport may replace it later.
                m_curMatAssetInfo.color = System.Drawing.Color.FromArgb(alpha, color.Red, color.Green, color.Blue);

                //获取材质属性资产参数
                if (matOverride)
                {
                    //当元素具有替代材质时，返回实际材质的属性
                    RevitExporter._03_Tool.ExportMaterialAsset.DumpAssetElement(ref m_curMatAssetInfo,node.GetAppearanceOverride());
                }
                else
                {
                    //返回的是族自身材质属性资产，即便当前元素重写了材质
                    //如果本地文件夹存在材质对应的纹理，则寻找合适的纹理保存到材质实例中，没有哪个纹理则为空
                    RevitExporter._03_Tool.ExportMaterialAsset.DumpAssetElement(ref m_curMatAssetInfo,node.GetAppearance());
                }

                // The channels are passed by ref because NoTextureExport may swap in a filter or
                // remapped colour; on the texture-file path they stay as the material colour.
                byte red = color.Red, green = color.Green, blue = color.Blue;
                //现在分两种情况，1类是有纹理，2是无纹理，根据导出规则，可以导出材质或导出纹理，也可以不导出
                string exportFileName = SaveMaterialInfo(ref red, ref green, ref blue);

                mInfo.m_color = new Color(red, green, blue);
                mInfo.m_shininess = shininess;
                // Holds the bare texture file name, or an empty string when no export path is
                // known for the element or the texture copy failed.
                mInfo.m_exportFileName = exportFileName;
                mInfo.angle = m_curMatAssetInfo.angle;
                m_usxData.m_materials.Add(mInfo);

            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message + "[提示一下材质ID为：" + m_curElement.Id.IntegerValue.ToString()+ "]");
            }
        }      

        #region 根据材质类型处理几何体
        /// <summary>  
        /// 图元构件具有PolyMesh类型几何时调用  
        /// </summary>  
        /// <param name="node"></param>  
        public void OnPolymesh(PolymeshTopology node)
        {
            try
            {
                //多边形组
                if (m_curMatAssetInfo.isRepeated)
                {
                    GetRepeatedTextureUV(node);

                }
                else//自有材质，在材质文件夹中挑选合适的材质
                {
                    GetUnrepeatedTextureUV(node);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("OnPolymesh" + e.Message);
            }
        }
        /// <summary>  
        /// 图元构件具有Lignt类型几何时调用  
        /// </summary>  
        /// <param name="node"></param>  
        public void OnLight(LightNode node)
        {
        }
        /// <summary>  
        /// 图元构件具有RPC类型几何时调用  
        /// </summary>  
        /// <param name="node"></param>  
        public void OnRPC(RPCNode node)
        {
        }
        #endregion
        #endregion

        #region private members

        /// <summary>
        /// Fills projOffset from the project base point parameters, computes fileOffset as the
        /// shared position of the internal origin minus those values, and only then converts
        /// projOffset from feet to meters, so fileOffset stays in feet.
        /// </summary>
        private void GetProjectOffset()
        {
            //读取项目信息(投影信息)
            m_offsetInfo.m_projOffset.clear();
          
            FilteredElementCollector collector = new FilteredElementCollector(m_curDoc);
            ICollection<Element> collection = collector.OfClass(typeof(BasePoint)).ToElements();
            // The collector returns both the project base point and the survey point; IsShared is
            // true for the survey point, so only the project base point's parameters are read.
            foreach (BasePoint point in collection)
            {
                if (!point.IsShared)//项目基点
                {
                    //项目属性--》基点参数--》北仮、东仮、海拔
                    foreach (Parameter parameter in point.Parameters)
                    {
                        string paraName = parameter.Definition.Name;
                        double paraValue = parameter.AsDouble();
                        // North/South and East/West are matched by both Chinese and English
                        // parameter names, while elevation and the angle to true north are matched
                        // only by their Chinese names.
                        if (paraName.CompareTo("北/南") == 0 || paraName.CompareTo("N/S") == 0)
                        {
                            m_offsetInfo.m_projOffset.yBias = paraValue;
                        }
                        else if (paraName.CompareTo("东/西") == 0 || paraName.CompareTo("E/W") == 0)
                        {
                            m_offsetInfo.m_projOffset.xBias = paraValue;
                        }
                        else if (paraName.CompareTo("高程") == 0)
                        {
                            m_offsetInfo.m_projOffset.zBias = paraValue;
                        }
                        else if (paraName.CompareTo("到正北的角度") == 0)
                        {
                            if (m_commonData.IsCustomAngle)
                            {
                                // With a custom angle, degrees are converted to radians by
                                // multiplying by π/180, so 90° becomes about 1.5708; otherwise the
                                // parameter value, which Revit stores in radians, is used as it
                                // is.
                                m_offsetInfo.m_projOffset.aBias = 0.017453292519943295 * m_commonData.basePointAngle;
                            }
                            else
                            {
                                m_offsetInfo.m_projOffset.aBias = paraValue;
                            }
                        }
                    }
                }
            }

            //计算项目偏移量
            m_offsetInfo.m_fileOffset.clear();
            ProjectLocation projLocation = m_curDoc.ActiveProjectLocation;
            XYZ zero = new XYZ(0.0, 0.0, 0.0);
            // Gives the project position, in shared coordinates, of the model's internal origin.
            ProjectPosition pp = projLocation.GetProjectPosition(zero);
            //1.北仮、东仮使用的是工程附属属性，不受其它因素影响
            //2.这里用的是附属属性，需要减去projOffset
            m_offsetInfo.m_fileOffset.yBias = pp.NorthSouth - m_offsetInfo.m_projOffset.yBias;//使用基点北仮参数
            m_offsetInfo.m_fileOffset.xBias = pp.EastWest - m_offsetInfo.m_projOffset.xBias;//使用基点东仮参数
            //Z值暂时不管
            //单位转化
            m_offsetInfo.m_projOffset.xBias *= FT_TO_METER;
            m_offsetInfo.m_projOffset.yBias *= FT_TO_METER;
            m_offsetInfo.m_projOffset.zBias *= FT_TO_METER;
        }

        private string SaveMaterialInfo(ref byte red, ref byte green, ref byte blue)
        {
            string textureName = string.Empty;
            // An empty texture path means the material is exported as a generated solid-colour
            // image; otherwise the material's texture file is copied.
            if (String.IsNullOrEmpty(m_curMatAssetInfo.filePath))
            {
                //将材质颜色信息保存为纹理信息
                textureName = NoTextureExport(ref red, ref green, ref blue);
            }
            else
            {
                textureName = TextureExport();


            }

            return textureName;
        }

        /// <summary>
        /// Active only when colouring is enabled. It takes the value of the first parameter named
        /// "标记" and, if a recorded filter with that name has a valid colour, replaces the material
        /// colour with that colour at full opacity.
        /// </summary>
        private void ApplyColour()
        {
            //材质的导出需要添加颜色过滤器
            if (m_commonData.m_isColour&&null!=m_curElement)
            {
                ParameterSet pSet = m_curElement.Parameters;
               String filterName = String.Empty;
                foreach(Parameter param in pSet)
                {
                    string paramName = param.Definition.Name;
                    if (paramName.Equals("标记"))
                    {
                        // AsString can return null for an unset parameter, which the null check
                        // below handles.
                        filterName = param.AsString();
                        break;
                    }
                }
              
                if(null!= filterName&&m_filterColors.Keys.Contains(filterName) && m_filterColors[filterName].IsValid)
                {
                    var clr = m_filterColors[filterName];
                    // Alpha is forced to 255; for example, a filter colour of (200, 30, 30)
                    // becomes the opaque ARGB (255, 200, 30, 30), so the texture comes out as a
                    // .jpg.
                    m_curMatAssetInfo.color = System.Drawing.Color.FromArgb(255, clr.Red, clr.Green, clr.Blue);
                }
            }
        }

        private string NoTextureExport(ref byte red, ref byte green, ref byte blue)
        {
            //获取材质颜色，应用过滤器颜色
            ApplyColour();
            var color = m_curMatAssetInfo.color;
            //接下来用纯色做纹理文件，统一做成不重复纹理，大小256*256

            if (m_commonData.m_oldColorAndNewColor.ContainsKey(color))
            {
                var newColor = m_commonData.m_oldColorAndNewColor[color];
                if(!newColor.IsEmpty)
                {
                    color = newColor;
                }
            }

            // These ref values go back to OnMaterial and become the material's recorded colour.
            red = color.R;
            green = color.G;
            blue = color.B;

            //根据材质生成纹理文件名
            string fileName = "Stamp_" + color.R.ToString() + "_" + color.G.ToString() + "_" + color.B.ToString() + "_" + color.A.ToString();

            int type = -1;  //标识生成的图片格式  0---JPG //1--PNG
            //1.有透视功能
            if (color.A != 255)//这里还是认为透射值不应该有负数
            {
                type = 1;
                fileName += ".png";
            }
            //2.没有透视功能
            else
            {
                type = 0;
                fileName += ".jpg";
            }

            //生成纹理纹理图片
            if (null==m_curElement)
            {
                // With no current element or no export path for it, no image is created and the
                // material gets an empty file name.
                return String.Empty;
            }
            var elementId = m_curElement.Id.IntegerValue.ToString();
            if (!m_commonData.m_exportFilePath.ContainsKey(elementId))
            {
                return String.Empty;
            }
            var shpMtlPath = m_commonData.m_exportFilePath[elementId];
            string desFilePath = Path.Combine(shpMtlPath, fileName);//生成的纹理路径
            // The image goes into the element's own export directory; CreateTexture skips the
            // write if that file already exists.
            CreateTexture(desFilePath, color, type);

            // The full path is kept as the default material, while the bare file name is returned
            // for the material record.
            m_usxData.m_defaultMaterial = desFilePath;

            return fileName;
        }

        private string TextureExport()
        {
            string textureName = m_curMatAssetInfo.filePath;

            //根据当前构件类别，获取对应的纹理路径
            textureName = m_commonData.GetTexturePath(m_curCategoryName, textureName);

            // The copied texture is renamed with a "Stamp_" prefix; for example, a source path
            // ending in brick.jpg gives "Stamp_brick.jpg".
            string exportFileName = "Stamp_"+Path.GetFileName(textureName);

            //拷贝纹理文件到用户选择的指定导出路径下
            try
            {
                //根据当前图片ID,获取其对应存储的路径
                var elementId = m_curElement.Id.ToString();
                if (!m_commonData.m_exportFilePath.ContainsKey(elementId))
                {
                    return String.Empty;
                }
                var shpMtlPath = m_commonData.m_exportFilePath[elementId];
                string desFilePath = Path.Combine(shpMtlPath, exportFileName);           

                // An existing destination file is never overwritten, so two different source
                // textures with the same file name end up sharing whichever was copied first.
                if (!System.IO.File.Exists(desFilePath))
                {
                    System.IO.File.Copy(textureName, desFilePath);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                // A failed copy gives the material an empty texture name, and the export goes on.
                return String.Empty;
            }

            return exportFileName;
        }


        /// <summary>  
        /// 创建纯色纹理贴图  
        /// </summary>  
        /// <param name="desFilePath"></param>  
        /// <param name="color"></param>  
        /// <param name="type"></param>  
        private void CreateTexture(string desFilePath, System.Drawing.Color color, int type)
        {
            //如果已存在则直接跳过
            if (!System.IO.File.Exists(desFilePath))
            {
                // Creates a 256×256 image filled with one colour, saved as PNG for type 1 and as
                // JPEG otherwise.
                Bitmap bmp = new Bitmap(256, 256);//大小可能有影响,256*256足够大了
                Graphics g = Graphics.FromImage(bmp);
                System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(color);
                g.FillRectangle(b, new Rectangle(0, 0, 256, 256));
                if (type == 1) bmp.Save(desFilePath, ImageFormat.Png);
                else bmp.Save(desFilePath, ImageFormat.Jpeg);
                g.Dispose();//释放资源
                b.Dispose();
                bmp.Dispose();
            }
        }
        /// <summary>  
        /// 绘制旋转后点  
        /// </summary>  
        /// <param name="b"></param>  
        /// <param name="angle"></param>  
        /// <returns></returns>  
        private Bitmap Rotate(System.Drawing.Bitmap b, int angle)
        {
            // The angle is mapped to (360 − angle) mod 360 and later passed back through
            // RotateTransform(360 − angle), so the net rotation is the input angle; for example,
            // 30 becomes 330, which becomes a 30° transform.
            angle = (360 - angle) % 360;

            //弧度转换
            double radian = angle * Math.PI / 180.0;
            double cos = Math.Cos(radian);
            double sin = Math.Sin(radian);
            //原图的宽和高
            int w = b.Width;
            int h = b.Height;
            //目标位图的宽和高
            int W = (int)(Math.Max(Math.Abs(w * cos - h * sin), Math.Abs(w * cos + h * sin)));
            int H = (int)(Math.Max(Math.Abs(w * sin - h * cos), Math.Abs(w * sin + h * cos)));
            //目标位图
            Bitmap dsImage = new Bitmap(W, H);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(dsImage);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bilinear;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            //计算偏移量
            System.Drawing.Point Offset = new System.Drawing.Point((W - w) / 2, (H - h) / 2);
            //构造图像显示区域：让图像的中心与窗口的中心点一致
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(Offset.X, Offset.Y, w, h);
            System.Drawing.Point center = new System.Drawing.Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            g.TranslateTransform(center.X, center.Y);
            g.RotateTransform(360 - angle);
            //恢复图像在水平和垂直方向的平移
            g.TranslateTransform(-center.X, -center.Y);
            g.DrawImage(b, rect);

            //重至绘图的所有变换
            g.ResetTransform();

            g.Save();
            g.Dispose();
            return dsImage;
        }

        /// <summary>  
        /// sinθ=sin(90-θ)=cosα  
        /// cosθ=cos(90-θ)=sinα  
        /// </summary>  
        /// <param name="b"></param>  
        /// <param name="angle"></param>  
        /// <returns></returns>  
        public Bitmap RotateImg3(Bitmap b, int angle)
        {
            // C# remainder keeps the sign, so negative angles stay negative here.
            angle = angle % 360;
            //做旋转倾斜处理
            double radian = angle * Math.PI / 180.0;
            double cos = Math.Cos(radian);
            double sin = Math.Sin(radian);
            //原图的宽和高
            int w = b.Width;
            int h = b.Height;

            // The output keeps the source size, so rotated corners are filled by the wrap-around
            // below instead of enlarging the canvas.
            int W = b.Width;
            int H = b.Height;

            //二维坐标绕中心逆时针旋转
            //旋转矩阵为   cosα  -sinα
            //             sinα   cosα
            //  公式为： X1=Xcosα－Ysinα  
            //          Y1=Xsinα+Ycosα  

            Bitmap resImg = b;

            // Width / 2 is integer division done before conversion to double, so a width of 101
            // gives a centre of 50.
            double wMid = b.Width / 2;
            double hMid = b.Height / 2;

            //目标位图
            Bitmap dsImage = new Bitmap(W, H);

            //基于转换后坐标
            for (int xDestination = 0; xDestination < b.Width; xDestination++)
            {
                for (int yDestination = 0; yDestination < b.Height; yDestination++)//xD yD 为目标坐标
                {
                    // Inverse mapping: each destination pixel is rotated about the centre back
                    // into source coordinates, so no destination pixel is left unfilled.
                    double xSourc = (xDestination - wMid) * cos - (yDestination - hMid) * sin + wMid;//逆变换坐标系，从当前图片转原图片位置
                    double ySourc = (yDestination - hMid) * cos + (xDestination - wMid) * sin + hMid;


                    //如果越界则移动到另一侧已有像素的值
                    if (xSourc < 0)
                    {
                        // Coordinates outside the source are wrapped by the image size, which
                        // makes the source behave like a repeating tile.
                        while (xSourc < 0)
                        {
                            xSourc = xSourc + b.Width;
                        }
                    }
                    if (xSourc > b.Width)
                    {
                        xSourc = xSourc % b.Width;
                    }

                    //溢出右边移动到左边
                    if (ySourc < 0)
                    {
                        while (ySourc < 0)
                        {
                            ySourc = ySourc + b.Height;
                        }
                    }
                    //溢出左边移动到右边
                    if (ySourc > b.Height)
                    {
                        ySourc = ySourc % b.Height;
                    }

                    //原始点为
                    System.Drawing.Color sorcColor = resImg.GetPixel((int)xSourc, (int)ySourc);
                    dsImage.SetPixel(xDestination, yDestination, sorcColor);

                }
            }




            //计算中心点偏移量
            Graphics g = Graphics.FromImage(dsImage);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bilinear;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            //计算偏移量
            System.Drawing.Point Offset = new System.Drawing.Point((W - w) / 2, (H - h) / 2);//左上角的移动
            //构造图像显示区域：让图像的中心与窗口的中心点一致
            Rectangle rect = new Rectangle(Offset.X, Offset.Y, w, h);//中心区域原点坐标
            System.Drawing.Point center = new System.Drawing.Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            g.TranslateTransform(center.X, center.Y);
            g.RotateTransform(360 - angle);
            //恢复图像在水平和垂直方向的平移
            g.TranslateTransform(-center.X, -center.Y);//回到原点
            g.DrawImage(b, rect);//再次平移后，绘制图片

            //重至绘图的所有变换
            g.ResetTransform();

            g.Save();
            g.Dispose();
            // The input bitmap is disposed here, so callers must not use it after this call.
            b.Dispose();
            return dsImage;
        }

        /// <summary>  
        /// 根据图片指定的大小进行裁剪  
        /// </summary>  
        /// <param name="b">原始Bitmap</param>  
        /// <param name="iWidth">裁剪宽度</param>  
        /// <param name="iHeight">裁剪高度</param>  
        /// <returns>裁剪后Bitmap</returns>  
        private Bitmap KiCut(Bitmap b, int iWidth, int iHeight)
        {
            if (b == null)
            {
                return null;
            }

            int w = b.Width;
            int h = b.Height;

            // Crops a centred rectangle; for example, cutting 256×256 from 400×300 starts at (72,
            // 22) and keeps the full 256×256.
            int x = w / 2 - iWidth / 2;
            int y = h / 2 - iHeight / 2;

            if (x >= w || y >= h)
            {
                return null;
            }

            // Clamps the crop to the image edge; for example, w = 100 and iWidth = 101 give x = 0,
            // and the width is cut to 100.
            if (x + iWidth > w)
            {
                iWidth = w - x;
            }

            if (y + iHeight > h)
            {
                iHeight = h - y;
            }


            System.Drawing.Bitmap bmpOut = new Bitmap(iWidth, iHeight);
            Graphics g = Graphics.FromImage(bmpOut);
            g.DrawImage(b, new Rectangle(0, 0, iWidth, iHeight), new Rectangle(x, y, iWidth, iHeight), GraphicsUnit.Pixel);
            g.Dispose();
            return bmpOut;
        }
        #endregion

        #region other
        private void GetRepeatedTextureUV(PolymeshTopology node)
        {
            try
            {
                //采集的构件几何体顶点数据
                int nTris = node.NumberOfFacets;

                //或得顶点数组---这些点没有做投影处理，属于3D的点
                IList<XYZ> points = m_trans.ApplyTransform(node.GetPoints());
                STVector v1, v2, v3;//基于网格三角形的数据

                //获取顶点纹理坐标
                IList<UV> textureUVs = node.GetUVs();

                //获取法向量
                XYZ normal = node.GetNormal(0);
                //三角形面片数据
                IList<PolymeshFacet> Facets = node.GetFacets();

                //基于构件和材质纹理数据，重新计算
                for (int iTri = 0; iTri < nTris; ++iTri)//构建三角网格数据
                {
                    //将材质添加到材质列表
                    //注意上一个相同材质会被复用多次
                    m_usxData.m_materials.MeshMaterialList.Add(m_usxData.m_materials.CurrentMaterial);
                        
                    MeshVertices aMeshVerts = new MeshVertices();
                    ////////////////第1点-添加UV数据第1点////////////////////
                    //压入单个点数据，是改数据能够与纹理坐标相对应
                    v1 = new STVector(points[Facets[iTri].V1], textureUVs[Facets[iTri].V1]);
                    // Vertices are not shared between triangles: Index is the position the vertex
                    // is about to take in m_points; for example, with 6 points already stored, the
                    // three new vertices get 6, 7 and 8.
                    v1.Index = m_usxData.m_points.Count;
                    //如果材质发生了偏转，则构建也必须偏转相应的角度--防止构件坐标变换
                    if (m_usxData.m_materials.CurrentMaterial != null && Convert.ToInt32(m_usxData.m_materials.CurrentMaterial.angle) != 0)
                    {
                        double tempU = 0.0;
                        double tempV = 0.0;
                        //如果材质发生了偏转，则构建也必须偏转相应的角度--防止构件坐标变换
                        //z轴始终向上，根据z轴法线方向判定旋转方向。
                        RotateUV(v1.U, v1.V, m_usxData.m_materials.CurrentMaterial.angle, ref tempU, ref tempV, normal.Z);

                        v1.U = tempU;
                        v1.V = tempV;
                    }
                    // Scaling comes after the rotation; for example, a rotated U of 0.5 with a
                    // uScale of 4 becomes 2.
                    v1.U *= m_curMatAssetInfo.uScale;//根据配置缩放图片
                    v1.V *= m_curMatAssetInfo.vScale;
                    m_usxData.m_points.Add(v1);
                    aMeshVerts.MeshVerticeList.Add(v1);

                    ////////////////第2点-添加UV数据第2点////////////////////
                    v2 = new STVector(points[Facets[iTri].V2], textureUVs[Facets[iTri].V2]);
                    v2.Index = m_usxData.m_points.Count;
                    if (m_usxData.m_materials.CurrentMaterial != null && Convert.ToInt32(m_usxData.m_materials.CurrentMaterial.angle) != 0)
                    {
                        double tempU = 0.0;
                        double tempV = 0.0;
                        //如果材质发生了偏转，则构建也必须偏转相应的角度--防止构件坐标变换
                        //z轴始终向上，根据z轴法线方向判定旋转方向。
                        RotateUV(v2.U, v2.V, m_usxData.m_materials.CurrentMaterial.angle, ref tempU, ref tempV, normal.Z);

                        v2.U = tempU;
                        v2.V = tempV;
                    }
                    v2.U *= m_curMatAssetInfo.uScale;//根据配置缩放图片
                    v2.V *= m_curMatAssetInfo.vScale;
                    m_usxData.m_points.Add(v2);
                    aMeshVerts.MeshVerticeList.Add(v2);

                    ////////////////第3点-添加UV数据第3点////////////////////
                    v3 = new STVector(points[Facets[iTri].V3], textureUVs[Facets[iTri].V3]);
                    v3.Index = m_usxData.m_points.Count;
                    if (m_usxData.m_materials.CurrentMaterial != null && Convert.ToInt32(m_usxData.m_materials.CurrentMaterial.angle) != 0)
                    {
                        double tempU = 0.0;
                        double tempV = 0.0;
                        //如果材质发生了偏转，则构建也必须偏转相应的角度--防止构件坐标变换
                        //z轴始终向上，根据z轴法线方向判定旋转方向。
                        RotateUV(v3.U, v3.V, m_usxData.m_materials.CurrentMaterial.angle, ref tempU, ref tempV, normal.Z);

                        v3.U = tempU;
                        v3.V = tempV;
                    }
                    v3.U *= m_curMatAssetInfo.uScale;//根据配置缩放图片
                    v3.V *= m_curMatAssetInfo.vScale;
                    m_usxData.m_points.Add(v3);
                    aMeshVerts.MeshVerticeList.Add(v3);

                    m_usxData.m_meshTriangles.Add(aMeshVerts);

                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Folds u and v into [0, 1) by dropping the integer part of the absolute value, then
        /// rotates about (0.5, 0.5). For example, u = 3.25 gives 0.25 and u = −2.3 gives 0.3; at
        /// 90°, (0.25, 0.5) maps to (0.5, 0.25).
        /// </summary>
        public void RotateUVInTile(double u, double v, double angle, ref double x, ref double y)
        {

            //弧度转换
            double radian = angle * Math.PI / 180.0;
            double cos = Math.Cos(radian);
            double sin = Math.Sin(radian);

            double w = 0.5;
            double h = 0.5;


            //检查U,V合理化
            double tempU = 0.0;
            double tempV = 0.0;

            //x轴上超过1，则归属的区间
            if (u < 0)
            {
                tempU = Math.Abs(u);//取绝对值
                tempU = Math.Truncate(tempU);//大于0的正数化为整数
                tempU = Math.Abs(tempU + u);//某值的绝对值
            }
            //x轴正向归到0-1
            else if (u > 0)
            {
                tempU = -Math.Truncate(u);
                tempU = Math.Abs(tempU + u);
            }
            else
            {
                tempU = 0;
            }


            //y轴上超过1，则归属的区间
            if (v < 0)
            {
                tempV = Math.Abs(v);//取绝对值
                tempV = Math.Truncate(tempV);//大于0的正数化为整数
                tempV = Math.Abs(tempV + v);//某值的绝对值
            }
            //y轴正向归到0-1
            else if (v > 0)
            {
                tempV = -Math.Truncate(v);
                tempV = Math.Abs(tempV + v);
            }
            else
            {
                tempV = 0;
            }

            //无论u,v,zn为正负，本方法都能做正确的旋转

            x = (tempU - w) * cos - (tempV - h) * sin + w;
            y = (tempV - h) * cos + (tempU - w) * sin + h;



        }

        /// <summary>
        /// Rotates about the UV origin, with the direction flipped when the face normal points up.
        /// At 90° with zn ≤ 0, (1, 0) becomes (0, −1); with zn &gt; 0 the angle becomes −90° and
        /// (1, 0) becomes (0, 1).
        /// </summary>
        public void RotateUV(double u, double v, double angle, ref double x, ref double y, double zn)
        {
            //根据方向求出旋转方向
            if (zn > 0)//正面，那么为顺时针旋转
            {
                angle = -angle;
            }

            //弧度转换
            double radian = angle * Math.PI / 180.0;
            double cos = Math.Cos(radian);
            double sin = Math.Sin(radian);
            x = u * cos + v * sin;
            y = -u * sin + v * cos;

        }

        /// <summary>  
        /// 无纹理多边形体处理  
        /// </summary>  
        /// <param name="node"></param>  
        private void GetUnrepeatedTextureUV(PolymeshTopology node)
        {
            try
            {
                //三角面片,未重复
                int number_of_vertices_per_triangle = 3;
                //采集的构件几何体顶点数据
                int numberOfTriangles = node.NumberOfFacets;
                // Points are taken untransformed so that normals and UVs are computed in the
                // geometry's local frame; the transform is applied per vertex afterwards.
                IList<XYZ> originalGeometryPoints = node.GetPoints();
                XYZ normal = node.GetNormal(0);//用于旋转材质时候的方向判定

                RevitExportUSX.ExportedGeometry geometryCache = new RevitExportUSX.ExportedGeometry();
                
                //计算所有点的索引值
                geometryCache.Points = new List<XYZ>(originalGeometryPoints);
                // Facet indices are copied three per triangle into the cache, which
                // CalculateNormals and CalculateUVs read.
                geometryCache.Indices = new List<Int32>(numberOfTriangles * number_of_vertices_per_triangle);
                
                IList<PolymeshFacet> Facets = node.GetFacets();  
                for (int i = 0; i < numberOfTriangles; i++)
                {
                    //将材质添加到材质列表
                    //注意上一个相同材质会被复用多次
                    m_usxData.m_materials.MeshMaterialList.Add(m_usxData.m_materials.CurrentMaterial);

                    geometryCache.Indices.Add(Facets[i].V1);
                    geometryCache.Indices.Add(Facets[i].V2);
                    geometryCache.Indices.Add(Facets[i].V3);

                }
                geometryCache.CalculateNormals();

                //list   根据构件ID导出
                if (commentValues.Count > 0 && commentValues.Keys.Contains(m_curElementId) && lengthValues.Keys.Contains(m_curElementId))
                {
                    // A non-numeric comment string makes Convert.ToInt32 throw, which lands in the
                    // catch below after the material entries have already been added.
                    geometryCache.CalculateUVs(
                       false, false, Convert.ToInt32(commentValues[m_curElementId]), lengthValues[m_curElementId]);
                }
                else
                {
                    //默认是flase
                    geometryCache.CalculateUVs(
                         false, false, 0, 0);
                }                   
                                     


                //计算新的UV值和点的数据
                //在新UV值的填充下，原先的点的数值需要调整
                int numberOfIndices = geometryCache.Indices.Count;


                //构建三角网格面片
                for (int i = 0; i < numberOfIndices; i += 3)
                {
                    MeshVertices aMeshVerts = new MeshVertices();

                    //构建当前三角形面片的三个点
                    for (int j = 0; j < 3; j++)
                    {
                        int index = geometryCache.Indices[i + j];
                        XYZ point = geometryCache.Points[index];
                        // Uvs are indexed by the original point index, so UVs are computed per
                        // shared vertex even though each triangle gets its own copies in m_points.
                        point = m_trans.ApplyTransform(point);
                        STVector v1 = new STVector(point);
                        v1.U = geometryCache.Uvs[index].U;
                        v1.V = geometryCache.Uvs[index].V;

                        //如果材质发生了偏转，则构建也必须偏转相应的角度--防止构件坐标变换
                        //z轴始终向上，根据z轴法线方向判定旋转方向。
                        if (Convert.ToInt32(m_usxData.m_materials.CurrentMaterial.angle) != 0)
                        {
                            double tempU = 0.0;
                            double tempV = 0.0;
                            RotateUV(v1.U, v1.V, m_usxData.m_materials.CurrentMaterial.angle, ref tempU, ref tempV, normal.Z);

                            v1.U = tempU;
                            v1.V = tempV;
                        }
                        v1.Index = m_usxData.m_points.Count;
                        aMeshVerts.MeshVerticeList.Add(v1);
                        m_usxData.m_points.Add(v1);

                    }

                    m_usxData.m_meshTriangles.Add(aMeshVerts);
                }

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>  
        /// 获取重复纹理坐标  
        /// </summary>  
        /// <param name="mesh"></param>  
        /// <param name="face"></param>  
        /// <param name="originPts"></param>  
        private void GetRepeatedTextureUV(Mesh mesh, Face face, List<XYZ> originPts)
        {
            //三角面片,未重复
            int number_of_vertices_per_triangle = 3;
            //采集的构件几何体顶点数据           
            int numberOfTriangles = mesh.NumTriangles;

            for (int i = 0; i < numberOfTriangles; ++i)
            {
                //将材质添加到材质列表
                //注意上一个相同材质会被复用多次
                if (m_usxData.m_materials.CurrentMaterial != null)
                {
                    m_usxData.m_materials.MeshMaterialList.Add(m_usxData.m_materials.CurrentMaterial);
                }

                MeshVertices aMeshVerts = new MeshVertices();
                for (int j = 0; j < number_of_vertices_per_triangle; ++j)
                {
                    XYZ point = mesh.get_Triangle(i).get_Vertex(j);

                    //点和面体投影到平面上
                    IntersectionResult ir = face.Project(point);
                    // (1, 0) is the UV kept when neither projection succeeds.
                    double u = 1.0, v = 0.0;

                    if (ir != null)//正常获取投影点UV值
                    {
                        u = ir.UVPoint.U;
                        v = ir.UVPoint.V;
                    }
                    else//出现投影失败的点，则在原始几何体点数据中按容差查找匹配点
                    {
                        // The return value is ignored; when no original point lies within
                        // tolerance, the point is unchanged and the same projection is simply
                        // retried.
                        GetOriginPoint(originPts, ref point);
                        ir = face.Project(point);
                        if (ir != null)
                        {
                            u = ir.UVPoint.U;
                            v = ir.UVPoint.V;
                        }
                    }

                    //将坐标点变换到指定的坐标系上，只能点类型偏移
                    point = m_trans.ApplyTransform(point);
                    STVector vec = new STVector(point);

                    vec.U = u * m_curMatAssetInfo.uScale;//根据配置缩放图片
                    vec.V = v * m_curMatAssetInfo.vScale;

                    vec.Index = m_usxData.m_points.Count;
                    //压入新的点-保证数据与新的索引值一一对应
                    m_usxData.m_points.Add(vec);
                    aMeshVerts.MeshVerticeList.Add(vec);
                }

                m_usxData.m_meshTriangles.Add(aMeshVerts);
            }
        }
        /// <summary>  
        /// 计算不重复纹理坐标  
        /// </summary>  
        /// <param name="mesh"></param>  
        private void GetUnrepeatedTextureUV(Mesh mesh)
        {
            //三角面片,未重复
            int number_of_vertices_per_triangle = 3;
            //采集的构件几何体顶点数据           
            int numberOfTriangles = mesh.NumTriangles;

            //计算所有点的索引值
            RevitExportUSX.ExportedGeometry geometryCache = new RevitExportUSX.ExportedGeometry();
            // Same flow as the polymesh version, but with fixed UV parameters and no material
            // angle rotation.
            geometryCache.Points = new List<XYZ>(mesh.Vertices);
            geometryCache.Indices = new List<Int32>(numberOfTriangles * number_of_vertices_per_triangle);

            for (int i = 0; i < numberOfTriangles; ++i)
            {
                //将材质添加到材质列表
                //注意上一个相同材质会被复用多次
                if (m_usxData.m_materials.CurrentMaterial != null)
                {
                    m_usxData.m_materials.MeshMaterialList.Add(m_usxData.m_materials.CurrentMaterial);
                }

                MeshTriangle meshTri = mesh.get_Triangle(i);
                for (int j = 0; j < number_of_vertices_per_triangle; ++j)
                {
                    geometryCache.Indices.Add((int)meshTri.get_Index(j));
                }
            }

            geometryCache.CalculateNormals();
            //默认是flase
            geometryCache.CalculateUVs(
                 false, false, 0, 0);

            //计算新的UV值和点的数据
            //在新UV值的填充下，原先的点的数值需要调整
            int numberOfIndices = geometryCache.Indices.Count;

            //构建新的三角形面片索引值
            for (int i = 0; i < numberOfIndices; i += 3)
            {
                MeshVertices aMeshVerts = new MeshVertices();

                //构建当前三角形面片的三个点
                for (int j = 0; j < 3; j++)
                {
                    int index = geometryCache.Indices[i + j];
                    XYZ point = geometryCache.Points[index];

                    //将坐标点变换到指定的坐标系上，只能点类型偏移
                    point = m_trans.ApplyTransform(point);
                    STVector v1 = new STVector(point);
                    v1.U = geometryCache.Uvs[index].U;
                    v1.V = geometryCache.Uvs[index].V;

                    v1.Index = m_usxData.m_points.Count;

                    aMeshVerts.MeshVerticeList.Add(v1);
                    m_usxData.m_points.Add(v1);
                }

                //众多三角形面片的组合
                m_usxData.m_meshTriangles.Add(aMeshVerts);
            }
        }
        /// <summary>  
        /// 按坐标容差检索指定的点  
        /// </summary>  
        /// <param name="points"></param>  
        /// <param name="point"></param>  
        /// <returns></returns>  
        private bool GetOriginPoint(List<XYZ> points, ref XYZ point)
        {
            foreach (var pt in points)
            {
                if (Math.Abs(point.X - pt.X) < 0.1 && Math.Abs(point.Y - pt.Y) < 0.1 && Math.Abs(point.Z - pt.Z) < 0.1)
                {
                    point = pt;
                    return true;
                }
            }

            return false;
        }

        /// <summary>  
        /// 获取当前构件的属性信息  
        /// </summary>  
        /// <param name="element"></param>  
        /// <param name="comdata"></param>  
        /// <returns></returns>  
        private bool GetElementProperty(Element element, RevitExporter._04_Data.CommonData comdata)
        {
            //获取构件的类名
            string catName = element.Category.Name;
            //获取构件的ID标识
            string curElemId = element.Id.ToString();

            // Elements without an export path get no attribute row, and the method returns false.
            if (!m_commonData.m_exportFilePath.ContainsKey(curElemId))
            {
                return false;
            }
            //获取构件导出文件存储路径
            string shpFileName = m_commonData.m_exportFilePath[curElemId];//要导出的文件名字，该名字下的属性均为导出的字段
            RevitExporter._04_Data.ShpData shpData = new RevitExporter._04_Data.ShpData();
            shpData.m_fileName = shpFileName;
            //预存储单个shp中所有属性字段名
            if (!m_shpData.ContainsKey(shpFileName))
            {
                // The ShpData for a path is stored only the first time; later elements with the
                // same path reuse it, and their header starts with the Id and NAME columns.
                m_shpData.Add(shpFileName, shpData);
                //为shp文件构建表头
                m_shpData[shpFileName].m_allKindOfPropName.Add("Id");
                m_shpData[shpFileName].m_allKindOfPropName.Add("NAME");
            }
            //取出单个构件的包含的属性集。类型，值
            Dictionary<string, string> propInfo = new Dictionary<string, string>();
            //获取构件ID号
            propInfo["Id"] = element.Id.ToString();
            // Both Id and NAME are filled from the element id, one through ElementId.ToString and
            // one through its integer value.
            propInfo["NAME"] = element.Id.IntegerValue.ToString();

            //获取构件的简单属性值，如：实例属性，类型属性
            GetObjectProperty(element, shpFileName, ref propInfo);

            //需要额外获取获取构件的类属性，比如  //元素的族名元素的类型名
            GetClassProperty(element, shpFileName, ref propInfo);

            
            // Extra values from comdata.lstp are matched by id and category; they are added only
            // if the category filter allows them and the row does not already have that name.
            var hideProp = comdata.lstp.Find(hp => hp.Id.Equals(element.Id.IntegerValue.ToString()) &&
                hp.CatName.Equals(element.Category.Name));

            if (null!=hideProp)
            {
                foreach (var item in hideProp.list.Keys)
                {
                    if (!m_commonData.IsExport(element.Category.Name, item))
                    {
                        continue;
                    }
                    if (!m_shpData[shpFileName].m_allKindOfPropName.Contains(item))
                    {
                        m_shpData[shpFileName].m_allKindOfPropName.Add(item);
                    }
                    if (!propInfo.ContainsKey(item))
                    {
                        propInfo.Add(item, hideProp.list[item]);
                    }
                }
            }

            //添加构件属性
            m_shpData[shpFileName].m_allPropInfo.Add(propInfo);
            return true;
        }

        /// <summary>  
        /// 获取构件和构件类型属性值  
        /// </summary>  
        /// <param name="element"></param>  
        /// <param name="fileName"></param>  
        /// <param name="propInfo"></param>  
        /// <returns></returns>  
        private bool GetObjectProperty(Element element, string fileName, ref Dictionary<string, string> propInfo)
        {
            //Instance object
            if (null == element)
                return false;

            //获取构件类名
            string categoryName = element.Category.Name;

            //获取构件的属性集合
            ParameterSet pSet = element.Parameters;
            // Parameter names depend on the Revit UI language, so the filter in IsExport sees
            // localized names.
            foreach (Parameter param in pSet)//注意多语言环境的影响
            {
                string paramName = param.Definition.Name;//参数的名称

                   if (!m_commonData.IsExport(categoryName, paramName))
                {
                    continue;
                }
                //使用shp构件属性独立容器不能重复添加数据，避免出现id和name字段有多列的情况
                if (!m_shpData[fileName].m_allKindOfPropName.Contains(paramName))
                {
                    m_shpData[fileName].m_allKindOfPropName.Add(paramName);

                }

                ParseProperty(m_curDoc,param, ref propInfo);
            }


            return true;
        }

        /// <summary>  
        /// 获取族类型级别的构件属性  
        /// </summary>  
        /// <param name="element"></param>  
        /// <param name="fileName"></param>  
        /// <param name="propInfo"></param>  
        private bool GetClassProperty(Element element, string fileName, ref Dictionary<string, string> propInfo)
        {
            //获取构件类名
            string categoryName = element.Category.Name;

            //获取构件系统族名称及类型，根据构件族类型名称 
            if (element.GetTypeId() != null && m_curDoc.GetElement(element.GetTypeId()) != null)
            {
                //获取族类型名称
                ParameterSet typeOfFamilyParameterSet = m_curDoc.GetElement(element.GetTypeId()).Parameters;

                foreach (Parameter Param in typeOfFamilyParameterSet)//注意多语言环境的影响
                {

                    string paramName = Param.Definition.Name;//参数的名称

                    if (!m_commonData.IsExport(categoryName, paramName))
                    {
                        continue;
                    }
                    if (!m_shpData[fileName].m_allKindOfPropName.Contains(paramName))
                    {
                        m_shpData[fileName].m_allKindOfPropName.Add(paramName);

                    }

                    ParseProperty(m_curDoc,Param, ref propInfo);
                }
            }
            return true;
        }


        /// <summary>  
        /// 属性值解析，读取参数类型，其余地方判断字段需要不需要导出  
        /// </summary>  
        public static void ParseProperty(Document doc,Parameter param, ref Dictionary<String, String> propInfo)
        {
            string value = string.Empty;
            switch (param.StorageType)
            {
                case StorageType.Double:
                    //注意当前单位带了单位符号
                    value = param.AsValueString();
                    break;
                case StorageType.ElementId:
                    //得到参数实例的值, 注意有不同的返回类型, 视参数值的存储类型而定(Double, Integer, String, or ElementId)
                    ElementId idval = param.AsElementId();

                    //-1即为无长度，返回带单位的值
                    if (idval.IntegerValue < 0)
                    {
                        value = param.AsValueString();
                    }
                    else
                    {
                        Element elemt = doc.GetElement(idval);
                        //所属族名
                        if (null != elemt && elemt.GetType().ToString() == "Autodesk.Revit.DB.Level")
                        {
                            Level _lv = elemt as Level;
                            double vv = 0;
                            if (null != _lv)
                            {
                                //标高单位是英尺，换算为毫米
                                vv = Math.Round((_lv.Elevation * 304.8), 1);
                            }
                            value = vv.ToString();
                        }
                        else
                        {
                            //需要判断转化后的值如果为空则赋予原值，以免出错导致最后的值为空
                            value = (null != elemt ? elemt.Name : param.AsValueString());

                        }
                    }
                    break;
                case StorageType.Integer:
                    //如果是使用的是整形那么值有可能是标识符或者直接是一个值
                    if (param.Definition.ParameterType == ParameterType.YesNo)//表格中类型是是/否
                    {

                        if (param.AsInteger() == 0)//是否值
                        {
                            value = "False";
                        }
                        else
                        {
                            value = "True";

                        }
                    }
                    else//系统中数值类型混乱
                    {
                        //是否使用颜色输出--这样输出是准确的颜色一样没偏差
                        if (param.Definition.ParameterGroup == BuiltInParameterGroup.PG_GRAPHICS)
                        {

                            // Integer parameters in the Graphics group are read as OLE colour
                            // values (red in the low byte), and the text stored is the resulting
                            // Color's ToString output.
                            value = System.Drawing.ColorTranslator.FromOle(param.AsInteger()).ToString();
                        }
                        else
                        {
                            //强制类型转化中value
                            value = param.AsValueString();
                        }
                    }
                    break;
                case StorageType.String:
                    // AsString can return null, and that null is then stored as the value.
                    value = param.AsString();
                    break;
                case StorageType.None:
                    value = param.AsValueString();
                    break;
                default:
                    break;
            }

            //get column bind
            if (!string.IsNullOrEmpty(param.Definition.Name))
            {
                //有同名属性，第二个同名属性值被丢弃
                if (!propInfo.ContainsKey(param.Definition.Name))
                {
                    // The first value for a name is kept; later parameters with the same name are
                    // dropped.
                    propInfo[param.Definition.Name] = value;

                }
            }
        }

        private void ExportToUsx()
        {
            //读取当前构件对应属性信息
            string elementId = m_curElement.Id.ToString();
            if (!m_commonData.m_exportFilePath.ContainsKey(elementId))
            {
                return;
            }
            // The .usx file goes into the element's export directory; elements without an entry
            // produce no file.
            string dirPath = m_commonData.m_exportFilePath[elementId];
            //自由裁剪设置文件名
            string freeFileName = elementId;
            if (m_commonData.m_exportFileInfo.ContainsKey(elementId))
            {
                //根据配置文件名，计算导出文件名
                int propKindIndx = m_commonData.m_exportFileInfo[elementId].propIndx;
                // The rule-based name is used only when the element has an entry and its property
                // index is within range; otherwise the file is named by the element id.
                if (propKindIndx >= 0 && propKindIndx < m_commonData.m_propAssemblySet.Count)
                {
                    List<string> propWords = m_commonData.m_propAssemblySet[propKindIndx].m_surPropWords;
                    freeFileName = CreateUsxFileName(elementId, m_commonData.m_namingRule, m_commonData.m_nameSeparator, propWords);
                }
            }


            //重命名导出文件名字，保证文件文件名不重复，文件路径为导出地址+文件名+.usx
            string usxFilePath = RenameUsxFile(dirPath, freeFileName);
            //根据导出规则引进模式下，获取最后文件名

            #region  
            string valueName = "";
            string outPutType = System.IO.Path.GetExtension(usxFilePath);
            // Both branches build the name the same way. Non-empty selected property values are
            // joined with "_", with no trailing "_" after the last one, so values "X" and "Y" give
            // "X_Y", while a missing last value leaves "X_".
            if (!string.IsNullOrEmpty(m_commonData.m_namePrefix))
            {
                string file = System.IO.Path.GetFileNameWithoutExtension(usxFilePath);
                if (m_commonData.selectLst.Count > 0)
                {
                    for (int i = 0; i < m_commonData.selectLst.Count; i++)
                    {
                        if (m_commonData.dicpublicValue.ContainsKey(elementId))
                        {
                            Dictionary<string, string> dic = m_commonData.dicpublicValue[elementId];
                            if (i == m_commonData.selectLst.Count - 1)
                            {
                                if (dic.ContainsKey(m_commonData.selectLst[i]) && !string.IsNullOrEmpty(dic[m_commonData.selectLst[i]]))
                                {
                                    valueName += dic[m_commonData.selectLst[i]];
                                }
                            }
                            else
                            {
                                if (dic.ContainsKey(m_commonData.selectLst[i]) && !string.IsNullOrEmpty(dic[m_commonData.selectLst[i]]))
                                {
                                    valueName += dic[m_commonData.selectLst[i]] + "_";
                                }
                            }
                        }
                    }
                    //循环获取数据添加标签

                }
                if (!string.IsNullOrEmpty(valueName))
                {
                    // The value-based name is used only if no file with it exists; otherwise the
                    // prefix is put in front of the deduplicated base name, and no counter is
                    // added.
                    if (!System.IO.File.Exists(System.IO.Path.GetDirectoryName(usxFilePath) + "\\" + m_commonData.m_namePrefix + valueName + outPutType))
                    {
                        file = m_commonData.m_namePrefix + valueName + outPutType;
                    }
                    else
                    {
                        file = m_commonData.m_namePrefix + file + outPutType;
                    }
                }
                else
                {
                    file = m_commonData.m_namePrefix + file + outPutType;
                }
                usxFilePath = System.IO.Path.GetDirectoryName(usxFilePath) + "\\" + file;

            }
            else
            {
                string file = System.IO.Path.GetFileNameWithoutExtension(usxFilePath);

                if (m_commonData.selectLst.Count > 0)
                {
                    for (int i = 0; i < m_commonData.selectLst.Count; i++)
                    {
                        if (m_commonData.dicpublicValue.ContainsKey(elementId))
                        {
                            Dictionary<string, string> dic = m_commonData.dicpublicValue[elementId];
                            if (i == m_commonData.selectLst.Count - 1)
                            {
                                if (dic.ContainsKey(m_commonData.selectLst[i]) && !string.IsNullOrEmpty(dic[m_commonData.selectLst[i]]))
                                {
                                    valueName += dic[m_commonData.selectLst[i]];
                                }
                            }
                            else
                            {
                                if (dic.ContainsKey(m_commonData.selectLst[i]) && !string.IsNullOrEmpty(dic[m_commonData.selectLst[i]]))
                                {
                                    valueName += dic[m_commonData.selectLst[i]] + "_";
                                }
                            }
                        }
                    }


                }
                if (!string.IsNullOrEmpty(valueName))
                {
                    if (!System.IO.File.Exists(System.IO.Path.GetDirectoryName(usxFilePath) + "\\" + m_commonData.m_namePrefix + valueName + outPutType))
                    {
                        file = m_commonData.m_namePrefix + valueName + outPutType;
                    }
                    else
                    {
                        file = m_commonData.m_namePrefix + file + outPutType;
                    }
                }
                else
                {
                    file = m_commonData.m_namePrefix + file + outPutType;
                }
                usxFilePath = System.IO.Path.GetDirectoryName(usxFilePath) + "\\" + file;
            }


            #endregion
            //导出usx文件
            m_usxWriter.CreateUsxFile(usxFilePath, 
                freeFileName, 
                m_usxData, 
                m_offsetInfo,
                listap,
                m_commonData.BigNumX,
                m_commonData.BigNumY,
                m_commonData.BigNumZ);

        }


        /// <summary>  
        /// 根据属性导出文件命名规则，生成导出文件名  
        /// </summary>  
        /// <param name="id"></param>  
        /// <param name="namingRule"></param>  
        /// <param name="nameSeparator"></param>  
        /// <param name="nameWords"></param>  
        /// <returns></returns>  
        private string CreateUsxFileName(string id, List<string> namingRule, string nameSeparator, List<string> nameWords)
        {
            //获取属性名称特征码对应的值
            List<string> propNames = RevitExporter._04_Data.PropertyLevel.LevelName;
            string fileFullName = id;

            //属性为空-属性级别不相等-命名规则为空
            if (nameWords.Count != propNames.Count || namingRule.Count == 0)
                return fileFullName;

            //获取完整的命名单词列表
            List<string> wordLst = new List<string>();
            foreach (var ruleUnit in namingRule)
            {
                //得到当前规则配置方式下最后一个单词列表
                int wordIndx = RevitExporter._04_Data.PropertyLevel.LevelName.IndexOf(ruleUnit);
                // A rule entry that is not in LevelName gives IndexOf = −1, and the indexer then
                // throws; that exception is caught in OnElementEnd.
                string nameWord = nameWords[wordIndx];
                if (string.IsNullOrEmpty(nameWord))
                    nameWord = "null";

                wordLst.Add(nameWord);
            }

            if (string.IsNullOrEmpty(nameSeparator))
                nameSeparator = "_";

            // For example, with LevelName [L1, L2, L3], words ["Floor", "", "Wall"] and rule [L3,
            // L2], the name is "Wall_null".
            fileFullName = string.Join(nameSeparator, wordLst.ToArray());
            return fileFullName;
        }

        private string RenameUsxFile(string path, string name)
        {
            // Counts existing .usx files that start with the name: "W.usx" alone gives "W1.usx",
            // and "W2.usx" alone gives "W3.usx". The directory must exist, or GetFiles throws.
            string fileFullPath = Path.Combine(path, name + ".usx");
            int maxIndex = -1;
            DirectoryInfo theFolder = new DirectoryInfo(path);
            FileInfo[] fileLst = theFolder.GetFiles();
            foreach (var file in fileLst)
            {
                //查找完全匹配项目   匹配字符个数
                if (String.Compare(file.Name, 0, name, 0, name.Length) == 0 && file.Extension == ".usx")
                {
                    //如果大于原字符个数，则计数
                    if (file.Name.Length > name.Length + 4)//计数匹配原始文件名的数量
                    {
                        //得到带后缀的部分除去文件名主体，得到计数差值
                        string strSn = Path.GetFileNameWithoutExtension(file.FullName).Substring(name.Length);
                        int sn;
                        if (int.TryParse(strSn, out sn))
                        {
                            maxIndex = maxIndex < sn ? sn : maxIndex;
                        }

                    }
                    else if (file.Name.Length == name.Length + 4)//以前保存过一个文件
                    {
                        maxIndex = 0;
                    }

                }
            }
            //文件名.usx
            if (maxIndex != -1)
            {
                fileFullPath = Path.Combine(path, name + (maxIndex + 1).ToString() + ".usx");
            }
            return fileFullPath;
        }
        #endregion


        /// <summary>
        /// 判断当前构件是否已经导出,true未导出,false为已导出
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private bool IsElementUnique(Element element)
        {
            if (null == element)
                return false;

            int nTris = m_usxData.m_meshTriangles.Count;
            int nPts = m_usxData.m_points.Count;

            //依据构件包围盒中心点，如果存在同种构件，则位置坐标都相同
            if (nTris == 0 || nPts == 0)
                return false;

            STVector centerPoint = GetCenter(m_usxData.m_points);

            // Centers are compared only against elements of the same type; for example, a second
            // instance of the same type whose center is within 0.001 of an earlier one is treated
            // as a duplicate.
            if (m_allUniqueElement.Keys.Contains(element.GetTypeId()))
            {
                if (isNeighbourhood(centerPoint, m_allUniqueElement[element.GetTypeId()]))
                {
                    return false;
                }
            }
            else
            {
                m_allUniqueElement.Add(element.GetTypeId(), new List<STVector>());
            }

            m_allUniqueElement[element.GetTypeId()].Add(centerPoint);
            // The key includes the name prefix, and the recorded centers go to ShpWriter in
            // OnViewEnd.
            var elementKey = m_commonData.m_namePrefix + element.Id.ToString();
            //获取中心点

            m_allElementCenterPts[elementKey] = centerPoint;


            return true;
        }

        private RevitExporter._04_Data.STVector GetCenter(List<RevitExporter._04_Data.STVector> surPoints)
        {
            STVector center = new STVector(0, 0, 0);
            double xmin = double.PositiveInfinity;
            double ymin = double.PositiveInfinity;
            double zmin = double.PositiveInfinity;
            double xmax = double.NegativeInfinity;
            double ymax = double.NegativeInfinity;
            double zmax = double.NegativeInfinity;
            foreach (STVector p in surPoints)
            {
                var x = p.X;
                var y = p.Y;
                var z = p.Z;
                xmin = (x < xmin) ? x : xmin;
                xmax = (x > xmax) ? x : xmax;
                zmin = (z < zmin) ? z : zmin;
                zmax = (z > zmax) ? z : zmax;
                ymin = (y < ymin) ? y : ymin;
                ymax = (y > ymax) ? y : ymax;
            }
           // Bounding-box midpoint, with Y taken from the z range and Z from the y range; for
           // example, points (0, 0, 0) and (2, 4, 6) give (1, 3, 2). An empty list would give NaN,
           // but IsElementUnique returns before that can happen.
           center.X=(xmax + xmin) * 0.5;
            center.Y = (zmax + zmin) * 0.5;
            center.Z = (ymax + ymin) * 0.5;
            return center;
        }

        /// <summary>  
        /// 判断新进入的值是否在范围内  
        /// </summary>  
        /// <param name="tPoint"></param>  
        /// <param name="ptLst"></param>  
        /// <returns></returns>  
        private bool isNeighbourhood(RevitExporter._04_Data.STVector tPoint, List<RevitExporter._04_Data.STVector> ptLst)
        {
            foreach (var pt in ptLst)
            {
                double dis = 0.0;
                // Euclidean distance, returning true at the first stored center closer than 0.001.
                dis = Math.Sqrt(Math.Pow((pt.X - tPoint.X), 2) + Math.Pow((pt.Y - tPoint.Y), 2) + Math.Pow((pt.Z - tPoint.Z), 2));

                if (dis < 0.001)
                    return true;
            }
            return false;
        }
    }
}
