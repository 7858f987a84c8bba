/*
 * Holds an owner id, element id, texture path and list of line points for one item. The point list
 * is created in the constructor, so it is empty but never null at the start.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RevitExporter
{
    public class applique
    {
        public applique()
        {
            linepoint = new List<XYZ>();
        }
        /// <summary>
        /// 父集族CatId
        /// </summary>
        public int OwnerId { get; set; }
        /// <summary>
        /// 族ID
        /// </summary>
        public int EleId { get; set; }
        public List<XYZ> linepoint { get; set; }
        /// <summary>
        /// 贴图路径
        /// </summary>
        public string TexturePath { get; set; }
    }
}
