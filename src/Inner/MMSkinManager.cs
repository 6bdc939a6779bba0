/*
 * Holds two skin lists loaded once into a lazily created single instance and picks a skin for a
 * map by its layout type and skin index. GetSkinModel always goes through GetInstance, so the
 * lists are loaded before they are read.
 */
using PririRo.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PririRo.Inner
{
    partial class MMSkinManager
    {
        /// <summary>
        /// 常规样式集合
        /// </summary>
        internal List<MMSkinModel> NormalSkins;
        /// <summary>
        /// 经典样式集合
        /// </summary>
        internal List<MMSkinModel> ClassicalSkins;
        private static MMSkinManager mg = null;
        internal static MMSkinManager GetInstance()
        {
            if (mg == null)
            {
                mg = new MMSkinManager();
                // Loading happens only on first creation; later calls reuse the same lists.
                mg.LoadData();
            }
            return mg;
        }

        internal void LoadData()
        {
            string normalFileName = "VerticalSkin_1_0.xml";
            string classicalFileName = "VerticalSkin_1_0.xml";
            NormalSkins = GetSkinModelFromXml(normalFileName);
            ClassicalSkins = GetSkinModelFromXml(classicalFileName);
        }

        /// <summary>
        /// 以#FFFFFF开头的16进制颜色值转System.Drawing.Color
        /// </summary>
        /// <param name="strHxColor"></param>
        /// <returns></returns>
        internal Color ColorHx16toRGB(string strHxColor)
        {
            // The string must hold at least nine characters: a leading character then four hex
            // pairs read as alpha, red, green, blue, so "#FF102030" gives alpha 255, R 16, G 32, B
            // 48. Empty, shorter or non-hex input comes back as opaque black.
            try
            {
                if (strHxColor.Length == 0)
                {
                    return Color.FromArgb(0, 0, 0);
                }
                return Color.FromArgb(
                    Int32.Parse(strHxColor.Substring(1, 2), System.Globalization.NumberStyles.AllowHexSpecifier),
                    Int32.Parse(strHxColor.Substring(3, 2), System.Globalization.NumberStyles.AllowHexSpecifier),
                    Int32.Parse(strHxColor.Substring(5, 2), System.Globalization.NumberStyles.AllowHexSpecifier),
                    Int32.Parse(strHxColor.Substring(7, 2), System.Globalization.NumberStyles.AllowHexSpecifier));
            }
            catch
            {
                return Color.FromArgb(0, 0, 0);
            }
        }
        /// <summary>
        /// 获取一个导图对应的皮肤
        /// </summary>
        /// <param name="mapModel"></param>
        /// <returns></returns>
        internal static MMSkinModel GetSkinModel(MMMapModel mapModel)
        {
            MMSkinManager smg = GetInstance();
            List<MMSkinModel> skins;
            // Classical layouts use ClassicalSkins; every other layout type uses NormalSkins.
            if (mapModel.layoutType == PageLayoutType.Classical)
                skins = smg.ClassicalSkins;
            else
                skins = smg.NormalSkins;
            // An index outside the list falls back to the first skin: with three skins, index 5 or
            // -1 returns skins[0].
            if (mapModel.skinIndex < skins.Count && mapModel.skinIndex >= 0)
            {
                return skins[mapModel.skinIndex];
            }
            return skins[0];
        }
    }
}
