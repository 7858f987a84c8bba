/*
 * Holds the texture and appearance settings gathered for one material: its element id, image file
 * path, colour, repeat flag, rotation angle, offsets and UV scales.
 */
using Autodesk.Revit.DB;
using System.Drawing;
using Color = System.Drawing.Color;

namespace RevitExporter
{
    public struct MATERIAL_ASSET_INFO
    {
        public ElementId materialId;
        public string filePath;
        public Color color;
        public bool isRepeated;
        public double angle;

        public double xReal;
        public double yReal;
        public double uScale;
        public double vScale;

        /// <summary>
        /// A default-constructed struct has zero scales and an empty colour, so call this first to
        /// get unit scales and opaque white.
        /// </summary>
        public void init()
        {
            materialId = ElementId.InvalidElementId;
            filePath = string.Empty;
            isRepeated = false;
            angle = 0;
            xReal = 0;
            yReal = 0;
            uScale = 1.0;
            vScale = 1.0;
            color = Color.FromArgb(255, 255, 255, 255);
        }
    }
}
