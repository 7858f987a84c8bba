/*
 * Holds one output file name, the property names seen, and a list of string-to-string property
 * dictionaries.
 */
using System;
using System.Collections.Generic;

namespace RevitExporter._04_Data
{
    class ShpData
    {
        public String m_fileName = String.Empty;

        public List<String> m_allKindOfPropName = new List<String>();

        public List<Dictionary<String, String>> m_allPropInfo = new List<Dictionary<String, String>>();
      
    }
}
