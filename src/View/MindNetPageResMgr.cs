/*
 * Tracks the open map pages by map id, so a page can be looked up, added or dropped by that id.
 */
using System.Collections.Generic;

namespace PririRo.View
{
    /// <summary>
    /// 已打开的导图页面，按导图id管理
    /// </summary>
    internal class MindNetPageResMgr
    {
        private Dictionary<string, MindNetPage> _pages = new Dictionary<string, MindNetPage>();

        /// <summary>
        /// 得到导图id对应的页面，没有打开则返回null
        /// </summary>
        internal MindNetPage GetMntPage(string pageId)
        {
            MindNetPage page;
            // The null check is needed because Dictionary throws on a null key, so a null id just
            // gives null.
            if (pageId != null && _pages.TryGetValue(pageId, out page)) return page;
            return null;
        }

        internal void AddMntPage(string pageId, MindNetPage page)
        {
            _pages[pageId] = page;
        }

        internal void RemoveMntPage(string pageId)
        {
            _pages.Remove(pageId);
        }

        internal List<MindNetPage> Pages
        {
            // Returns a copy, so a caller can add or remove pages while looping over it.
            get { return new List<MindNetPage>(_pages.Values); }
        }
    }
}
