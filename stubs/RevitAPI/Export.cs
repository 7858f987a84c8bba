// Stand-in for Revit's API (Autodesk.Revit.DB custom export): Revit is the host program and can't be had here.
// CustomExporter walks a view's elements and hands their meshes to an IExportContext, in the order Revit does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum RenderNodeAction { Proceed, Skip }

    public interface IExportContext
    {
        bool Start();
        void Finish();
        bool IsCanceled();
        RenderNodeAction OnViewBegin(ViewNode node);
        void OnViewEnd(ElementId elementId);
        RenderNodeAction OnElementBegin(ElementId elementId);
        void OnElementEnd(ElementId elementId);
        RenderNodeAction OnInstanceBegin(InstanceNode node);
        void OnInstanceEnd(InstanceNode node);
        RenderNodeAction OnLinkBegin(LinkNode node);
        void OnLinkEnd(LinkNode node);
        RenderNodeAction OnFaceBegin(FaceNode node);
        void OnFaceEnd(FaceNode node);
        void OnRPC(RPCNode node);
        void OnLight(LightNode node);
        void OnMaterial(MaterialNode node);
        void OnPolymesh(PolymeshTopology node);
    }

    public class RenderNode
    {
    }

    public class ViewNode : RenderNode
    {
    }

    public class FaceNode : RenderNode
    {
    }

    public class RPCNode : RenderNode
    {
    }

    public class LightNode : RenderNode
    {
    }

    public class InstanceNode : RenderNode
    {
        private readonly Transform m_transform;

        internal InstanceNode(Transform transform) { m_transform = transform; }

        public Transform GetTransform() { return m_transform; }
    }

    public class LinkNode : RenderNode
    {
        private readonly Document m_document;
        private readonly Transform m_transform;

        internal LinkNode(Document document, Transform transform) { m_document = document; m_transform = transform; }

        public Document GetDocument() { return m_document; }
        public Transform GetTransform() { return m_transform; }
    }

    public class MaterialNode : RenderNode
    {
        private readonly Material m_material;

        internal MaterialNode(Document document, ElementId materialId)
        {
            MaterialId = materialId;
            m_material = document.GetElement(materialId) as Material;
        }

        public ElementId MaterialId { get; }
        public Color Color { get { return m_material != null ? m_material.Color : new Color(127, 127, 127); } }
        /// <summary>0 (opaque) to 1.</summary>
        public double Transparency { get { return m_material != null ? m_material.Transparency / 100.0 : 0; } }
        /// <summary>
        /// Always false here, and GetAppearanceOverride always gives null. In Revit an overridden
        /// appearance is reported here and is read from GetAppearanceOverride instead of
        /// GetAppearance.
        /// </summary>
        public bool HasOverriddenAppearance { get { return false; } }

        public Visual.Asset GetAppearance()
        {
            AppearanceAssetElement asset = m_material == null ? null : m_material.Document.GetElement(m_material.AppearanceAssetId) as AppearanceAssetElement;
            return asset == null ? null : asset.GetRenderingAsset();
        }

        public Visual.Asset GetAppearanceOverride() { return null; }
    }

    public class PolymeshFacet
    {
        internal PolymeshFacet(int v1, int v2, int v3) { V1 = v1; V2 = v2; V3 = v3; }

        public int V1 { get; }
        public int V2 { get; }
        public int V3 { get; }
    }

    /// <summary>One face's triangles. UVs are the mesh's own, else the points projected on the face's plane (feet).</summary>
    public class PolymeshTopology
    {
        private readonly Mesh m_mesh;
        private readonly XYZ m_normal;

        internal PolymeshTopology(Mesh mesh)
        {
            m_mesh = mesh;
            MeshTriangle first = mesh.get_Triangle(0);
            m_normal = (first.get_Vertex(1) - first.get_Vertex(0)).CrossProduct(first.get_Vertex(2) - first.get_Vertex(0)).Normalize();
        }

        public int NumberOfPoints { get { return m_mesh.Vertices.Count; } }
        public int NumberOfFacets { get { return m_mesh.NumTriangles; } }
        public int NumberOfUVs { get { return NumberOfPoints; } }

        public IList<XYZ> GetPoints() { return m_mesh.Vertices.ToList(); }

        public IList<PolymeshFacet> GetFacets()
        {
            return Enumerable.Range(0, NumberOfFacets)
                .Select(i => new PolymeshFacet(m_mesh.Indices[3 * i], m_mesh.Indices[3 * i + 1], m_mesh.Indices[3 * i + 2])).ToList();
        }

        /// <summary>
        /// The index is ignored: every call gives the one normal of the first triangle, so all
        /// points share it. Revit gives a normal per point, facet or polymesh, as its
        /// DistributionOfNormals says.
        /// </summary>
        public XYZ GetNormal(int index) { return m_normal; }

        public IList<UV> GetUVs()
        {
            if (m_mesh.UVs != null)
                return m_mesh.UVs.ToList();
            XYZ xAxis = Math.Abs(m_normal.Z) < 0.9 ? XYZ.BasisZ.CrossProduct(m_normal).Normalize() : XYZ.BasisX;
            XYZ yAxis = m_normal.CrossProduct(xAxis);
            return m_mesh.Vertices.Select(p => new UV(p.DotProduct(xAxis), p.DotProduct(yAxis))).ToList();
        }
    }

    /// <summary>Walks a 3D view: the elements that have geometry, in id order, then each linked model's.</summary>
    public class CustomExporter : IDisposable
    {
        private readonly Document m_document;
        private readonly IExportContext m_context;

        public CustomExporter(Document document, IExportContext context)
        {
            m_document = document; m_context = context;
        }

        /// <summary>
        /// Never read here, so no curves or points are reported. ShouldStopOnError only decides
        /// whether an element's exception is rethrown or skipped.
        /// </summary>
        public bool IncludeGeometricObjects { get; set; }
        public bool ShouldStopOnError { get; set; }

        /// <summary>
        /// Unlike Revit's walk, this one never calls OnFaceBegin, OnFaceEnd, OnRPC or OnLight. The
        /// view serves only as the id passed to OnViewEnd.
        /// </summary>
        public void Export(View3D view)
        {
            if (!m_context.Start())
                return;
            if (m_context.OnViewBegin(new ViewNode()) == RenderNodeAction.Proceed)
            {
                bool go = ExportElements(m_document);
                foreach (LinkNode link in m_document.Links)
                {
                    if (!go || m_context.OnLinkBegin(link) == RenderNodeAction.Skip)
                        continue;
                    go = ExportElements(link.GetDocument());
                    m_context.OnLinkEnd(link);
                }
            }
            m_context.OnViewEnd(view.Id);
            m_context.Finish();
        }

        private bool ExportElements(Document document)
        {
            foreach (Element element in document.Elements.Where(e => e.get_Geometry(null) != null).ToList())
            {
                if (m_context.IsCanceled())
                    return false;
                try
                {
                    ExportElement(document, element);
                }
                catch (Exception)
                {
                    if (ShouldStopOnError)
                        throw;
                }
            }
            return true;
        }

        private void ExportElement(Document document, Element element)
        {
            if (m_context.OnElementBegin(element.Id) == RenderNodeAction.Skip)
                return;
            FamilyInstance instance = element as FamilyInstance;
            InstanceNode instanceNode = instance == null ? null : new InstanceNode(instance.GetTransform());
            if (instanceNode == null || m_context.OnInstanceBegin(instanceNode) == RenderNodeAction.Proceed)
            {
                foreach (Mesh mesh in element.Meshes)
                {
                    m_context.OnMaterial(new MaterialNode(document, mesh.MaterialElementId));
                    m_context.OnPolymesh(new PolymeshTopology(mesh));
                }
                if (instanceNode != null)
                    m_context.OnInstanceEnd(instanceNode);
            }
            m_context.OnElementEnd(element.Id);
        }

        /// <summary>
        /// An empty body here; Revit's exporter frees its native resources on Dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
