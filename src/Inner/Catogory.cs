/*
 * Static helpers that remove strings from a list or look for them by value. A null list is ignored
 * on removal and counts as not containing the item.
 */
using System.Collections.Generic;

namespace PririRo.Inner
{
    /// <summary>
    /// 字符串列表的辅助方法（按字符串内容比较）
    /// </summary>
    internal class Catogory
    {
        // 移除列表中所有与 item 相同的字符串
        internal static void RemoveStringItem(List<string> list, string item)
        {
            if (list == null) return;
            // string.Equals treats two nulls as equal, so a null item removes every null entry.
            list.RemoveAll(s => string.Equals(s, item));
        }

        // 列表中是否有与 item 相同的字符串
        internal static bool ContainsStringItem(List<string> list, string item)
        {
            if (list == null) return false;
            return list.Exists(s => string.Equals(s, item));
        }
    }
}
