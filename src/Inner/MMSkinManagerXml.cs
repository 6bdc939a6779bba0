/*
 * Part of MMSkinManager that loads the skin list from an XML file in the program folder. Each Skin
 * element under the root gives one MMSkinModel. The id and name come from attributes, and each
 * color comes from a child element of the same name, converted by ColorHx16toRGB.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using PririRo.Common;

namespace PririRo.Inner
{
    partial class MMSkinManager
    {
        /// <summary>
        /// 从程序目录下的皮肤XML文件读取皮肤集合，颜色为"#AARRGGBB"
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns></returns>
        internal List<MMSkinModel> GetSkinModelFromXml(string fileName)
        {
            var list = new List<MMSkinModel>();
            // Resolved against the application base folder, not the current directory.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            foreach (XElement e in XDocument.Load(path).Root.Elements("Skin"))
            {
                MMSkinModel skin = new MMSkinModel();
                // The int cast throws if the id attribute is missing or not a number; the string
                // casts give null for a missing name or color element.
                skin.id = (int)e.Attribute("id");
                skin.name = (string)e.Attribute("name");
                skin.pageBackColor = ColorHx16toRGB((string)e.Element("pageBackColor"));
                skin.rootContentColor = ColorHx16toRGB((string)e.Element("rootContentColor"));
                skin.rootBorderColor = ColorHx16toRGB((string)e.Element("rootBorderColor"));
                skin.rootTextColor = ColorHx16toRGB((string)e.Element("rootTextColor"));
                skin.mainContentColor = ColorHx16toRGB((string)e.Element("mainContentColor"));
                skin.mainBorderColor = ColorHx16toRGB((string)e.Element("mainBorderColor"));
                skin.mainTextColor = ColorHx16toRGB((string)e.Element("mainTextColor"));
                skin.normalContentColor = ColorHx16toRGB((string)e.Element("normalContentColor"));
                skin.normalBorderColor = ColorHx16toRGB((string)e.Element("normalBorderColor"));
                skin.normalTextColor = ColorHx16toRGB((string)e.Element("normalTextColor"));
                skin.lineColor = ColorHx16toRGB((string)e.Element("lineColor"));
                // The list keeps the file's order.
                list.Add(skin);
            }
            return list;
        }
    }
}
