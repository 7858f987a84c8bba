/*
 * Collects the points, triangles and materials of one export pass. ClearExportData resets them so
 * the same object can be reused for the next pass.
 */
using System.Collections.Generic;

namespace RevitExporter._04_Data
{
    class UsxData
    {
        public List<STVector> m_points = new List<STVector>();                               //点列表

        public List<MeshVertices> m_meshTriangles = new List<MeshVertices>();
        public Materials m_materials = new Materials();

        public string m_defaultMaterial = string.Empty;

        /// <summary>
        /// 清空导出数据
        /// </summary>
        public void ClearExportData()
        {
            m_points.Clear();
            m_meshTriangles.Clear();
            // A new Materials object restarts material indexes at 0. Code still holding the old
            // object keeps the old list.
            m_materials = new Materials();
            m_materials.ResetCurrent();
        }
    };
}
