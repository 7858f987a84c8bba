/*
 * Holds the export settings as shared data objects. CommonData keeps the list of CategoryInfo
 * entries, plus the naming, colour, path and offset options. Each CategoryInfo holds its
 * parameters (ParamInfo), colours and texture mappings. IsExport and GetTexturePath search the
 * category list by name, and only categories flagged for export count.
 * CategoryInfo.AddMaterialInfo is where texture paths and colours gathered from materials get
 * recorded for later mapping.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace RevitExporter._04_Data
{
    /// <summary>
    /// 控制模式导出数据属性
    /// </summary>
    public class HideProp
    {
        /// <summary>
        /// The dictionary is created here so callers can add entries without a null check.
        /// </summary>
        public HideProp()
        {
            list = new Dictionary<string, string>();
        }
        public string Id { get; set; }

        /// <summary>
        /// 类型描述
        /// </summary>
        public string CatName { get; set; }

        public Dictionary<string, string> list { get; set; }
    }
    /// <summary>
    /// 公共数据类，主要进行工程通用的设置
    /// </summary>
    public class CommonData
    {
        /// <summary>
        /// Categories are appended without a duplicate check. Two entries with the same name are
        /// both searched by IsExport and GetTexturePath.
        /// </summary>
        public bool AddCategoryInfo(CategoryInfo info)
        {
            m_categoryInfo.Add(info);
            return true;
        }

        public List<HideProp> lstp = new List<HideProp>();

        /// <summary>
        /// Called with only a category name, it returns true if any enabled category with that name
        /// exists. Called with a parameter name, it also needs that parameter to be flagged for
        /// export in one of those categories. The search continues through later duplicates before
        /// giving up.
        /// </summary>
        public bool IsExport(string categoryName, string paramName = "非法")
        {
            foreach (CategoryInfo catInfo in m_categoryInfo)
            {
                if (catInfo.m_name != categoryName || catInfo.m_isUSXExport != true)
                {
                    continue;
                }
                if (paramName == "非法")
                {
                    return true;
                }
                if (HasParameter(catInfo, paramName))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Matches by exact name, and the parameter must also have m_isExport set. An unflagged
        /// parameter counts as absent.
        /// </summary>
        private bool HasParameter(CategoryInfo catInfo, String paramName)
        {
            foreach (ParamInfo e in catInfo.m_paramNameLst)
            {
                if (e.m_name == paramName && e.m_isExport == true )
                    return true;
            }

            return false;
        }
        //返回贴图的路径，优先配置路径，如果没有配置选用Revit的默认路径
        public string GetTexturePath(string categoryName, string surPath)
        {
            // If no category overrides it, the source path comes back unchanged.
            string desPath = surPath;
            foreach (CategoryInfo catInfo in m_categoryInfo)
            {
                if (catInfo.m_name != categoryName || catInfo.m_isUSXExport != true)
                {
                    continue;
                }

                // AddMaterialInfo seeds each key with its own path as the value, so an unedited
                // entry maps a path to itself. An entry cleared to empty is skipped, and the
                // search moves on to the next category with the same name.
                if (catInfo.m_textureSet.ContainsKey(surPath))
                {
                    if (String.IsNullOrEmpty(catInfo.m_textureSet[surPath]))
                    {
                        continue;
                    }
                    desPath = catInfo.m_textureSet[surPath];
                    break;
                }

            }
            return desPath;
        }
        public EXPORT_TYPE m_exportType = EXPORT_TYPE.TYPE_INVALID;

        public EXPORT_FILE_TYPE m_exportFileType = EXPORT_FILE_TYPE.FILE_INVALID;

        /// <summary>
        /// This list is what IsExport and GetTexturePath scan, in insertion order. The first
        /// matching category whose texture entry is non-empty wins.
        /// </summary>
        public List<CategoryInfo> m_categoryInfo = new List<CategoryInfo>();

        public List<string> m_propClasses = new List<string>();

        public List<PropAssembly> m_propAssemblySet = new List<PropAssembly>();

        public string m_nameSeparator = @"_";

        public List<string> m_namingRule = new List<string>();
        public Dictionary<string, int> dicpublicprop = new Dictionary<string, int>();

        public Dictionary<string, Dictionary<string, string>> dicpublicValue = new Dictionary<string, Dictionary<string, string>>();

        public Dictionary<string, Dictionary<string, string>> dicUserSelectProp = new Dictionary<string, Dictionary<string, string>>();

        public List<string> selectLst = new List<string>();
        public bool m_isColour = false;
        public bool m_isProjPolygon = false;

        public string m_exportPath = String.Empty;

        /// <summary>
        /// Static, so this element list is shared by every CommonData instance rather than held per
        /// export.
        /// </summary>
        public static List<Element> m_elementSet = new List<Element>();
        public Dictionary<string, string> m_invalidPropNameSet = new Dictionary<string, string>();

        public Dictionary<System.Drawing.Color, System.Drawing.Color> m_oldColorAndNewColor = new Dictionary<System.Drawing.Color, System.Drawing.Color>();

        public Dictionary<string, string> m_exportFilePath = new Dictionary<string, string>();

        public Dictionary<string, EXPORT_FILE_INFO> m_exportFileInfo = new Dictionary<string, EXPORT_FILE_INFO>();

        public string m_namePrefix = "";



        public bool IsCustomAngle = false;
        /// <summary>
        /// 基准点角度
        /// </summary>
        public double basePointAngle = 0;

        /// <summary>
        /// Three separate coordinate fields, each starting at zero.
        /// </summary>
        public double BigNumX = 0, BigNumY = 0, BigNumZ = 0;
    }

    /// <summary>
    /// 分类属性信息结构体
    /// </summary>
    public class ParamInfo
    {
        /// <summary>
        /// Defaults to false, so a new parameter is not exported until it is flagged, for example
        /// by SetAllExported.
        /// </summary>
        public bool m_isExport;

        public string m_name;
        public ParamInfo(string nameStr = "未定义", bool isExport = false)
        {
            m_name = nameStr;
            m_isExport = isExport;
        }
    }

    /// <summary>
    /// 构件分类信息结构体，该结构体会再GUI中进行显示
    /// </summary>
    public class CategoryInfo
    {
        public string m_name;       //栏目名称
        public bool m_isUSXExport;  //是否导出该构件
        public bool m_isPropertyExport;//是否导出该构件属性
        public List<ParamInfo> m_paramNameLst;   //属性列表
        public List<System.Drawing.Color> m_colorLst;         //颜色列表
        public Dictionary<string, string> m_textureSet; //贴图文件集合,材质名称为key,材质贴图路径value

        public CategoryInfo(string nameStr = "未定义")
        {
            m_name = nameStr;
            m_isUSXExport = false;
            m_isPropertyExport = false;
            m_paramNameLst = new List<ParamInfo>();
            m_paramNameLst.Clear();
            m_colorLst = new List<System.Drawing.Color>();
            m_textureSet = new Dictionary<string, string>();
        }

        /// <summary>
        /// Duplicate names are ignored. A new name is added with export off, and the order of first
        /// insertion is kept.
        /// </summary>
        public void AddParamInfo(string paramName)
        {
            foreach (ParamInfo param in m_paramNameLst)
            {
                if (param.m_name == paramName)
                {
                    return;
                }
            }
            m_paramNameLst.Add(new ParamInfo(paramName, false));
        }

        /// <summary>
        /// A material without a texture path adds its colour to the colour list, at most once per
        /// distinct colour. A material with a texture adds the path as both key and value, so
        /// GetTexturePath returns it unchanged until the value is edited.
        /// </summary>
        public void AddMaterialInfo(MATERIAL_ASSET_INFO matInfo)
        {
            string texturePath = matInfo.filePath;
            if (String.IsNullOrEmpty(texturePath))
            {
                if (!m_colorLst.Contains(matInfo.color))
                {
                    m_colorLst.Add(matInfo.color);
                }
                return;
            }
            if (!m_textureSet.ContainsKey(texturePath))
            {
                m_textureSet.Add(texturePath, texturePath);
            }
            return;
        }

        //检查是否有导出的属性
        public bool HasExportItem()
        {
            //先检查分类属性
            if (m_isUSXExport) return true;

            //再检查构件属性
            foreach (ParamInfo param in m_paramNameLst)
            {
                if (param.m_isExport) return true;
            }
            return false;
        }
        /// <summary>
        /// ParamInfo is a class, so setting the flag on the item read from the list updates the
        /// stored entry in place.
        /// </summary>
        public void SetAllExported()
        {
            m_isUSXExport = true;
            int paramCount = m_paramNameLst.Count;
            for (int i = 0; i < paramCount; i++)
            {
                ParamInfo paramInfo = m_paramNameLst[i];
                paramInfo.m_isExport = true;
            }
        }
    }

    /// <summary>
    /// 属性装配结构体，这个结构体用于PropAssembly函数
    /// 每个结构中保存了要装配到的属性队列和被装配的属性队列
    /// 这两个队列里的元素具有顺序的一一对应关系，如果在被装配的属性队列中的元素个数小于装配到的属性队列中
    /// 元素的个数，那么会自动把后者的属性视为被装配属性的属性值。
    /// </summary>
    public class PropAssembly
    {
        public List<string> m_surPropWords = new List<string>();   //被装配的属性队列
        public List<string> m_desPropWords = new List<string>();   //装配到的属性队列
        public int m_structureProp = 0;                            //装配成结构属性的标记,0为不是结构属性，1为不带单位的结构属性，2为带单位的结构属性
    }
}
