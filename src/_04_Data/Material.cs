/*
 * Keeps track of the materials met during an export. Materials holds a list of distinct
 * MaterialInfo entries, keyed by element id, and a current material. Add either registers a new
 * material or reselects one already known, and sets it as current. PropertyLevel is a static name
 * list shared across the process.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace RevitExporter._04_Data
{
    /// <summary>
    /// 材质信息结构体
    /// </summary>
    class MaterialInfo
    {
        public ElementId m_id = ElementId.InvalidElementId;                               //材质ID
        public String m_exportFileName = String.Empty;                      //导出的贴图文件名
        public Autodesk.Revit.DB.Color m_color = new Autodesk.Revit.DB.Color((byte)255, (byte)255, (byte)255);//材质的颜色
        /// <summary>
        /// Starts at 10 for every new entry unless a caller sets it.
        /// </summary>
        public int m_shininess = 10;//材质的反光率
        public int m_index = 0;                                             //材质索引 从0开始
        public double angle = 0;
    };

    /// <summary>
    /// 材质管理器
    /// </summary>
    class Materials
    {
        public MaterialInfo CurrentMaterial
        {
            get
            {
                return m_currentMaterial;
            }
            set
            {
                m_currentMaterial = value;
            }
        }
        public List<MaterialInfo> MaterialList
        {
            get
            {
                return m_materialObjs;
            }
        }
        public List<MaterialInfo> MeshMaterialList
        {
            get
            {
                return m_meshMaterials;
            }
        }

        private MaterialInfo m_currentMaterial = null;
        private List<MaterialInfo> m_materialObjs = new List<MaterialInfo>();
        private List<MaterialInfo> m_meshMaterials = new List<MaterialInfo>();


        /// <summary>
        /// False when there is no current material, and always false for the invalid id, even if
        /// the current entry also carries it.
        /// </summary>
        public bool IsCurrent(ElementId matId)
        {
            if (m_currentMaterial == null)
            {
                return false;
            }

            return ((m_currentMaterial.m_id == matId) && (matId != ElementId.InvalidElementId));
        }

        /// <summary>
        /// Returns true only when a new material is stored. Its index equals its position in the
        /// list, so the first gets 0 and the next gets 1.
        /// </summary>
        public bool Add(MaterialInfo material)
        {
            if (material.m_id == ElementId.InvalidElementId)
            {
                // An invalid id creates a fresh current entry that is not added to the list. With
                // three stored materials it gets index 2, the last stored index. With none it gets
                // 0.
                m_currentMaterial = new MaterialInfo();
                m_currentMaterial.m_index = (m_materialObjs.Count == 0) ? 0 : (m_materialObjs.Count - 1);
                return false;
            }

            foreach (MaterialInfo info in m_materialObjs)
            {
                // A known id reselects the stored entry, so the passed-in object is dropped and
                // the stored index is reused.
                if (info.m_id == material.m_id)
                {
                    m_currentMaterial = info;
                    return false;
                }
            }

            material.m_index = m_materialObjs.Count;
            m_currentMaterial = material;
            m_materialObjs.Add(material);

            return true;
        }
        public void ResetCurrent()
        {
            m_currentMaterial = null;
        }
    };


    static class PropertyLevel
    {
        /// <summary>
        /// Static, so every reader in the process sees and changes the same list.
        /// </summary>
        public static List<String> LevelName = new List<String>();
    }

}
