/*
 * Writes one point shapefile per export folder, with one record per component that has a centre
 * and one 254-character text field per property name collected for that folder. Field names come
 * from the rename table where it holds a non-empty name. The field order follows
 * m_allKindOfPropName both when the fields are declared and when each record is filled, so
 * writer.Fields[i] and m_allKindOfPropName[i] always refer to the same property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using RevitExporter._04_Data;

namespace RevitExporter._03_Tool
{
    /// <summary>
    /// 属性shp文件写出，每个导出文件夹一个点shp
    /// </summary>
    class ShpWriter
    {
        /// <summary>
        /// 在每个导出文件夹中生成以文件夹命名的点shp（.shp/.shx/.dbf/.cpg），每个构件一条记录，点位为构件中心
        /// </summary>
        /// <param name="shpData">导出文件夹及其构件属性</param>
        /// <param name="commonData"></param>
        /// <param name="centers">构件中心点（英尺，X、Z为平面坐标），键为m_namePrefix+构件Id</param>
        public void CreateShpFiles(Dictionary<string, ShpData> shpData, CommonData commonData, Dictionary<string, STVector> centers)
        {
            foreach (KeyValuePair<string, ShpData> kv in shpData)
            {
                ShpData data = kv.Value;
                //字段名，超长或含非法字符的属性名使用重命名后的名字
                ShapefileWriterOptions options = new ShapefileWriterOptions(ShapeType.Point);
                options.Encoding = Encoding.GetEncoding("GB2312");
                foreach (string propName in data.m_allKindOfPropName)
                {
                    string fieldName = propName;
                    // A rename that is present but empty falls back to the original name.
                    if (commonData.m_invalidPropNameSet.ContainsKey(propName) && !String.IsNullOrEmpty(commonData.m_invalidPropNameSet[propName]))
                    {
                        fieldName = commonData.m_invalidPropNameSet[propName];
                    }
                    options.AddCharacterField(fieldName, 254);
                }

                // Example: the folder C:\out\QIANG gives C:\out\QIANG\QIANG.shp.
                string shpPath = Path.Combine(kv.Key, Path.GetFileName(kv.Key) + ".shp");
                using (ShapefilePointWriter writer = new ShapefilePointWriter(shpPath, options))
                {
                    foreach (Dictionary<string, string> propInfo in data.m_allPropInfo)
                    {
                        //无中心点的构件（重复构件）不写记录
                        string centerKey = commonData.m_namePrefix + propInfo["Id"];
                        if (!centers.ContainsKey(centerKey))
                        {
                            continue;
                        }
                        STVector center = centers[centerKey];
                        //英尺转米，减去偏移量，与usx顶点一致
                        writer.Geometry = new Point(center.X * CustomExporterContext.FT_TO_METER - commonData.BigNumX, center.Z * CustomExporterContext.FT_TO_METER - commonData.BigNumY);
                        for (int i = 0; i < data.m_allKindOfPropName.Count; i++)
                        {
                            //构件没有的属性为空
                            string value;
                            // TryGetValue sets value to null when the key is absent, and that null
                            // is what gets assigned.
                            propInfo.TryGetValue(data.m_allKindOfPropName[i], out value);
                            writer.Fields[i].Value = value;
                        }
                        writer.Write();
                    }
                }
            }
        }
    }
}
