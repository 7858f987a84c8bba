/*
 * Keeps a stack of composed transforms for nested links and family instances, so points from the
 * innermost level reach outer coordinates through a single transform. Each push stores parent ×
 * child, so popping restores the outer composite without recomputing it. Every push needs a
 * matching pop, and Pop on an empty stack throws InvalidOperationException.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitExporter._03_Tool
{
    /// <summary>
    /// 链接和族实例的变换栈，每次压入的变换嵌套在当前变换之内
    /// </summary>
    class Transformations
    {
        //栈顶为当前的复合变换
        private Stack<Transform> m_transforms = new Stack<Transform>();

        /// <summary>
        /// 压入变换，新的变换作用于当前复合变换之内
        /// </summary>
        /// <param name="transform"></param>
        public void PushTransform(Transform transform)
        {
            if (m_transforms.Count == 0)
            {
                m_transforms.Push(transform);
            }
            else
            {
                // The child applies first, then the parent: for a link moved by (10,0,0) holding
                // an instance moved by (0,5,0), the point (1,1,1) becomes (11,6,1).
                m_transforms.Push(m_transforms.Peek().Multiply(transform));
            }
        }

        /// <summary>
        /// 弹出变换，回到之前的复合变换
        /// </summary>
        public void PopTransform()
        {
            m_transforms.Pop();
        }

        /// <summary>
        /// 清空变换栈
        /// </summary>
        public void ClearTransforms()
        {
            m_transforms.Clear();
        }

        /// <summary>
        /// 用当前复合变换变换点，栈为空时点不变
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public XYZ ApplyTransform(XYZ point)
        {
            if (m_transforms.Count == 0)
            {
                return point;
            }
            return m_transforms.Peek().OfPoint(point);
        }

        /// <summary>
        /// 用当前复合变换变换点集
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public IList<XYZ> ApplyTransform(IList<XYZ> points)
        {
            // Returns a new list in input order and leaves the input unchanged.
            List<XYZ> result = new List<XYZ>(points.Count);
            foreach (XYZ point in points)
            {
                result.Add(ApplyTransform(point));
            }
            return result;
        }
    }
}
