/*
 * Extends List<TabData> with lookups that scan the list in order and return the first tab that
 * matches, or null when none does. An empty list therefore always returns null.
 */
using System;
using System.Collections.Generic;

using EvteTo.CustomControls;

namespace autodeploy
{
    //
    // Is simply List<TabData> with some additional fuctions
    //
    class TabDataArray : List<TabData>
    {
        public TabDataArray()
            : base()
        {

        }

        public TabDataArray(int capacity)
            : base(capacity)
        {

        }

        /// <summary>
        /// Compares the button ID by string equality, so a null btnId matches only a tab whose
        /// button ID is also null.
        /// </summary>
        public TabData TabById(String btnId)
        {
            foreach (TabData tab in this)
            {
                if (tab.Button.ID == btnId)
                {
                    return tab;
                }
            }
            return null;
        }

        public TabData TabByName(String tabName)
        {
            foreach (TabData tab in this)
            {
                if (tab.Button.ID == tabName)
                {
                    return tab;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches with the == operator on ViewEx.
        /// </summary>
        public TabData TabByView(EvteTo.CustomControls.ViewEx view)
        {
            foreach (TabData tab in this)
            {
                if (tab.View == view)
                {
                    return tab;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the first ViewID entry of each button is compared. Buttons with no entries are
        /// skipped rather than indexed, which avoids an out-of-range error.
        /// </summary>
        public TabData TabByViewId(EvteTo.CustomControls.ViewID viewId)
        {
            foreach (TabData tab in this)
            {
                if (tab.Button.ViewIDs.Count > 0)
                {
                    if (tab.Button.ViewIDs[0].ViewID == viewId)
                    {
                        return tab;
                    }
                }
            }
            return null;
        }
    }
}
