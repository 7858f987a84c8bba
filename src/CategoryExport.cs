/*
 * Implements Revit's custom export callbacks to walk a view's render stream and collect
 * per-element data into shared collections. OnElementBegin resets facet and point counters,
 * OnPolymesh adds to them, and OnElementEnd uses them to pick a branch. An element with no mesh
 * geometry whose type has a "贴花属性" parameter becomes an applique record: four corner points are
 * taken from its curves, shifted against their plane normal and appended to
 * CustomExporterContext.listap. An element with mesh geometry has its type's "注释" text and its
 * instance's "长" value stored in CustomExporterContext dictionaries. Elements that are not left
 * early and have a category go into CommonData.m_elementSet.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RevitExporter._04_Data;

namespace RevitExporter
{
    /// <summary>
    /// The counters hold state from OnElementBegin through OnElementEnd, so they only stay correct
    /// while the exporter calls these methods in that order for each element. IsCanceled returns
    /// m_bCancel, and nothing in this class sets it, so the export runs to the end of the stream.
    /// </summary>
    public class CategoryExport : IExportContext
    {
        //当前文档
        Document m_doc = null;
        UIApplication uiapp = null;
        /// <summary>
        /// Host document. It is kept so m_doc can be put back after a link, and so lookups can fall
        /// back to the host.
        /// </summary>
        Document m_mainDoc = null;
        /// <summary>
        /// Running facet total for the current element; it is zeroed in OnElementBegin.
        /// </summary>
        int m_faceIndex = 0;
        /// <summary>
        /// Running point total for the current element, reset together with m_faceIndex.
        /// </summary>
        int m_pointIndex = 0;     
        bool m_bCancel = false;
        #region 构造函数
        /// <summary>
        /// Both m_doc and m_mainDoc start as the host document. m_doc only changes between
        /// OnLinkBegin and OnLinkEnd.
        /// </summary>
        public CategoryExport(Document doc,UIApplication ui)
        {
            //当前文档
            this.m_doc = doc;
            this.m_mainDoc = doc;
            uiapp = ui;
        }
        #endregion


        /// <summary>
        /// This can run several times for one element, once per mesh, so the values are summed
        /// rather than assigned.
        /// </summary>
        public void OnPolymesh(PolymeshTopology node)
        {
            //统计点和面的数量排查空几何体
            m_faceIndex += node.NumberOfFacets;
            m_pointIndex += node.NumberOfPoints;
        }
        public void OnMaterial(MaterialNode pNode)
        {
            if (m_faceIndex == 0 || m_pointIndex == 0)
            {
                return;
            }       
        }
        /// <summary>
        /// Returning true lets the export start.
        /// </summary>
        public bool Start()
        {
            return true;
        }
        public void Finish()
        { }

        /// <summary>
        /// 是否取消
        /// </summary>
        /// <returns> true or false</returns>
        public bool IsCanceled()
        {
            return m_bCancel;
        }
        public RenderNodeAction OnViewBegin(ViewNode pNode)
        {
            return RenderNodeAction.Proceed;
        }
        public void OnViewEnd(ElementId pNode)
        {}
        /// <summary>
        /// Zeroing both counters here keeps the previous element's totals out of the empty-geometry
        /// test in OnElementEnd.
        /// </summary>
        public RenderNodeAction OnElementBegin(ElementId pNode)
        {
            m_faceIndex = 0;
            m_pointIndex = 0;
            return RenderNodeAction.Proceed;
        }
        /// <summary>
        /// An element whose summed facets or points are zero takes the applique branch; any other
        /// element takes the comment and length branch. Both branches then fall through to add the
        /// element to the shared set, unless they returned early.
        /// </summary>
        public void OnElementEnd(ElementId pNode)
        {
            //当构件无面点
            if (m_faceIndex == 0 || m_pointIndex == 0)
            {
                // This becomes true if any parameter of the element's type is named "贴花属性",
                // whatever its group.
                bool flag = false;
                Element element = m_doc.GetElement(pNode);
                if (element == null)
                {
                    return;
                }
                // ParseProperty fills this with parsed values. The applique code below reads the
                // "说明" and "URL" entries from it.
                Dictionary<string, string> dicp = new Dictionary<string, string>();
                // If the element's type id resolves to no element, the scan is skipped and flag
                // stays false, so no applique is built.
                if (m_doc.GetElement(element.GetTypeId()) != null)
                {
                    foreach (Parameter pType in m_doc.GetElement(element.GetTypeId()).Parameters)
                    {
                        BuiltInParameterGroup builtPType = pType.Definition.ParameterGroup;
                        string defTypeName = pType.Definition.Name;

                        if (defTypeName.Equals("贴花属性"))
                        {
                            flag = true;
                        }

                        if (defTypeName.Equals("URL"))
                        {
                            // Only "URL", "说明" and "注释记号" parameters in the identity data group
                            // are parsed.
                            if (builtPType == BuiltInParameterGroup.PG_IDENTITY_DATA)
                            {
                                CustomExporterContext.ParseProperty(m_doc, pType, ref dicp);
                            }
                        }
                        if (defTypeName.Equals("说明"))
                        {
                            if (builtPType == BuiltInParameterGroup.PG_IDENTITY_DATA)
                            {
                                CustomExporterContext.ParseProperty(m_doc, pType, ref dicp);
                            }
                        }
                        if (defTypeName.Equals("注释记号"))
                        {
                            if (builtPType == BuiltInParameterGroup.PG_IDENTITY_DATA)
                            {
                                CustomExporterContext.ParseProperty(m_doc, pType, ref dicp);
                            }
                        }
                    }
                }

                if (flag)
                {
                    // Appliques are keyed by owning element id, so an element reaching this point
                    // a second time adds no duplicate record.
                    if (!HasApplique(CustomExporterContext.listap, pNode.IntegerValue))
                    {
                        //获取几何信息选项
                        Options options = GeometryOption();                        
                        // Geometry is read with fine detail and references, using the options from
                        // GeometryOption.
                        GeometryElement geomElement = element.get_Geometry(options);                        

                        applique ap = new applique();
                        ap.OwnerId = pNode.IntegerValue;
                        // The "说明" text is converted to an integer and stored as EleId. If it is
                        // empty, the method returns and the element is not added to m_elementSet.
                        if (!string.IsNullOrEmpty(dicp["说明"]))
                        {
                            ap.EleId = Convert.ToInt32(dicp["说明"]);
                        }
                        else
                        {
                            return;
                        }

                        // The "URL" text becomes the texture path. If it is empty, the method also
                        // returns before the element-set step.
                        if (!string.IsNullOrEmpty(dicp["URL"]))
                        {
                            ap.TexturePath = dicp["URL"];
                        }
                        else
                        {
                            return;
                        }                        

                        // Endpoints are collected in curve order with near-duplicates removed, so
                        // a closed four-edge loop yields its four corners.
                        List<XYZ> lstxyz = new List<XYZ>();

                        //寻找四个不同的点
                        foreach (GeometryObject geomObj in geomElement)
                        {
                            // Geometry objects that are not curves add no points.
                            Curve curve = geomObj as Curve;
                            if (null == curve)
                            {
                                continue;
                            }
                            if (!IsExist(lstxyz, curve.GetEndPoint(0)))
                            {
                                lstxyz.Add(curve.GetEndPoint(0));
                            }
                            if (!IsExist(lstxyz, curve.GetEndPoint(1)))
                            {
                                lstxyz.Add(curve.GetEndPoint(1));
                            }
                        }

                        // The plane normal is taken from points 0, 2 and 3. For corners (0,0,0),
                        // (1,0,0), (1,1,0), (0,1,0), points 0, 2 and 3 give (0,0,1).
                        XYZ xyz = FaXiangLiang(lstxyz[0].X, lstxyz[0].Y, lstxyz[0].Z, lstxyz[2].X, lstxyz[2].Y, lstxyz[2].Z, lstxyz[3].X, lstxyz[3].Y, lstxyz[3].Z);

                        // Each corner is moved 0.1 model units against the normal. With normal
                        // (0,0,1), corner (2,3,5) becomes (2,3,4.9).
                        double x = lstxyz[0].X + xyz.X * (-0.1);
                        double y = lstxyz[0].Y + xyz.Y * (-0.1);
                        double z = lstxyz[0].Z + xyz.Z * (-0.1);
                        XYZ xyz1 = new XYZ(x, y, z);
                        ap.linepoint.Add(xyz1);

                        double m1 = lstxyz[1].X + xyz.X * (-0.1);
                        double m2 = lstxyz[1].Y + xyz.Y * (-0.1);
                        double m3 = lstxyz[1].Z + xyz.Z * (-0.1);
                        XYZ xyz2 = new XYZ(m1, m2, m3);
                        ap.linepoint.Add(xyz2);

                        double n1 = lstxyz[2].X + xyz.X * (-0.1);
                        double n2 = lstxyz[2].Y + xyz.Y * (-0.1);
                        double n3 = lstxyz[2].Z + xyz.Z * (-0.1);

                        XYZ xyz3 = new XYZ(n1, n2, n3);
                        ap.linepoint.Add(xyz3);

                        double p1 = lstxyz[3].X + xyz.X * (-0.1);
                        double p2 = lstxyz[3].Y + xyz.Y * (-0.1);
                        double p3 = lstxyz[3].Z + xyz.Z * (-0.1);
                        XYZ xyz4 = new XYZ(p1, p2, p3);
                        ap.linepoint.Add(xyz4);

                        // The record goes into the shared list that HasApplique checks for later
                        // elements.
                        CustomExporterContext.listap.Add(ap);
                    }
                }
            }
            //当构件有面点
            else
            {
                // Mesh branch: it records the type's "注释" text and, the first time only, the
                // instance's "长" value.
                Element element = m_doc.GetElement(pNode);
                if (element == null)
                {
                    return;
                }

                Dictionary<string, string> dicp = new Dictionary<string, string>();

                if (m_doc.GetElement(element.GetTypeId()) != null)
                {
                    foreach (Parameter pType in m_doc.GetElement(element.GetTypeId()).Parameters)
                    {
                        BuiltInParameterGroup builtPType = pType.Definition.ParameterGroup;
                        string defTypeName = pType.Definition.Name;

                        if (defTypeName.Equals("注释"))
                        {
                            // A "注释" parameter counts when it is in either the identity data group
                            // or the geometry group.
                            if (builtPType == BuiltInParameterGroup.PG_IDENTITY_DATA || builtPType == BuiltInParameterGroup.PG_GEOMETRY)
                            {
                                CustomExporterContext.ParseProperty(m_doc, pType, ref dicp);
                                if (!string.IsNullOrEmpty(dicp["注释"]))
                                {
                                    // The first time an id is seen, its comment is added and its
                                    // length is looked up. Later visits only overwrite the
                                    // comment, so the stored length keeps its first value.
                                    if (!CustomExporterContext.commentValues.ContainsKey(pNode.IntegerValue))
                                    {
                                        CustomExporterContext.commentValues.Add(pNode.IntegerValue, dicp["注释"]);
                                        foreach (Parameter pInstance in element.Parameters)
                                        {
                                            BuiltInParameterGroup builtIns = pInstance.Definition.ParameterGroup;
                                            string defInsName = pInstance.Definition.Name;
                                            if (defInsName.Equals("长"))
                                            {
                                                CustomExporterContext.ParseProperty(m_doc, pInstance, ref dicp);
                                                // Only a "长" parameter in the geometry group is
                                                // stored. The break ends the instance scan at the
                                                // first such one, even when its value is empty.
                                                if (builtIns == BuiltInParameterGroup.PG_GEOMETRY)
                                                {
                                                    if (!string.IsNullOrEmpty(dicp["长"]))
                                                    {
                                                        CustomExporterContext.lengthValues.Add(pNode.IntegerValue, Convert.ToDouble(dicp["长"]));
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A repeat visit replaces the stored comment with the
                                        // latest non-empty value.
                                        CustomExporterContext.commentValues[pNode.IntegerValue] = dicp["注释"];
                                    }
                                }
                            }
                        }                        
                    }
                }
            }         

            //获取对应的元素对象
            Element e = m_doc.GetElement(pNode);
            
            //判断是否为空，因为导航刷新到是会出现部分元素为空的情况
            if (e == null && !m_doc.Equals(m_mainDoc))
                e = m_mainDoc.GetElement(pNode);

            // If the element is missing from a linked m_doc, it is looked up again in the host
            // document. Elements still missing, or with no category, are not added to the set.
            if (e != null && e.Category != null)
            {
                //添加到元素集合 
                CommonData.m_elementSet.Add(e);
            }
        }
        /// <summary>
        /// 法向量三角算法
        /// </summary>
        public XYZ FaXiangLiang(double Px1, double Py1, double Pz1, double Px2, double Py2, double Pz2, double Px3, double Py3, double Pz3)
        {
            //向量（A，B，C）
            double A = Py1 * Pz2 + Py2 * Pz3 + Py3 * Pz1 - Py1 * Pz3 - Py2 * Pz1 - Py3 * Pz2;
            // A, B and C are the components of (P2−P1)×(P3−P1), the normal of the plane through
            // the three points. For (0,0,0), (1,0,0), (0,1,0) they come to A=0, B=0, C=1.
            double B = -(Px1 * Pz2 + Px2 * Pz3 + Px3 * Pz1 - Px3 * Pz2 - Px2 * Pz1 - Px1 * Pz3);
            double C = Px1 * Py2 + Px2 * Py3 + Px3 * Py1 - Px1 * Py3 - Px2 * Py1 - Px3 * Py2;
            double D = -(Px1 * Py2 * Pz3 + Px2 * Py3 * Pz1 + Px3 * Py1 * Pz2 - Px1 * Py3 * Pz2 - Px2 * Py1 * Pz3 - Px3 * Py2 * Pz1);

            //平面法向量计算
            double lar = Math.Sqrt(A * A + B * B + C * C);

            //法向量
            XYZ xyz = null;
            // Collinear or repeated points give zero length. In that case a tiny fixed vector is
            // returned instead of dividing by zero.
            if (lar != 0)
            {
                // The normal is scaled to unit length. For example, (0,0,2) becomes (0,0,1).
                xyz = new XYZ(A / lar, B / lar, C / lar);
            }
            else
            {
                xyz = new XYZ(0.0000000001, 0.0000000001, 0.0000000001);
            }

            return xyz;
        }
        /// <summary>
        /// 判断点是否存在
        /// </summary>
        /// <param name="lsxyz">集合</param>
        /// <param name="point">点</param>
        public bool IsExist(List<XYZ> lsxyz, XYZ point)
        {
            bool flag = false;
            foreach (XYZ xyz in lsxyz)
            {
                // Each coordinate is rounded to nine decimals through a formatted string before
                // comparing. For example, 1.0000000001 and 1.0000000004 both become 1.000000000
                // and count as the same point.
                if (Convert.ToDouble(xyz.X.ToString("#0.000000000")) == Convert.ToDouble(point.X.ToString("#0.000000000")) && Convert.ToDouble(xyz.Y.ToString("#0.000000000")) == Convert.ToDouble(point.Y.ToString("#0.000000000")) && Convert.ToDouble(xyz.Z.ToString("#0.000000000")) == Convert.ToDouble(point.Z.ToString("#0.000000000")))
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }
        /// <summary>
        /// 构件去重
        /// </summary>
        /// <param name="lstap">集合</param>
        /// <param name="elId">构件ID</param>
        /// <returns>true or false</returns>
        public bool HasApplique(List<applique> lstap,int elId)
        {
            // Linear scan of the list for a record whose OwnerId matches the element id.
            bool flag = false;
            foreach (applique ap in lstap)
            {
                if (ap.OwnerId == elId)
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }
        /// <summary>
        /// 设置几何信息选项
        /// </summary>
        /// <returns>选项</returns>
        public Autodesk.Revit.DB.Options GeometryOption()
        {
            Autodesk.Revit.DB.Options options = new Autodesk.Revit.DB.Options();
            // References and fine detail are requested so the curve geometry read for appliques
            // has its full detail.
            options.ComputeReferences = true;
            options.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine;
            return options;
        }
        public RenderNodeAction OnInstanceBegin(InstanceNode pNode)
        {
            return RenderNodeAction.Proceed;
        }
        public void OnInstanceEnd(InstanceNode pNode)
        { }
        public RenderNodeAction OnLinkBegin(LinkNode pNode)
        {
            try
            {
                // While inside a link, m_doc points at the linked document, so element and type
                // lookups in OnElementEnd resolve there.
                m_doc = pNode.GetDocument();
                return RenderNodeAction.Proceed;
            }
            catch (Exception e)
            {
                // If the linked document cannot be read, the error is shown and the link's content
                // is skipped.
                MessageBox.Show(e.Message);
                return RenderNodeAction.Skip;
            }
        }
        public void OnLinkEnd(LinkNode pNode)
        {
            // m_doc is restored to the host document so elements after the link are looked up
            // there again.
            m_doc = m_mainDoc;
        }
        public RenderNodeAction OnFaceBegin(FaceNode pNode)
        {
            return RenderNodeAction.Proceed;
        }
        public void OnFaceEnd(FaceNode pNode)
        {
        }
        public void OnRPC(RPCNode node)
        {
        }
        #region 未实现

        public void OnLight(Autodesk.Revit.DB.LightNode pNode)
        {
        }

        #endregion
    }
}
