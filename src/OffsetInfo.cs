/*
 * Groups the numbers used to shift and scale exported coordinates. There is a four-value project
 * offset, a two-value file offset and a pair of conversion bases, held together by OffsetInfo.
 */
namespace RevitExporter
{
    public class OffsetInfo
    {
        /// <summary>
        /// These are public fields, not properties, so calling clear() on them resets the values
        /// stored in this object.
        /// </summary>
        public PROJECT_OFFSET_INFO m_projOffset;
        public FILE_OFFSET_INFO m_fileOffset;
        public CONVER_FACTOR m_converFactor;
    }

    public struct PROJECT_OFFSET_INFO
    {
        public double xBias;
        public double yBias;
        public double zBias;
        public double aBias;

        public void clear()
        {
            xBias = 0;
            yBias = 0;
            zBias = 0;
            aBias = 0;
        }
    }

    public struct FILE_OFFSET_INFO
    {
        public double xBias;
        public double yBias;

        public void clear()
        {
            xBias = 0;
            yBias = 0;
        }
    }

    public struct CONVER_FACTOR
    {
        public double xBase;
        public double yBase;

        /// <summary>
        /// Resets to -1, not to the zero used by the other clear methods.
        /// </summary>
        public void clear()
        {
            xBase = -1;
            yBase = -1;
        }
    }
}
