/*
 * Holds one mesh face as a list of STVector points. The three-point constructor builds a triangle
 * in the order given, and the default one starts empty.
 */
using System.Collections.Generic;

namespace RevitExporter._04_Data
{
    class MeshVertices
    {
        private List<STVector> m_vertices;

        public List<STVector> MeshVerticeList
        {
            get
            {
                return m_vertices;
            }
        }

        public MeshVertices()
        {
            m_vertices = new List<STVector>();
            m_vertices.Clear();
        }

        public MeshVertices(STVector v1, STVector v2, STVector v3)
        {
            m_vertices = new List<STVector>();
            m_vertices.Add(v1);
            m_vertices.Add(v2);
            m_vertices.Add(v3);
        }
    }
}
