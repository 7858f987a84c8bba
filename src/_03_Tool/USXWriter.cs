/*
 * Writes one element's mesh to a text file in the DirectX .x layout. CreateUsxFile creates or
 * overwrites the target and writes the fixed template header. It then opens a Mesh block, fills it
 * through WriteLocationData and then WriteMaterialData, and closes it. Appliques whose element id
 * matches are gathered once and passed to both writers. Each one adds four vertices, four texture
 * coordinates, two faces and one material after the element's own data. WriteLocationData first
 * calls CalculateConvertBase, which may store a rounded coordinate base in the shared OffsetInfo,
 * and later calls with the same OffsetInfo reuse it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using RevitExporter._04_Data;
using System.Linq;

namespace RevitExporter._03_Tool
{
    /// <summary>
    /// Keeps no fields. Everything arrives as parameters, except that CalculateConvertBase writes
    /// its result back into the caller's OffsetInfo.
    /// </summary>
    class USXWriter
    {
        /// <summary>
        /// pyX, pyY and pyZ are subtracted from the written x, height and y components
        /// respectively. id is compared with each applique's EleId as text.
        /// </summary>
        public void CreateUsxFile(string exportPath,string id, RevitExporter._04_Data.UsxData usxData, OffsetInfo offsetInfo, List<applique> appliques,double pyX,double pyY,double pyZ)
        {
            // FileMode.Create truncates an existing file. If a later step throws, the using blocks
            // still close the stream, and the file keeps whatever was written up to that point.
            using (FileStream fStream = new FileStream(exportPath, FileMode.Create))
            using (StreamWriter sWriter = new StreamWriter(fStream))
            {
                CreateUsxHeader(sWriter);
                List<applique> listap = new List<applique>();
                // This Mesh block is closed only by the final brace written after the material
                // data, so both helpers write their sections inside it.
                sWriter.WriteLine("Mesh mesh_"+id+ " {");
                foreach (applique app in appliques)
                {
                    // Matching is by string form, so the two ids must print identically. Duplicate
                    // appliques are all kept, and each one produces its own quad and material.
                    if (app.EleId.ToString().Equals(id))
                    {
                        listap.Add(app);
                    }
                }
                //将贴图复制到和usx文件所在的路径一致
                if (listap != null && listap.Count > 0)
                {
                    foreach (applique ap in listap)
                    {
                        // The texture is copied beside the output file under its own file name.
                        // The copy is skipped when a file of that name already exists there,
                        // whatever its content. The material block later refers to it by that bare
                        // name. File.Copy throws if the source is missing, which ends the export.
                        if (!File.Exists(Path.GetDirectoryName(exportPath) + "\\" + Path.GetFileName(ap.TexturePath)))
                        {
                            File.Copy(ap.TexturePath, Path.GetDirectoryName(exportPath) + "\\" + Path.GetFileName(ap.TexturePath));
                        }
                    }
                }
                // Location data must come before material data, because the material list assigns
                // materials to faces in the order the faces were written.
                WriteLocationData(sWriter, usxData, offsetInfo,listap,pyX,pyY,pyZ);
                WriteMaterialData(sWriter, usxData, listap);
                sWriter.WriteLine("}");
            }
        }

        /// <summary>
        /// 创建USX文件的标准头
        /// </summary>
        /// <param name="sw"></param>
        private void CreateUsxHeader(StreamWriter sw)
        {
            // Declares every template used later in the file. The content is constant and does not
            // depend on any input.
            sw.WriteLine("xof 0303txt 0032");
            sw.WriteLine("template Vector {");
            sw.WriteLine("  <3d82ab5e-62da-11cf-ab39-0020af71e433>");
            sw.WriteLine("  FLOAT x;");
            sw.WriteLine("  FLOAT y;");
            sw.WriteLine("  FLOAT z;");
            sw.WriteLine("}");
            sw.WriteLine();

            sw.WriteLine("template MeshFace {");
            sw.WriteLine("  <3d82ab5f-62da-11cf-ab39-0020af71e433>");
            sw.WriteLine("  DWORD nFaceVertexIndices;");
            sw.WriteLine("  array DWORD faceVertexIndices[nFaceVertexIndices];");
            sw.WriteLine("}");
            sw.WriteLine();

            sw.WriteLine("template Mesh {");
            sw.WriteLine("  <3d82ab44-62da-11cf-ab39-0020af71e433>");
            sw.WriteLine("  DWORD nVertices;");
            sw.WriteLine("  array Vector vertices[nVertices];");
            sw.WriteLine("  DWORD nFaces;");
            sw.WriteLine("  array MeshFace faces[nFaces];");
            sw.WriteLine("  [...]");
            sw.WriteLine("}");
            sw.WriteLine();

            sw.WriteLine("template Coords2d {");
            sw.WriteLine("  <f6f23f44-7686-11cf-8f52-0040333594a3>");
            sw.WriteLine("  FLOAT u;");
            sw.WriteLine("  FLOAT v;");
            sw.WriteLine("}");
            sw.WriteLine();

            sw.WriteLine("template MeshTextureCoords {");
            sw.WriteLine("  <f6f23f40-7686-11cf-8f52-0040333594a3>");
            sw.WriteLine("  DWORD nTextureCoords;");
            sw.WriteLine("  array Coords2d textureCoords[nTextureCoords];");
            sw.WriteLine("}");
            sw.WriteLine();

            sw.WriteLine("template ColorRGBA {");
            sw.WriteLine("  <35ff44e0-6c7c-11cf-8f52-0040333594a3>");
            sw.WriteLine("  FLOAT red;");
            sw.WriteLine("  FLOAT green;");
            sw.WriteLine("  FLOAT blue;");
            sw.WriteLine("  FLOAT alpha;");
            sw.WriteLine("}");
            sw.WriteLine();

            sw.WriteLine("template ColorRGB {");
            sw.WriteLine("  <d3e16e81-7835-11cf-8f52-0040333594a3>");
            sw.WriteLine("  FLOAT red;");
            sw.WriteLine("  FLOAT green;");
            sw.WriteLine("  FLOAT blue;");
            sw.WriteLine("}");
            sw.WriteLine();

            sw.WriteLine("template Material {");
            // The Material template id is held in a variable because MeshMaterialList below must
            // name the same id as its allowed child type.
            string tempStr = "3d82ab4d-62da-11cf-ab39-0020af71e433";
            sw.WriteLine("  <" + tempStr + ">");
            sw.WriteLine("  ColorRGBA faceColor;");
            sw.WriteLine("  FLOAT power;");
            sw.WriteLine("  ColorRGB specularColor;");
            sw.WriteLine("  ColorRGB emissiveColor;");
            sw.WriteLine("  [...]");
            sw.WriteLine("}");
            sw.WriteLine();

            sw.WriteLine("template MeshMaterialList {");
            sw.WriteLine("  <f6f23f42-7686-11cf-8f52-0040333594a3>");
            sw.WriteLine("  DWORD nMaterials;");
            sw.WriteLine("  DWORD nFaceIndexes;");
            sw.WriteLine("  array DWORD faceIndexes[nFaceIndexes];");
            sw.WriteLine("  [Material <" + tempStr + ">]");
            sw.WriteLine("}");
            sw.WriteLine();

            sw.WriteLine("template TextureFilename {");
            sw.WriteLine("  <a42790e1-7810-11cf-8f52-0040333594a3>");
            sw.WriteLine("  STRING filename;");
            sw.WriteLine("}");
            sw.WriteLine();
        }

        /// <summary>
        /// 写入网格点集和三角形数据
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="usxData"></param>
        /// <param name="offsetInfo"></param>
        private void WriteLocationData(StreamWriter sw, RevitExporter._04_Data.UsxData usxData, OffsetInfo offsetInfo,List<applique> listap,double pyx,double pyy,double pyz)
        {
            // Must run before the factors are read below, because it may replace the -1
            // placeholders in offsetInfo.m_converFactor with a computed base.
            CalculateConvertBase(usxData, offsetInfo);

            double projOffsetZ = offsetInfo.m_projOffset.aBias;
            double fileOffsetX = offsetInfo.m_fileOffset.xBias;
            double fileOffsetY = offsetInfo.m_fileOffset.yBias;
            double converFactorX = offsetInfo.m_converFactor.xBase;
            double converFactorY = offsetInfo.m_converFactor.yBase;
            // Math.Cos and Math.Sin take radians, so aBias acts as a rotation angle in radians
            // about the vertical axis.
            double cosa = Math.Cos(projOffsetZ);
            double sina = Math.Sin(projOffsetZ);

            int triangleCount = usxData.m_meshTriangles.Count;
            int pointCount = usxData.m_points.Count;

            int listapcount;
            if (listap != null && listap.Count > 0)
            {
                listapcount = listap.Count;
                // Vertex count. Each applique adds four corner points, so 100 mesh points and 2
                // appliques give 108.
                sw.WriteLine("{0};", pointCount + 4 * listapcount);
            }
            else
            {
                sw.WriteLine("{0};", pointCount);
            }
            // Vertices are separated by ',' and the very last one ends with ';;'. This index marks
            // where that terminator goes, or where the applique corners are inserted before it.
            // Applique corners are only written during the iteration for this last mesh point.
            int lastpointindex = pointCount-1;
            for (int i = 0; i < pointCount; i++)
            {
                //换算网格顶点为UTM坐标
                double tempx = usxData.m_points[i].X + fileOffsetX;
                double tempy = usxData.m_points[i].Y + fileOffsetY;
                // The file-shifted point is rotated by the angle, converted from feet to metres,
                // and has the base subtracted. For example, with an angle of π/2 the point (1, 0)
                // becomes (0, 1) before scaling.
                double newx = (tempx * cosa - tempy * sina) * CustomExporterContext.FT_TO_METER - converFactorX;
                double newy = (tempx * sina + tempy * cosa) * CustomExporterContext.FT_TO_METER - converFactorY;
                double newz = usxData.m_points[i].Z * CustomExporterContext.FT_TO_METER;

                if (i == lastpointindex)
                {
                    if (listap != null && listap.Count > 0)
                    {
                        // Components are written in the order x, height, y. The base subtracted
                        // above is added back here, so the written x is the rotated metre value
                        // plus projOffset.xBias minus pyx. The last mesh point ends with ',' in
                        // this case because applique corners follow it.
                        sw.WriteLine("{0:f4};{1:f4};{2:f4};,", newx + offsetInfo.m_projOffset.xBias + offsetInfo.m_converFactor.xBase-pyx,
                                                               newz + offsetInfo.m_projOffset.zBias-pyz,
                                                               newy + offsetInfo.m_converFactor.yBase + offsetInfo.m_projOffset.yBias-pyy);
                        // Each applique's linepoint[0] to linepoint[3] go through the same
                        // transform as the mesh points and are appended in that order. Applique k
                        // therefore occupies vertex indices pointCount + 4k through pointCount +
                        // 4k + 3.
                        for (int k = 0; k < listap.Count; k++)
                        {

                            // Only the fourth corner of the last applique carries the ';;'
                            // terminator. Apart from that, both branches produce the same
                            // coordinate values.
                            if (k == listap.Count - 1)
                            {
                                double tempx0 = listap[k].linepoint[0].X + fileOffsetX;
                                double tempy0 = listap[k].linepoint[0].Y + fileOffsetY;
                                double newx0 = (tempx0 * cosa - tempy0 * sina) * CustomExporterContext.FT_TO_METER - converFactorX;
                                double newy0 = (tempx0 * sina + tempy0 * cosa) * CustomExporterContext.FT_TO_METER - converFactorY;
                                double newz0 = listap[k].linepoint[0].Z * CustomExporterContext.FT_TO_METER;
                                sw.WriteLine("{0:f4};{1:f4};{2:f4};,", newx0 + offsetInfo.m_projOffset.xBias + offsetInfo.m_converFactor.xBase - pyx,
                                                                       newz0 + offsetInfo.m_projOffset.zBias - pyz,
                                                                       newy0 + offsetInfo.m_converFactor.yBase + offsetInfo.m_projOffset.yBias - pyy);

                                double tempx1 = listap[k].linepoint[1].X + fileOffsetX;
                                double tempy1 = listap[k].linepoint[1].Y + fileOffsetY;
                                double newx1 = (tempx1 * cosa - tempy1 * sina) * CustomExporterContext.FT_TO_METER - converFactorX;
                                double newy1 = (tempx1 * sina + tempy1 * cosa) * CustomExporterContext.FT_TO_METER - converFactorY;
                                double newz1 = listap[k].linepoint[1].Z * CustomExporterContext.FT_TO_METER + offsetInfo.m_projOffset.zBias;
                                sw.WriteLine("{0:f4};{1:f4};{2:f4};,", newx1 + offsetInfo.m_projOffset.xBias + offsetInfo.m_converFactor.xBase - pyx,
                                                                       newz1 - pyz,
                                                                       newy1 + offsetInfo.m_converFactor.yBase + offsetInfo.m_projOffset.yBias - pyy);

                                double tempx2 = listap[k].linepoint[2].X + fileOffsetX;
                                double tempy2 = listap[k].linepoint[2].Y + fileOffsetY;
                                double newx2 = (tempx2 * cosa - tempy2 * sina) * CustomExporterContext.FT_TO_METER - converFactorX;
                                double newy2 = (tempx2 * sina + tempy2 * cosa) * CustomExporterContext.FT_TO_METER - converFactorY;
                                double newz2 = listap[k].linepoint[2].Z * CustomExporterContext.FT_TO_METER;
                                sw.WriteLine("{0:f4};{1:f4};{2:f4};,", newx2 + offsetInfo.m_projOffset.xBias + offsetInfo.m_converFactor.xBase - pyx,
                                                                       newz2 + offsetInfo.m_projOffset.zBias - pyz,
                                                                       newy2 + offsetInfo.m_converFactor.yBase + offsetInfo.m_projOffset.yBias - pyy);

                                double tempx3 = listap[k].linepoint[3].X + fileOffsetX;
                                double tempy3 = listap[k].linepoint[3].Y + fileOffsetY;
                                double newx3 = (tempx3 * cosa - tempy3 * sina) * CustomExporterContext.FT_TO_METER - converFactorX;
                                double newy3 = (tempx3 * sina + tempy3 * cosa) * CustomExporterContext.FT_TO_METER - converFactorY;
                                double newz3 = listap[k].linepoint[3].Z * CustomExporterContext.FT_TO_METER;
                                sw.WriteLine("{0:f4};{1:f4};{2:f4};;", newx3 + offsetInfo.m_projOffset.xBias + offsetInfo.m_converFactor.xBase - pyx,
                                                                       newz3 + offsetInfo.m_projOffset.zBias - pyz,
                                                                       newy3 + offsetInfo.m_converFactor.yBase + offsetInfo.m_projOffset.yBias - pyy);
                            }
                            else
                            {
                                double tempx0 = listap[k].linepoint[0].X + fileOffsetX;
                                double tempy0 = listap[k].linepoint[0].Y + fileOffsetY;
                                double newx0 = (tempx0 * cosa - tempy0 * sina) * CustomExporterContext.FT_TO_METER - converFactorX;
                                double newy0 = (tempx0 * sina + tempy0 * cosa) * CustomExporterContext.FT_TO_METER - converFactorY;
                                double newz0 = listap[k].linepoint[0].Z * CustomExporterContext.FT_TO_METER;
                                sw.WriteLine("{0:f4};{1:f4};{2:f4};,", newx0 + offsetInfo.m_projOffset.xBias + offsetInfo.m_converFactor.xBase - pyx,
                                                                       newz0 + offsetInfo.m_projOffset.zBias - pyz,
                                                                       newy0 + offsetInfo.m_converFactor.yBase + offsetInfo.m_projOffset.yBias - pyy);

                                double tempx1 = listap[k].linepoint[1].X + fileOffsetX;
                                double tempy1 = listap[k].linepoint[1].Y + fileOffsetY;
                                double newx1 = (tempx1 * cosa - tempy1 * sina) * CustomExporterContext.FT_TO_METER - converFactorX;
                                double newy1 = (tempx1 * sina + tempy1 * cosa) * CustomExporterContext.FT_TO_METER - converFactorY;
                                double newz1 = listap[k].linepoint[1].Z * CustomExporterContext.FT_TO_METER;
                                sw.WriteLine("{0:f4};{1:f4};{2:f4};,", newx1 + offsetInfo.m_projOffset.xBias + offsetInfo.m_converFactor.xBase - pyx,
                                                                       newz1 + offsetInfo.m_projOffset.zBias - pyz,
                                                                       newy1 + offsetInfo.m_converFactor.yBase + offsetInfo.m_projOffset.yBias - pyy);

                                double tempx2 = listap[k].linepoint[2].X + fileOffsetX;
                                double tempy2 = listap[k].linepoint[2].Y + fileOffsetY;
                                double newx2 = (tempx2 * cosa - tempy2 * sina) * CustomExporterContext.FT_TO_METER - converFactorX;
                                double newy2 = (tempx2 * sina + tempy2 * cosa) * CustomExporterContext.FT_TO_METER - converFactorY;
                                double newz2 = listap[k].linepoint[2].Z * CustomExporterContext.FT_TO_METER;
                                sw.WriteLine("{0:f4};{1:f4};{2:f4};,", newx2 + offsetInfo.m_projOffset.xBias + offsetInfo.m_converFactor.xBase - pyx,
                                                                       newz2 + offsetInfo.m_projOffset.zBias - pyz,
                                                                       newy2 + offsetInfo.m_converFactor.yBase + offsetInfo.m_projOffset.yBias - pyy);

                                double tempx3 = listap[k].linepoint[3].X + fileOffsetX;
                                double tempy3 = listap[k].linepoint[3].Y + fileOffsetY;
                                double newx3 = (tempx3 * cosa - tempy3 * sina) * CustomExporterContext.FT_TO_METER - converFactorX ;
                                double newy3 = (tempx3 * sina + tempy3 * cosa) * CustomExporterContext.FT_TO_METER - converFactorY;
                                double newz3 = listap[k].linepoint[3].Z * CustomExporterContext.FT_TO_METER;
                                sw.WriteLine("{0:f4};{1:f4};{2:f4};,", newx3 + offsetInfo.m_projOffset.xBias + offsetInfo.m_converFactor.xBase - pyx,
                                                                       newz3 + offsetInfo.m_projOffset.zBias - pyz,
                                                                       newy3 + offsetInfo.m_converFactor.yBase + offsetInfo.m_projOffset.yBias - pyy);
                            }
                        }
                    }
                    else
                    {
                        // Without appliques, the last mesh point closes the vertex array directly.
                        sw.WriteLine("{0:f4};{1:f4};{2:f4};;", newx + offsetInfo.m_projOffset.xBias + offsetInfo.m_converFactor.xBase-pyx,
                                                               newz + offsetInfo.m_projOffset.zBias-pyz,
                                                              newy + offsetInfo.m_converFactor.yBase + offsetInfo.m_projOffset.yBias-pyy);
                    }
                }
                else
                {
                    sw.WriteLine("{0:f4};{1:f4};{2:f4};,", newx + offsetInfo.m_projOffset.xBias + offsetInfo.m_converFactor.xBase-pyx,
                                                           newz + offsetInfo.m_projOffset.zBias-pyz,
                                                           newy + offsetInfo.m_converFactor.yBase + offsetInfo.m_projOffset.yBias-pyy);
                }
            }

            int listpcount;
            if (listap != null && listap.Count > 0)
            {
                listpcount = listap.Count;
                // Face count. There are two triangles per applique quad, so 50 mesh triangles and
                // 2 appliques give 54.
                sw.WriteLine("{0};", triangleCount + 2 * listpcount);
            }
            else
            {
                sw.WriteLine("{0};", triangleCount);
            }
            int lasttriangleindex = triangleCount - 1;
            for (int i = 0; i < triangleCount; i++)
            {
                List<STVector> meshVertice = usxData.m_meshTriangles[i].MeshVerticeList;
                // An entry with fewer than three vertices would make the [2] index fail, so it is
                // skipped and writes no line.
                if (meshVertice.Count < 3)
                {
                    continue;
                }
                if (i == lasttriangleindex)
                {
                    if (listap != null && listap.Count > 0)
                    {
                        // Vertex indices are written in reverse order (2, 1, 0), which flips each
                        // triangle's winding relative to the source list.
                        sw.WriteLine("{0};{1},{2},{3};,", 3, meshVertice[2].Index, meshVertice[1].Index, meshVertice[0].Index);
                        for (int l = 0;l<listap.Count;l++)
                        {
                            if (listap.Count - 1 == l)
                            {
                                // With lastpointindex = pointCount - 1, applique l's corners are
                                // lastpointindex + 4l + 1 through + 4. For example, with 100
                                // points, applique 0 gives faces (100, 102, 103) and (103, 101,
                                // 100), which cover corners 0, 2, 3 and 3, 1, 0.
                                sw.WriteLine("{0};{1},{2},{3};,", 3, lastpointindex+4*l + 1, lastpointindex + 4 * l + 3, lastpointindex + 4 * l + 4 );
                                sw.WriteLine("{0};{1},{2},{3};;", 3, lastpointindex + 4*l + 4, lastpointindex + 4 * l + 2, lastpointindex + 4 * l + 1);
                               
                            }
                            else
                            {
                                sw.WriteLine("{0};{1},{2},{3};,", 3, lastpointindex + 4 * l + 1, lastpointindex + 4 * l + 3, lastpointindex + 4 * l + 4);
                                sw.WriteLine("{0};{1},{2},{3};,", 3, lastpointindex + 4 * l + 4, lastpointindex + 4 * l + 2, lastpointindex + 4 * l + 1);
                            }
                        }
                    }
                    else
                    {
                        sw.WriteLine("{0};{1},{2},{3};;", 3, meshVertice[2].Index, meshVertice[1].Index, meshVertice[0].Index);
                    }
                }
                else
                {
                    sw.WriteLine("{0};{1},{2},{3};,", 3, meshVertice[2].Index, meshVertice[1].Index, meshVertice[0].Index);
                }
            }

            // Texture coordinates are listed one per vertex, in the same order as the vertex
            // array, so this count must equal the vertex count written above.
            sw.WriteLine("MeshTextureCoords tc0{");
            int lisptcount;
            int lasttpindex = pointCount - 1 ;
            if (listap != null && listap.Count > 0)
            {
                lisptcount = listap.Count;
                sw.WriteLine("{0};", pointCount + 4 * lisptcount);
            }
            else
            {
                sw.WriteLine("{0};", pointCount);
            }
            for (int i = 0; i < pointCount; i++)
            {
                if (i == lasttpindex)
                {
                    if (listap != null && listap.Count > 0)
                    {
                        sw.WriteLine("{0:f6};{1:f6};,", usxData.m_points[i].U, usxData.m_points[i].V);
                        for (int j = 0;j< listap.Count;j++)
                        {
                            if (j == listap.Count-1)
                            {
                                // Applique corners 0 to 3 get UV (0,0), (0,1), (1,0) and (1,1), so
                                // the texture image is stretched once across each quad.
                                sw.WriteLine("{0:f6};{1:f6};,", 0, 0);
                                sw.WriteLine("{0:f6};{1:f6};,", 0, 1);
                                sw.WriteLine("{0:f6};{1:f6};,", 1, 0);
                                sw.WriteLine("{0:f6};{1:f6};;", 1, 1);
                            }
                            else
                            {
                                sw.WriteLine("{0:f6};{1:f6};,", 0, 0);
                                sw.WriteLine("{0:f6};{1:f6};,", 0, 1);
                                sw.WriteLine("{0:f6};{1:f6};,", 1, 0);
                                sw.WriteLine("{0:f6};{1:f6};,", 1, 1);
                            }
                        }
                    }
                    else
                    {
                        sw.WriteLine("{0:f6};{1:f6};;", usxData.m_points[i].U, usxData.m_points[i].V);
                    }
                }
                else
                {
                    sw.WriteLine("{0:f6};{1:f6};,", usxData.m_points[i].U, usxData.m_points[i].V);
                }
            }
            // Closes the texture-coordinate block only. The Mesh block stays open for the material
            // list.
            sw.WriteLine("}");
        }

        /// <summary>
        /// 写入材质数据
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="usxData"></param>
        private void WriteMaterialData(StreamWriter sw, RevitExporter._04_Data.UsxData usxData,List<applique> listap)
        {
            // The material list maps each face, in the order the faces were written, to the index
            // of a Material block written after it.
            int materialNum = usxData.m_materials.MaterialList.Count;
            sw.WriteLine("MeshMaterialList mtls {");
            if (listap != null && listap.Count > 0)
            {
                int countap = listap.Count;
                // When the element has no materials, one default material is still written. The
                // count is therefore at least one, plus one material per applique.
                sw.WriteLine("{0};", materialNum == 0 ? 1 + countap : materialNum + countap);
            }
            else
            {
                sw.WriteLine("{0};", materialNum == 0 ? 1 : materialNum);
            }


            int materialIndexNum = usxData.m_materials.MeshMaterialList.Count;
            if (listap != null && listap.Count > 0)
            {
                int countap = listap.Count;
                // One entry per face: the mesh faces plus two per applique, matching the face
                // count written by WriteLocationData.
                sw.WriteLine("{0};", materialIndexNum + 2 * countap);
            }
            else
            {
                sw.WriteLine("{0};", materialIndexNum);
            }

           
            int lastindex = materialIndexNum - 1;
            for (int i = 0; i < materialIndexNum; i++)
            {
                if (i == lastindex)
                {
                    if (listap != null && listap.Count > 0)
                    {
                        // A null per-face entry maps that face to material 0.
                        if (usxData.m_materials.MeshMaterialList[i] == null)
                        {
                            sw.WriteLine("0,");
                        }
                        else
                        {
                            sw.WriteLine(usxData.m_materials.MeshMaterialList[i].m_index.ToString() + ",");
                        }
                        // Both faces of applique j share one material. Its index is j + 1 when the
                        // last per-face entry is null, and materialNum + j otherwise. For example,
                        // 3 materials and 2 appliques give 3,3 then 4,4. With no materials, the
                        // default sits at 0 and the appliques use 1 and 2.
                        for (int j = 0; j < listap.Count; j++)
                        {
                            if (j == listap.Count - 1)
                            {
                                if (usxData.m_materials.MeshMaterialList[i] == null)
                                {
                                    sw.WriteLine(j + 1 + ",");
                                    sw.WriteLine(j + 1 + ";");
                                }
                                else
                                {
                                    if (usxData.m_materials.MeshMaterialList[i] == null)
                                    {
                                        sw.WriteLine(j + 1 + ",");
                                        sw.WriteLine(j + 1 + ";");
                                    }
                                    else
                                    {
                                        sw.WriteLine((materialNum + j).ToString() + ",");
                                        sw.WriteLine((materialNum + j).ToString() + ";");
                                    }
                                }
                            }
                            else
                            {
                                if (usxData.m_materials.MeshMaterialList[i] == null)
                                {
                                    sw.WriteLine(j + 1 + ",");
                                    sw.WriteLine(j + 1 + ",");
                                }
                                else
                                {
                                    sw.WriteLine((materialNum + j).ToString() + ",");
                                    sw.WriteLine((materialNum + j).ToString() + ",");
                                }
                            }
                        }
                    }
                    else
                    {
                        if (usxData.m_materials.MeshMaterialList[i] == null)
                        {
                            sw.WriteLine("0;");
                        }
                        else
                        {
                            sw.WriteLine(usxData.m_materials.MeshMaterialList[i].m_index.ToString() + ";");
                        }
                    }
                }
                else
                {
                    if (usxData.m_materials.MeshMaterialList[i] == null)
                    {
                        sw.WriteLine("0,");
                    }
                    else
                    {
                        sw.WriteLine(usxData.m_materials.MeshMaterialList[i].m_index.ToString() + ",");
                    }
                }
            }

            // Material blocks are written in index order: the element's own materials first, then
            // one per applique. This order is what makes materialNum + j above point at the right
            // block.
            if (materialNum > 0)
            {
                for (int i = 0; i < materialNum; i++)
                {
                    sw.Write("\n");
                    sw.WriteLine("Material Material__" + usxData.m_materials.MaterialList[i].m_id + " {");
                    // Colour channels stored as 0 to 255 are scaled to 0 to 1; for example 255
                    // gives 1.000000 and 127 gives 0.498039. Alpha is fixed at 1.
                    sw.WriteLine("  {0:f6};{1:f6};{2:f6};{3:f6};;", usxData.m_materials.MaterialList[i].m_color.Red / 255.0, usxData.m_materials.MaterialList[i].m_color.Green / 255.0,
                                                                         usxData.m_materials.MaterialList[i].m_color.Blue / 255.0, 1.0);
                    // Power takes the material's shininess. Specular is fixed at 0.9 grey and
                    // emissive at black for every material.
                    sw.WriteLine("  {0:f6};", usxData.m_materials.MaterialList[i].m_shininess);
                    sw.WriteLine("  0.900000; 0.900000; 0.900000;;");
                    sw.WriteLine("  0.000000; 0.000000; 0.000000;;");
                    sw.WriteLine("  TextureFilename Diffuse {");
                    string textureName = "";
                    // Only the file name goes into the texture reference, so dir\a.png is written
                    // as a.png. The texture file must therefore sit beside the output file.
                    int index = usxData.m_materials.MaterialList[i].m_exportFileName.LastIndexOf('\\');
                    if (index != -1)
                    {
                        textureName = Path.GetFileName(usxData.m_materials.MaterialList[i].m_exportFileName);
                    }
                    else
                    {
                        textureName = usxData.m_materials.MaterialList[i].m_exportFileName;
                    }
                    sw.WriteLine("      \"{0}\";", textureName);
                    sw.WriteLine("  }");
                    sw.WriteLine("}");
                }

                //创建公路材质球的数据字段
                if (listap != null && listap.Count > 0)
                {
                    // Every applique material uses the same block name and a fixed grey colour
                    // with power 10. They differ only in texture name, which matches the file
                    // copied by CreateUsxFile.
                    foreach (applique a in listap)
                    {
                        sw.Write("\n");
                        sw.WriteLine("Material Material__DefaultSTMaterial {");
                        sw.WriteLine("  {0:f6};{1:f6};{2:f6};{3:f6};;", 127.0/255.0, 127.0/255.0, 127.0/255.0, 1.0);
                        sw.WriteLine("  10.000000;");
                        sw.WriteLine("  0.900000; 0.900000; 0.900000;;");
                        sw.WriteLine("  0.000000; 0.000000; 0.000000;;");
                        sw.WriteLine("  TextureFilename Diffuse {");

                        string textureName = Path.GetFileName(a.TexturePath);
                        sw.WriteLine("      \"" + textureName + "\";");
                        sw.WriteLine("  }");
                        sw.WriteLine("}");
                    }
                }
            }
            else
            {
                // With no element materials, the default material fills index 0 using the texture
                // named by m_defaultMaterial. This keeps the count of one written above consistent
                // with the blocks.
                sw.Write("\n");
                sw.WriteLine("Material Material__DefaultSTMaterial {");
                sw.WriteLine("  {0:f6};{1:f6};{2:f6};{3:f6};;", 127.0 / 255.0, 127.0 / 255.0, 127.0 / 255.0, 1.0);
                sw.WriteLine("  10.000000;");
                sw.WriteLine("  0.900000; 0.900000; 0.900000;;");
                sw.WriteLine("  0.000000; 0.000000; 0.000000;;");
                sw.WriteLine("  TextureFilename Diffuse {");

                string textureName = "";
                int index = usxData.m_defaultMaterial.LastIndexOf('\\');
                if (index != -1)
                {
                    textureName = Path.GetFileName(usxData.m_defaultMaterial);
                }
                else
                {
                    textureName = usxData.m_defaultMaterial;
                }
                sw.WriteLine("      \"" + textureName + "\";");
                sw.WriteLine("  }");
                sw.WriteLine("}");

                //创建公路材质球的数据字段
                if (listap != null && listap.Count > 0)
                {
                    foreach (applique a in listap)
                    {
                        sw.Write("\n");
                        sw.WriteLine("Material Material__DefaultSTMaterial {");
                        sw.WriteLine("  {0:f6};{1:f6};{2:f6};{3:f6};;", 127.0 / 255.0, 127.0 / 255.0, 127.0 / 255.0, 1.0);
                        sw.WriteLine("  10.000000;");
                        sw.WriteLine("  0.900000; 0.900000; 0.900000;;");
                        sw.WriteLine("  0.000000; 0.000000; 0.000000;;");
                        sw.WriteLine("  TextureFilename Diffuse {");

                        textureName = Path.GetFileName(a.TexturePath);
                        sw.WriteLine("      \"" + textureName + "\";");
                        sw.WriteLine("  }");
                        sw.WriteLine("}");
                    }
                }
            }
            // Closes the MeshMaterialList block. The caller then closes the Mesh block.
            sw.WriteLine("}");
        }

        /// <summary>
        /// 计算USX文件的数据转换基值
        /// </summary>
        /// <param name="usxData"></param>
        /// <param name="offsetInfo"></param>
        private void CalculateConvertBase(RevitExporter._04_Data.UsxData usxData, OffsetInfo offsetInfo)
        {
            double RProjectInfo_XConvertFactor = offsetInfo.m_converFactor.xBase;
            double RProjectInfo_YConvertFactor = offsetInfo.m_converFactor.yBase;
            double RProjectInfo_AngleOffset = offsetInfo.m_projOffset.aBias;
            double RFileInfo_X = offsetInfo.m_fileOffset.xBias;
            double RFileInfo_Y = offsetInfo.m_fileOffset.yBias;
            // A value of -1 in both factors means no base has been computed yet. If either factor
            // holds another value, the stored bases are used as they are, so a base is computed
            // once per OffsetInfo and then shared by later files.
            if (RProjectInfo_XConvertFactor != -1 || RProjectInfo_YConvertFactor != -1)
            {
                return;
            }

            //考虑到项目信息的XY偏移值都比较大，而网格点集的XYZ数值比较小，在使用XYZ的UTM显示互转时会引起
            //一定的误差，因此需要计算出一个基数，把两者的数据范围调整得比较一致，这样才能保证当网格点XYZ都
            //取整时候能保持精度
            double tmpX = ((Math.Cos(RProjectInfo_AngleOffset) * (usxData.m_points[0].X + RFileInfo_X) - (usxData.m_points[0].Y + RFileInfo_Y) * Math.Sin(RProjectInfo_AngleOffset)));
            tmpX *= CustomExporterContext.FT_TO_METER;//feet to m
            // Needs at least one point, because an empty m_points list throws when index 0 is
            // read. Convert.ToInt32 rounds to the nearest integer, with ties going to even, and
            // throws OverflowException outside the int range.
            int RProjectInfo_XConvertBase = Convert.ToInt32(tmpX);
            // Values above 10000 are cut down to a multiple of 10000. For example, 523456.7 m
            // rounds to 523457 and becomes 520000. Values from 9001 to 10000 become 10000, and
            // anything lower leaves the factor at -1.
            if (RProjectInfo_XConvertBase > 10000)
            {
                RProjectInfo_XConvertBase = (RProjectInfo_XConvertBase / 10000) * 10000;
                offsetInfo.m_converFactor.xBase = RProjectInfo_XConvertBase;
            }
            else if (RProjectInfo_XConvertBase > 9000)
            {
                offsetInfo.m_converFactor.xBase = 10000;
            }

            // Same steps as for x, using the y row of the rotation on the first point.
            double tmpY = ((usxData.m_points[0].X + RFileInfo_X) * Math.Sin(RProjectInfo_AngleOffset) + Math.Cos(RProjectInfo_AngleOffset) * (usxData.m_points[0].Y + RFileInfo_Y));
            tmpY *= CustomExporterContext.FT_TO_METER;//feet to m
            int RProjectInfo_YConvertBase = Convert.ToInt32(tmpY);
            if (RProjectInfo_YConvertBase > 10000)
            {
                RProjectInfo_YConvertBase = (RProjectInfo_YConvertBase / 10000) * 10000;
                offsetInfo.m_converFactor.yBase = RProjectInfo_YConvertBase;
            }
            else if (RProjectInfo_YConvertBase > 9000)
            {
                offsetInfo.m_converFactor.yBase = 10000;
            }

            // A factor still equal to -1 becomes 0, so small coordinates are written without a
            // base. Once both factors leave -1, the early return above skips recomputation on
            // later calls with this OffsetInfo.
            offsetInfo.m_converFactor.xBase = Math.Abs(offsetInfo.m_converFactor.xBase - -1.0d) == 0.0d ? 0 : offsetInfo.m_converFactor.xBase;
            offsetInfo.m_converFactor.yBase = Math.Abs(offsetInfo.m_converFactor.yBase - -1.0d) == 0.0d ? 0 : offsetInfo.m_converFactor.yBase;
        }
    }
}
