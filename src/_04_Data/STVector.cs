/*
 * A mutable point with position X, Y, Z, texture coordinates U, V and an integer Index, all
 * starting at zero. Constructors fill different subsets from Revit XYZ and UV values or from plain
 * numbers. Subtraction gives the difference of positions only.
 */
using System;
using Autodesk.Revit.DB;

namespace RevitExporter._04_Data
{
    class STVector
    {
        public int Index
        {
            get
            {
                return m_index;
            }
            set
            {
                m_index = value;
            }
        }
        public double X
        {
            get
            {
                return m_x;
            }
            set
            {
                m_x = value;
            }
        }

        public double Y
        {
            get
            {
                return m_y;
            }
            set
            {
                m_y = value;
            }
        }
        public double Z
        {
            get
            {
                return m_z;
            }
            set
            {
                m_z = value;
            }
        }
        public double U
        {
            get
            {
                return m_u;
            }
            set
            {
                m_u = value;
            }
        }
        public double V
        {
            get
            {
                return m_v;
            }
            set
            {
                m_v = value;
            }
        }

        double m_x = 0;
        double m_y = 0;
        double m_z = 0;
        double m_u = 0;
        double m_v = 0;

        int m_index = 0;

        /// <summary>
        /// Index is not copied, so the copy starts with Index 0 whatever the source had.
        /// </summary>
        public STVector(STVector rhs)
        {
            m_x = rhs.X;
            m_y = rhs.Y;
            m_z = rhs.Z;
            m_u = rhs.U;
            m_v = rhs.V;
        }

        public STVector(XYZ xyz)
        {
            m_x = xyz.X;
            m_y = xyz.Y;
            m_z = xyz.Z;
        }
        public STVector(XYZ xyz, UV uv)
        {
            m_x = xyz.X;
            m_y = xyz.Y;
            m_z = xyz.Z;
            m_u = uv.U;
            m_v = uv.V;
        }
        public STVector(double x, double y, double z)
        {
            m_x = x;
            m_y = y;
            m_z = z;
        }
        /// <summary>
        /// Only U and V are set here, so the position stays at the origin.
        /// </summary>
        public STVector(double u, double v)
        {
            m_u = u;
            m_v = v;
        }

        public STVector(double x, double y, double z, double u, double v)
        {
            m_x = x;
            m_y = y;
            m_z = z;
            m_u = u;
            m_v = v;
        }

        /// <summary>
        /// Only X, Y and Z are subtracted. The result has U, V and Index set to 0. For example,
        /// (3,4,5) minus (1,1,1) is (2,3,4).
        /// </summary>
        public static STVector operator -(STVector lhs, STVector rhs)
        {
            STVector result = new STVector(0,0,0);
            result.X = lhs.X - rhs.X;
            result.Y = lhs.Y - rhs.Y;
            result.Z = lhs.Z - rhs.Z;

            return result;
        }
    }
}
